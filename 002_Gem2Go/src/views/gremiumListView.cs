/*
 * Fetches the committees for the tile identified by KachelGuid and converts each JSON item to a
 * gremiumItem. Each item is appended to Items on the main thread in response order. A null
 * response leaves Items untouched, and an empty list adds nothing.
 */
using Gem2Go.views;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class gremiumListView : MasterListView
    {
        public gremiumListView()
            : base(true, false)
        {
        }

        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.listFuehrungsgremien;
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // The request blocks on Result; only kachelgid is sent besides the function name.
            List<jsonGremiumItem> gremiumlist = connection.getDataList<jsonGremiumItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString())).Result;
            if (gremiumlist != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (jsonGremiumItem jsonitem in gremiumlist)
                    {
                        gremiumItem item = new gremiumItem();
                        // Items are loaded with the list flag true, as the glossary list does,
                        // while the detail views pass false.
                        item.loadFromJson(connection.Gnr, true, jsonitem);
                        Items.Add(item);
                    }
                });
            }
        }
    }
}
