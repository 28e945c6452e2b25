/*
 * Loads a tile's emergency entries and shows them as a list without subtitles; tapping an entry
 * opens it with the org-detail function. The request sends only the tile guid and waits for the
 * result. On the main thread, each JSON item is turned into a notrufItem.
 */
using System.Collections.Generic;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Gem2Go.views;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace Gem2Go.views
{
    public class notrufListView : MasterListView
    {
        public notrufListView() : base(true, true)
        {
            
        }
        protected override bool ListHasSubtitle()
        {
            return false;
        }

        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.ONoAppPinwandOrgDetailViewData;
        }
        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            var notruflist = connection.getDataList<jsonNotrufListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString())).Result;
            // A null result leaves the list unchanged, and an empty one adds nothing.
            if (notruflist != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (var item in notruflist)
                    {
                        var newItem = new notrufItem();
                        newItem.loadFromJson(connection.Gnr, true, item);
                        this.Items.Add(newItem);
                    }
                });
            }
        }
    }
}
