/*
 * Lists Förderung entries for a tile. loadListData fetches them by KachelGuid, converts each JSON
 * record to a foerderungItem and appends it to Items on the main thread. A tap on a row leads to
 * the Förderung detail function.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using gem2go.data.json;
using gem2go.data.sql;
using Syncfusion.DataSource.Extensions;

namespace Gem2Go.views
{
    /// <summary>
    ///  Ansicht FÖRDERUNG
    /// </summary>
    public class foerderungListView
        : MasterListView
    {
   
        public foerderungListView() : base(true, true)
        {
           
        }

        
       
        /// <summary>
        /// Click-Funktionsnummer des Listitems
        /// </summary>
        protected override gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.b49_foerderung_detail;
        }

        protected override bool ListHasSubtitle()
        {
            return false;
        }


        protected override void loadListData(gem2go.data.Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // Waits synchronously for the request through .Result before any item is built.
            List<jsonFoerderungListItem> foerderunglist = connection.getDataList<jsonFoerderungListItem>(data.Funktion.ToString(),
                        new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString())
                        ).Result;

            // A null result leaves Items unchanged, and an empty list adds nothing.
            if (foerderunglist != null)
            {
                // Items is filled inside the main-thread callback because it backs the visible
                // list.
                Device.BeginInvokeOnMainThread(() =>
                { 
                    foreach (jsonFoerderungListItem jItem in foerderunglist)
                    {
                        foerderungItem itm = new foerderungItem();
                        itm.loadFromJson(connection.Gnr, true, jItem);

                        Items.Add(itm);
                    }
                });
            }
        }
    }
}
