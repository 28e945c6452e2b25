/*
 * Supplies the calendar-entry list for one tile by overriding the base list view's hooks. The
 * posted fields are the tile's guid and id, plus a type filter only when one is set. The JSON
 * results are turned into kalenderItem objects and added to Items. Tapping an entry maps to the
 * KalenderTypItem function, and rows show no subtitle.
 */
using System.Collections.Generic;
using FFImageLoading.Forms;
using Gem2Go.views;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using MvvmHelpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using FFImageLoading.Transformations;
using FFImageLoading.Svg.Forms;

namespace Gem2Go.views
{
    public class kalenderTypListView : MasterListView
    {
        public kalenderTypListView() : base(true, false)
        {
        }

        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.KalenderTypItem;
        }

        protected override bool ListHasSubtitle()
        {
            return false;
        }

        protected override void loadListData(Gem2GoHttpConnection connection, MasterListView.ListLoadingData data)
        {
            List<KeyValuePair<string, string>> postList = new List<KeyValuePair<string, string>>();

            postList.Add(new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()));
            postList.Add(new KeyValuePair<string, string>("kachelId", data.KachelId.ToString()));
            // A TypoId of zero or less sends no "typ" field, so the request carries no type
            // filter.
            if (data.TypoId > 0)
            {
                postList.Add(new KeyValuePair<string, string>("typ", data.TypoId.ToString()));
            }

            // Reading Result waits synchronously for the request; a null list leaves Items
            // unchanged.
            var list = connection.getDataList<jsonKalenderListItem>(data.Funktion.ToString(), postList.ToArray()).Result;
            if (list != null)
            {
                // Items is only changed inside this main-thread callback, never directly on the
                // thread that ran the request.
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (var jsonItem in list)
                    {
                        kalenderItem item = new kalenderItem();
                        item.loadFromJson(connection.Gnr, true, jsonItem);
                        Items.Add(item);
                    }
                }
                );
            }
        }
    }
}
