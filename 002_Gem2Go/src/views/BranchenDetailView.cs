/*
 * Shows one branch entry in detail: loadDetailData requests it by detail onr and municipality
 * number and, when entries come back, fills BranchenItem from the first one on the UI thread and
 * shows its image and title.
 */
using System.Collections.Generic;
using gem2go.data;
using gem2go.data.json;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class branchenDetailView : MasterDetailView
    {
        public gem2go.data.sql.branchenItem BranchenItem { get; set; }

        public branchenDetailView() : base()
        {
            BranchenItem = new gem2go.data.sql.branchenItem();
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // .Result waits for the reply; a null or empty result leaves BranchenItem as the
            // constructor created it.
            var branchenlist = connection.getDataList<jsonBranchenListItem>(data.Funktion.ToString(),
                new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
                new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;

            if (branchenlist != null && branchenlist.Count > 0)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    BranchenItem.loadFromJson(connection.Gnr, false, branchenlist[0]);
                    LoadStartElements(BranchenItem.Image, BranchenItem.Title);
                });
            }
        }
    }
}
