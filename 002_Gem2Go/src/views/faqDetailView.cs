/*
 * Fetches one FAQ entry for the kiosk and detail number and shows its title and text. The text is
 * rendered as HTML in a full-width web view. Both the name and the text are format strings, filled
 * with the app title and with either the region or the municipality label.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;

namespace Gem2Go.views
{
    public class faqDetailView : MasterDetailView
    {
        public faqDetailView() : base() { }


        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            Gem2GoHttpConnection.Gem2GoFunktion funktion = data.Funktion;
            List<KeyValuePair<string, string>> postdata = new List<KeyValuePair<string, string>>();
            postdata.Add(new KeyValuePair<string, string>("kioskgnr", App.KioskGnr.ToString()));
            postdata.Add(new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()));

            // Blocks until the server answers. Nothing is built unless exactly one entry comes
            // back, so zero or several results leave the view empty.
            var faqs = connection.getDataList<jsonFaqListItem>(funktion.ToString(), postdata.ToArray()).Result;
            if (faqs != null && faqs.Count == 1)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    bool hasContent = false;

                    faqItem faq = new faqItem();
                    faq.loadFromJson(connection.Gnr, false, faqs[0]);
                    // Format item {0} gets appTitle. Format item {1} gets lblRegion when
                    // App.IsShell(connection.Gnr) is true, and lblGemeinde otherwise.
                    faq.Bezeichnung = string.Format(faq.Bezeichnung, AppResourceTexts.appTitle, (App.IsShell(connection.Gnr) ? AppResourceTexts.lblRegion : AppResourceTexts.lblGemeinde));
                    LoadStartElements(null, faq.Title, null, true, false, true, false, null);

                    if (!string.IsNullOrEmpty(faq.Text))
                    {
                        // hasContent is still false for this single block, so no separator line is
                        // added before it.
                        if (hasContent)
                        {
                            addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine());
                        }

                        hasContent = true;
                        WebViewRender faqWebview = new WebViewRender(displaySpinner: false, animateElement: false, isStandartHtmlPage: true)
                        {
                            HtmlBodyContent = string.Format(faq.Text, AppResourceTexts.appTitle, (App.IsShell(connection.Gnr) ? AppResourceTexts.lblRegion : AppResourceTexts.lblGemeinde))
                        };
                        addContainer(MasterDetailView.ContainerType.FullWidth, faqWebview);
                    }
                });
            }
        }
    }
}
