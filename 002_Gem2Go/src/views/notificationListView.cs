/*
 * Loads a tile's push notifications for this device and shows them as a list with subtitles.
 * loadListData sends the request named by data.Funktion with the tile guid, push guid and device
 * id. It blocks until the result arrives, then posts the conversion of each JSON item into a
 * notificationItem onto the main thread. Tapped items open with the detailed-notification
 * function.
 */
using System;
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
    public class notificationListView : MasterListView
    {
        public notificationListView() : base(true, false)
        {

        }
        protected override bool ListHasSubtitle()
        {
            return true;
        }
        public override string getTrackingTitle()
        {
            return string.Format(AppResourceTexts.lblPushGenericInfo, AppResourceTexts.lblGemeinde);
        }

        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.PushDetailedNotificationsDetailedViewData;
        }
        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // If no push guid is set, the empty Guid's string is sent instead. The device id
            // prefers the unique id and is URI-escaped because it becomes a query value.
            var notification = connection.getDataList<jsonNotificationListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()), new KeyValuePair<string, string>("pgid", Gem2GoHttpConnection.PushGid ?? Guid.Empty.ToString()), new KeyValuePair<string, string>("deviceId", Uri.EscapeDataString(Gem2GoHttpConnection.AppUniqueDeviceId ?? Gem2GoHttpConnection.AppDeviceId))).Result;
            if (notification != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (var item in notification)
                    {
                        var newItem = new notificationItem();
                        newItem.loadFromJson(connection.Gnr, true, item);
                        this.Items.Add(newItem);
                    }
                });
            }
        }
    }
}
