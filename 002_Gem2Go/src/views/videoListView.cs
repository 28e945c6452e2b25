/*
 * Lists video records for a tile. loadListData requests them by kachelgid, kachelid and typ, then
 * on the main thread turns each one into a videoItem and appends it to Items in server order,
 * without filtering.
 */
using System.Collections.Generic;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class videoListView : MasterListView
    {
        public videoListView() : base(true, true)
        {
        }

        /// <summary>
        /// Asks the base list to show a subtitle line for each video item.
        /// </summary>
        protected override bool ListHasSubtitle()
        {
            return true;
        }

        /// <summary>
        /// Tapping an entry opens it with the VIDEO_SHOW_DETAIL function.
        /// </summary>
        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.VIDEO_SHOW_DETAIL;
        }

        protected override void loadListData(Gem2GoHttpConnection connection, MasterListView.ListLoadingData data)
        {
            var videolist = connection.getDataList<jsonVideoItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()), new KeyValuePair<string, string>("kachelid", data.KachelId.ToString()), new KeyValuePair<string, string>("typ", data.TypoId.ToString())).Result;
            // A null result adds nothing; an empty list also leaves Items unchanged.
            if (videolist != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (var playlist in videolist)
                    {
                        videoItem plInstance = new videoItem();
                        plInstance.loadFromJson(connection.Gnr, true, playlist);
                        Items.Add(plInstance);
                    }
                });
            }
        }
    }
}
