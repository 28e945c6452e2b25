/*
 * Loads the archive entries for a tile from the server and turns each into an archivItem in the
 * inherited Items list. loadListData waits for the request to finish, then hands item creation to
 * the main thread. Tapping an entry uses the DetilViewArchiv function.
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
    public class archivListView : MasterListView
    {
        public archivListView() : base(true, true)
        {
        }

        protected override gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.DetilViewArchiv;
        }

        protected override void loadListData(gem2go.data.Gem2GoHttpConnection connection, MasterListView.ListLoadingData data)
        {
            // Waits on .Result until the request finishes. The tile GUID and the type id are sent
            // as the kachelgid and typ parameters.
            var archivlist = connection.getDataList<jsonArchivListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()), new KeyValuePair<string, string>("typ", data.TypoId.ToString())).Result;
            // If the result is null, nothing is queued, and an empty list adds no items.
            if (archivlist != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (var twp in archivlist)
                    {
                        var item = new archivItem();
                        item.loadFromJson(connection.Gnr, true, twp);
                        Items.Add(item);
                    }
                });
            }
        }
    }
}
