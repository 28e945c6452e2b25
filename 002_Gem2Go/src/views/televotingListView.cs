/*
 * Shows televoting entries in a MasterListView list: loadListData fetches JSON items for the
 * tile's function and GUID, turns each into a televotingItem on the main thread, and taps open the
 * Televoting function.
 */
using System.Collections.Generic;
using gem2go.data;
using MvvmHelpers;
using Xamarin.Forms;
using static gem2go.data.Gem2GoHttpConnection;
using static Gem2Go.views.MasterListView;

namespace Gem2Go.views
{
    public class televotingListView : MasterListView
    {
        public televotingListView():base(true,true)
        {

            
        }






        protected override Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoFunktion.Televoting;
          

        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // Blocks on Result until the request ends; the tile GUID is sent as the kachelgid
            // parameter.
            var televotinglist = connection.getDataList<gem2go.data.json.jsonTelevotingListItem>(data.Funktion.ToString(),
            new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString())).Result;


            // A null result adds nothing, as does an empty list.
            if (televotinglist != null) {
                // Items is changed only inside this main-thread callback.
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (var il in televotinglist)
                    {
                        var newItem = new gem2go.data.sql.televotingItem();
                        newItem.loadFromJson(connection.Gnr, true, il);
                        Items.Add(newItem);
                    }
                });
              

            }
        }

    }




}
