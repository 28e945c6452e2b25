/*
 * Keeps the application's shared state and runs its background loops: it receives deep links,
 * drives two five-second polling loops and caches map tiles. Start links are parsed for a kiosk
 * number, stored as settings, rewritten to a home link and handed to the main page as a start
 * parameter. A beacon scan matches nearby beacons against the beacon view's items and redirects or
 * notifies. A scavenger-hunt loop matches GPS position and beacons against stored stations, awards
 * points and opens quizzes. Static delegate fields are the hooks both loops call for listeners,
 * redirects and notifications, and the lifecycle overrides pause and resume the work.
 */
using FFImageLoading;
using Gem2Go.views;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using static gem2go.data.sql.userSetting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Gem2Go
{
    public partial class App : Application
    {
        /// <summary>
        /// Static hooks that are filled from outside this class. Calling one while it is still null
        /// throws, and only some call sites below check for null first.
        /// </summary>
        public static MessageBoxDialog GetMessageBoxDialog;
        public static MessageBoxButtonCallback GetMessageBoxButtonCallback;
        public static AppSettings OpenAppSettings;
        public static Keyboard CloseKeyboard;
        public static changeLanguage ChangeLanguage;
        public static GpsListenerAdd AddGpsListener;
        public static GpsListenerRemove RemoveGpsListener;
        public static BeaconListenerAdd AddBeaconListener;
        public static BeaconListenerRemove RemoveBeaconListener;
        public static BeaconListenerRefresh RefreshBeaconListener;
        public static InitReload ReloadInitialization;
        public static Rate RateApp;
        public static Share ShareUrl;
        public static ScreenOrientation SetScreenOrientation;
        public static Func<bool, GpsLocation> GetGpsLocation;
        public static Func<Dictionary<string, Beacon>> GetBeacons;
        public static FbEventLogger LogEvent;
        public static MessageBoxDialog GetPasswordDialog;
        public static MessageBoxButtonCallback GetPasswordDialogCallback;
        public static FotoLauncher GetFotoLauncher;
        public static CameraLauncher GetCameraLauncher;
        public static UriLauncher GetUriLauncher;
        public static PhoneDialer GetPhoneDialer;
        public static EmailLauncher GetEmailLaucher;
        public static sendPopupMessage SendPopupMessage;
        public static ContactManager GetContactManager;
        public static CalendarManager GetCalendarManager;
        public static SendLocalNotification SendLocalNotificaton;        
        public static Redirect DirektRedirect;
        public static LocationBackground EnableDisableLocationBackground;
        public static Func<bool> IsPushEnabled;
        public static Func<bool> IsAnimationEnabled;
        public static BatteryOptimization RedirectToBatteryOptimization;
        public static Action ChangeStatusBarTheme;
        /// <summary>
        /// The page built in the constructor; deep links and lifecycle events are forwarded to it.
        /// </summary>
        private MainPage _mainPage;
        public static Func<string, double, string, int> CalculateTextWidth;
        /// <summary>
        /// Selects which app variant the shared code behaves as; it starts as Gem2Go until
        /// something assigns another value.
        /// </summary>
        public static AppRunAs ApplicationRunAs { get; set; } = AppRunAs.Gem2Go;
        public static Gem2GoLaunchMode LaunchMode { get; set; } = Gem2GoLaunchMode.MobileApp;

        /// <summary>
        /// A municipality number fixed for this build; 0 means none, which makes the first test in
        /// IsShell fail for every number.
        /// </summary>
        public static int IndependentGnr { get; set; }

        public static bool IsShell(int currentGnr)
        {
            // For example, with IndependentGnr 0 the result depends only on the instance config.
            // With IndependentGnr 42, a currentGnr of 42 gives true even when the config is null
            // or not a shell.
            return (IndependentGnr != 0 && IndependentGnr == currentGnr) || Tools.instanceConfig is { IsShell: true };
        }

        public static PermissionCheck CheckPermission { get; set; }
        /// <summary>
        /// Set by OnSleep and cleared on start, resume and kiosk links. Both loops read it to
        /// choose a local notification over a direct redirect.
        /// </summary>
        public static bool appIsSleeping { get; private set; }

        public static Func<bool> IsConnectedFast { get; set; }
        public static Func<Dictionary<string, string>> GetUserCalender { get; set; }
        public static Func<int> SDKVersion { get; set; }
        public static Func<bool> IsDarkMode { get; set; }
        public static bool IsAppCenterLoggingEnabled { get; internal set; }

        /// <summary>
        /// The UI and library setup has to finish before MainPage is built, because the page's
        /// controls rely on it.
        /// </summary>
        public App()
        {
            InitializeComponent();
            Sharpnado.Shades.Initializer.Initialize(loggerEnable: false, materialEnable: false);
            XF.Material.Forms.Material.Init(this);
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            _mainPage = new MainPage();
            MainPage = _mainPage;
        }

        /// <summary>
        /// Does nothing when the main page has not been built.
        /// </summary>
        public void InitMainPage()
        {
            if (_mainPage != null)
                _mainPage.InitMainPage();
        }
        /// <summary>
        /// Accepts a null url; in that case only the stored kiosk setting decides what the main
        /// page loads.
        /// </summary>
        public void loadContentFromUrl(string url)
        {
            if (url != null)
            {
                var kioskMatches = Regex.Match(url, @"^gem2go\w{0,4}://home/?\?kioskgnr=(\d+)");
                if (!kioskMatches.Success)
                {
                    // The same pattern with the alternative scheme prefix, tried only when the
                    // first one fails.
                    kioskMatches = Regex.Match(url, @"^g3108\w{0,4}://home/?\?kioskgnr=(\d+)");
                }
                if (kioskMatches.Success)
                {
                    // int.Parse throws on a number too large for int, because \d+ has no length
                    // limit.
                    KioskGnr = int.Parse(kioskMatches.Groups[1].Value);
                    // The kiosk number is stored as a setting so later calls, and the block
                    // further down, find it again.
                    SqlDatabase.setSetting(0, SettingType.selectedKiosk, KioskGnr);

                    // These parameters are read from anywhere in the url and end at the next & or
                    // ?. For example "playerId=ab%20c&bez=Hall" gives playerId "ab c" and
                    // playerBez "Hall".
                    var kioskPlayerMatchesId = Regex.Match(url, @"playerId=([^&?]+)");
                    var kioskPlayerMatchesBez = Regex.Match(url, @"bez=([^&?]+)");
                    string playerId = "";
                    string playerBez = "";
                    if (kioskPlayerMatchesId.Success)
                    {
                        playerId = System.Net.WebUtility.UrlDecode(kioskPlayerMatchesId.Groups[1].Value);
                    }
                    if (kioskPlayerMatchesBez.Success)
                    {
                        playerBez = System.Net.WebUtility.UrlDecode(kioskPlayerMatchesBez.Groups[1].Value);
                    }

                    url = "gem2go://" + "home?gnr=" + KioskGnr.ToString();
                    if (!string.IsNullOrEmpty(playerId))
                    {
                        // The player is registered only when a playerId was given. Without one,
                        // the stored kiosk status is reset to 0 in the else branch.
                        var getkioskStatus = Task.Factory.StartNew(async () =>
                        {
                            var GemKonfig = SqlDatabase.gemeindeKonfigGet(KioskGnr);
                            if (GemKonfig != null)
                            {
                                // The stored config's modification date is set to one day after
                                // DateTime.MinValue, so any real modification date compares as
                                // newer.
                                GemKonfig.LastModifyDate = DateTime.MinValue.AddDays(1);
                                SqlDatabase.gemeindeKonfigUpdate(GemKonfig);
                            }
                            var status = await new Gem2GoHttpConnection(KioskGnr, 0, GemKonfig?.Domain).setKioskPlayer(playerId, playerBez);
                            if (status != null && status.Count > 0)
                            {
                                // Only a positive status from the server is stored, and only then
                                // is the idle timeout restarted. An empty or null answer leaves
                                // the old status in place.
                                if (status[0].status > 0)
                                {
                                    SqlDatabase.setSetting(0, SettingType.kioskStatus, status[0].status);
                                    if (_mainPage != null)
                                        _mainPage.ResetIdleTimeout();
                                }
                            }
                        }).Result;
                    }
                    else
                    {
                        SqlDatabase.setSetting(0, SettingType.kioskStatus, 0);
                    }
                }
            }


            Logger.Log("loadContentFromUrl: " + url);

            // The possibly rewritten url is parsed here, so a kiosk link arrives as the home link
            // built above.
            AppStartParameter externeAnfrage = Tools.GetStartParameter(url);

            // A Worlds value of 0 leaves the current world unchanged.
            if (externeAnfrage != null && externeAnfrage.Worlds != 0)
            {
                // When the world changes, the main page's cached connection is dropped.
                if (_mainPage != null && Tools.eWorlds != (Gem2Go.Tools.Worlds)externeAnfrage.Worlds)
                {
                    _mainPage.instanceHttpConnection = null;
                }
                Tools.eWorlds = (Gem2Go.Tools.Worlds)externeAnfrage.Worlds;
            }

            try
            {
                // Read back from settings, so a kiosk chosen by an earlier link also applies to
                // links that carry no kiosk number.
                KioskGnr = SqlDatabase.getSetting(0, SettingType.selectedKiosk, 0);
                if (KioskGnr > 0)
                {
                    appIsSleeping = false;
                    _mainPage.updateSettingsPage(true);
                    // While a kiosk is set, any start aimed at another municipality is replaced by
                    // the kiosk's map. A null url is tested first, so the parsed parameter is not
                    // read in that case.
                    if ((url is null) || (externeAnfrage.Gnr != KioskGnr))
                        externeAnfrage = new AppStartParameter { Gnr = KioskGnr, Funktion = Gem2GoHttpConnection.Gem2GoFunktion.map };
                }
            }
            catch (Exception e)
            {
                Logger.Log("DB KIOSK: " + e.ToString());
            }

            // Reached even when the kiosk block fails, because its exception is only logged.
            _mainPage.loadContentFromUrl(externeAnfrage);
        }

        /// <summary>
        /// Starts a loop that runs every five seconds until StopBeaconScannerTask cancels
        /// ctsBeaconScanner. It replaces the token source without disposing the previous one.
        /// </summary>
        public static void StartBeaconScannerTask(int Gnr)
        {
            ScannerGnr = Gnr;

            ctsBeaconScanner = new CancellationTokenSource();
            // On iOS, background location is switched on for the whole scan and switched off again
            // in StopBeaconScannerTask.
            if (Device.RuntimePlatform == "iOS")
            {
                EnableDisableLocationBackground(true);
            }
            taskBeaconScanner = Task.Factory.StartNew(async () =>
            {
                AddBeaconListener();
                // The pattern check also ends the loop once the token source has been set to null.
                while (ctsBeaconScanner is { IsCancellationRequested: false })
                {
                    // Limits each pass to one newly accepted beacon; beacons already known can
                    // still have their values refreshed.
                    bool found = false;

                    Logger.Log("Running BeaconScanner Process");

                    if (foundBeacons == null) foundBeacons = new Dictionary<string, Beacon>();
                    Dictionary<string, Beacon> newBeacons = GetBeacons();

                    if (newBeacons != null && newBeacons.Any())
                    {
                        Logger.Log("Found: " + newBeacons.Count.ToString());

                        foreach (var newBeacon in newBeacons)
                        {
                            var beaconItems = BeaconView.BeaconItems;
                            // Ids are compared case-insensitively, so "ABC" matches an item whose
                            // InstanceId is "abc".
                            if (beaconItems.Any(a => a.InstanceId != null && a.InstanceId.ToLower().Equals(newBeacon.Value.Id.ToLower())))
                            {
	                            var torreviaBeacon = beaconItems.FirstOrDefault(a => a.InstanceId != null && a.InstanceId.ToLower().Equals(newBeacon.Value.Id.ToLower()));
	                            if (found == false)
	                            {
	                             // A beacon is accepted only if it was not accepted before and is
	                             // no farther than the item's Distance. For example a reading of
	                             // 1.5 passes against an item distance of 2 and fails against 1.
	                             if (!foundBeacons.ContainsKey(newBeacon.Key) && newBeacon.Value.Distance <= torreviaBeacon.Distance)
	                             {
		                                newBeacon.Value.LastSeen = DateTime.Now;
                                        Logger.Log("NEW DISTANCE: " + newBeacon.Value.Distance.ToString() + " - " + torreviaBeacon.Distance.ToString());
		                                found = true;
		                                foundBeacons.Add(newBeacon.Key, newBeacon.Value);
		                                // The view is updated before the redirect or notification
		                                // is sent.
		                                await BeaconView.SetBeaconFoundAsync(newBeacon.Value.Id, newBeacon.Value.Voltage, false);
		                                string DetailUrl = ((itemBase)torreviaBeacon).getObjektlinkUrl();
		                                if (!string.IsNullOrEmpty(DetailUrl))
		                                {
			                                // Only the first accepted beacon redirects directly
			                                // while the app is in the foreground. autoSwitched
			                                // stays true afterwards, so later finds, or finds
			                                // while sleeping, send a local notification instead.
			                                if (!App.autoSwitched && !appIsSleeping)
			                                {
				                                App.autoSwitched = true;
				                                Device.BeginInvokeOnMainThread(() =>
				                                {
					                                if (DirektRedirect != null)
					                                {
						                                DirektRedirect("gem2go://" + DetailUrl);
					                                }
				                                });
			                                }
			                                else
			                                {
				                                Device.BeginInvokeOnMainThread(() =>
				                                {
					                                if (SendLocalNotificaton != null)
					                                {
						                                SendLocalNotificaton(
							                                torreviaBeacon.Bezeichnung + " " + AppResourceTexts.lblGefunden,DetailUrl);
					                                }
				                                });
			                                }
		                                }
                                        Logger.Log("Found Beacon");
                                }
                                else if (foundBeacons.ContainsKey(newBeacon.Key))
                                 {
                                        // Beacons accepted earlier are overwritten with the new
                                        // reading, so the expiry check below uses that reading's
                                        // LastSeen.
                                        foundBeacons[newBeacon.Key] = newBeacon.Value;
                                        Logger.Log("Refreshing values: " + newBeacon.Value.LastSeen.ToLocalTime().ToString() + " - " + newBeacon.Value.Distance.ToString());
                                 }
	                            }
                            }
                        }

                    }
                    // The list of accepted beacons is rebuilt on each pass. Entries younger than
                    // the timeout are kept: 60 seconds while the app is awake and 120 while it
                    // sleeps.
                    newFoundBeacons= new Dictionary<string, Beacon>();
                    foreach (var foundBeacon in foundBeacons)
                    {
                        // On iOS in the background every entry is marked as just seen, so none of
                        // them expire until the app wakes.
                        if (Device.RuntimePlatform == "iOS" && appIsSleeping) foundBeacon.Value.LastSeen = DateTime.Now;
                        // For example, an entry last seen 65 seconds ago is dropped while awake
                        // but kept while sleeping.
                        if (foundBeacon.Value.LastSeen.AddSeconds((appIsSleeping == true) ? 120 : 60) > DateTime.Now)
                        {
                            newFoundBeacons.Add(foundBeacon.Key, foundBeacon.Value);
                            Logger.Log("Last seen: " + foundBeacon.Value.LastSeen.ToLocalTime().ToString());
                        }
                        else
                        {
                            Logger.Log("Removing because of Last seen: " + foundBeacon.Value.LastSeen.ToLocalTime().ToString());
                            if (newBeacons != null && newBeacons.ContainsKey(foundBeacon.Key))
                            {
                                // An expired beacon that shows up in the current reading is set to
                                // its maximum distance.
                                newBeacons[foundBeacon.Key].SetDistanceToMax();
                            }
                        }
                    }
                    foundBeacons = newFoundBeacons;
                    await Task.Delay(TimeSpan.FromSeconds(5));
                    Logger.Log("Finished Beacon Process");
                }
            }, ctsBeaconScanner.Token);

        }

        /// <summary>
        /// Cancels and disposes the token source, waits for the scan task and then resets all scan
        /// state. The AggregateException from the cancelled wait is the expected way out.
        /// </summary>
        public static void StopBeaconScannerTask()
        {
            using (ctsBeaconScanner)
            {
                ctsBeaconScanner.Cancel();
            }
            try
            {
                taskBeaconScanner.Wait();
            }
            catch (AggregateException)
            {
                Logger.Log("Beaconscanner Stopped");
            }
            finally
            {
                // Clearing the fields here lets StartBeaconScannerTask build new ones. The
                // listeners are removed and the found list is emptied even when the wait failed.
                ctsBeaconScanner = null;
                taskBeaconScanner = null;
                RemoveBeaconListener();
                foundBeacons = new Dictionary<string, Beacon>();
                if (Device.RuntimePlatform == "iOS")
                {
                    EnableDisableLocationBackground(false);
                }
            }
        }

        /// <summary>
        /// A schnitzeljagdOnr above 0 restricts the run to that hunt in its stored order. The
        /// default int.MinValue takes every active, unsent station that is not a quiz, in any
        /// order.
        /// </summary>
        public static void StartSchnitzelJagdTask(int Gnr, int schnitzeljagdOnr = int.MinValue, List<jsonRouteListItem> routes = null)
        {
            SchnitzeljagdOnr = schnitzeljagdOnr;
            ScannerGnr = Gnr;
            // The started hunt's stations from the view's route answer, one row each, before the
            // loop reads them; a row already stored stays as it is.
            string user = SqlDatabase.getSetting(0, SettingType.selectedUserSalt, ""), userId = SqlDatabase.getSetting(0, SettingType.selectedUser, "");
            var storedItems = SqlDatabase.SchnitzelJagdList(Gnr, user, userId);
            // With null routes or null pois nothing is inserted; stations are then read only from
            // the database.
            foreach (jsonRouteListItem route in routes ?? new List<jsonRouteListItem>())
            {
                foreach (jsonPoiListItem poi in (route.pois ?? new List<jsonPoiListItem>()).Where(p => !storedItems.Any(a => a.onr == route.onr && a.poiOnr == p.onrAsInt)))
                {
                    schnitzeljagdUserPunkteItem item = new schnitzeljagdUserPunkteItem();
                    item.loadFromJson(Gnr, true, poi);
                    item.Gnr = Gnr;
                    item.onr = route.onr;
                    item.poiOnr = poi.onrAsInt;
                    item.User = user;
                    item.UserId = userId;
                    item.aktiv = true;
                    SqlDatabase.SchnitzelJagdUpdate(item);
                }
            }
            // A new token source replaces the one from the previous run; StopSchnitzelJagdTask
            // cancels and disposes it.
            cts = new CancellationTokenSource();
            var token = cts.Token;
            if (Device.RuntimePlatform == "iOS")
            {
                EnableDisableLocationBackground(true);
            }
            taskSchnitzelJagd = Task.Factory.StartNew(async () =>
            {
                AddGpsListener();
                AddBeaconListener();
                // Found stations and the next expected station are reset at the start of each run.
                foundPois = new List<int>();
                nextPoi = int.MinValue;
                var schnitzeljagdUserPunkteItems = SqlDatabase.SchnitzelJagdList(ScannerGnr,
                    SqlDatabase.getSetting(0, SettingType.selectedUserSalt, ""),
                    SqlDatabase.getSetting(0, SettingType.selectedUser, ""));

                if (schnitzeljagdOnr > 0)
                {
                    schnitzeljagdUserPunkteItems = schnitzeljagdUserPunkteItems
                        .Where(w => w.onrAsInt == schnitzeljagdOnr && w.quizSolved == false && w.aktiv && !w.sent).OrderBy(o => o.reihung).ToList();

                    // nextPoi is the first station by reihung that is not yet solved. It stays
                    // int.MinValue when none is left, which lets any station count.
                    nextPoi = (schnitzeljagdUserPunkteItems != null && schnitzeljagdUserPunkteItems.Any()) ? schnitzeljagdUserPunkteItems.FirstOrDefault().poiOnr : int.MinValue;
                }
                else
                {
                    schnitzeljagdUserPunkteItems = schnitzeljagdUserPunkteItems.Where(w => w.isQuiz == false && w.aktiv && !w.sent).ToList();
                }
                while (true)
                {
                    // Cancellation ends the loop by throwing, which StopSchnitzelJagdTask catches
                    // as an AggregateException.
                    token.ThrowIfCancellationRequested();

                    Logger.Log("Running Schnitzeljagd Process");
                    try
                    {
                        // Holds the instance id of a beacon reported in this pass, and is appended
                        // to the links built further down.
                        string extraParam = "";
                        // The stations currently within GPS range; beacon matches are added to the
                        // same list.
                        List<schnitzeljagdUserPunkteItem> foundItems = SchnitzelJagdTask(schnitzeljagdUserPunkteItems);

                        Dictionary<string, Beacon> newBeacons = GetBeacons();

                        if (newBeacons != null && newBeacons.Any())
                        {
                            Logger.Log("Beacons Found: " + newBeacons.Count.ToString());

                            foreach (var newBeacon in newBeacons)
                            {
                                if (newBeacon.Value.Id != null && schnitzeljagdUserPunkteItems.Any(a => a.aktiv && !a.sent && a.instanceId != null && a.instanceId.ToLower().Equals(newBeacon.Value.Id.ToLower())))
                                {
                                    var torreviaBeacon = schnitzeljagdUserPunkteItems.FirstOrDefault(a => a.aktiv && !a.sent && a.instanceId != null && a.instanceId.ToLower().Equals(newBeacon.Value.Id.ToLower()));
                                    // The beacon counts only within the station's beaconDistance.
                                    // Its LastSeen is updated whether or not it was already found.
                                    if (newBeacon.Value.Distance <= torreviaBeacon.beaconDistance)
                                    {
                                        if (!foundItems.Contains(torreviaBeacon))
                                        {
                                            foundItems.Add(torreviaBeacon);
                                            // The beacon is reported to the server only for a
                                            // station that has not been found yet, and only if
                                            // that station is the expected next one or the hunt is
                                            // in any-order mode.
                                            if (!foundPois.Any(a => a.Equals(torreviaBeacon.poiOnr)) && (torreviaBeacon.poiOnr.Equals(nextPoi) || nextPoi == int.MinValue))
                                            {
                                                extraParam = "&instanceid=" + torreviaBeacon.instanceId;
                                                await new Gem2GoHttpConnection(ScannerGnr, 0, Tools.instanceRootDomain).setBeaconDiscovered(newBeacon.Value.Id, newBeacon.Value.Voltage);
                                            }
                                        }
                                        newBeacon.Value.LastSeen = DateTime.Now;
                                    }
                                }
                            }
                        }

                        if (foundItems.Any())
                        {
                            Logger.Log("Items found: " + foundItems.Count.ToString());

                            foreach (schnitzeljagdUserPunkteItem foundItem in foundItems)
                            {
                                // The same rule as for beacons: each station is handled at most
                                // once per run, and only in the expected order when one is set.
                                if (!foundPois.Any(a => a.Equals(foundItem.poiOnr)) && (foundItem.poiOnr.Equals(nextPoi) || nextPoi == int.MinValue))
                                {
                                    foundPois.Add(foundItem.poiOnr);
                                    if (!foundItem.isQuiz)
                                    {
                                        // A station without a quiz earns its full points at once,
                                        // is saved, and the view and a notification are updated on
                                        // the main thread.
                                        foundItem.userpunkte = foundItem.punkte;
                                        SqlDatabase.SchnitzelJagdUpdate(foundItem);
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            if (SchnitzeljagdView != null)
                                            {
                                                SchnitzeljagdView.UpdateSchnitzeljadgPoints(foundItem);
                                            }

                                            if (SendLocalNotificaton != null)
                                            {
                                                SendLocalNotificaton(
                                                    AppResourceTexts.lblSnPush, "detailview?category=poi&onr=" + foundItem.poiOnr.ToString() + "&onrgnr=" + foundItem.Gnr.ToString() + "&gnr=" + ScannerGnr.ToString() + "&schnitzeljagd=true" + extraParam);
                                            }
                                        });
                                    }
                                    else
                                    {
                                        //quiz
                                        string snlink = "detailview?category=";
                                        // With quizOnr 9, poiOnr 7, Gnr 30, ScannerGnr 30 and
                                        // senderonr 5, the link is
                                        // "detailview?category=quiz&onr=9&onrgnr=30&gnr=30&redirectonr=7&senderonr=5&schnitzeljagd=true".
                                        // Without a quiz number it points at the station's poi
                                        // instead.
                                        if (foundItem.quizOnr > 0)
                                            snlink = snlink + "quiz&onr=" + foundItem.quizOnr + "&onrgnr=" + foundItem.Gnr + "&gnr=" + ScannerGnr + "&redirectonr=" + foundItem.poiOnr + "&senderonr=" + foundItem.onrAsInt + "&schnitzeljagd=true" + extraParam;
                                        else
                                            snlink = snlink + "poi&onr=" + foundItem.poiOnr + "&onrgnr=" + foundItem.Gnr + "&gnr=" + ScannerGnr + "&senderonr=" + foundItem.onrAsInt + "&schnitzeljagd=true" + extraParam;
                                        // Only one quiz opens directly while the app is in the
                                        // foreground. solvingQuiz stays set, so later quizzes, or
                                        // quizzes found while sleeping, become notifications.
                                        if (!solvingQuiz && !appIsSleeping)
                                        {
                                            solvingQuiz = true;

                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                if (DirektRedirect != null)
                                                {
                                                    DirektRedirect("gem2go://" + snlink);
                                                }
                                            });
                                        }
                                        else
                                        {
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                if (SendLocalNotificaton != null)
                                                {
                                                    SendLocalNotificaton(AppResourceTexts.lblSnQuizJagd, snlink);
                                                }
                                            });
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors in a single pass are logged, and the loop goes on after the
                        // delay.
                        Logger.Log("Schnitzeljagd: " + e.ToString());
                    }

                    // The delay uses the token, so a stop cuts the wait short and ends the task.
                    await Task.Delay(TimeSpan.FromSeconds(5), token);
                    Logger.Log("Finished Schnitzeljagd Process");
                }
            }, token);
        }
        /// <summary>
        /// The stored view receives point updates from the hunt loop.
        /// </summary>
        public static void subscribeForSchnitzeljagd(schnitzeljagdListView SchnitzeljagdListView)
        {
            SchnitzeljagdView = SchnitzeljagdListView;
        }
        /// <summary>
        /// The beacon scan reads BeaconItems from this view on every pass, so it has to be set
        /// before scanning starts.
        /// </summary>
        public static void subscribeForBeacon(beaconListView BeaconListView)
        {
            BeaconView = BeaconListView;
        }

        /// <summary>
        /// Same sequence as StopBeaconScannerTask. It also removes the GPS listener and resets the
        /// found stations and nextPoi.
        /// </summary>
        public static void StopSchnitzelJagdTask()
        {
            using (cts)
            {
                cts.Cancel();
            }
            try
            {
                taskSchnitzelJagd.Wait();
            }
            catch (AggregateException)
            {
                Logger.Log("Schnitzeljagd Stopped");
            }
            finally
            {
                cts = null;
                taskSchnitzelJagd = null;
                RemoveGpsListener();
                RemoveBeaconListener();
                foundPois = new List<int>();
                nextPoi = int.MinValue;
                if (Device.RuntimePlatform == "iOS")
                {
                    EnableDisableLocationBackground(false);
                }
            }
        }

        /// <summary>
        /// Returns the active, unsent stations within each station's maxDistance of the current
        /// position. Items with a sicherheitsstufe of 6902, 6903 or 6905 are left out, and an
        /// unknown position gives an empty list.
        /// </summary>
        private static List<schnitzeljagdUserPunkteItem> SchnitzelJagdTask(List<schnitzeljagdUserPunkteItem> sqlSchnitzelJagdItems)
        {
            List<schnitzeljagdUserPunkteItem> founditems = new List<schnitzeljagdUserPunkteItem>();
            var gpsloc = App.GetGpsLocation(true);
            if (gpsloc != null && sqlSchnitzelJagdItems != null)
            {
                if (sqlSchnitzelJagdItems.Any(a => a.aktiv && !a.sent && a.sicherheitsstufe != 6902 &&
                                                                  a.sicherheitsstufe != 6903 && a.sicherheitsstufe != 6905))

                    foreach (var sqlitem in sqlSchnitzelJagdItems.Where(a => a.aktiv && !a.sent && a.sicherheitsstufe != 6902 &&
                                                                             a.sicherheitsstufe != 6903 && a.sicherheitsstufe != 6905))
                    {
                        // The scaled distance is compared with maxDistance. For example a result
                        // of 0.04 becomes 40, which matches a station whose maxDistance is 50.
                        var distance = gpsTools.Distance2Postition(gpsloc.lat, gpsloc.lng, sqlitem.Latitude, sqlitem.Longitude) * 1000;
                        Logger.Log("Distance: " + distance.ToString() + ", onr: " + sqlitem.poiOnr);
                        Logger.Log("Lat: " + gpsloc.lat + "Long: " + gpsloc.lng);

                        if (distance <= sqlitem.maxDistance)
                        {
                            founditems.Add(sqlitem);
                        }
                    }
            }
            return founditems;
        }

        protected override void OnStart()
        {
            Logger.Log("ONSTART");
            appIsSleeping = false;

            // Image loading is resumed on start and resume, and paused in OnSleep.
            if (ImageService.Instance != null)
            {
                ImageService.Instance.SetPauseWork(false);
            }
            _mainPage.OnAppStart();

        }

        protected override void OnSleep()
        {
            Logger.Log("ONSLEEP");
            appIsSleeping = true;
            if (ImageService.Instance != null)
            {
                ImageService.Instance.SetPauseWork(true);
            }
            // OnResume restarts these tasks through ResumeTasks.
            _mainPage.StopTasks(false);
            // A running map download is stopped when the app goes to sleep.
            if (offlineDownloader != null && offlineDownloader.isRunning)
            {
                offlineDownloader.Stop();
            }
        }

        protected override void OnResume()
        {
            Logger.Log("ONRESUME");
            appIsSleeping = false;
            if (ImageService.Instance != null)
            {
                ImageService.Instance.SetPauseWork(false);
            }
            _mainPage.ResumeTasks();
            _mainPage.CheckResumeRedirect();

            // On iOS, found beacons are marked as seen on resume so the time spent asleep does not
            // expire them on the next pass.
            if (foundBeacons != null && Device.RuntimePlatform == "iOS")
            {
                foreach (var foundBeacon in foundBeacons)
                {
                    foundBeacon.Value.LastSeen = DateTime.Now;
                }
            }
            _mainPage.InitRating();
        }

        /// <summary>
        /// Waits first and then runs the action. For example, with a delay of 1000 the first call
        /// comes after one second. Cancellation ends the loop quietly; exceptions from the action
        /// still propagate.
        /// </summary>
        public static async Task SetIntervalAsync(Action action, int delay, CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    await Task.Delay(delay, token);
                    action.Invoke();
                }
            }
            catch (TaskCanceledException)
            {
            }
        }

        /// <summary>
        /// A position returned by the GetGpsLocation hook; the hunt loop uses only lat and lng.
        /// </summary>
        public class GpsLocation
        {
            public double lat { get; set; }
            public double lng { get; set; }
            public GpsAccurracy accuracy { get; set; }
        }

        /// <summary>
        /// The parsed form of a start link, passed to the main page. Only the title is implemented;
        /// the other base members throw.
        /// </summary>
        public class AppStartParameter : itemBase
        {
            public int Onr { get; set; }
            public int OnrGnr { get; set; }
            public int Typ { get; set; }
            public string Onrs { get; set; }
            public string Header { get; set; }
            public bool Schnitzeljagd { get; set; }
            public Guid KachelGid { get; set; }
            public bool isPush { get; set; }
            public Gem2GoHttpConnection.Gem2GoFunktion Funktion { get; set; }
            public string ContentId { get; set; }
            public string Lk { get; set; }
            public Guid MsgId { get; set; }
            public string InstanceId { get; set; }
            public int MenuKachelId { get; set; }
            public int RedirectOnr { get; set; }
            public int SenderOnr { get; set; }
            public int ProviderId { get; set; }
            public string PCardId { get; set; }
            public bool IsListCampain { get; set; }
            public int Worlds { get; set; }

            /// <summary>
            /// True for any non-null parameter, whatever its fields hold.
            /// </summary>
            public static bool IsSet(AppStartParameter param)
            {
                return param != null;
            }

            protected override string getTitle()
            {
                return Header;
            }

            protected override string getSubTitle()
            {
                throw new NotImplementedException();
            }

            protected override string getImage()
            {
                throw new NotImplementedException();
            }

            protected override bool loadJsonData(bool jsonIsList, jsonDataItem source)
            {
                throw new NotImplementedException();
            }
        }
        public class MessageBoxResult : EventArgs
        {
            public MessageBoxButtons ButtonClicked { get; set; }
            public String Text { get; set; }
        }

        /// <summary>
        /// Flag values, so buttons can be combined. YesNo is 4 | 8 = 12, and OK, Oeffnen and Nein
        /// are aliases with the same values as Ok, Open and No.
        /// </summary>
        [Flags]
        public enum MessageBoxButtons
        {
            None = 0,
            Cancel = 1,
            Ok = 2,
            Yes = 4,
            No = 8,
            Retry = 16,
            Facebook = 32,
            Download = 64,
            Open = 128,
            CancelNo = 256,
            Save = 512,
            OK = Ok,
            Oeffnen = Open,
            Nein = No,
            YesNo = Yes | No
        }

        /// <summary>
        /// Each of the last three names is an alias with the same value as one of the first three.
        /// </summary>
        public enum Gem2GoLaunchMode
        {
            MobileApp,
            Kiosk,
            SampleCommunity,
            LegacyFallback = MobileApp,
            Static51ClickRunOnly = Kiosk,
            ExpandMode = SampleCommunity
        }

        public enum Language
        {
            German = 1,
            English = 2,
            Italian = 3,
            Deutsch = German,
            Italienisch = Italian
        }

        /// <summary>
        /// gpsSehrGut and gpsGut both equal Good, so the two cannot be told apart.
        /// </summary>
        public enum GpsAccurracy
        {
            Good,
            Average,
            Poor,
            None,
            Passive,
            gpsSchlecht = Poor, gpsUnbestimmt = None, gpsDurchschnitt = Average, gpsGut = Good, gpsSehrGut = Good
        }

        public enum AppPermission
        {
            Camera,
            Media,
            MediaRead,
            Location,
            Contact,
            ContactRead,
            Calender,
            CalenderRead,
            /// <summary>
            /// Each alias shares the value of an earlier member, for example WriteStorage equals
            /// Media.
            /// </summary>
            WriteStorage = Media, ReadStorage = MediaRead, Contacts = Contact, Calendar = Calender, ReadCalendar = CalenderRead
        }

        public enum AppRunAs
        {
            Gem2Go,
            TalroNo,
            FensaRen,
            FensaRenShell,
            Shell,
            KioskMode,
            CompanyGreen,
            Company,
            IxraLio,
            Valvolio,
            Kommunalmesse,
            TVBRalsaZa, Talberex, Torrotra, Bestgemeindeapp, Normal, WellatroLand, CarAppTemplateTest,
            /// <summary>
            /// Android has the same value as FensaRen.
            /// </summary>
            Android = FensaRen
        }

        public class FotoData
        {
            public String FileName;
            public System.IO.MemoryStream msFileData;
        }

        public delegate void AppSettings();
        public delegate void BatteryOptimization();
        public delegate void BeaconListenerAdd();
        public delegate void BeaconListenerRefresh();
        public delegate void BeaconListenerRemove();
        public delegate void CalendarManager(CalendarData cal);
        public delegate void CameraLauncher(FotoLauncherCallback cb);
        public delegate void ContactManager(ContactData contactData);
        public delegate void EmailLauncher(string mailAdr);
        public delegate void FbEventLogger(string eventName, IDictionary<string, string> parameters);
        public delegate void FotoLauncher(bool allowMultiSelect, FotoLauncherCallback cb);
        public delegate void FotoLauncherCallback(FotoData[] files);
        public delegate void GpsListenerAdd();
        public delegate void GpsListenerRemove();
        public delegate void InitReload();
        public delegate void Keyboard();
        public delegate void LocationBackground(bool Enable);
        public delegate void MessageBoxButtonCallback(object sender, MessageBoxResult e);
        public delegate void MessageBoxDialog(string Title, string Text, MessageBoxButtons buttons, MessageBoxButtonCallback callback = null);
        public delegate bool PermissionCheck(AppPermission[] permissions, bool enableToast = true, PermissionCheckCallback pc = null);
        public delegate void PermissionCheckCallback(bool hasPermisssion);
        public delegate void PhoneDialer(string phoneNumber, string callToName);
        public delegate void Rate();
        public delegate void Redirect(string link);
        public delegate void ScreenOrientation(bool allowLandscape);
        public delegate void SendLocalNotification(string message, string link);
        public delegate void Share(string title, string uri);
        public delegate void UriLauncher(string uri);
        public delegate void changeLanguage(Language lg);
        public delegate void sendPopupMessage();

        /// <summary>
        /// Set by the beacon scan after its first direct redirect and read there to send
        /// notifications afterwards.
        /// </summary>
        public static bool autoSwitched = false;
        /// <summary>
        /// Set by the hunt loop after it opens a quiz directly; while true, later quizzes only
        /// notify.
        /// </summary>
        public static bool solvingQuiz = false;

        #region Schnitzeljagd
        public static Task taskSchnitzelJagd = null;
        /// <summary>
        /// Replaced in StartSchnitzelJagdTask, then disposed and set to null in
        /// StopSchnitzelJagdTask.
        /// </summary>
        public static CancellationTokenSource cts = new CancellationTokenSource();
        #endregion

        public static Language CurrentLanguage = Language.German;

        /// <summary>
        /// 0 means no kiosk; loadContentFromUrl fills it from the link or from stored settings.
        /// </summary>
        public static int KioskGnr = 0;
        public enum Browsers { Other, GoogleChrome }
        public static Browsers browser = Browsers.Other;

        /// <summary>
        /// The municipality number used by whichever loop started last; both start methods
        /// overwrite it.
        /// </summary>
        public static int ScannerGnr = 0;
        public static int SchnitzeljagdOnr = 0;
        public static bool PopUpVisible = false;
        /// <summary>
        /// Null until a hunt run starts, and reset to an empty list when it stops.
        /// </summary>
        public static List<int> foundPois = null;
        /// <summary>
        /// int.MinValue means there is no expected next station, so any station may be found.
        /// </summary>
        public static int nextPoi = int.MinValue;

        public static Task taskBeaconScanner = null;
        public static CancellationTokenSource ctsBeaconScanner = new CancellationTokenSource();

        /// <summary>
        /// Beacons accepted by the scan, keyed like the platform's beacon dictionary. The scan
        /// replaces it with newFoundBeacons on every pass.
        /// </summary>
        public static Dictionary<string, Beacon> foundBeacons;
        public static Dictionary<string, Beacon> newFoundBeacons;

        public static Func<List<schnitzeljagdUserPunkteItem>, object> RegisterGeoFences;
        private static schnitzeljagdListView SchnitzeljagdView;
        public static beaconListView BeaconView;


        // Map Caching
        public static OfflineDownloader offlineDownloader = null;

        public static void SaveImage(string url)
        {
            string filename = Regex.Replace(url, @"[^\w]", "_") + ".img";
            var fileStream = gem2go.data.FileInfo.NativeFile.Invoke(gem2go.data.FileInfo.StreamMode.ReadOnly, filename, int.MinValue);
            if (!fileStream.FileExists)
            {
                try
                {
                    Logger.Log("Downlaoding Map Tile: " + url);
                    HttpClientHandler handler = new HttpClientHandler();
                    // The response is decompressed automatically when it is gzip or deflate
                    // encoded.
                    handler.AutomaticDecompression = System.Net.DecompressionMethods.Deflate | System.Net.DecompressionMethods.GZip; //enable compression

                    using (HttpClient client = new HttpClient(handler))
                    {
                        HttpResponseMessage httpResult;
                        var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, url);

                        // Blocks the calling thread until the response arrives. A failed request
                        // is caught below and only logged.
                        httpResult = client.SendAsync(httpRequestMessage).Result;
                        // A non-success status writes no file, so the tile is requested again on
                        // the next call.
                        if (httpResult.IsSuccessStatusCode)
                        {
                            try
                            {
                                var stream = httpResult.Content.ReadAsStreamAsync().Result;
                                // The file is created only after a successful response; write
                                // errors are logged and not passed on.
                                using (var outputStream = gem2go.data.FileInfo.NativeFile.Invoke(gem2go.data.FileInfo.StreamMode.Create, filename, int.MinValue).FileStream)
                                {
                                    stream.CopyTo(outputStream);
                                }
                            }
                            catch (Exception e)
                            {
                                Logger.Log("Filesystem problem - could not read/write: " + e.ToString());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log("LoadImageException: " + ex.Message);
                }
            }
            else
            {
                Logger.Log("Map Tile in Cache: " + url);
            }
        }
    }
}
