/*
 * Builds a ranking list for a schnitzeljagd. It collects the POI numbers and type from the source
 * item and sends them to the server with the stored nickname and email. On the main thread it
 * shows the first ten places plus the user's own entry wherever it ranks. For the anonymous QR
 * type, a missing nickname or email is built from the device id. Tapping an entry opens nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Forms;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Gem2Go.views;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class snRankingListView : MasterListView
    {
        public snRankingListView() : base(true, false)
        {
        }

        protected override MasterListView.eListImageTyp ListPicturesTyp()
        {
            return MasterListView.eListImageTyp.Ranking;
        }

        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.NONE;
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            var pois = new List<int>();
            var type = 0;

            // Without a schnitzeljagd source item that has POIs, an empty POI list and type 0 are
            // sent.
            if (data.ListItems != null && data.ListItems is schnitzeljagdItem && ((schnitzeljagdItem)data.ListItems).pois != null)
            {
                pois = ((schnitzeljagdItem)data.ListItems).pois.Select(s => s.onrAsInt).ToList();
                type = ((schnitzeljagdItem)data.ListItems).schnitzeljagdtyp;
            }

            var nickname = SqlDatabase.getSetting<string>(0, userSetting.SettingType.AppUserNickName, "");
            var email = SqlDatabase.getSetting<string>(0, userSetting.SettingType.AppUserEmail, "");

            // derive nickname and email from the device id for anonymous schnitzeljagd
            if (type == (int)Enums.schnitzeljagdtyp.ANONYMOUS_BY_QR_KACHEL)
            {
                // The unique device id is preferred. Its escaped form is cut to at most eight
                // characters, so an id of abcdef123456 gives the nickname Anonymous_abcdef12,
                // while a shorter id is used whole.
                var deviceId = Uri.EscapeDataString(Gem2GoHttpConnection.AppUniqueDeviceId == null ? Gem2GoHttpConnection.AppDeviceId : Gem2GoHttpConnection.AppUniqueDeviceId);

                if (string.IsNullOrEmpty(nickname))
                {
                    nickname = "Anonymous_" + (deviceId.Length < 8 ? deviceId : deviceId.Substring(0, 8));
                }
                if (string.IsNullOrEmpty(email))
                {
                    email = "Anonymous_" + (deviceId.Length < 8 ? deviceId : deviceId.Substring(0, 8)) + "@anonymous.at";
                }
            }


            // POIs are sent as a comma-separated list such as 3,7,12, and an empty list sends an
            // empty string; Result blocks until the reply arrives.
            var snrankinglist = connection.getDataList<jsonSnRanking>(data.Funktion.ToString(),
                new KeyValuePair<string, string>("pois", String.Join(",", pois)),
                new KeyValuePair<string, string>("email", System.Uri.EscapeDataString(email)),
                new KeyValuePair<string, string>("nickname", System.Uri.EscapeDataString(nickname)),
                new KeyValuePair<string, string>("typ", type.ToString())).Result;

            if (snrankinglist != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var pos = 1;
                    foreach (var item in snrankinglist)
                    {
                        // Positions count every returned entry. With 15 entries and the user at
                        // place 13, places 1 to 10 and 13 are shown. The owner match ignores case
                        // on both nickname and email.
                        if (pos <= 10 || (item.nickname.ToLower() == nickname.ToLower() && item.email.ToLower() == email.ToLower()))
                        {
                            var newItem = new snRankingItem();
                            newItem.loadFromJson(connection.Gnr, true, item);
                            // The owner's row is drawn in the theme's action color, every other
                            // row in black.
                            newItem.OwnerTextColor = newItem.IsOwner ? ThemeColor.Instance.ColorAction : ThemeColor.Instance.ColorBlack;

                            Items.Add(newItem);
                        }
                        pos++;
                    }
                });
            }
        }
    }
}
