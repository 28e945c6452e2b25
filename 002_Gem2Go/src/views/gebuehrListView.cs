/*
 * Fills a list of gebuehrItems for one tile. loadListData fetches the records for the tile's guid
 * and waits for the reply. On the main thread it turns each record into a gebuehrItem loaded with
 * list-mode set to true and appends it to Items. When an entry is tapped, its detail opens through
 * getItemGebuehr; entries with nurzustaendigkeit set and a positive zustaendigkeitOnr are sent to
 * getItemSuche instead.
 */
namespace Gem2Go.views
{
	using System;
	using System.Collections.Generic;

	using Gem2Go.Contracts;

	using gem2go.data;
	using gem2go.data.json;
	using gem2go.data.sql;

	using Xamarin.Forms;

	public class gebuehrListView : MasterListView
	{
		public gebuehrListView()
			: base(true, true)
		{
		}

		protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
		{
			return Gem2GoHttpConnection.Gem2GoFunktion.getItemGebuehr;
		}

		protected override void DoSwitchContent(object sender, EventArgs e)
		{
			Gem2GoHttpConnection.Gem2GoFunktion fnkt = this.ItemTappedFunction();

			// Taps on items that are not gebuehrItem are ignored.
			var gItem = ((ItemTappedEventArgs)e).Item as gebuehrItem;
			if (gItem != null)
			{
				// Example: nurzustaendigkeit true and zustaendigkeitOnr 17 give getItemSuche, and
				// the tapped item's own onr is overwritten with "17".
				if (gItem.nurzustaendigkeit && gItem.zustaendigkeitOnr > 0)
				{
					fnkt = Gem2GoHttpConnection.Gem2GoFunktion.getItemSuche;
					gItem.onr = gItem.zustaendigkeitOnr.ToString();
				}

				this.OnSwitchContent(
					sender,
					new LoadContentEventArgs
						{
							Target = LoadContentEventArgs.SwitchTarget.GenericView,
							TargetFunktion = fnkt,
							KachelId = this._loaderData.KachelId,
							SourceItemData = gItem
						});
			}
		}

		protected override bool ListHasSubtitle()
		{
			return false;
		}

		protected override void loadListData(Gem2GoHttpConnection connection, MasterListView.ListLoadingData data)
		{
			var result = connection.getDataList<jsonGebuehrListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString())).Result;

			// A null result leaves Items unchanged; an empty list adds nothing.
			if (result != null)
			{
				Device.BeginInvokeOnMainThread(
					() =>
						{
							// Liste aufbauen
							foreach (jsonGebuehrListItem item in result)
							{
								var gebuehrTemp = new gebuehrItem();
								gebuehrTemp.loadFromJson(connection.Gnr, true, item);
								this.Items.Add(gebuehrTemp);
							}
						});
			}
		}
	}
}
