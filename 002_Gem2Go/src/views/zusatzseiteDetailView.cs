/*
 * Shows one additional page in detail. loadDetailData requests it by detail number and
 * municipality number and continues only when exactly one item comes back. On the main thread it
 * loads that item and sets the start image and title. If the item has HTML text, it adds a
 * full-width web view showing it. Sharing is always enabled.
 */
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;

namespace Gem2Go.views
{
	public class zusatzseiteDetailView : MasterDetailView
	{
		#region Constructor(s)

		public zusatzseiteDetailView()
		{
		}

		#endregion
		#region Overrides

		public override bool CanShare()
		{
			return true;
		}

		protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
		{
			var list = connection.getDataList<jsonZusatzseiteListItem>(data.Funktion.ToString(),
				new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
				new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString()));

			if (list.Result != null && list.Result.Count == 1)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					var zusatzseite = new zusatzseiteItem();
					zusatzseite.loadFromJson(connection.Gnr, false, list.Result[0]);

					LoadStartElements(zusatzseite.Image, zusatzseite.Title, null);

					if (!string.IsNullOrEmpty(zusatzseite.ZusatzseiteText))
					{
						WebViewRender wv = new WebViewRender(false, false, true)
						{
							NoBounces = true,
						};

						// On iOS the web view is told not to resize itself and instead fills the
						// space available to it.
						if (Device.RuntimePlatform == Device.iOS)
						{
							wv.NoWebViewResize = true;
							wv.VerticalOptions = LayoutOptions.FillAndExpand;
							wv.HorizontalOptions = LayoutOptions.FillAndExpand;
						}

						wv.HtmlBodyContent = zusatzseite.ZusatzseiteText;
						addContainer(MasterDetailView.ContainerType.FullWidth, wv, null, null, null);
					}
				});
			}
		}

		#endregion
	}
}
