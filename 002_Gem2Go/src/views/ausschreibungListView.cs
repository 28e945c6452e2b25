/*
 * Loads the tender entries for a tile and wraps each one in an ausschreibungItem in the inherited
 * Items list. Rows are shown without a subtitle, and tapping one uses DetilViewAusschreibung.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Plugin.NFC;
using Syncfusion.DataSource;
using Syncfusion.DataSource.Extensions;
using System.Collections.Generic;
using System.Drawing.Printing;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class ausschreibungListView : MasterListView
    {
        public ausschreibungListView() : base(true, true)
        {
        }

        protected override bool ListHasSubtitle()
        {
            return false;
        }

        protected override gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.DetilViewAusschreibung;
        }

        protected override void loadListData(gem2go.data.Gem2GoHttpConnection connection, MasterListView.ListLoadingData data)
        {
            // Waits on .Result for the request. The tile GUID is sent as kachelgid and the type id
            // as typ. A null result adds nothing.
            var archivlist = connection.getDataList<jsonAusschreibungListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()), new KeyValuePair<string, string>("typ", data.TypoId.ToString())).Result;
            if (archivlist != null)
            {
                // Items are created and added inside the main-thread callback, so the Items
                // collection is changed on the UI thread. loadFromJson receives the connection's
                // Gnr and true.
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (var twp in archivlist)
                    {
                        var item = new ausschreibungItem();
                        item.loadFromJson(connection.Gnr, true, twp);
                        Items.Add(item);
                    }
                });
            }
        }
    }
}
