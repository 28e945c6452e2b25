/*
 * Hosts the cross-platform app on Android: it opens the SQLite settings database, chooses
 * language, layout sizes, font scale and theme, sets up Firebase, device ids and the notification
 * channel, and then assigns Android versions of the static delegates on Gem2Go.App. Those
 * delegates cover permissions, photo and camera pickers, GPS polling, dialogs, contacts, calendar
 * events, beacons and several helpers. Only after all delegates are set does it initialise
 * Xamarin.Forms and the image libraries, create and load the App, and pass the launch intent's URL
 * to loadContentFromUrl. Work started by a delegate often finishes in an activity callback,
 * through shared fields: photoCallback and cameraFile are read in OnActivityResult, and
 * permCallback is read in OnRequestPermissionsResult. GpsListenerCnt, gpsLoopRunning and location
 * are shared between the GPS delegates and a background polling loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Provider;
using System.Net.Http;
using System.IO;
using Android.Database;
using ZXing.Mobile;
using Xamarin.Android.Net;
using Android.Graphics;
using Android.Media;
using AndroidX.Core.App;
using Android.Locations;
using Firebase;
using Object = Java.Lang.Object;
using Path = System.IO.Path;
using Android.Hardware.Camera2;
using FFImageLoading.Forms.Platform;
using FFImageLoading.Config;
using Android.Content.Res;
using System.ComponentModel;
using AndroidX.Core.Content;
using AndroidX.Core.Content.PM;
using System.Threading;
using Android.Gms.Common;
using Android.Gms.Extensions;
using FFImageLoading;
using Xamarin.Essentials;
using gem2go.data;
using gem2go.data.sql;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms.Android;
using Gem2Go;
using Xamarin.Forms.Platform.Android;
using Gem2Go.Shared;
using static gem2go.data.FileInfo;
using static Gem2Go.App;
using gem2go.data.json;
using Firebase.Iid;
using FFImageLoading.Svg.Forms;
using XF.Material.Droid;

namespace FensaRen.Droid
{
    /// <summary>
    /// Because of SingleTop, an intent that arrives while this activity is already on top goes to
    /// OnNewIntent instead of creating a second instance. The two intent filters let VIEW intents
    /// with the gem2go12it or gem2go12de schemes open it. Orientation and screen-size changes are
    /// listed in ConfigurationChanges, so they reach OnConfigurationChanged and do not recreate the
    /// activity.
    /// </summary>
    [Activity(Label = "@string/app_name", MainLauncher = true, Icon = "@drawable/icon", Theme = "@style/MyTheme", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, HardwareAccelerated =true, ScreenOrientation = Android.Content.PM.ScreenOrientation.SensorPortrait, ResizeableActivity = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    [IntentFilter(new [] { Intent.ActionView }, DataScheme = "gem2go12it", Categories = new string[] { Intent.CategoryDefault, Intent.CategoryBrowsable } )]
    [IntentFilter(new [] { Intent.ActionView }, DataScheme = "gem2go12de", Categories = new string[] { Intent.CategoryDefault, Intent.CategoryBrowsable } )]
    public class MainActivity : FormsAppCompatActivity, ActivityCompat.IOnRequestPermissionsResultCallback {
        // Read in OnCreate from the selectedKiosk setting. A value above zero makes startup sleep
        // 7.5 seconds and lowers the default font scale to 0.875.
        int kioskGnr;
        // True only while OnCreate sleeps in kiosk mode; OnConfigurationChanged does not update
        // the current size while it is set.
        bool delay; 

        class oldPush {
            public int gnr { get; set; }
            public string bez { get; set; }
            public int onr { get; set; }
            public int onrgnr { get; set; }
            public int funktiontypid { get; set; }
            public string kachelgid { get; set; }
            public double objdate { get; set; }
            public int vorlaufzeit { get; set; }
        }

        class oldFavorites {
            public int id { get; set; }
            public string ortname { get; set; }
            public bool aktiv { get; set; }
        }

        // Created in OnCreate after every delegate has been assigned. OnNewIntent forwards URLs to
        // it only once it is set, and DirektRedirect uses it without a check.
        Gem2Go.App mainApp;
        LocationManager locationManager;
        // Latest fix written by the GPS polling loop and returned by GetGpsLocation(true). It
        // stays null until the loop finds a fix, and the loop sets it back to null when both
        // lookups fail.
        GpsLocation location;
        // AddGpsListener adds one and RemoveGpsListener takes one away. The polling loop runs as
        // long as this value is not zero.
        int GpsListenerCnt;
        // Set before the polling loop starts and cleared after it ends, so only one loop runs at a
        // time.
        bool gpsLoopRunning;
        // Static, so one scanner object is shared and reused. AddBeaconListener creates it the
        // first time it is needed.
        static BeaconScanner beaconScanner;
        public static string logFilePath;

        // Registered as FileInfo.NativeFile in OnCreate. It resolves fileName inside the cache
        // folder under ApplicationData and fills a NativeFileInfo according to mode. In info mode
        // it adds the last write time when the file exists. In read mode it opens a read stream
        // only if the file exists, otherwise FileStream is left unset. In write mode it records
        // maxAge and creates the file. In every other case LastWriteTime stays DateTime.MinValue,
        // so a missing file reads as infinitely old.
        NativeFileInfo CacheFile(StreamMode mode, string fileName, int maxAge) {
            var meta = new NativeFileInfo();
            meta.LastWriteTime = DateTime.MinValue;
            // For example, fileName "a.json" becomes <ApplicationData>/cache/a.json. OnCreate
            // creates the cache folder before this delegate is registered, which write mode needs.
            meta.FileName = Path.Combine(global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.ApplicationData), "cache", fileName);
            meta.FileExists = File.Exists(meta.FileName);

            if(mode == StreamMode.info && meta.FileExists) {
                meta.LastWriteTime = new System.IO.FileInfo(meta.FileName).LastWriteTime;
            }

            if(mode == StreamMode.read && meta.FileExists) {
                meta.FileStream = File.OpenRead(meta.FileName);
            }

            if(mode == StreamMode.write) {
                meta.MaxAge = maxAge;
                // Create truncates an existing file, so no old bytes remain at the end.
                meta.FileStream = File.Create(meta.FileName);
            }

            return meta;
        }

        #region Permissions

        // Maps a cross-platform permission to its Android manifest string. Location means fine
        // location, and Contacts means write access only. Calendar and ReadCalendar are separate
        // entries, so callers that need both must pass both. Any value not listed returns null,
        // and CheckPermission skips it, so it counts as granted.
        string GetAndroidPermission(AppPermission permission) {
            switch(permission) {
                case AppPermission.Camera:
                    return Android.Manifest.Permission.Camera;
                case AppPermission.WriteStorage:
                    return Android.Manifest.Permission.WriteExternalStorage;
                case AppPermission.ReadStorage:
                    return Android.Manifest.Permission.ReadExternalStorage;
                case AppPermission.Location:
                    return Android.Manifest.Permission.AccessFineLocation;
                case AppPermission.Contacts:
                    return Android.Manifest.Permission.WriteContacts;
                case AppPermission.Calendar:
                    return Android.Manifest.Permission.WriteCalendar;
                case AppPermission.ReadCalendar:
                    return Android.Manifest.Permission.ReadCalendar;
            }
            return null;
        }

        // Builds the label used in the rationale toast. WriteCalendar and ReadCalendar share one
        // text, and permissions with no branch here fall through to the final return.
        string GetPermissionBez(string androidPermission) {
            if(androidPermission == Android.Manifest.Permission.WriteExternalStorage)
                return AppResourceTexts.permissionSpeicher;
            if(androidPermission == Android.Manifest.Permission.Camera)
                return AppResourceTexts.permissionKamera;
            if(androidPermission == Android.Manifest.Permission.AccessFineLocation)
                return AppResourceTexts.permissionStandort;
            if(androidPermission == Android.Manifest.Permission.WriteContacts)
                return AppResourceTexts.permissionContacts;
            if(androidPermission == Android.Manifest.Permission.WriteCalendar ||
                androidPermission == Android.Manifest.Permission.ReadCalendar)
                return AppResourceTexts.permissionCalendar;
            return "";
        }

        // Kept between calls and replaced only when a non-null callback is passed. A later request
        // made without a callback therefore still reports to the last callback that was given.
        PermissionCheckCallback permCallback;

        // Returns true only when every mapped permission is already granted. Otherwise each
        // missing permission goes one of two ways. Those for which Android wants a rationale shown
        // (typically after an earlier denial) get a toast when enableToast is set and are not
        // requested again. The rest are requested together in one system dialog. Example: Camera
        // is granted, but storage was denied before and needs a rationale; the result is a toast,
        // no dialog, and false.
        bool CheckPermission(AppPermission[] permissions, bool enableToast = true, PermissionCheckCallback pc = null) {
            if(pc != null) {
                permCallback = pc;
            }

            var missing = new List<string>();
            var ask = new List<string>();

            // A null array checks nothing and falls through to return true.
            if(permissions != null) {
                foreach(var p in permissions) {
                    var ap = GetAndroidPermission(p);
                    if(ap != null) {
                        if(ContextCompat.CheckSelfPermission(this, ap) != Android.Content.PM.Permission.Granted) {
                            missing.Add(ap);
                        }
                    }
                }
            }

            if(missing.Any()) {
                foreach(var m in missing) {
                    if(ActivityCompat.ShouldShowRequestPermissionRationale(this, m)) {
                        if(enableToast) {
                            // The toast is posted to the main thread because the delegates that
                            // call this method may run on other threads.
                            Device.BeginInvokeOnMainThread(() => {
                                Toast.MakeText(this, GetPermissionBez(m) + " " + AppResourceTexts.permissionInfo, ToastLength.Long).Show();
                            });
                        }
                    }
                    else {
                        ask.Add(m);
                    }
                }

                if(ask.Any()) {
                    // Uses request code 0; OnRequestPermissionsResult does not look at the code.
                    ActivityCompat.RequestPermissions(this, ask.ToArray(), 0);
                }

                // Returns false even when a dialog has just been opened. The user's answer arrives
                // later, only through permCallback.
                return false;
            }

            return true;
        }
        #endregion


        #region Fullscreen und Landscape
        // Runs instead of a restart because of ConfigurationChanges. The current width is
        // converted from pixels to dp; for example, 1080 px at density 2.625 gives about 411 dp.
        // The height is taken directly from ScreenHeightDp.
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) {
            base.OnConfigurationChanged(newConfig);
            if(!delay) {
                LayoutSettings.appContainerWidthCurrent = (this.Resources.DisplayMetrics.WidthPixels) / LayoutSettings.appDisplayDensity;
                LayoutSettings.appContainerHeightCurrent = newConfig.ScreenHeightDp;
            }
        }
        #endregion

        #region SingleInstance

        // Keeps the msgid extra (when above zero) as the last handled message, so a later cold
        // start with the same id does not open its URL again. If the database is not open yet, it
        // is opened first; the second argument is true when the file does not exist. The intent's
        // URL, or null when there is none, then goes to the app.
        protected override void OnNewIntent(Intent intent) {
            var msgId = intent.GetIntExtra("msgid", -1);
            if(msgId > 0) {
                if(!SqlDatabase.IsInitialized()) {
                    var dbfn = Path.Combine(global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.Personal), "sqlite.db");
                    SqlDatabase.openDatabase(dbfn, !File.Exists(dbfn));
                }
                SqlDatabase.setSetting<int>(0, userSetting.SettingType.letzteMitteilung, msgId);
            }

            if(mainApp != null) mainApp.loadContentFromUrl((intent.Data != null) ? intent.Data.ToString() : null);

            base.OnNewIntent(intent);
        }
        #endregion

        #region activity results

        // The values match the request codes 1 and 2 that the photo and camera launchers pass to
        // StartActivityForResult.
        enum ActivityResultCode {
            None = 0,
            ChoosePhoto = 1,
            TakePhoto = 2
        }

        // Set by the photo or camera launcher just before it starts the picker, and called from
        // OnActivityResult with the result.
        FotoLauncherCallback photoCallback;
        // Absolute path of the file the camera app writes to, set by the camera launcher before it
        // starts the capture.
        string cameraFile;

        // Enum.TryParse also accepts numeric strings that have no named member; for example, "5"
        // becomes (ActivityResultCode)5. Such codes, like those that fail to parse and become
        // None, reach the default branch and are handed to the base class. The two photo branches
        // never call the base class, even when the user cancels.
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) {
            ActivityResultCode resCode;
            if(!Enum.TryParse(requestCode.ToString(), out resCode))
                resCode = ActivityResultCode.None;

            switch(resCode) {
                case ActivityResultCode.TakePhoto:
                    if(resultCode == Result.Ok) {
                        if(photoCallback != null) {
                            var fi = new Java.IO.File(cameraFile);

                            // Rotates the picture according to its EXIF orientation so it is
                            // upright. A missing tag reads as 0 and falls to the default branch,
                            // which rotates by 0 degrees.
                            var mx = new Android.Graphics.Matrix();
                            ExifInterface exif = new ExifInterface(cameraFile);
                            var orientation = exif.GetAttributeInt(Android.Media.ExifInterface.TagOrientation, 0);
                            switch(orientation) {
                                case (int)Android.Media.Orientation.Rotate90:
                                    mx.PreRotate(90f);
                                    break;
                                case (int)Android.Media.Orientation.Rotate180:
                                    mx.PreRotate(180f);
                                    break;
                                case (int)Android.Media.Orientation.Rotate270:
                                    mx.PreRotate(270f);
                                    break;
                                default:
                                    mx.PreRotate((float)(0));
                                    break;
                            }

                            var ms = new MemoryStream();

                            var b = BitmapFactory.DecodeFile(cameraFile);
                            // Applies the rotation matrix to the whole decoded image, with
                            // filtering turned on.
                            var newbmp = Bitmap.CreateBitmap(b, 0, 0, b.Width, b.Height, mx, true);

                            // Scales the image to fit a 500-pixel box and keeps its aspect ratio.
                            // Example: 4000x3000 gives a ratio of 1.33, so the result is 500x375.
                            // A portrait 3000x4000 gives 0.75, so the result is 375x500. A square
                            // gives 500x500. Images smaller than the box are scaled up.
                            var newRatio = (double)newbmp.Width / (double)newbmp.Height;
                            var optimbmp = Bitmap.CreateScaledBitmap(newbmp, (int)(500 * ((newRatio >= 1) ? 1 : newRatio)), (int)(500 / ((newRatio <= 1) ? 1 : newRatio)), false);
                            optimbmp.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);

                            // Rewinds the stream so the callback reads the JPEG from its first
                            // byte.
                            ms.Seek(0, System.IO.SeekOrigin.Begin);

                            var fd = new FotoData();
                            // The name is the camera file's GUID-based .jpg name chosen by the
                            // camera launcher.
                            fd.FileName = fi.Name;
                            fd.msFileData = ms;

                            // The callback always receives an array with exactly one element.
                            photoCallback(new FotoData[] { fd });
                            GC.Collect();
                        }

                    }
                    break;
                case ActivityResultCode.ChoosePhoto:
                    if(resultCode == Result.Ok && data != null) {
                        // Turns the picked content URI into a MediaStore image id, looks up the
                        // file path and display name for that id, and then decodes and scales the
                        // file the same way as a camera photo, but without EXIF rotation. When no
                        // path is found it returns null, and the callback then gets an array
                        // holding one null.
                        System.Func<Android.Net.Uri, FotoData> LoadDataFromUri = (uri) => {

                            FotoData result = null;

                            String filePath = null;
                            String displayName = null;
                            int id = 0;

                            // First reads the id from the URI's own row, using the _id column if
                            // it exists and document_id otherwise.
                            using(var cursor = MediaStore.Images.Media.Query(ContentResolver, uri, null)) {
                                if(cursor != null && cursor.MoveToFirst()) {
                                    // Starts at -1 so the first lookup always runs; each later
                                    // lookup runs only if the one before found nothing.
                                    int columnIndex = -1;

                                    if(columnIndex == (-1)) {
                                        columnIndex = cursor.GetColumnIndex("_id");
                                    }

                                    if(columnIndex == (-1)) {
                                        columnIndex = cursor.GetColumnIndex("document_id");
                                    }

                                    if(columnIndex >= 0) {
                                        // The id is read from columnIndex, and only the part
                                        // after the last colon is kept, so "image:42" and "42"
                                        // both give 42; a value that is not a number gives 0.
                                        string[] id_array = cursor.GetString(columnIndex).Split(':');
                                        int.TryParse(id_array[id_array.Length - 1], out id);
                                    }
                                }
                            }

                            // Both queries select the image with the id found above. If neither
                            // query finds it, filePath stays null.
                            string[] projection = { MediaStore.Images.ImageColumns.Data, MediaStore.Images.ImageColumns.DisplayName };

                            using(var cursor = ContentResolver.Query(MediaStore.Images.Media.InternalContentUri, projection, MediaStore.Images.ImageColumns.Id + " = " + id, null, null)) {
                                if(cursor != null && cursor.MoveToFirst()) {
                                    filePath = cursor.GetString(cursor.GetColumnIndexOrThrow(MediaStore.Images.ImageColumns.Data));
                                    displayName = cursor.GetString(cursor.GetColumnIndexOrThrow(MediaStore.Images.ImageColumns.DisplayName));
                                }
                            }

                            // The external store is queried after the internal one, so if both
                            // contain a match, the external row wins.
                            using(var cursor = ContentResolver.Query(MediaStore.Images.Media.ExternalContentUri, projection, MediaStore.Images.ImageColumns.Id + " = " + id, null, null)) {
                                if(cursor != null && cursor.MoveToFirst()) {
                                    filePath = cursor.GetString(cursor.GetColumnIndexOrThrow(MediaStore.Images.ImageColumns.Data));
                                    displayName = cursor.GetString(cursor.GetColumnIndexOrThrow(MediaStore.Images.ImageColumns.DisplayName));
                                }
                            }

                            if(filePath != null) {
                                var ms = new MemoryStream();
                                var b = BitmapFactory.DecodeFile(filePath);
                                var ratio = (double)b.Width / (double)b.Height;
                                // Uses the same 500-pixel box as the camera branch; a 1200x1600
                                // image becomes 375x500.
                                var optimbmp = Bitmap.CreateScaledBitmap(b, (int)(500 * ((ratio >= 1) ? 1 : ratio)), (int)(500 / ((ratio <= 1) ? 1 : ratio)), false);
                                optimbmp.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
                                ms.Seek(0, System.IO.SeekOrigin.Begin);

                                result = new FotoData();
                                result.FileName = displayName;
                                result.msFileData = ms;
                            }
                            return result;
                        };

                        // Without a stored callback the result is discarded.
                        if(photoCallback != null) {
                            photoCallback(new FotoData[] { LoadDataFromUri(data.Data) });
                        }
                        // Returns here after handling; a cancelled pick or a missing data intent
                        // reaches the break instead. Neither path calls the base class.
                        return;
                    }
                    break;
                default:
                    base.OnActivityResult(requestCode, resultCode, data);
                    break;
            }
        }
        #endregion

        #region CreateApp
        // The order matters. The database is opened before any setting is read, every Gem2Go.App
        // delegate is assigned before the App is created, and the launch intent is routed last.
        protected override void OnCreate(Bundle bundle) {
            // An empty builder produces a VM policy with no checks turned on, which replaces any
            // earlier VM policy.
            StrictMode.SetVmPolicy(new StrictMode.VmPolicy.Builder().Build());

            base.OnCreate(bundle);

            var dbfn = Path.Combine(global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.Personal), "sqlite.db");
            // The second argument is true only when the database file does not exist yet.
            SqlDatabase.openDatabase(dbfn, !File.Exists(dbfn));
            kioskGnr = SqlDatabase.getSetting<int>(0, userSetting.SettingType.selectedKiosk, 0);
            // In kiosk mode the UI thread sleeps 7.5 seconds here, with delay set for the whole
            // pause.
            if(kioskGnr > 0) {
                delay = true;
                Thread.Sleep(7500);
                delay = false;
            }

            Microsoft.AppCenter.AppCenter.Start("APP_CENTER_APP_SECRET", typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));

            #region Settings
            ApplicationRunAs = AppRunAs.Android;

            int languageid = SqlDatabase.getSetting<int>(0, userSetting.SettingType.ui_language, -1);
            // The default of -1 marks the first run, because no language has been saved yet.
            if(languageid == -1) {
                // first run
                if(Java.Util.Locale.Default.GetDisplayLanguage(Java.Util.Locale.Default) == Java.Util.Locale.Italian.GetDisplayLanguage(Java.Util.Locale.Italian)) {
                    // Compares the device locale's language name, written in that language, with
                    // Italian's own name for itself. A match selects id 3; anything else selects
                    // id 1. The choice is saved, so later starts skip this block.
                    languageid = 3; //it
                    System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("it-IT");
                }
                else {
                    languageid = 1; //de
                    System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                }
                SaveLanguage(languageid);
            }
            // Applied on every start; it sets the resource texts, the thread culture and
            // CurrentLanguage.
            SetLanguage(languageid);

            Gem2GoHttpConnection.PkgAppName = AppResourceTexts.appTitle;
            Gem2GoHttpConnection.IfDevice = "Android";
            Gem2GoHttpConnection.AppPushHubId = Gem2GoHttpConnection.PushHub.SOLNOREN;
            Gem2GoHttpConnection.AppPushPlatform = Gem2GoHttpConnection.PushPlatform.FCM;

            // Sizes are in dp (pixels divided by density). If the device is wider than it is tall,
            // width and height are swapped, so appContainerWidth is always the shorter side.
            // Example: 2400x1080 px at density 2.5 gives 960x432 dp, which becomes 432x960.
            LayoutSettings.appDisplayDensity = (this).Resources.DisplayMetrics.Density;
            LayoutSettings.appContainerWidth = (this).Resources.DisplayMetrics.WidthPixels / LayoutSettings.appDisplayDensity;
            LayoutSettings.appContainerHeight = (this).Resources.DisplayMetrics.HeightPixels / LayoutSettings.appDisplayDensity;
            if(LayoutSettings.appContainerWidth > LayoutSettings.appContainerHeight) {
                LayoutSettings.appContainerWidth = (this).Resources.DisplayMetrics.HeightPixels / LayoutSettings.appDisplayDensity;
                LayoutSettings.appContainerHeight = (this).Resources.DisplayMetrics.WidthPixels / LayoutSettings.appDisplayDensity;

                // The current size follows the landscape values only when the device is actually
                // in landscape, for example 960x432 in the case above.
                if((this).Resources.Configuration != null && (this).Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape) {
                    LayoutSettings.appContainerWidthCurrent = (this).Resources.DisplayMetrics.WidthPixels / LayoutSettings.appDisplayDensity;
                    LayoutSettings.appContainerHeightCurrent = (this).Resources.DisplayMetrics.HeightPixels / LayoutSettings.appDisplayDensity;
                }
            }

            // The default used when nothing is stored is 0.875 in kiosk mode and 1 otherwise.
            LayoutSettings.fontSkaleFaktor = SqlDatabase.getSetting<double>(0, userSetting.SettingType.fontSkale, kioskGnr > 0 ? 0.875 : 1);

            // A stored theme of 0 means "follow the system": night mode gives 2 and day mode gives
            // 1.
            var theme = SqlDatabase.getSetting<int>(0, userSetting.SettingType.Theme, 0);
            if((int)Build.VERSION.SdkInt >= 8)
                if(theme == 0) {
                    theme = (Android.App.Application.Context.Resources.Configuration.UiMode & Android.Content.Res.UiMode.NightMask) == Android.Content.Res.UiMode.NightYes ? 2 : 1;
                }

            Xplat.Init(this);
            ThemeColor.Instance.ChangeMode((ThemeColor.ThemeMode)theme, true, false);

            GetSystemService(Android.Content.Context.TelephonyService);

            // The cache folder must exist before CacheFile can create files in it.
            if(!Directory.Exists(Path.Combine(global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.ApplicationData), "cache")))
                Directory.CreateDirectory(Path.Combine(global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.ApplicationData), "cache"));

            gem2go.data.FileInfo.NativeFile = new NativeFileDelegate(CacheFile);
            
            #endregion

            #region try to get google play communication version
            // A failure anywhere in this block, including Firebase initialisation, is ignored, and
            // the remaining values keep their defaults.
            try {
                gem2go.data.Gem2GoHttpConnection.isPlayServiceAvailable = IsPlayServicesAvailable();
                gem2go.data.Gem2GoHttpConnection.manufactor = Android.OS.Build.Manufacturer;

                int iApiLevel = int.MinValue;
                if(int.TryParse(Android.OS.Build.VERSION.SdkInt.ToString(), out iApiLevel))
                    gem2go.data.Gem2GoHttpConnection.AndroidApi = iApiLevel;
                FirebaseApp.InitializeApp(this);
            }
            catch(Exception ex) {
            }
            #endregion

            #region get App-ID or Device ID

            // If an id is already stored, it is used as is. Only when it is empty does the code
            // ask Firebase for a token.
            try {
                gem2go.data.Gem2GoHttpConnection.AppDeviceId = SqlDatabase.getSetting<string>(0, userSetting.SettingType.Gem2GoAppDeviceID, null);
                if(String.IsNullOrEmpty(gem2go.data.Gem2GoHttpConnection.AppDeviceId)) {
                    if(FirebaseInstanceId.Instance != null) {
                        try {
                            // The continuation runs later on a pool thread and OnCreate does not
                            // wait for it, so AppDeviceId can still be empty when the app first
                            // loads content.
                            FirebaseInstanceId.Instance.GetInstanceId().AsAsync<IInstanceIdResult>().ContinueWith(i => {
                                if(i.Result != null) {
                                    var newToken = i.Result.Token;
                                    // A token that differs from the current value sets the
                                    // "updated" flag; the token itself is stored only if no id has
                                    // been set in the meantime.
                                    if(gem2go.data.Gem2GoHttpConnection.AppDeviceId != newToken)
                                        SqlDatabase.setSetting<bool>(0, userSetting.SettingType.Gem2GoAppDeviceIDUpdated, true);
                                    if(!String.IsNullOrEmpty(newToken) && String.IsNullOrEmpty(gem2go.data.Gem2GoHttpConnection.AppDeviceId)) {
                                        gem2go.data.Gem2GoHttpConnection.AppDeviceId = newToken;
                                        SqlDatabase.setSetting<string>(0, userSetting.SettingType.Gem2GoAppDeviceID, newToken);
                                    }
                                }
                            });
                        }
                        catch(Exception ex) { }
                    }
                }

                // Falls back to Build.Serial when ANDROID_ID is empty. If both are empty,
                // AppUniqueDeviceId is left unchanged.
                var devId = global::Android.Provider.Settings.Secure.GetString(this.ApplicationContext.ContentResolver, Settings.Secure.AndroidId);
                if(String.IsNullOrEmpty(devId))
                    devId = global::Android.OS.Build.Serial;

                if(!String.IsNullOrEmpty(devId))
                    gem2go.data.Gem2GoHttpConnection.AppUniqueDeviceId = devId;
            }
            catch(Exception ex) { }

            #endregion

            #region Notification Channels
            // Channels exist only from API 26 (O). This channel uses the same id as
            // FBMessagingService and maximum importance.
            if(BuildVersionCodes.O <= Android.OS.Build.VERSION.SdkInt) {
                var mNotificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
                var mChannel = new NotificationChannel(FBMessagingService.channelId, AppResourceTexts.appTitle, NotificationImportance.Max);
                mNotificationManager.CreateNotificationChannel(mChannel);
            }
            #endregion

            // Used by the GPS delegates and by the checks for whether GPS is enabled.
            locationManager = (LocationManager)GetSystemService(Context.LocationService);

            #region Grant Permissions
            Gem2Go.App.CheckPermission = (permissions, enableToast, pc) => CheckPermission(permissions, enableToast, pc);
            // Needs both storage permissions. Without them nothing starts and cb is not stored.
            // The chooser uses request code 1, which OnActivityResult handles as ChoosePhoto.
            GetFotoLauncher = (allowMultiSelect, cb) => {
                if(CheckPermission(new AppPermission[] { AppPermission.WriteStorage, AppPermission.ReadStorage }, true)) {
                    photoCallback = cb;
                    var intent = new Intent();
                    intent.SetType("image/*");
                    intent.PutExtra(Intent.ExtraLocalOnly, true);
                    intent.SetAction(Intent.ActionGetContent);
                    StartActivityForResult(Intent.CreateChooser(intent, "Select Picture"), 1);
                }
            };

            // Creates a new GUID-named .jpg path in the app's external pictures folder and shares
            // it with the camera app through the FileProvider authority "<package>.fileprovider".
            // The capture starts with request code 2 only if some app can handle it. cameraFile
            // keeps the path as a plain string, so it is still valid after the using blocks
            // dispose the Java wrappers.
            GetCameraLauncher = (cb) => {
                if(CheckPermission(new AppPermission[] { AppPermission.WriteStorage, AppPermission.ReadStorage, AppPermission.Camera }, true)) {
                    photoCallback = cb;

                    using(var imageDir = new Java.IO.File(ApplicationContext.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures).AbsolutePath)) {
                        if(!imageDir.Exists()) {
                            imageDir.Mkdirs();
                        }

                        using(var photoFile = new Java.IO.File(imageDir.Path + Java.IO.File.Separator + Guid.NewGuid().ToString() + ".jpg")) 
                        using(var photoUri = FileProvider.GetUriForFile(this, this.PackageName + ".fileprovider", photoFile)) {
                        
                            var intent = new Intent(MediaStore.ActionImageCapture);

                            if(intent.ResolveActivity(PackageManager) != null) {
                                cameraFile = photoFile.AbsolutePath;
                                intent.PutExtra(MediaStore.ExtraOutput, photoUri);
                                StartActivityForResult(intent, 2);
                            }
                        }
                    }
                }
            };
            #endregion

            // FullUser lets the user's rotation setting decide. Otherwise the app goes back to
            // sensor portrait, matching the activity attribute.
            SetScreenOrientation = allowLandscape => {
                RequestedOrientation = allowLandscape ? Android.Content.PM.ScreenOrientation.FullUser : Android.Content.PM.ScreenOrientation.SensorPortrait;
            };

            #region Location
            // With true, returns the fix from the polling loop, which is null if the loop is not
            // running. With false, returns the passive provider's last location without an
            // accuracy value, or null if there is none or location permission is missing. That
            // check shows no toast.
            GetGpsLocation = (UseGPS) => {
                if(UseGPS)
                    return location;
                else {
                    if(CheckPermission(new AppPermission[] { AppPermission.Location }, false)) {
                        var loc = locationManager.GetLastKnownLocation("passive");
                        if(loc == null) return null;
                        return new GpsLocation() {
                            lat = loc.Latitude,
                            lng = loc.Longitude
                        };
                    }
                }
                return null;
            };


            AddGpsListener = () => {
                GpsListenerCnt++;
                // The count goes up before the permission check. A call made while permission is
                // missing still counts and must be matched by RemoveGpsListener.
                if(!gpsLoopRunning && GpsListenerCnt > 0) {
                    if(CheckPermission(new AppPermission[] { AppPermission.Location })) {
                        // Only a listener added while no loop runs starts the polling loop; the
                        // loop ends when the count falls back to zero, and further adds only raise
                        // the count.
                        gpsLoopRunning = true;
                        // Runs the async loop on a worker thread. StartNew returns as soon as the
                        // loop reaches its first await.
                        Task.Factory.StartNew(async () => {
                            // Updates are requested into this PendingIntent, but fixes are read
                            // through GetLastKnownLocation, not from the intent.
                            var pendingIntent = PendingIntent.GetActivity(this, 0, new Intent(), PendingIntentFlags.UpdateCurrent);
                            while(GpsListenerCnt != 0) {
                                // Asks again on every pass, with a minimum interval of 5000 ms and
                                // a minimum distance of 1 m.
                                locationManager.RequestLocationUpdates("gps", 5000, 1, pendingIntent);
                                GpsAccurracy acc;

                                // Uses the GPS provider when it is enabled and the passive
                                // provider otherwise. If no location is found, the passive
                                // provider is tried again and the accuracy is marked poor.
                                var loc = locationManager.GetLastKnownLocation(locationManager.IsProviderEnabled("gps") ? "gps" : "passive");
                                if(loc == null) {
                                    loc = locationManager.GetLastKnownLocation("passive");
                                    acc = GpsAccurracy.gpsSchlecht;
                                }
                                else {
                                    // Accuracy is in metres. A negative value means unknown; above
                                    // 80 is average; above 20 up to 80 is good; 20 or less is very
                                    // good. Example: 35 gives gpsGut, exactly 80 still gives
                                    // gpsGut, and 15 gives gpsSehrGut.
                                    if(loc.Accuracy < 0)
                                        acc = GpsAccurracy.gpsUnbestimmt;
                                    else if(loc.Accuracy > 80)
                                        acc = GpsAccurracy.gpsDurchschnitt;
                                    else if(loc.Accuracy > 20)
                                        acc = GpsAccurracy.gpsGut;
                                    else
                                        acc = GpsAccurracy.gpsSehrGut;
                                }

                                location = (loc == null) ? null : new GpsLocation() {
                                    lat = loc.Latitude,
                                    lng = loc.Longitude,
                                    accuracy = acc
                                };

                                // The count is checked only between these 5-second waits, so after
                                // the last listener is removed the loop can run one more pass.
                                await Task.Delay(TimeSpan.FromSeconds(5));
                            }
                            // Clearing the flag after the updates are removed lets the next
                            // AddGpsListener start a new loop.
                            locationManager.RemoveUpdates(pendingIntent);
                            gpsLoopRunning = false;
                        });
                    }
                }
            };

            // Only lowers the count; the loop notices it the next time it checks.
            RemoveGpsListener = () => {
                GpsListenerCnt--;
            };
            #endregion

            #region Change Language
            // SetLanguage treats every id other than 3 as German for texts and culture.
            // CurrentLanguage is then set to lg itself, and the id is saved.
            ChangeLanguage = (lg) => {
                SetLanguage((int)lg);
                CurrentLanguage = lg;
                SaveLanguage((int)lg);
            };
            #endregion

            #region UI
            // Builds the dialog on the UI thread. An Android alert has three button slots
            // (neutral, negative and positive), and each slot takes only the first matching flag
            // in the order checked below. Example: Yes|No shows No and Yes; OK|Cancel shows Cancel
            // and OK; Yes|OK shows only Yes. Every callback receives the builder as its sender.
            GetMessageBoxDialog = (Title, Text, Buttons, callback) => {
                RunOnUiThread(() => {
                    AndroidX.AppCompat.App.AlertDialog.Builder adb = new AndroidX.AppCompat.App.AlertDialog.Builder((Android.Content.Context)this);

                    if(!String.IsNullOrEmpty(Title))
                        adb.SetTitle(Title);
                    if(!String.IsNullOrEmpty(Text))
                        adb.SetMessage(Text);

                    // Order for the neutral slot: Cancel, then Oeffnen, then Retry, then Facebook.
                    if((Buttons & MessageBoxButtons.Cancel) == MessageBoxButtons.Cancel) {
                        adb.SetNeutralButton(AppResourceTexts.btnCancel, (object sender, DialogClickEventArgs e) => {
                            if(callback != null)
                                callback(adb, new MessageBoxResult() {
                                    ButtonClicked = MessageBoxButtons.Cancel
                                });
                        });
                    }
                    else if((Buttons & MessageBoxButtons.Oeffnen) == MessageBoxButtons.Oeffnen) {
                        adb.SetNeutralButton(AppResourceTexts.btnOeffnen, (object sender, DialogClickEventArgs e) => {
                            if(callback != null)
                                callback(adb, new MessageBoxResult() {
                                    ButtonClicked = MessageBoxButtons.Oeffnen
                                });
                        });
                    }
                    else if((Buttons & MessageBoxButtons.Retry) == MessageBoxButtons.Retry) {
                        adb.SetNeutralButton(AppResourceTexts.btnRetry, (object sender, DialogClickEventArgs e) => {
                            if(callback != null)
                                callback(adb, new MessageBoxResult() {
                                    ButtonClicked = MessageBoxButtons.Retry
                                });
                        });
                    }
                    else if((Buttons & MessageBoxButtons.Facebook) == MessageBoxButtons.Facebook) {
                        adb.SetNeutralButton(AppResourceTexts.btnFacebook, (object sender, DialogClickEventArgs e) => {
                            if(callback != null)
                                callback(adb, new MessageBoxResult() {
                                    ButtonClicked = MessageBoxButtons.Facebook
                                });
                        });
                    }

                    // Order for the negative slot: No, then Save, which is labelled with the
                    // download text.
                    if((Buttons & MessageBoxButtons.No) == MessageBoxButtons.No) {
                        adb.SetNegativeButton(AppResourceTexts.btnNo, (object sender, DialogClickEventArgs e) => {
                            if(callback != null)
                                callback(adb, new MessageBoxResult() {
                                    ButtonClicked = MessageBoxButtons.No
                                });
                        });
                    }
                    else if((Buttons & MessageBoxButtons.Save) == MessageBoxButtons.Save) {
                        adb.SetNegativeButton(AppResourceTexts.btnDownload, (object sender, DialogClickEventArgs e) => {
                            if(callback != null)
                                callback(adb, new MessageBoxResult() {
                                    ButtonClicked = MessageBoxButtons.Save
                                });
                        });
                    }

                    // Order for the positive slot: Yes, then OK, then Nein, which is labelled with
                    // the No text.
                    if((Buttons & MessageBoxButtons.Yes) == MessageBoxButtons.Yes) {
                        adb.SetPositiveButton(AppResourceTexts.btnYes, (object sender, DialogClickEventArgs e) => {
                            if(callback != null)
                                callback(adb, new MessageBoxResult() {
                                    ButtonClicked = MessageBoxButtons.Yes
                                });
                        });
                    }
                    else if((Buttons & MessageBoxButtons.OK) == MessageBoxButtons.OK) {
                        adb.SetPositiveButton(AppResourceTexts.btnOk, (object sender, DialogClickEventArgs e) => {
                            if(callback != null)
                                callback(adb, new MessageBoxResult() {
                                    ButtonClicked = MessageBoxButtons.OK
                                });
                        });
                    }
                    else if((Buttons & MessageBoxButtons.Nein) == MessageBoxButtons.Nein) {
                        adb.SetPositiveButton(AppResourceTexts.btnNo, (object sender, DialogClickEventArgs e) => {
                            if(callback != null)
                                callback(adb, new MessageBoxResult() {
                                    ButtonClicked = MessageBoxButtons.Nein
                                });
                        });

                    }
                    // No dialog is shown while the activity is finishing, so the callback never
                    // fires in that case.
                    if(!IsFinishing)
                        adb.Show();
                });
            };

            // ACTION_DIAL opens the dialer with the number filled in but does not place the call.
            // If the dialer cannot start, an error dialog shows the exception message.
            GetPhoneDialer = (phoneNumber, callToName) => {
                try {
                    Android.Net.Uri number = Android.Net.Uri.Parse("tel:" + phoneNumber);
                    Intent dial = new Intent(Intent.ActionDial, number);
                    StartActivity(dial);
                }
                catch(System.Exception ex) {
                    GetMessageBoxDialog(AppResourceTexts.dlgTitleError, string.Format(AppResourceTexts.dlgErrCouldNotStartDialer, ex.Message), MessageBoxButtons.OK, null);
                }
            };

            // Builds a single batch. Its first row inserts a raw contact with no account, and
            // every later row sets raw_contact_id by back-reference to that first result (index
            // 0), so all rows belong to the new contact. The name row is always added; the other
            // rows are added only for fields that have values. The data columns follow the
            // ContactsContract layout: given name is data2, family name data3, prefix data4 and
            // suffix data6.
            GetContactManager = (cd) => {
                if(CheckPermission(new AppPermission[] { AppPermission.Contacts })) {
                    var ops = new List<Android.Content.ContentProviderOperation>();

                    var op = Android.Content.ContentProviderOperation.NewInsert(Android.Provider.ContactsContract.RawContacts.ContentUri);
                    op.WithValue("account_type", null);
                    op.WithValue("account_name", null);
                    ops.Add(op.Build());

                    op = Android.Content.ContentProviderOperation.NewInsert(Android.Provider.ContactsContract.Data.ContentUri);
                    op.WithValueBackReference("raw_contact_id", 0);
                    op.WithValue("mimetype", "vnd.android.cursor.item/name");
                    if(!String.IsNullOrEmpty(cd.Nachname)) op.WithValue("data3", cd.Nachname);
                    if(!String.IsNullOrEmpty(cd.Vorname)) op.WithValue("data2", cd.Vorname);
                    if(!String.IsNullOrEmpty(cd.TitelVorangestellt)) op.WithValue("data4", cd.TitelVorangestellt);
                    if(!String.IsNullOrEmpty(cd.TitelNachgestellt)) op.WithValue("data6", cd.TitelNachgestellt);
                    ops.Add(op.Build());

                    // The address row is added only if street, postcode or city is set; a house
                    // number on its own is not enough.
                    if(!String.IsNullOrEmpty(cd.Strasse) || !String.IsNullOrEmpty(cd.Plz) || !String.IsNullOrEmpty(cd.Ort)) {
                        op = Android.Content.ContentProviderOperation.NewInsert(Android.Provider.ContactsContract.Data.ContentUri);
                        op.WithValueBackReference("raw_contact_id", 0);
                        op.WithValue("mimetype", "vnd.android.cursor.item/postal-address_v2");
                        // The house number is appended after a space; for example, street "A" with
                        // number "5" gives "A 5".
                        if(!String.IsNullOrEmpty(cd.Strasse)) op.WithValue("data4", $"{cd.Strasse}{(!String.IsNullOrEmpty(cd.Hausnummer) ? (" " + cd.Hausnummer) : "")}");
                        op.WithValue("data2", 0);
                        if(!String.IsNullOrEmpty(cd.Plz)) op.WithValue("data9", cd.Plz);
                        if(!String.IsNullOrEmpty(cd.Ort)) op.WithValue("data7", cd.Ort);
                        ops.Add(op.Build());
                    }

                    if(!String.IsNullOrEmpty(cd.Telefon1)) {
                        op = Android.Content.ContentProviderOperation.NewInsert(Android.Provider.ContactsContract.Data.ContentUri);
                        op.WithValueBackReference("raw_contact_id", 0);
                        op.WithValue("mimetype", "vnd.android.cursor.item/phone_v2");
                        op.WithValue("data1", cd.Telefon1);
                        // Type 0 is the custom type, so data3 holds the label shown with the
                        // number.
                        op.WithValue("data2", 0);
                        op.WithValue("data3", "Telefon");
                        ops.Add(op.Build());
                    }

                    if(!String.IsNullOrEmpty(cd.Mobile)) {
                        op = Android.Content.ContentProviderOperation.NewInsert(Android.Provider.ContactsContract.Data.ContentUri);
                        op.WithValueBackReference("raw_contact_id", 0);
                        op.WithValue("mimetype", "vnd.android.cursor.item/phone_v2");
                        op.WithValue("data1", cd.Mobile);
                        op.WithValue("data2", 0);
                        op.WithValue("data3", "Mobil");
                        ops.Add(op.Build());
                    }

                    if(!String.IsNullOrEmpty(cd.EMail)) {
                        op = Android.Content.ContentProviderOperation.NewInsert(Android.Provider.ContactsContract.Data.ContentUri);
                        op.WithValueBackReference("raw_contact_id", 0);
                        op.WithValue("mimetype", "vnd.android.cursor.item/email_v2");
                        op.WithValue("data1", cd.EMail);
                        op.WithValue("data2", 0);
                        op.WithValue("data3", "E-Mail");
                        ops.Add(op.Build());
                    }

                    if(!String.IsNullOrEmpty(cd.Web)) {
                        op = Android.Content.ContentProviderOperation.NewInsert(Android.Provider.ContactsContract.Data.ContentUri);
                        op.WithValueBackReference("raw_contact_id", 0);
                        op.WithValue("mimetype", "vnd.android.cursor.item/website");
                        op.WithValue("data1", cd.Web);
                        op.WithValue("data2", 0);
                        op.WithValue("data3", "Website");
                        ops.Add(op.Build());
                    }

                    // The result toast appears only when the contacts permission was already
                    // granted; otherwise the permission flow runs and nothing is saved.
                    try {
                        this.ContentResolver.ApplyBatch(Android.Provider.ContactsContract.Authority, ops);
                        Toast.MakeText(this.ApplicationContext, AppResourceTexts.statusContactSaveOk, ToastLength.Short).Show();
                    }
                    catch(System.Exception ex) {
                        Toast.MakeText(this.ApplicationContext, string.Format(AppResourceTexts.statusContactSaveErr, ex.Message), ToastLength.Long).Show();
                    }
                }
            };

            // For each date, the start and end are converted to milliseconds since 1970. An event
            // with the same start, end and title is updated; otherwise a new event is inserted,
            // with an optional reminder. The first failure stops the loop. A single toast then
            // reports the error together with the counts of new and updated events.
            GetCalendarManager = (cal) => {
                if(CheckPermission(new AppPermission[] { AppPermission.Calendar, AppPermission.ReadCalendar })) {
                    string Error = null;
                    int newCount = 0;
                    int updatedCount = 0;

                    foreach(var d in cal.Daten) {
                        try {
                            var eventID = 0L;
                            // Calendar id 1 is used only when no visible calendar is found.
                            var cal_id = 1L;
                            long dtstart, dtend;
                            // Timed events are converted to UTC first. All-day events take dtVon
                            // without conversion, and their end equals their start; for example,
                            // 1970-01-02 00:00 gives 86,400,000 for both.
                            if(!d.isGanztaegig) {
                                dtstart = (long)d.dtVon.ToUniversalTime().Subtract(new System.DateTime(1970, 1, 1)).TotalMilliseconds;
                                dtend = (long)d.dtBis.ToUniversalTime().Subtract(new System.DateTime(1970, 1, 1)).TotalMilliseconds;
                            }
                            else {
                                dtstart = dtend = (long)d.dtVon.Subtract(new System.DateTime(1970, 1, 1)).TotalMilliseconds;
                            }

                            // The times are put into the query text, and the title is passed as a
                            // selection argument.
                            var cursor = this.ContentResolver.Query(Android.Provider.CalendarContract.Events.ContentUri, new string[] { "_id" }, $"dtstart = {dtstart} AND dtend = {dtend} AND title = ?", new [] { cal.Titel }, null);
                            if(cursor != null && cursor.Count > 0) {
                                cursor.MoveToFirst();
                                eventID = cursor.GetLong(0);
                            }

                            // Uses the stored preferred calendar if it is visible, otherwise the
                            // visible calendar with the lowest _id. Example: visible ids 3, 5 and
                            // 9 with preferred 5 give 5; with preferred 7 they give 3.
                            var preferredCalendar = SqlDatabase.getSetting<long>(0, userSetting.SettingType.CalendarId, 0L);
                            var cursor1 = this.ContentResolver.Query(Android.Provider.CalendarContract.Calendars.ContentUri, new string[] { "_id", "calendar_displayName" }, "visible = 1", null, "_id ASC");
                            if(cursor1 != null && cursor1.Count > 0) {
                                cursor1.MoveToFirst();
                                cal_id = cursor1.GetLong(0);

                                do {
                                    if(cursor1.GetLong(0) == preferredCalendar) {
                                        cal_id = preferredCalendar;
                                        break;
                                    }
                                } while(cursor1.MoveToNext());
                            }

                            var values = new ContentValues();
                            values.Put("calendar_id", cal_id);
                            values.Put("title", cal.Titel);
                            values.Put("allDay", d.isGanztaegig ? 1 : 0);
                            values.Put("dtstart", dtstart);
                            values.Put("dtend", dtend);

                            if(!String.IsNullOrEmpty(cal.Beschreibung))
                                values.Put("description", cal.Beschreibung);

                            if(!String.IsNullOrEmpty(cal.Ort))
                                values.Put("eventLocation", cal.Ort);

                            values.Put("hasAlarm", 1);

                            values.Put("eventTimezone", TimeZoneInfo.Local.Id);

                            if(eventID > 0) {
                                // If the update changes no rows, an exception is thrown, which
                                // ends the loop with an error message.
                                if(this.ContentResolver.Update(Android.Net.Uri.Parse("content://com.android.calendar/events"), values, $"_id = {eventID}", null) == 0) {
                                    throw new Exception("Entry not updated!");
                                }
                                updatedCount++;
                            }
                            else {
                                var uri = this.ContentResolver.Insert(Android.Net.Uri.Parse("content://com.android.calendar/events"), values);
                                // The last segment of the returned URI is the new event's row id,
                                // and the reminder uses it as event_id.
                                if(int.Parse(uri.LastPathSegment) <= 0) {
                                    throw new Exception("Entry not saved!");
                                }

                                // int.MinValue and int.MaxValue both mean "no reminder". Minutes
                                // are stored negated, so a RemindTimeMinutes of -30 becomes an
                                // alert (method 1) 30 minutes before the event.
                                if(cal.RemindTimeMinutes > int.MinValue && cal.RemindTimeMinutes < int.MaxValue) {
                                    values = new ContentValues();
                                    values.Put("event_id", uri.LastPathSegment);
                                    values.Put("method", 1);
                                    values.Put("minutes", -cal.RemindTimeMinutes);
                                    if(int.Parse(this.ContentResolver.Insert(Android.Net.Uri.Parse("content://com.android.calendar/reminders"), values).LastPathSegment) <= 0) {
                                        throw new Exception("Entry (Reminder) not saved!");
                                    }
                                }
                                newCount++;
                            }
                        }
                        catch(System.Exception ex) {
                            // Entries saved before the failure stay saved and are still counted in
                            // the message.
                            Error = ex.Message;
                            break;
                        }
                    }

                    // Each part goes on its own line: the error first, then new events, then
                    // updated events. Example: 3 new and 1 updated give the plural "saved" text
                    // with 3, a line break, and the singular "updated" text. An error makes the
                    // toast long.
                    var Templ = new System.Text.StringBuilder();
                    if(Error != null)
                        Templ.AppendFormat(AppResourceTexts.statusEventSaveErr, Error);
                    if(newCount > 0) {
                        if(Templ.Length > 0) Templ.AppendLine();
                        if(newCount > 1)
                            Templ.AppendFormat(AppResourceTexts.statusEventsSaveOk, newCount);
                        else
                            Templ.Append(AppResourceTexts.statusEventSaveOk);
                    }
                    if(updatedCount > 0) {
                        if(Templ.Length > 0) Templ.AppendLine();
                        if(updatedCount > 1)
                            Templ.AppendFormat(AppResourceTexts.statusEventsUpdateOk, updatedCount);
                        else
                            Templ.Append(AppResourceTexts.statusEventUpdateOk);
                    }
                    Toast.MakeText(this.ApplicationContext, Templ.ToString(), (Error != null) ? ToastLength.Long : ToastLength.Short).Show();
                }
            };

            // A VIEW intent lets Android choose the app based on the URI's scheme.
            GetUriLauncher = (Uri) => {
                var uri = Android.Net.Uri.Parse(Uri);
                var intent = new Intent(Intent.ActionView, uri);
                this.StartActivity(intent);
            };

            // SENDTO with a mailto URI limits the choice to apps that handle email.
            GetEmailLaucher = (emailAdr) => {
                var intent = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("mailto:" + emailAdr));
                this.StartActivity(intent);
            };
            #endregion

            #region Redirect
            // Creates a new FBMessagingService object and uses it only to post a local
            // notification.
            SendLocalNotificaton = (message, link) => {
                var cnt = new FBMessagingService();
                cnt.SendNotification( message, link);
            };
            DirektRedirect = (link) => {
                mainApp.loadContentFromUrl(link);
            };

            // Opens the location settings only while the GPS provider is off.
            OpenAppSettings = () => {
                if(!locationManager.IsProviderEnabled("gps")) {
                    this.StartActivity(new Intent(Android.Provider.Settings.ActionLocationSourceSettings));
                }
            };

            // Only a Yes answer opens the settings; every other button does nothing.
            GetMessageBoxButtonCallback = (sender, e) => {
                if(e.ButtonClicked == MessageBoxButtons.Yes) {
                    OpenAppSettings();
                }
            };

            // If GPS is off, asks Yes/No whether to open the settings. If GPS is on, shows an
            // OK-only note, whose button never triggers the settings.
            SendPopupMessage = () => {
                if(!locationManager.IsProviderEnabled("gps")) {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                        GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.dlgErrEnableGps, MessageBoxButtons.Yes | MessageBoxButtons.No, GetMessageBoxButtonCallback);
                    });
                }
                else {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                        GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, AppResourceTexts.dlgCautionGPSnotFound, MessageBoxButtons.OK, GetMessageBoxButtonCallback);
                    });
                }
            };
            #endregion

            #region Helfer-Funktions
            Gem2Go.App.IsConnectedFast = () => IsConnectedFast(this);

            // Maps each visible calendar's _id to its display name. _id is the calendar table's
            // key, so Add never sees a duplicate. Returns an empty dictionary when no calendar is
            // visible.
            GetUserCalender = () => {
                var list = new Dictionary<string, string>();
                var cursor = this.ContentResolver.Query(Android.Provider.CalendarContract.Calendars.ContentUri, new string[] { "_id", "calendar_displayName" }, "visible = 1", null, "_id ASC");
                if(cursor != null && cursor.Count > 0) {
                    cursor.MoveToFirst();
                    do {
                        var calID = cursor.GetString(0);
                        var calName = cursor.GetString(1);
                        list.Add(calID, calName);
                    } while(cursor.MoveToNext());
                }
                return list;
            };

            // Does nothing while a scanner is already running. Otherwise it needs location
            // permission and reuses the static scanner, creating it only the first time.
            AddBeaconListener = () => {
                if(beaconScanner == null || !beaconScanner.isRunning) {
                    if(CheckPermission(new AppPermission[] { AppPermission.Location })) {
                        if(beaconScanner == null) beaconScanner = new BeaconScanner(this);
                        beaconScanner.StartScanning();
                    }
                }
            };
            // Stops scanning but keeps the object, so the next Add starts the same scanner again.
            RemoveBeaconListener = () => {
                if(beaconScanner != null)
                    beaconScanner.StopScanning();
            };
            // Returns an empty dictionary when no scanner has ever been created.
            GetBeacons = () => {
                return (beaconScanner == null) ? new Dictionary<string, gem2go.data.Beacon>() : beaconScanner.GetBeaconList();
            };
            // Hides the soft keyboard for the focused view; if no view has focus, nothing happens.
            CloseKeyboard = () => {
                Android.Views.InputMethods.InputMethodManager iinm = (Android.Views.InputMethods.InputMethodManager)this.GetSystemService(Context.InputMethodService);
                var view = this.CurrentFocus;
                if(view != null) {
                    iinm.HideSoftInputFromWindow(view.WindowToken, 0);
                }
            };
            // Tries the store app through a market: URI. If no app handles that scheme, it falls
            // back to the store's web page.
            RateApp = () => {
                try {
                    var ri = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + this.PackageName));
                    ri.AddFlags(ActivityFlags.NoHistory | ActivityFlags.MultipleTask | ActivityFlags.NewDocument);
                    StartActivity(ri); 
                }
                catch(ActivityNotFoundException ex) {
                    StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=" + this.PackageName)));
                }
            };

            // On API 26 and later, the app's channel must exist and must not be set to importance
            // None. On API 19 and later, the app-wide notification switch decides. Older versions
            // and any exception return true.
            IsPushEnabled = () => {
                try {
                    if(BuildVersionCodes.O <= Android.OS.Build.VERSION.SdkInt) {
                        var channel = ((NotificationManager)GetSystemService(Context.NotificationService)).GetNotificationChannel(FBMessagingService.channelId);
                        return channel != null && channel.Importance != NotificationImportance.None;
                    }

                    if(BuildVersionCodes.Kitkat <= Android.OS.Build.VERSION.SdkInt) {
                        return NotificationManagerCompat.From(this).AreNotificationsEnabled();
                    }
                }
                catch(Exception ex) {
                }
                return true;
            };
            // A duration scale of 0 means the user has turned animations off. A missing setting
            // reads as 1, and any exception also counts as enabled.
            IsAnimationEnabled = () => {
                try {
                    var x = Android.Provider.Settings.Global.GetFloat(ContentResolver, Android.Provider.Settings.Global.AnimatorDurationScale, 1F);
                    return x > 0;
                }
                catch(Exception ex) {
                    return true;
                }
            };
            // Failures, such as no settings screen being available, are ignored.
            RedirectToBatteryOptimization = () => {
                try {
                    this.StartActivity(new Intent(Android.Provider.Settings.ActionIgnoreBatteryOptimizationSettings));
                }
                catch(Exception ex) {
                }
            };
            SDKVersion = () => (int)Build.VERSION.SdkInt;
            #endregion

            // Measures the text with a typeface from the app assets; a missing name selects the
            // OpenSans file. A size of 0 or less keeps the Paint default size. Five pixels are
            // added to the measured width; for example, 120.7 becomes 120 and then 125.
            CalculateTextWidth = (text, size, fontName) => {
                Android.Graphics.Rect textBounds = new Android.Graphics.Rect();
                Android.Graphics.Paint textPaint = new Android.Graphics.Paint();
                if(size > 0)
                    textPaint.TextSize = (float)size;
                var ff = Android.Graphics.Typeface.CreateFromAsset(this.Assets, !String.IsNullOrEmpty(fontName) ? fontName : "OpenSans-Regular-webfont.ttf");
                textPaint.SetTypeface(ff);
                textPaint.Color = Android.Graphics.Color.Black;
                textPaint.SetStyle(Android.Graphics.Paint.Style.Fill);
                textPaint.GetTextBounds(text, 0, text.Length, textBounds);
                var strTextWidth = (int)textPaint.MeasureText(text, 0, text.Length);
                return strTextWidth + 5;
            };

            #region Facebook
            LogEvent = (e, p) => {
            };
            #endregion

            #region Password

            // Shows a text box with masked input. OK passes the typed text to the callback; Cancel
            // passes no text.
            GetPasswordDialog = (Title, Text, Buttons, callback) => {
                RunOnUiThread(() => {
                    AndroidX.AppCompat.App.AlertDialog.Builder adb = new AndroidX.AppCompat.App.AlertDialog.Builder((Android.Content.Context)this);
                    adb.SetTitle(Title);
                    adb.SetMessage(Text);

                    Android.Widget.EditText input = new Android.Widget.EditText(this);
                    input.InputType = Android.Text.InputTypes.TextVariationPassword;
                    input.TransformationMethod = new Android.Text.Method.PasswordTransformationMethod();
                    adb.SetView(input);

                    adb.SetPositiveButton(AppResourceTexts.btnOk, (object sender, DialogClickEventArgs e) => {
                        if(callback != null)
                            callback(adb, new MessageBoxResult() {
                                ButtonClicked = MessageBoxButtons.OK,
                                Text = input.Text.ToString()
                            });
                    });
                    adb.SetNeutralButton(AppResourceTexts.btnCancel, (object sender, DialogClickEventArgs e) => {
                        if(callback != null)
                            callback(adb, new MessageBoxResult() {
                                ButtonClicked = MessageBoxButtons.Cancel
                            });
                    });

                    adb.Show();
                });
            };
            #endregion

            // Uses the same night-mode check as the theme choice in OnCreate.
            IsDarkMode = () => (int)Build.VERSION.SdkInt >= 8 && ((Android.App.Application.Context.Resources.Configuration.UiMode & Android.Content.Res.UiMode.NightMask) == Android.Content.Res.UiMode.NightYes);

            #region Start APP
            // Flags take effect only if they are set before Forms.Init runs.
            Xamarin.Forms.Forms.SetFlags("SwipeView_Experimental", "Expander_Experimental", "CarouselView_Experimental", "IndicatorView_Experimental", "MediaElement_Experimental");

            Xamarin.Essentials.Platform.Init(this, bundle);
            Xamarin.Forms.Forms.Init(this, bundle);
            Material.Init(this, bundle);
            Xamarin.FormsMaps.Init(this, bundle);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();

            // FFImageLoading downloads images with this HttpClient, which uses a default handler.
            var httpClientHandler = new HttpClientHandler();
            var config = new FFImageLoading.Config.Configuration {
                HttpClient = new HttpClient(httpClientHandler)
            };

            CachedImageRenderer.Init(true);
            ImageService.Instance.Initialize(config);
            SvgCachedImage.Init();

            // The App is created only here, after every delegate above has been assigned.
            // InitMainPage runs after LoadApplication.
            mainApp = new Gem2Go.App();
            LoadApplication(mainApp);
            mainApp.InitMainPage();

            #endregion

            #region Lauch Intent
            bool launchIntent = true;

            // A msgid extra above 0 that matches the stored last message means it was already
            // handled, so its URL is not opened again. Example: stored 12 and new 12 load null;
            // stored 12 and new 13 load the URL.
            var newMsgId = Intent.GetIntExtra("msgid", -1);
            if(newMsgId > 0) {
                var oldMsgId = SqlDatabase.getSetting<int>(0, userSetting.SettingType.letzteMitteilung, -1);
                launchIntent = (oldMsgId == -1) || (oldMsgId != newMsgId);
            }
            // Stored even when it is -1 (no extra), so after a plain start any later message id
            // counts as new.
            SqlDatabase.setSetting<int>(0, userSetting.SettingType.letzteMitteilung, newMsgId);

            if(Intent.Data != null) {
                // A start from the recent-apps list loads null even when the intent carries a URL.
                if(launchIntent && !Intent.Flags.HasFlag(ActivityFlags.LaunchedFromHistory)) {
                    mainApp.loadContentFromUrl((Intent.Data != null) ? Intent.Data.ToString() : null);
                }
                else {
                    mainApp.loadContentFromUrl(null);
                }
            }
            else {
                mainApp.loadContentFromUrl(null);
            }
            #endregion
        }

        public MainActivity() {

        }
        #endregion

        #region Permissions Result
        // Only the first grant result decides the answer. Example: a request for camera and
        // storage where camera is granted and storage is denied reports true. permCallback is not
        // cleared afterwards.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults) {
            if(permCallback != null) {
                if(grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted)
                    permCallback(true);
                else
                    permCallback(false);
            }
        }
        #endregion

        #region Activity Events
        // Clears the image memory cache and forces a full garbage collection at every trim level.
        public override void OnTrimMemory([GeneratedEnum] Android.Content.TrimMemory level) {
            ImageService.Instance.InvalidateMemoryCache();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);

            base.OnTrimMemory(level);
        }
        #endregion

        #region basic functions
        // Returns true only when Play services report Success; any other status or an exception
        // returns false.
        public bool IsPlayServicesAvailable() {
            try {
                var googleAPI = GoogleApiAvailability.Instance;
                var resultCode = googleAPI.IsGooglePlayServicesAvailable(this);
                if(resultCode != ConnectionResult.Success)
                    return false;
                return true;
            }
            catch(Exception ex) {
                return false;
            }
        }

        void SaveLanguage(int languageID) {
            SqlDatabase.setSetting<int>(0, userSetting.SettingType.ui_language, languageID);
        }

        // Id 3 selects Italian; every other value, including -1 or 2, selects German.
        void SetLanguage(int langID) {
            if(langID == 3) {
                // italian
                AppResourceTexts.SetResourceManager("AppResourcesText.SOLNOREN-it");
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("it-IT");
                CurrentLanguage = Gem2Go.App.Language.Italienisch;
            }
            else {
                AppResourceTexts.SetResourceManager("AppResourcesText.SOLNOREN-de");
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                CurrentLanguage = Gem2Go.App.Language.Deutsch;
            }
        }

        // No active network, or a network that is not connected, returns false. If the check
        // throws, the connection is treated as fast.
        public bool IsConnectedFast(Android.Content.Context context) {
            try {
                var info = ((Android.Net.ConnectivityManager)context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                var telephonyManager = Android.Telephony.TelephonyManager.FromContext(context);

                return info != null && info.IsConnected && IsConnectionFast(info.Type, telephonyManager.NetworkType);
            }
            catch(System.Exception ex) {
                return true;
            }
        }

        // Wi-Fi is always fast. Any connection type that is neither Wi-Fi nor mobile, such as
        // Ethernet, also counts as fast. Mobile connections depend on the subtype: for example,
        // Mobile with Lte is fast and Mobile with Edge is slow. Any mobile subtype not listed,
        // including Unknown, counts as slow.
        private bool IsConnectionFast(Android.Net.ConnectivityType type, Android.Telephony.NetworkType subType) {
            if(type == Android.Net.ConnectivityType.Wifi) {
                return true;
            }
            else if(type == Android.Net.ConnectivityType.Mobile) {
                switch(subType) {
                    case Android.Telephony.NetworkType.OneXrtt:
                        return false; // ~ 50-100 kbps
                    case Android.Telephony.NetworkType.Cdma:
                        return false; // ~ 14-64 kbps
                    case Android.Telephony.NetworkType.Edge:
                        return false; // ~ 50-100 kbps
                    case Android.Telephony.NetworkType.Ehrpd:
                        return true;  // ~ 1-2 Mbps
                    case Android.Telephony.NetworkType.Evdo0:
                        return true;  // ~ 400-1000 kbps
                    case Android.Telephony.NetworkType.EvdoA:
                        return true;  // ~ 600-1400 kbps
                    case Android.Telephony.NetworkType.EvdoB:
                        return true;  // ~ 5 Mbps
                    case Android.Telephony.NetworkType.Gprs:
                        return false; // ~ 100 kbps
                    case Android.Telephony.NetworkType.Umts:
                        return true;
                    case Android.Telephony.NetworkType.Hsdpa:
                        return true;  // ~ 2-14 Mbps
                    case Android.Telephony.NetworkType.Hspa:
                        return true;  // ~ 700-1700 kbps
                    case Android.Telephony.NetworkType.Hspap:
                        return true;  // ~ 10-20 Mbps
                    case Android.Telephony.NetworkType.Hsupa:
                        return true;  // ~ 1-23 Mbps
                    case Android.Telephony.NetworkType.Iden:
                        return false; // ~25 kbps 
                    case Android.Telephony.NetworkType.Lte:
                        return true;  // ~ 10+ Mbps
                    case Android.Telephony.NetworkType.Unknown:
                        return false;
                    default:
                        return false;
                }
            }
            else {
                return true;
            }
        }
        #endregion
    }
}
