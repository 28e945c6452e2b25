/*
 * Loads the FAQ list for the current kiosk and adds one faqItem per entry to Items on the main
 * thread. Taps are routed through faqdetail, and the rows have no subtitle line.
 */
using gem2go.data;
using gem2go.data.sql;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using gem2go.data.json;

namespace Gem2Go.views
{
    public class faqListView : MasterListView
    {
        public faqListView() : base() { }

        protected override bool ListHasSubtitle()
        {
            return false;
        }

        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.faqdetail;
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            List<KeyValuePair<string, string>> postdata = new List<KeyValuePair<string, string>>();
            postdata.Add(new KeyValuePair<string, string>("kioskgnr", App.KioskGnr.ToString()));

            // Only kioskgnr is posted, and the call blocks on .Result until the server answers.
            var faqs = connection.getDataList<jsonFaqListItem>(data.Funktion.ToString(), postdata.ToArray()).Result;
            // A null result leaves the list unchanged.
            if (faqs != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (jsonFaqListItem i in faqs)
                    {
                        faqItem item = new faqItem();
                        item.loadFromJson(connection.Gnr, true, i);
                        // The name is formatted the same way as in faqDetailView. For example,
                        // "{0} in your {1}" gets appTitle and lblRegion when App.IsShell is true,
                        // and lblGemeinde otherwise.
                        item.Bezeichnung = string.Format(item.Bezeichnung, AppResourceTexts.appTitle, (App.IsShell(connection.Gnr) ? AppResourceTexts.lblRegion : AppResourceTexts.lblGemeinde));
                        Items.Add(item);
                    }
                });
            }
        }
    }
}
