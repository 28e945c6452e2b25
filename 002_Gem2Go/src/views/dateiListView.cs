/*
 * Loads a file list for a tile from the server and turns each entry into a dateiItem in the
 * inherited Items list. Taps on the list are routed with the nachricht function.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Xamarin.Forms;
using System.Collections.Generic;

namespace Gem2Go.views
{
    public class dateiListView : MasterListView
    {
        public dateiListView() : base() { }


        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.nachricht;
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // Blocks on .Result until the server answers. The tile guid and TypoId are sent as
            // kachelgid and typ.
            List<jsonDateiListItem> dateilist = connection.getDataList<jsonDateiListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()), new KeyValuePair<string, string>("typ", data.TypoId.ToString())).Result;
            // A null result adds nothing, and Items is only changed inside the main-thread
            // callback.
            if (dateilist != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (jsonDateiListItem i in dateilist)
                    {
                        dateiItem item = new dateiItem();
                        item.loadFromJson(connection.Gnr, true, i);
                        Items.Add(item);
                    }
                });
            }
        }
    }
}
