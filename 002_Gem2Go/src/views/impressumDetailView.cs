/*
 * Fills the imprint page from app texts, taking the kiosk text when App.KioskGnr is non-zero. On
 * the main thread it then shows the imprint title and, if that text is not empty, a full-width web
 * view of it.
 */
using gem2go.data;
using Xamarin.Forms;

namespace Gem2Go.views
{
    /// <summary>
    /// The app's own imprint ("about"), from the app texts; a kiosk shows its kiosk imprint.
    /// </summary>
    public class impressumDetailView : MasterDetailView
    {
        public impressumDetailView() : base() { }

        public override bool CanShare()
        {
            return false;
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            string text = App.KioskGnr != 0 ? AppResourceTexts.txtImpressumKiosk : AppResourceTexts.txtImpressum;
            Device.BeginInvokeOnMainThread(() =>
            {
                LoadStartElements(null, AppResourceTexts.lblImprint, null, false, false, true, false);
                if (!string.IsNullOrEmpty(text))
                {
                    WebViewRender webView = new WebViewRender(false, false, true) { HtmlBodyContent = text };
                    addContainer(ContainerType.FullWidth, webView, null, null, null);
                }
            });
        }
    }
}
