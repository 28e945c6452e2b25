/*
 * Loads one verordnung record and builds its detail page. loadDetailData asks the connection for
 * entries matching the detailonr and onrgnr keys and blocks on the task's Result. If at least one
 * entry arrives, it moves to the main thread and fills a verordnungItem from the first entry. It
 * then adds a file action if needed, the start elements, the actions grid and the HTML text. The
 * file action has to come before LoadStartElements because that call reads hasActionBarItems().
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;

namespace Gem2Go.views
{
	public class verordnungDetailView : MasterDetailView
	{
		private verordnungItem itemData { get; set; }

		public verordnungDetailView()
		{
		}

		public override bool CanShare()
		{
			return true;
		}

		protected override void loadDetailData(Gem2GoHttpConnection connection, MasterDetailView.DetailLoadingData data)
		{
			var verordnunglist = connection.getDataList<jsonVerordnungListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
			// A null or empty result leaves the page without content. Only index 0 is used, so any
			// extra entries are ignored.
			if (verordnunglist != null && verordnunglist.Count > 0)
			{
				// The view is built inside a callback queued onto the main thread, because
				// Xamarin.Forms views must be changed there.
				Device.BeginInvokeOnMainThread(() =>
				{
					bool hasScrollContent = false;

					//Daten
					itemData = new verordnungItem();
					itemData.loadFromJson(connection.Gnr, false, verordnunglist[0]);

					// The File action appears only when the record names a file; its size, label
					// and extension go with it.
					if (!String.IsNullOrEmpty(itemData.datei))
					{
						addActionBarItem(MasterDetailView.ActionType.File, new MasterDetailView.FileData()
						{
							FileUrl = itemData.datei,
							FileSize = itemData.dateisize,
							FileBez = itemData.dateibez,
							FileExtension = itemData.dateiExtension
						}, AppResourceTexts.lblFile);
					}

					// The fourth argument is the negation of hasActionBarItems(). It therefore
					// depends on whether the file action above was added, and moving that block
					// after this call would change it.
					LoadStartElements(itemData.Image, itemData.Title, itemData.datum, !hasActionBarItems(), false, true);
					addActionsGrid();


					if (!String.IsNullOrEmpty(itemData.text))
					{
						if (hasScrollContent)
						{
							addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
						}
						hasScrollContent = true;

						var webview = new WebViewRender(false, false, true);
						webview.HtmlBodyContent = itemData.text;
						addContainer(ContainerType.FullWidth, webview);
					}
				});
			}
		}
	}
}
