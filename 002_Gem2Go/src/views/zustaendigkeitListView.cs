/*
 * Fills a list page with entries fetched for the current tile. loadListData blocks on the server
 * request for the tile's GUID, converts each JSON record into an item and adds it to Items on the
 * UI thread, and tapping an entry requests the detail-loading function.
 */
using Gem2Go;
using Gem2Go.views;

using gem2go.data;
using gem2go.data.sql;
using gem2go.data.json;

using Xamarin.Forms;

namespace Gem2Go.views
{
    public class zustaendigkeitListView : MasterListView
    {
        public zustaendigkeitListView() : base(true, true)
        {
        }

        protected override bool ListHasSubtitle()
        {
            return false;
        }

        /// <summary>
        /// Tapped entries are opened with the detail-loading function, which leads to the page that
        /// fetches one record by its number.
        /// </summary>
        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.loadZustaendigkeitDetail;
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            var zustaendigkeitlist = connection.getDataList<jsonZustaendigkeitListItem>(data.Funktion.ToString(),
                                                                                 new System.Collections.Generic.KeyValuePair<string, string>("kachelgid",
                                                                                                                                             data.KachelGuid.ToString())).Result;
            // A null result adds nothing; an empty list also adds nothing, since the loop does not
            // run.
            if (zustaendigkeitlist != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (jsonZustaendigkeitListItem jsonItem in zustaendigkeitlist)
                    {
                        var zustaendigkeitItem = new zustaendigkeitItem();
                        // The second argument is true here, where the detail page passes false for
                        // the same method.
                        zustaendigkeitItem.loadFromJson(connection.Gnr, true, jsonItem);
                        Items.Add(zustaendigkeitItem);
                    }
                });
            }
        }
    }
}
