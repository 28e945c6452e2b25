/*
 * Lists a tile's additional pages without subtitles, and a tap opens them through the matching
 * detail function. loadListData fetches the items by tile GUID, tile id and type. On the main
 * thread it then adds each item to Items.
 */
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;

namespace Gem2Go.views
{
	public class zusatzseiteListView : MasterListView
	{
		#region Constructor(s)

		public zusatzseiteListView() : base(true, false)
		{
		}

		#endregion

		#region Overrides

		protected override bool ListHasSubtitle()
		{
			return false;
		}

		protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
		{
			return Gem2GoHttpConnection.Gem2GoFunktion.GetPressDetailToggelzusatzseite;
		}

		protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
		{
			var list = connection.getDataList<jsonZusatzseiteListItem>(data.Funktion.ToString(),
				new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()),
				new KeyValuePair<string, string>("kachelid", data.KachelId.ToString()),
				new KeyValuePair<string, string>("typ", data.TypoId.ToString()));

			if (list.Result != null)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					string typeText = null;
					foreach (var i in list.Result)
					{
						// Keeps the first non-empty type text and ignores any later ones.
						if (typeText == null && !string.IsNullOrEmpty(i.typtext))
						{
							typeText = i.typtext;
						}

						var zusatzseite = new zusatzseiteItem();
						zusatzseite.loadFromJson(connection.Gnr, true, i);
						Items.Add(zusatzseite);
					}

					// An info action carrying that text is added only if some item had one;
					// otherwise no action bar is built.
					if (!string.IsNullOrEmpty(typeText))
					{
						addActionBarItem(MasterListView.ActionType.Info, typeText, null, null);
						addActionsGrid(false);
					}
				});
			}
		}

		#endregion
	}
}
