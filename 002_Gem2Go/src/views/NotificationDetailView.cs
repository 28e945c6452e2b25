/*
 * Downloads one notification by detail number, municipality number, push GID and device id, then
 * shows its title, a date-prefixed subtitle and its HTML text. Only a result with exactly one
 * entry is shown; null, empty or longer results leave the view empty.
 */
using System;
using System.Collections.Generic;

using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;

using Xamarin.Forms;

namespace Gem2Go.views
{
    public class notificationDetailView : MasterDetailView
    {
        public notificationDetailView()
        {
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // Blocks on .Result; pgid falls back to Guid.Empty when no push GID exists, and
            // deviceId uses AppUniqueDeviceId or else AppDeviceId, URL-escaped.
            var notificationlist = connection.getDataList<jsonNotificationListItem>(data.Funktion.ToString(),
                new[] { new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
                        new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString()),
                        new KeyValuePair<string, string>("pgid", Gem2GoHttpConnection.PushGid?.ToString() ?? Guid.Empty.ToString()),
                        new KeyValuePair<string, string>("deviceId", Uri.EscapeDataString(Gem2GoHttpConnection.AppUniqueDeviceId ?? Gem2GoHttpConnection.AppDeviceId))}).Result;

            if (notificationlist != null && notificationlist.Count == 1)
                Device.BeginInvokeOnMainThread(() =>
                {
                    var contentAdded = false;
                    var notification = new notificationItem();
                    notification.loadFromJson(connection.Gnr, false, notificationlist[0]);
                    // A null subtitle gives no subtitle; otherwise it reads as the date label, a
                    // colon and the subtitle.
                    LoadStartElements(null, headerTitle: notification.Title, headerSubTitle: notification.SubTitle != null ? AppResourceTexts.lblDatum + ": " + notification.SubTitle : null);

                    if (!String.IsNullOrEmpty(notification.Text))
                    {
                        if (contentAdded)
                            addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine());
                        contentAdded = true;
                        // The notification text is rendered as HTML at full width.
                        var webHtmlView = new WebViewRender(false, false, true);
                        webHtmlView.HtmlBodyContent = notification.Text;
                        addContainer(MasterDetailView.ContainerType.FullWidth, webHtmlView);
                    }
                });
        }
    }
}
