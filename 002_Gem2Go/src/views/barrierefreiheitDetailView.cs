/*
 * Shows a detail page for one barrierefreiheit record. It fetches a list for the tile's function
 * and, when exactly one record comes back, builds a header on the UI thread. If the record has
 * text, it also adds a full-width HTML view. Sharing is turned off.
 */
using System.Collections.Generic;

using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;

using Xamarin.Forms;

namespace Gem2Go.views
{
	public class barrierefreiheitDetailView : MasterDetailView
	{
		busyIndicatorView busyIndicator = null;

		public barrierefreiheitDetailView(busyIndicatorView busyIndicator):base()
		{
			this.busyIndicator = busyIndicator;
		}

		public override bool CanShare()
		{
			return false;
		}

		protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
		{
			// Blocks the loading thread until the request finishes, using the function value as
			// the list key.
			System.Collections.Generic.List<jsonBarrierefreiheit> barrierefreiheit = connection.getDataList<jsonBarrierefreiheit>(data.Funktion.ToString()).Result;

			// Null, empty or multi-record results add nothing to the page.
			if (barrierefreiheit != null && barrierefreiheit.Count == 1)
			{
				// Views are built on the main thread, as Xamarin.Forms requires for UI changes.
				Device.BeginInvokeOnMainThread(() =>
				{
					barrierefreiheitItem item = new barrierefreiheitItem();
					item.loadFromJson(connection.Gnr, false, barrierefreiheit[0]);

					LoadStartElements(item.Image, item.Title, null, true, false, true);

					if (!string.IsNullOrEmpty(item.Text))
					{
						WebViewRender htmlText = new WebViewRender(false, false, true) { NoBounces = true };

						// On iOS the web view keeps its own size and fills the container instead
						// of resizing to its content.
						if (Device.RuntimePlatform == Device.iOS)
						{
							htmlText.NoWebViewResize = true;
							htmlText.VerticalOptions = LayoutOptions.FillAndExpand;
							htmlText.HorizontalOptions = LayoutOptions.FillAndExpand;
						}

						htmlText.HtmlBodyContent = item.Text;

						addContainer(ContainerType.FullWidth, htmlText);
					}
				});
			}
		}
	}
}
