/*
 * Lists entries fetched for a tile: loadListData requests them by tile GUID, converts each server
 * entry into a gelbeseiteItem on the UI thread and appends it to Items in server order; tapping
 * one opens the gsbranchendetail function.
 */
using System.Collections.Generic;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using static gem2go.data.Gem2GoHttpConnection;
using static Gem2Go.views.MasterListView;
using Device = Xamarin.Forms.Device;

namespace Gem2Go.views
{
    using Xamarin.Forms;

    public class branchenListView : MasterListView
    {
        public branchenListView() : base(true)
        {
        }

        protected override bool ListHasSubtitle()
        {
            return false;
        }

        protected override Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoFunktion.gsbranchendetail;
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // Only the tile GUID is sent; .Result blocks until the reply arrives, and a null or
            // empty reply adds no items.
            var branchenlist = connection.getDataList<jsonGelbeSeiteListItem>(data.Funktion.ToString(),
                new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString())).Result;
            
            if (branchenlist != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (var item in branchenlist)
                    {
                        var gsItem = new gelbeseiteItem();
                        gsItem.loadFromJson(connection.Gnr, true, item);
                        Items.Add(gsItem);
                    }
                });
            }
        }
    }
}
