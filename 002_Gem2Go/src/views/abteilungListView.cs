/*
 * Fills a list page with abteilung records for one tile. It requests them by kachelgid, converts
 * each JSON row into an abteilungItem on the main thread and appends it to Items. Tapped rows are
 * handled with function fnkt038.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;

using System.Collections.Generic;

namespace Gem2Go.views
{
    public class abteilungListView : MasterListView
    {
        public abteilungListView()
        : base(true) { }

        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.fnkt038;
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // Waits on the request with .Result. A null response adds nothing, and the rows are
            // appended in the order received.
            List<jsonAbteilungListItem> abteilunglist = connection.getDataList<jsonAbteilungListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()) }).Result;
            if (abteilunglist != null)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (jsonAbteilungListItem item in abteilunglist)
                    {
                        abteilungItem buItem = new abteilungItem();
                        // Passes true as the second argument, whereas the detail views pass false.
                        buItem.loadFromJson(connection.Gnr, true, item);
                        this.Items.Add(buItem);
                    }
                });
            }
        }
    }
}
