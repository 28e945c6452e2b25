
/*
 * Fills the press info list for one tile. loadListData fetches all entries for the tile's
 * KachelGuid, blocking on the request, then on the main thread converts each entry into a
 * presseinfoItem and appends it to Items. Tapped entries request their details through
 * DataDetailPresseinfo.
 */
using Syncfusion.XForms.TextInputLayout;

using System.Collections.Generic;
using Xamarin.Forms;
using gem2go.data.json;
using gem2go.data.sql;
using gem2go.data;

namespace Gem2Go.views
{
    public class presseinfoListView : MasterListView
    {
        public presseinfoListView() : base(true)
        {

        }

        /// <summary>
        /// Funktion liefert Detail Daten
        /// </summary>
        /// <returns></returns>
        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.DataDetailPresseinfo;
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            var presselist = connection.getDataList<jsonPresseinfoListItem>(data.Funktion.ToString(), 
                                                                                                            new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString())).Result;
            // Only a null response is skipped; an empty list simply adds nothing.
            if (presselist != null)
            {
                //Untergrund wird im MainThread erzeugt
                Device.BeginInvokeOnMainThread(() =>
                {
                    presselist.ForEach(c =>
                    {
                        var presse = new presseinfoItem();
                        presse.loadFromJson(connection.Gnr, true, c);

                        // Entries are appended in response order; Items is not cleared here.
                        Items.Add(presse);
                    }
                    );
                });
            }
        }
    }
}
