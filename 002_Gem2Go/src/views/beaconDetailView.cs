/*
 * Shows a detail page for a beaconItem with its title and, if it has an external link, a web
 * action. When opened with an App.AppStartParameter, it first downloads the tile's beacon list and
 * swaps in the beaconItem whose onr matches. The second block then renders that item like any
 * other beacon. Loading runs on the calling thread, while view changes are posted to the main
 * thread.
 */
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Forms;


using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;

using Xamarin.Forms;
using App = Gem2Go.App;

namespace Gem2Go.views
{
    public class beaconDetailView : MasterDetailView
    {
        beaconItem itemData { get; set; }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            if (data != null && data.SourceItem is App.AppStartParameter)
            {
                List<jsonBeacon> beaconData = connection.getDataList<jsonBeacon>("beaconlist", new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString())).Result;

                // With a null list or no matching onr, SourceItem stays the start parameter and
                // the page gets no content.
                if (beaconData != null && beaconData.Any(a => a.onr == data.SourceItem.onr))
                {
                    var jsonData = beaconData.FirstOrDefault(a => a.onr == data.SourceItem.onr);

                    var start = new beaconItem();
                    start.loadFromJson(connection.Gnr, false, jsonData);

                    data.SourceItem = start;
                }
            }

            if (data != null && data.SourceItem is beaconItem)
            {
                itemData = data.SourceItem as beaconItem;

                Device.BeginInvokeOnMainThread(() =>
                {
                    if (!string.IsNullOrEmpty(itemData.ExternalLink))
                    {
                        addActionBarItem(ActionType.Web, itemData.ExternalLink);
                    }

                    // Passes whether the action bar is empty, so adding the web action above turns
                    // this argument false.
                    LoadStartElements(null, itemData.Title, null, !hasActionBarItems(), false, true);
                    addActionsGrid();
                });
            }
        }
    }
}
