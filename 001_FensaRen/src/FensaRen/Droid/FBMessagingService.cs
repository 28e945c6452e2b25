/*
 * Handles Firebase push traffic on Android: a new token is saved as the device handle in the local
 * SQLite settings, and each incoming message is deduplicated, parsed and posted as a system
 * notification. OnMessageReceived drops repeats by Firebase message id and passes the body text
 * and an optional link to SendNotification. SendNotification opens the database if needed, picks
 * German or Italian texts, and reads msgId, gnr, onrs and nignore from the link. It skips msgIds
 * already stored within two days, records new ones, queues a SetPushWorker job and may set the
 * bottom-bar badge before posting. The static lists live only as long as the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;

using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using AndroidX.Work;

using Android.Gms.Tasks;
using Android.Graphics.Drawables;
using Android.Telephony;

using FensaRen.Droid;
using Firebase.Messaging;

using AndroidX.Core.App;

using gem2go.data;
using gem2go.data.sql;

using Gem2Go;
using Gem2Go.views;
using System.Net.Http.Headers;
using Java.Interop;

using Gem2Go.Shared;

namespace FensaRen.Droid
{
    /// <summary>
    /// The intent filter registers the service for Firebase messaging events.
    /// </summary>
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FBMessagingService : FirebaseMessagingService
    {
        // Channel id passed to every notification this service builds.
        public static string channelId = "YOUR_NOTIFICATION_CHANNEL_ID";

        // Incremented before each Notify call, so every notification gets a new id and none
        // replaces an earlier one; the first notification posted uses 2.
        public static int NOTIFICATION_ID = 1;
        // Guids of push messages received within two days. The list is reloaded from the database
        // only when a link carries gnr above zero; otherwise the contents from earlier calls stay
        // in place.
        public static List<Guid> storedMessages = null;
        // Firebase message ids already handled. The list is held only in memory, so it starts
        // empty again after a process restart.
        public static List<string> msgIds = null;

        // Firebase calls this when a registration token is issued or rotated.
        public override void OnNewToken(string token)
        {
            SendRegistrationToServer(token);
        }

        // Any exception is swallowed. If the database step fails, AppDeviceId still holds the new
        // token.
        void SendRegistrationToServer(string token)
        {
            try
            {
                // The comparison has to run before the overwrite below, or a changed token could
                // not be detected.
                bool isNewToken = Gem2GoHttpConnection.AppDeviceId != token;

                Gem2GoHttpConnection.AppDeviceId = token;

                // The service can run without the app UI, so the database may not be open yet.
                // openDatabase is told to create the schema when the file does not exist.
                if (!SqlDatabase.IsInitialized())
                {
                    string sqlLitePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "sqlite.db");
                    SqlDatabase.openDatabase(sqlLitePath, !File.Exists(sqlLitePath));
                }
                SqlDatabase.setSetting<string>(0, userSetting.SettingType.Handle, token);

                if (isNewToken)
                {
                    // trigger write/sync of device_id
                    SqlDatabase.setSetting<bool>(0, userSetting.SettingType.NewMessage, true);
                }
            }
            catch (System.Exception)
            {
            }
        }

        // A message whose id has been seen before returns early. Messages without an id are never
        // deduplicated here.
        public override void OnMessageReceived(RemoteMessage message)
        {
            if (message != null && !string.IsNullOrEmpty(message.MessageId))
            {
                if (msgIds == null)
                {
                    msgIds = new List<string>();
                }

                if (msgIds.Contains(message.MessageId))
                {
                    return;
                }

                msgIds.Add(message.MessageId);
            }

            // Check if message contains a notification payload.
            if (message.GetNotification() != null)
            {
                // A notification payload carries no link, so the notification simply opens
                // MainActivity.
                SendNotification(message.GetNotification().Body, "");
            }
            else  // Otherwise, it is a data payload
            {
                // For a data payload, the text comes from "alert" and the link from "link"; each
                // is empty when its key is missing.
                SendNotification(message.Data.ContainsKey("alert") ? message.Data["alert"] : "", message.Data.ContainsKey("link") ? message.Data["link"] : "");
            }
        }

        // The steps run in a fixed order. The language is set first because the fallback title
        // reads AppResourceTexts. The duplicate check must run before setPushMsgIds records the
        // id, or every message would count as already sent.
        public void SendNotification(string msg, string link)
        {
            System.Console.WriteLine("SendNotification");
            if (!SqlDatabase.IsInitialized())
            {
                string sqlLitePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "sqlite.db");
                SqlDatabase.openDatabase(sqlLitePath, !File.Exists(sqlLitePath));
            }
            int iLang = 1;
            // A stored language setting wins. -1 means none is stored, and the device locale then
            // decides: an Italian display language gives Italian, and anything else gives German.
            if ((iLang = SqlDatabase.getSetting<int>(0, userSetting.SettingType.AppLanguage, -1)) == -1)
            {
                if(Java.Util.Locale.Default.GetDisplayLanguage(Java.Util.Locale.Default) == Java.Util.Locale.Italian.GetDisplayLanguage(Java.Util.Locale.Italian))
                {
                    iLang = (int)App.Language.Italian;
                }
                else
                {
                    iLang = (int)App.Language.German;
                }
            }
            // The resource set, the thread culture and App.CurrentLanguage are switched together,
            // so the texts and formats built later all match.
            if (iLang == (int)App.Language.Italian)
            {
                AppResourceTexts.SetResourceManager("AppResourcesText.SOLNOREN-it");
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("it-IT");
                App.CurrentLanguage = App.Language.Italian;
            }
            else
            {
                AppResourceTexts.SetResourceManager("AppResourcesText.SOLNOREN-de");
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                App.CurrentLanguage = App.Language.German;
            }

            var context = global::Android.App.Application.Context;
            var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);

            // A failed TryParse resets its out value to the default, so these stay Guid.Empty, 0
            // and false when the link lacks a parameter or holds a bad value.
            Guid msgId = Guid.Empty;
            bool nignore = false;
            int gnr = 0;
            string onrs = "";

            PendingIntent pendingIntent;

            if (!string.IsNullOrEmpty(link))
            {
                // For example, the link "home?msgId=<guid>&gnr=12&onrs=3,7" yields gnr 12 and onrs
                // "3,7". gnr must follow ? or &, and onrs captures digits separated by commas.
                Match exampleMatch = Regex.Match(link, "msgId=([^&?]+)");
                Match gnrMatch = Regex.Match(link, @"[\?&]gnr=(\d+)");
                Match onrsMatch = Regex.Match(link, "onrs=(((\\d+),?)+)");
                Match nOrbMatch = Regex.Match(link, "nignore=([^&?]+)");
                if (exampleMatch.Success)
                {
                    Guid.TryParse(exampleMatch.Groups[1].Value, out msgId);
                }
                if (gnrMatch.Success)
                {
                    int.TryParse(gnrMatch.Groups[1].Value, out gnr);
                }
                if (onrsMatch.Success)
                {
                    onrs = onrsMatch.Groups[1].Value;
                }
                if (nOrbMatch.Success)
                {
                    bool.TryParse(nOrbMatch.Groups[1].Value, out nignore);
                }

                Intent notificationIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("gem2go12de://" + link + "&startType=Push"), context, typeof(MainActivity));
                notificationIntent.PutExtra("msgid", new Java.Util.Random().NextInt(543254));
                pendingIntent = PendingIntent.GetActivity(context, 0, notificationIntent, PendingIntentFlags.UpdateCurrent);
            }
            else
            {
                Intent notificationIntent = new Intent(this, typeof(MainActivity));
                notificationIntent.PutExtra("msgid", new Java.Util.Random().NextInt(543254));
                // Intents without data are equal under PendingIntent matching, so UpdateCurrent
                // replaces the extras of the one already issued rather than creating a new one.
                pendingIntent = PendingIntent.GetActivity(context, 0, notificationIntent, PendingIntentFlags.UpdateCurrent);
            }

            if (!SqlDatabase.IsInitialized())
            {
                string sqlLitePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "sqlite.db");
                SqlDatabase.openDatabase(sqlLitePath, !File.Exists(sqlLitePath));
            }

            List<pushmsg> pushMsgs = null;
            // The stored list is loaded only when gnr is above zero.
            if (gnr > 0)
            {
                pushMsgs = SqlDatabase.GetPushMsgList();
            }

            if (pushMsgs != null)
            {
                // TimeSpan.Days truncates. A message received 47 hours ago gives 1 and is kept;
                // one received 48 hours ago gives 2 and is dropped.
                storedMessages = pushMsgs.Where(w => (DateTime.Now - w.LastReceived).Days < 2).Select(s => s.MsgId).ToList();
            }
            if (storedMessages == null)
            {
                storedMessages = new List<Guid>();
                System.Console.WriteLine("storedMessages null");
            }

            // A duplicate returns before anything is recorded, queued or shown.
            if (msgId != Guid.Empty && storedMessages.Contains(msgId))
            {
                // message already sent
                return;
            }

            // Only messages that carry both a msgId and a gnr are saved, so the duplicate check
            // can see them after a restart.
            if (msgId != Guid.Empty && gnr > 0)
            {
                SqlDatabase.setPushMsgIds(new pushmsg()
                {
                    Gnr = gnr,
                    MsgId = msgId,
                    LastReceived = DateTime.Now
                });
            }

            string title = "";
            string message = msg;

            // Example: msg "Text\r\n(12 - Title)" gives test "\r\n(12 - Title)", tmpTitle " -
            // Title)", nummer "12", title "Title", and a final message "Text\r\n(12)".
            if (msg != null && msg.LastIndexOf("\r\n(") >= 0)
            {
                string nummer = "";
                string test = msg.Substring(msg.LastIndexOf("\r\n("));
                message = msg.Replace(test, "");

                if (test.IndexOf(" - ") >= 0)
                {
                    string tmpTitle = test.Substring(test.LastIndexOf(" - "));
                    nummer = test.Replace(tmpTitle, "").Replace("(", "").Replace(")", "").Trim();
                    test = tmpTitle;
                }
                // When there is no " - ", the whole trailing parenthesis becomes the title and no
                // number is kept.
                title = test.Replace(" - ", "").Replace("\r\n", "").Replace("(", "").Replace(")", "").Trim();

                message = message.Trim() + (!string.IsNullOrEmpty(nummer) ? "\r\n(" + nummer + ")" : "");
            }

            var defaultSoundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
            // An empty title falls back to the app title. BigTextStyle shows the full multi-line
            // text when the notification is expanded.
            var notificationBuilder = new AndroidX.Core.App.NotificationCompat.Builder(context, channelId)
                .SetContentText(message)
                .SetContentTitle(!string.IsNullOrEmpty(title) ? title : AppResourceTexts.appTitle)
                .SetColor((int)Color.Rgb(187, 205, 23))
                .SetSmallIcon(Resource.Drawable.gem2go_logo_img_96)
                .SetContentIntent(pendingIntent)
                .SetStyle(new NotificationCompat.BigTextStyle().BigText(message))
                .SetDefaults((int)NotificationDefaults.All)
                .SetPriority((int)NotificationPriority.Max)
                .SetAutoCancel(true);

            // This follow-up runs only for messages with a msgId. Its errors are swallowed, so the
            // notification below is still posted.
            if (msgId != Guid.Empty)
            {
                try
                {
                    Data.Builder sendDataBuilder = new Data.Builder();
                    sendDataBuilder.PutInt("gnr", gnr);
                    sendDataBuilder.PutString("msgId", msgId.ToString());

                    // WorkManager runs SetPushWorker outside this callback, with gnr and msgId as
                    // input data.
                    OneTimeWorkRequest pushWork = OneTimeWorkRequest.Builder.From<SetPushWorker>().SetInputData(sendDataBuilder.Build()).Build();
                    WorkManager.Instance.Enqueue(pushWork);

                    // The badge is set only when the app is awake, nignore is false, the loaded
                    // config matches gnr, no kiosk gnr is set, and the config has HasApp.
                    if (!App.appIsSleeping && !nignore && Tools.instanceConfig != null && Tools.instanceConfig.Gnr == gnr && App.KioskGnr == 0 && Tools.instanceConfig.HasApp)
                    {
                        List<notificationItem> notifications = new List<notificationItem>();
                        // Each comma-separated onrs entry becomes an unread item. Without onrs, a
                        // single item with onr "0" is used.
                        if (!string.IsNullOrEmpty(onrs))
                        {
                            foreach (string sONr in onrs.Split(','))
                            {
                                notifications.Add(new notificationItem() { onr = sONr, onrgnr = "0", Gelesen = false });
                            }
                        }
                        else
                        {
                            notifications.Add(new notificationItem() { onr = "0", onrgnr = "0", Gelesen = false });
                        }
                        Gem2GoBotBarController.SetBadge(true, notifications);
                    }
                }
                catch (System.Exception ex)
                {
                }
            }

            NOTIFICATION_ID++;

            notificationManager.Notify(NOTIFICATION_ID, notificationBuilder.Build());
        }
    }
}
