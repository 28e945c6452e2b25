/*
 * Loads the session-minutes list for a tile and appends one item per returned entry to Items on
 * the main thread; tapping an entry opens the session-minutes detail function.
 */
using System.Collections.Generic;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Gem2Go.views;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class sitzungsprotokollListView : MasterListView
    {
        public sitzungsprotokollListView() : base(true, true)
        {
        }

        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.APP_SITZUNGSPROTOKOLL_DETAIL;
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // Result blocks until the request finishes. A null or empty result adds nothing, and
            // Items is appended to without being cleared here.
            var presselist = connection.getDataList<jsonSitzungsprotokollListItem>(data.Funktion.ToString(),
                new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString())).Result;

            if (presselist != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach(jsonSitzungsprotokollListItem item in presselist)
                    {
                        sitzungsprotokollItem newItem = new sitzungsprotokollItem();

                        // List entries load with the flag set to true, where the detail view
                        // passes false.
                        newItem.loadFromJson(connection.Gnr, true, item);

                        Items.Add(newItem);
                    }
                });
            }
        }
    }
}
