/*
 * Holds process-wide app state and the helpers that read and change it: the active municipality's
 * config, the bound notification collection, the current world and a few busy flags.
 * GetStartParameter turns a start link into an App.AppStartParameter and picks a world number for
 * it. RedirectToWorld switches eWorlds, and eWorlds in turn drives AllowLandscape, the button
 * colour and whether new-tile notifications are built. Several methods start background tasks that
 * poll Gem2GoHttpConnection's static IfCode/token before requesting lists, notifications or
 * favourite updates, then post results to UI collections on the main thread. GetNewNotifications
 * uses nachrichtenDienstLoading as a busy flag, so a call that finds it set skips its own load.
 * Local data is read and written through SqlDatabase.
 */
using FFImageLoading;
using gem2go.data;
using gem2go.data.json;
using static gem2go.data.Logger;
using gem2go.data.sql;
using Gem2Go.views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Mixes static members with instance methods; the instance methods keep no fields of their own
    /// and work only on their arguments, the static state and SqlDatabase.
    /// </summary>
    public class Tools
    {
        /// <summary>
        /// Config of the active municipality. Read by instanceRootDomain, gemeindeLocation,
        /// LightAction/DarkAction, the notification text and colour fallbacks and
        /// GetBonusNeighborsGemeinde. It starts as an empty config object rather than null, so
        /// these getters work before the real config is assigned.
        /// </summary>
        public static gem2go.data.sql.gemeindeKonfig instanceConfig = new gem2go.data.sql.gemeindeKonfig();
        /// <summary>
        /// UI-bound list: GetNewNotifications clears and refills it only through
        /// Device.BeginInvokeOnMainThread, so all changes to it happen on the main thread.
        /// </summary>
        public static ObservableCollection<gem2go.data.sql.notificationItem> notifications = new ObservableCollection<gem2go.data.sql.notificationItem>();
        /// <summary>
        /// Set while GetNewNotifications is loading and reset in its finally block, so an exception
        /// does not leave it stuck at true.
        /// </summary>
        public static bool nachrichtenDienstLoading = false;

        public static Thickness safeArea = new Thickness(0, 0, 0, 0);
        public static bool aliveTrigger = false;
        public static bool preFillTrigger = false;
        /// <summary>
        /// Both events start null and are not created here; code that waits on or signals them has
        /// to create them first.
        /// </summary>
        public static System.Threading.AutoResetEvent arePushTagSync = null;
        public static System.Threading.AutoResetEvent areIdleTimer = null;
        public static int nextFotoTimer = 0;
        public static int idleTimeout = 0;

        /// <summary>
        /// Used as the domain of every connection PreloadList opens, whatever gnr that method is
        /// given.
        /// </summary>
        public static string instanceRootDomain { get { return instanceConfig.Domain; } }
        public static gem2go.data.PiwikTracking piwikTracker;

        public static App.GpsLocation gemeindeLocation
		{
			get
			{
                // A coordinate of 0 or Double.MinValue counts as unset, so a config with latitude
                // 0 yields null just like one with no position; callers must handle null.
                if (instanceConfig != null && instanceConfig.Latitude != 0 && instanceConfig.Latitude != Double.MinValue && instanceConfig.Longitude != 0 && instanceConfig.Longitude != Double.MinValue)
                {
                    return new App.GpsLocation() { lat = instanceConfig.Latitude, lng = instanceConfig.Longitude };
                }
                else
                {
                    return null;
                }
			}
		}

        /// <summary>
        /// GetNewDataList appends from background tasks under a lock on this list instance; other
        /// threads reading or changing it have to lock the same instance.
        /// </summary>
        public static List<BssInfo> CurrentBottomSheetInfo = new List<BssInfo>();

        /// <summary>A connection for municipality gnr on the domain its stored config names (else the server root); null without a server.</summary>
        public Gem2GoHttpConnection GetHttpConnectionByGnr(int gnr, bool isRedirect = false)
        {
            // Domain comes from the locally stored config for gnr; without a stored config it is
            // null.
            string domain = SqlDatabase.gemeindeKonfigGet(gnr)?.Domain;
            // Null is returned only when there is no domain and ServerRoot is also null; with a
            // domain, or with a server root and no domain, a connection is built using the current
            // language.
            return string.IsNullOrEmpty(domain) && Gem2GoHttpConnection.ServerRoot == null ? null : new Gem2GoHttpConnection(gnr, (int)App.CurrentLanguage, domain, false);
        }

        public Gem2GoHttpConnection CreateConnectionForGemeindeMenu(int gnr)
        {
            // Same domain lookup, but the constructor's own default is used for its fourth
            // argument.
            return new Gem2GoHttpConnection(gnr, (int)App.CurrentLanguage, SqlDatabase.gemeindeKonfigGet(gnr)?.Domain);
        }

        /// <summary>Fetches the list of a world's start funktion in the background and adds it to CurrentBottomSheetInfo.</summary>
        public static void GetNewDataList(App.AppStartParameter param)
        {
            // The list reference is taken before the task starts, so the result goes into this
            // instance even if CurrentBottomSheetInfo is later replaced.
            var info = CurrentBottomSheetInfo;
            // Fire-and-forget: the caller gets no completion signal and nothing here awaits or
            // observes the task or any exception it throws.
            Task.Run(async () =>
            {
                // The funktion's enum name is sent as the request category.
                var items = await new Gem2GoHttpConnection(param.Gnr, (int)App.CurrentLanguage, SqlDatabase.gemeindeKonfigGet(param.Gnr)?.Domain, false).getDataList<jsonDataItem>(param.Funktion.ToString());
                // A null result adds nothing, while an empty list still adds an entry with no
                // items.
                if (items != null)
                    lock (info)
                        info.Add(new BssInfo { Gnr = param.Gnr, Funktion = param.Funktion, Items = items });
            });
        }

        public static bool KioskEndTask = false;

        /// <summary>
        /// False in each of the three non-default worlds, so only the Default world lets pages turn
        /// to landscape.
        /// </summary>
        public static bool AllowLandscape { get { return !IsBonusWorld && !IsTalberexWorld && !IsGemeindekarteWorld; } }

        public static bool IsBonusWorld { get { return eWorlds == Worlds.Bonus; } }

        public static bool IsTalberexWorld { get { return eWorlds == Worlds.Talberex; } }

        public static bool IsGemeindekarteWorld { get { return eWorlds == Worlds.Gemeindekarte; } }

        /// <summary>
        /// The current world; RedirectToWorld changes it, and GetNewNotifications builds new-tile
        /// entries only while it is Default.
        /// </summary>
        public static Worlds eWorlds = Worlds.Default;

        /// <summary>
        /// Values 1 to 4 match the World numbers GetStartParameter puts into
        /// AppStartParameter.Worlds; 0 there means no world and has no member here.
        /// </summary>
        public enum Worlds { Default = 1, Bonus = 2, Talberex = 3, Gemeindekarte = 4 };

        public static Color GetBonusWorldButtonColor()
        {
            // Gemeindekarte and Default both fall through to the default branch and get
            // GemInfoColor.
            switch (Tools.eWorlds)
            {
                case Tools.Worlds.Bonus:
                    return ThemeColor.Instance.BonusweltColor;
                case Tools.Worlds.Talberex:
                    return ThemeColor.Instance.TalberexWeltColor;
                default:
                    return ThemeColor.Instance.GemInfoColor;
            }
        }

        /// <summary>
        /// A colour sent by the server as hex text; an empty value gives Color.Default.
        /// </summary>
        public static Color getColorFromHexCode(string hexCode)
        {
            return string.IsNullOrEmpty(hexCode) ? Color.Default : Color.FromHex(hexCode);
        }

        public static Color LightAction
        {
            get
            {
                // getColor returning Transparent counts as not configured; only then is the
                // layout's action colour used.
                if (instanceConfig != null && instanceConfig.getColor(instanceConfig.LightTextColor) != Color.Transparent)
                {
                    return instanceConfig.getColor(instanceConfig.LightTextColor);
                }
                else
                {
                    return LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorAction);
                }
            }
        }

        public static Color DarkAction
        {
            get
            {
                // Same Transparent-means-unset rule as LightAction, with ColorWhite as the
                // fallback.
                if (instanceConfig != null && instanceConfig.getColor(instanceConfig.DarkTextColor) != Color.Transparent)
                {
                    return instanceConfig.getColor(instanceConfig.DarkTextColor);
                }
                else
                {
                    return LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorWhite);
                }
            }
        }

        /// <summary>
        /// Makes the three app flags exclusive in priority order: HasApp beats HasAmtswege, and
        /// HasAmtswege beats HasMapfinder, all judged on the source item. Gnr 2949 is handled
        /// apart: HasApp is forced false and HasAmtswege becomes true when the source has an app.
        /// Example: 2949 with HasApp true gives HasApp false, HasAmtswege true, HasMapfinder false.
        /// The single | is a non-short-circuit boolean OR and gives the same value as ||. Width is
        /// the current layout width, not stored data.
        /// </summary>
        public static gem2go.data.sql.gemeindeFavorite GetFavoriteFromGemeindeItem(gem2go.data.sql.gemeindeListItem gmd, DateTime lastUsed)
        {
            return new gem2go.data.sql.gemeindeFavorite
            {
                Gnr = gmd.Gnr,
                Name = gmd.Name,
                HasApp = gmd.HasApp && gmd.Gnr != 2949,
                HasAmtswege = (gmd.HasAmtswege && !gmd.HasApp) | (gmd.Gnr == 2949 && gmd.HasApp),
                HasMapfinder = (gmd.HasMapfinder && !gmd.HasAmtswege && !gmd.HasApp),
                LastUsed = lastUsed,
                FavImage = gmd.FavImage,
                nachbarn = gmd.nachbarn,
                Width = LayoutSettings.appContainerWidthCurrent
            };
        }

        public static App.AppStartParameter GetStartParameter(string url)
        {
            while (url != null)
            {
                Match reGnr, reOnr, reRedOnr, reFunktion, reTyp, reMenukachelId, reOnrGnr, reOnrs, reCategory, reHeader, reKachelgid, reSchnitzeljagd, reContentId, reInstanceId, reLk, reMsgId, rePushSenderOnr, reProviderId, rePcard, bpId, bqrpId;

                reGnr = Regex.Match(url, @"(\w+)://(\w+)/?\?");
                if (!reGnr.Success)
                {
                    break;
                }
                // Drops any text before the matched prefix, so a link embedded in a longer string
                // still parses.
                url = url.Substring(url.IndexOf(reGnr.Value));

                // A parameter absent from the link keeps these defaults: 0, null, Guid.Empty or
                // false.
                int Gnr = 0, Onr = 0, OnrGnr = 0, Typ = 0, MenuKachelId = 0, RedirectOnr = 0, SenderOnr = 0, ProviderId = 0;
                string Onrs = null, Header = null, PCardId = null;
                Guid KachelGid = Guid.Empty;
                bool Schnitzeljagd = false, isPush = false, PushValid = false, hasAllPushes = false;
                string ContentId = null, InstanceId = null, Lk = null;
                Guid MsgId = Guid.Empty;
                int World = 0;
                Gem2GoHttpConnection.Gem2GoFunktion Funktion = 0;
                // Reset at the start and set true only just before a successful return, so a
                // rejected link leaves it false.
                App.autoSwitched = false;
                // gnr, onr and onrgnr are optional but must be numeric when present; a link without
                // gnr (a list campaign) leaves Gnr 0 for the caller's fallback.
                reGnr = Regex.Match(url, @"[\?&]gnr=(\d+)"); reOnr = Regex.Match(url, @"[\?&]onr=(\d+)"); reOnrGnr = Regex.Match(url, @"onrgnr=(\d+)");
                // Captures a comma list of digits as raw text, for example "onrs=4,7,9" gives
                // "4,7,9"; a trailing comma is accepted. The category must equal a Gem2GoFunktion
                // name in case, and Enum.TryParse also accepts a plain number such as "5".
                reOnrs = Regex.Match(url, @"onrs=(((\d+),?)+)"); reCategory = Regex.Match(url, @"category=(\w+)");
                // Takes the value up to the next '&' or '?'; it is URL-decoded at assignment, so
                // "%20" and '+' become spaces.
                reHeader = Regex.Match(url, @"header=([^&?]+)");
                reTyp = Regex.Match(url, @"typ=(\d+)"); reMenukachelId = Regex.Match(url, @"menukachelid=(\d+)"); reKachelgid = Regex.Match(url, @"kachelgid=([^&?]+)");
                // bool.TryParse takes only "true" or "false" in any case; "schnitzeljagd=1"
                // rejects the whole link.
                reSchnitzeljagd = Regex.Match(url, @"schnitzeljagd=([^&?]+)");
                reContentId = Regex.Match(url, @"contentid=([^&?]+)");
                reInstanceId = Regex.Match(url, @"instanceid=([^&?]+)");
                reLk = Regex.Match(url, @"lk=([^&?]+)");
                reMsgId = Regex.Match(url, @"msgId=([^&?]+)");
                // Like onrgnr, these patterns need no '?' or '&' before them, while gnr and onr
                // do. So "onrgnr=5" or "redirectonr=5" never fills Gnr or Onr, but "xonrgnr=5"
                // still fills OnrGnr.
                reRedOnr = Regex.Match(url, @"redirectonr=(\d+)");
                rePushSenderOnr = Regex.Match(url, @"senderonr=(\d+)");
                reProviderId = Regex.Match(url, @"providerId=(\d+)");
                rePcard = Regex.Match(url, @"pcardid=([^&?]+)");
                bpId = Regex.Match(url, @"bonuspromotionid=([^&?]+)");
                bqrpId = Regex.Match(url, @"bonusqrpromotionid=([^&?]+)");
                // \d+ can match a number too large for int, for example "gnr=99999999999";
                // TryParse then fails and the whole link is rejected.
                if ((reGnr.Success && !int.TryParse(reGnr.Groups[1].Value, out Gnr)) || (reOnr.Success && !int.TryParse(reOnr.Groups[1].Value, out Onr)) || (reOnrGnr.Success && !int.TryParse(reOnrGnr.Groups[1].Value, out OnrGnr)))
                {
                    break;
                }
                if (reOnrs.Success)
                {
                    Onrs = reOnrs.Groups[1].Value;
                }
                if (reCategory.Success && !Enum.TryParse<Gem2GoHttpConnection.Gem2GoFunktion>(reCategory.Groups[1].Value, out Funktion))
                {
                    break;
                }
                if (reHeader.Success)
                {
                    Header = System.Net.WebUtility.UrlDecode(reHeader.Groups[1].Value);
                }
                if ((reTyp.Success && !int.TryParse(reTyp.Groups[1].Value, out Typ)) || (reMenukachelId.Success && !int.TryParse(reMenukachelId.Groups[1].Value, out MenuKachelId)) || (reKachelgid.Success && !Guid.TryParse(reKachelgid.Groups[1].Value, out KachelGid)) || (reSchnitzeljagd.Success && !bool.TryParse(reSchnitzeljagd.Groups[1].Value, out Schnitzeljagd)))
                {
                    break;
                }
                if (reContentId.Success)
                {
                    ContentId = reContentId.Groups[1].Value;
                }
                if (reInstanceId.Success)
                {
                    InstanceId = reInstanceId.Groups[1].Value;
                }
                if (reLk.Success)
                {
                    Lk = reLk.Groups[1].Value;
                }
                if ((reMsgId.Success && !Guid.TryParse(reMsgId.Groups[1].Value, out MsgId)))
                {
                    break;
                }
                if (reRedOnr.Success && !int.TryParse(reRedOnr.Groups[1].Value, out RedirectOnr))
                {
                    break;
                }
                if (rePushSenderOnr.Success && !int.TryParse(rePushSenderOnr.Groups[1].Value, out SenderOnr))
                {
                    break;
                }
                if (reProviderId.Success && !int.TryParse(reProviderId.Groups[1].Value, out ProviderId))
                {
                    break;
                }
                if (rePcard.Success)
                {
                    PCardId = rePcard.Groups[1].Value;
                }
                if (bpId.Success)
                {
                    // Promotion ids are saved as settings during parsing, under Gnr, which is
                    // still 0 when the link has no gnr parameter.
                    string bonuspromotionid = bpId.Groups[1].Value;
                    if (!string.IsNullOrEmpty(bonuspromotionid))
                    {
                        SqlDatabase.setSetting<string>(Gnr, userSetting.SettingType.BonusPromotionId, bonuspromotionid);
                    }
                }
                if (bqrpId.Success)
                {
                    string bonusqrpromotionid = bqrpId.Groups[1].Value;
                    if (!string.IsNullOrEmpty(bonusqrpromotionid))
                    {
                        SqlDatabase.setSetting<string>(Gnr, userSetting.SettingType.BonusQrPromotionId, bonusqrpromotionid);
                    }
                }

                // Plain case-sensitive substring tests. startType and hasAllPushes are seen only
                // when preceded by '&', not as the first parameter after '?'. Mapping:
                // hasAllPushes=true sets PushValid, which becomes PushSwitchStatus Valid, while
                // islistcampain=true fills the variable hasAllPushes, which becomes IsListCampain.
                isPush = url.Contains("&startType=Push");
                PushValid = url.Contains("&hasAllPushes=true");
                hasAllPushes = url.Contains("islistcampain=true");
                // Quiz redirect applies only to a schnitzeljagd link without senderonr while
                // App.nextPoi is set, equals Onr, and the hunt list holds an active, unsent,
                // unsolved quiz point for that Onr. Example: onr=40, nextPoi 40 and a point with
                // quizOnr 41 give Funktion showmultipleanswerquiz, RedirectOnr 40 and Onr 41.
                // SenderOnr and App.solvingQuiz are set even when quizOnr is 0.
                if (Schnitzeljagd && SenderOnr <= 0 && App.nextPoi > 0)
                {
                    // User and device id are read as global settings under gnr 0, with "" when
                    // unset.
                    List<schnitzeljagdUserPunkteItem> poiList = SqlDatabase.SchnitzelJagdList(Gnr, SqlDatabase.getSetting<string>(0, userSetting.SettingType.UserId, ""), SqlDatabase.getSetting<string>(0, userSetting.SettingType.DeviceId, ""));
                    if (App.nextPoi == Onr && poiList != null && poiList.Any(a => a.poiOnr.Equals(Onr) && a.aktiv && !a.sent && a.isQuiz && !a.quizSolved))
                    {
                        schnitzeljagdUserPunkteItem poiItem = poiList.FirstOrDefault(a => a.poiOnr.Equals(Onr) && a.aktiv && !a.sent && a.isQuiz && !a.quizSolved);
                        if (poiItem.quizOnr > 0)
                        {
                            Funktion = Gem2GoHttpConnection.Gem2GoFunktion.showmultipleanswerquiz;
                            RedirectOnr = poiItem.poiOnr;
                            Onr = poiItem.quizOnr;
                        }
                        SenderOnr = poiItem.onrAsInt; // hier muss der jp als Sender gesetzt werden (es ist kein redirectjoo access notwendig - jp ist bereits zugewiesen)
                        App.solvingQuiz = true;
                    }
                }

                // The world is picked by substrings of the funktion's name, first match winning in
                // the order bonuswelt, talberexwelt, gemeindekarte. none gives 0 and every other
                // funktion gives 1; the numbers match the Worlds enum.
                if (Funktion.ToString().Contains("bonuswelt"))
                {
                    World = 2;
                }
                else if (Funktion.ToString().Contains("talberexwelt"))
                {
                    World = 3;
                }
                else if (Funktion.ToString().Contains("gemeindekarte"))
                {
                    World = 4;
                }
                else if (Funktion == Gem2GoHttpConnection.Gem2GoFunktion.none)
                {
                    World = 0;
                }
                else
                {
                    World = 1;
                }

                App.autoSwitched = true;
                // OnrGnr falls back to Gnr when the link has none. Funktion becomes openonrs when
                // onrs is present, the server interface version is at least 300 and the platform
                // is not WPF. Example: "onrs=4,7" on Android with IfVersionId 300 opens openonrs
                // whatever the category said.
                return new App.AppStartParameter { Gnr = Gnr, Onr = Onr, RedirectOnr = RedirectOnr, ProviderId = ProviderId, SenderOnr = SenderOnr, OnrGnr = OnrGnr != 0 ? OnrGnr : Gnr, Onrs = Onrs, Funktion = string.IsNullOrEmpty(Onrs) || Gem2GoHttpConnection.IfVersionId < 300 || Device.RuntimePlatform == "WPF" ? Funktion : Gem2GoHttpConnection.Gem2GoFunktion.openonrs, Header = Header, Typ = Typ > 0 ? Typ : 0, Schnitzeljagd = Schnitzeljagd, KachelGid = KachelGid, isPush = isPush, ContentId = ContentId, Lk = Lk, MsgId = MsgId, PushSwitchStatus = PushValid ? itemBase.SwitchStatus.Valid : itemBase.SwitchStatus.NoSwitch, InstanceId = InstanceId, MenuKachelId = MenuKachelId > 0 ? MenuKachelId : 0, PCardId = PCardId, IsListCampain = hasAllPushes, Worlds = World };
            }
            // Reached for a null url and through every break, that is, whenever the link is
            // rejected.
            return null;
        }

        /// <summary>
        /// Background warm-up of the calendar, waste calendar and yellow-pages lists for the given
        /// municipality. It first polls once per second, up to 15 times, until IfCode is set and
        /// the token has not expired; after the 15th try it goes on regardless. Each kind found
        /// starts its own PreloadList task, and errors are only logged.
        /// </summary>
        public void PreLoadLargeLists(int gnr, int sprachId, List<gem2go.data.sql.menuItem> instanceMenuItems)
        {
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    for (int Retry = 15; Retry > 0 && (string.IsNullOrEmpty(Gem2GoHttpConnection.IfCode) || DateTime.Now >= Gem2GoHttpConnection.TokenValidUntil); Retry--)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                    menuItem kalenderListItem = null;
                    if (instanceMenuItems != null)
                    {
                        // Only the first tile with each funktion is preloaded; later tiles with
                        // the same funktion are ignored.
                        if (instanceMenuItems.Any(a => a.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.kalender))
                        {
                            kalenderListItem = instanceMenuItems.FirstOrDefault(a => a.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.kalender);
                        }
                    }
                    if (kalenderListItem != null)
                    {
                        PreloadList<jsonKalenderListItem>(gnr, sprachId, kalenderListItem);
                    }
                    menuItem muellkalenderListItem = null;
                    if (instanceMenuItems != null)
                    {
                        if (instanceMenuItems.Any(a => a.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.muellkalender))
                        {
                            muellkalenderListItem = instanceMenuItems.FirstOrDefault(a => a.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.muellkalender);
                        }
                    }
                    if (muellkalenderListItem != null)
                    {
                        PreloadList<jsonKalenderListItem>(gnr, sprachId, muellkalenderListItem);
                    }
                    menuItem gelbeseitenListItem = null;
                    if (instanceMenuItems != null)
                    {
                        if (instanceMenuItems.Any(a => a.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.gelbeseiten))
                        {
                            gelbeseitenListItem = instanceMenuItems.FirstOrDefault(a => a.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.gelbeseiten);
                        }
                    }
                    if (gelbeseitenListItem != null)
                    {
                        PreloadList<jsonGelbeSeiteListItem>(gnr, sprachId, gelbeseitenListItem);
                    }
                }
                catch (System.Exception ex)
                {
                    Log.Invoke("preloadlist error: " + ex.ToString());
                }
            });
        }
        /// <summary>
        /// Runs in its own task and blocks on .Result inside it. The connection uses
        /// instanceRootDomain, so the domain of the active config is used whatever gnr is passed.
        /// Failures are logged with the funktion name and not rethrown.
        /// </summary>
        private void PreloadList<T>(int gnr, int sprachId, gem2go.data.sql.menuItem menuItem) where T : jsonDataItem
        {
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    await Task.Delay(TimeSpan.FromSeconds(0));
                    List<T> itemlist = null;
                    if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.muellkalender)
                    {
                        // The waste calendar needs two requests: the street list first, then the
                        // kalender category (not muellkalender) filtered by the first street's
                        // first house number's type ids.
                        List<jsonMuellkalenderStrassen> jsonList = new Gem2GoHttpConnection(gnr, sprachId, instanceRootDomain).getDataList<jsonMuellkalenderStrassen>(menuItem.KachelFunktion.ToString(), null).Result;
                        // If either list is empty, FirstOrDefault yields null, the member access
                        // throws and the catch below logs it.
                        List<int> hnrs = jsonList.FirstOrDefault().hnrs.FirstOrDefault().muellkalendertypoonrs;
                        // Type ids are sent comma-joined, for example [3,8] gives "3,8"; a null id
                        // list sends an empty typeids value.
                        itemlist = new Gem2GoHttpConnection(gnr, sprachId, instanceRootDomain).getDataList<T>(Gem2GoHttpConnection.Gem2GoFunktion.kalender.ToString(), new KeyValuePair<string, string>("kachelgid", menuItem.KachelGid.ToString()), new KeyValuePair<string, string>("typeids", hnrs != null ? string.Join(",", hnrs) : "")).Result;
                    }
                    else
                    {
                        List<KeyValuePair<string, string>> param = new List<KeyValuePair<string, string>>();
                        param.Add(new KeyValuePair<string, string>("kachelgid", menuItem.KachelGid.ToString()));
                        // kalender and gelbeseiten also send kachelid; the other funktions send
                        // only kachelgid and typ.
                        if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.kalender || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.gelbeseiten)
                        {
                            param.Add(new KeyValuePair<string, string>("kachelid", menuItem.KachelId.ToString()));
                        }
                        if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.gelbeseiten)
                        {
                            // For yellow pages typ is the first positive of TypoOnr and TypId,
                            // else GelbeseiteTypId even if that is 0. Example: TypoOnr 0 and TypId
                            // 12 send typ=12.
                            if (menuItem.TypoOnr > 0)
                            {
                                param.Add(new KeyValuePair<string, string>("typ", menuItem.TypoOnr.ToString()));
                            }
                            else if (menuItem.TypId > 0)
                            {
                                param.Add(new KeyValuePair<string, string>("typ", menuItem.TypId.ToString()));
                            }
                            else
                            {
                                param.Add(new KeyValuePair<string, string>("typ", menuItem.GelbeseiteTypId.ToString()));
                            }
                        }
                        else
                        {
                            // Other funktions send TypoOnr as typ, even when it is 0 or negative.
                            param.Add(new KeyValuePair<string, string>("typ", menuItem.TypoOnr.ToString()));
                        }
                        itemlist = new Gem2GoHttpConnection(gnr, sprachId, instanceRootDomain).getDataList<T>(menuItem.KachelFunktion.ToString(), param.ToArray()).Result;
                    }
                    // Only the item count is logged, 0 for a null result; the list itself is not
                    // kept here.
                    Log.Invoke("preload " + menuItem.KachelFunktion.ToString() + ": " + (itemlist != null ? itemlist.Count : 0));
                }
                catch (System.Exception ex)
                {
                    Log.Invoke("preload " + menuItem.KachelFunktion.ToString() + ": " + ex.ToString());
                }
            });
        }

		public int GetLastUsedGnr(gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion funktionToOpen)
		{
			// Loads the full municipality list through GemeindeData for App.IndependentGnr.
			GemeindeData _gemeindeData = new GemeindeData(App.IndependentGnr);
			List<gemeindeListItem> gemeindeListe = _gemeindeData.GetGemeindeList(false);
			List<gemeindeFavorite> favorites = SqlDatabase.gemeindeFavoriteGetList();
            // Returns 0 when there are no favourites or no municipality list.
            if (favorites != null && favorites.Any() && gemeindeListe != null && gemeindeListe.Any())
			{
				// Favourites missing from the list are dropped by the join; each one left is
				// rebuilt from list data through GetFavoriteFromGemeindeItem, keeping only its
				// stored LastUsed, and sorted newest first.
				ObservableCollection<gemeindeFavorite> result = new ObservableCollection<gemeindeFavorite>(favorites.Join(gemeindeListe, fav => fav.Gnr, gmd => gmd.Gnr, (fav, gmd) => GetFavoriteFromGemeindeItem(gmd, fav.LastUsed)).OrderByDescending(x => x.LastUsed));
                gemeindeFavorite favToOpen = null;
                // Light-only funktions prefer the newest non-pro favourite and the rest of
                // IsProOnlyFunktion prefer the newest pro one. When no favourite fits, the newest
                // of all is used. ukmood is light-only and pro-only, but the first branch wins for
                // it.
                if (IsLightOnlyFunktion(funktionToOpen))
                {
                    favToOpen = result.Where(w => !w.IsPro).FirstOrDefault();
                }
                else if (IsProOnlyFunktion(funktionToOpen))
                {
                    favToOpen = result.Where(w => w.IsPro).FirstOrDefault();
                }
                if(favToOpen == null) favToOpen = result.FirstOrDefault();
                return favToOpen != null ? favToOpen.Gnr : 0;
			}
            return 0;
		}

        /// <summary>
        /// Only ukmood counts as light-only.
        /// </summary>
        public bool IsLightOnlyFunktion(Gem2GoHttpConnection.Gem2GoFunktion funktion)
        {
            switch (funktion)
            {
                case Gem2GoHttpConnection.Gem2GoFunktion.ukmood:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false for the nine listed funktions and true for every other, so GetLastUsedGnr
        /// prefers a pro favourite for every funktion outside this list.
        /// </summary>
        public bool IsProOnlyFunktion(Gem2GoHttpConnection.Gem2GoFunktion funktion)
        {
            switch (funktion)
            {
                case Gem2GoHttpConnection.Gem2GoFunktion.loginaccount:
                case Gem2GoHttpConnection.Gem2GoFunktion.skizzenbuch:
                case Gem2GoHttpConnection.Gem2GoFunktion.bibliothek:
                case Gem2GoHttpConnection.Gem2GoFunktion.abstimmung:
                case Gem2GoHttpConnection.Gem2GoFunktion.werbekarte:
                case Gem2GoHttpConnection.Gem2GoFunktion.qrscanner:
                case Gem2GoHttpConnection.Gem2GoFunktion.ukmood:
                case Gem2GoHttpConnection.Gem2GoFunktion.checkin:
                case Gem2GoHttpConnection.Gem2GoFunktion.nfccheck:
                    return false;
            }
            return true;
        }

        public void printViewContainerInfo(string info, List<MainPageViewContainer> viewContainers)
        {
            Log.Invoke("Aktuelle ViewContainer (" + info + "):");
            foreach (MainPageViewContainer vc in viewContainers)
            {
                // Writes one log line per container with its content type name ("NULL" without
                // content), content type and park position.
                Log.Invoke("type: " + (vc.Content != null ? vc.Content?.GetType().Name : "NULL") + " / content: " + vc.ContentType + "  / pos: " + vc.ParkPosition);
            }
            Log.Invoke("");
        }

        /// <summary>
        /// CallerMemberName fills caller with the calling member's name; all containers go into one
        /// log entry, one line each.
        /// </summary>
        public void LogViewContainerStatus(List<MainPageViewContainer> viewContainers, [CallerMemberName] string caller = "")
        {
            var sb = new StringBuilder();
            foreach (MainPageViewContainer vc in viewContainers)
                sb.AppendLine(string.Format("{0} -content: {1}, content-type: {2}, park-position: {3}",
                    caller, vc.Content != null ? vc.Content.GetType().Name : "NULL", vc.ContentType, vc.ParkPosition));
            Log.Invoke(sb.ToString());
        }

        public void GetNewNotificationsAsync(List<MainPageViewContainer> viewContainers, Gem2GoHttpConnection instanceHttpConnection)
        {
            Task.Factory.StartNew(async () =>
            {
                // Polls once per second, up to 10 times, for IfCode only; unlike PreLoadLargeLists
                // the token expiry is not checked, and after the tenth try it goes on regardless.
                for (int Retry = 10; Retry > 0 && string.IsNullOrEmpty(Gem2GoHttpConnection.IfCode); Retry--)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
                MainPageViewContainer currentView = null;
                if (viewContainers != null && viewContainers.Any())
                {
                    // The last container is taken as the visible one.
                    currentView = viewContainers.Last();
                }
                // Nothing is loaded when no container has content or when the message center view
                // is on top; GetNewNotifications' result is discarded.
                if (currentView != null && currentView.Content != null && !(currentView.Content is nachrichtencenterView))
                {
                    await GetNewNotifications(instanceHttpConnection, false, false);
                }
            });
        }

        /// <summary>
        /// Returns true only after a full load. It returns false on WPF, when a load is still
        /// marked running, or when an exception was caught. With force it first waits up to 10 ×
        /// 500 ms = 5 s for a running load to finish; without force a running load makes it return
        /// false at once.
        /// </summary>
        public static async Task<bool> GetNewNotifications (Gem2GoHttpConnection con, bool ShowInfo = false, bool force = false)
        {
            if (Device.RuntimePlatform != "WPF")
            {
                try
                {
                    if (force)
                    {
                        for (int Retry = 10; Retry > 0 && nachrichtenDienstLoading; Retry--)
                        {
                            await Task.Delay(TimeSpan.FromMilliseconds(500));
                        }
                    }
                    if (!nachrichtenDienstLoading)
                    {
                        nachrichtenDienstLoading = true;
                        // The clear is posted to the main thread before any of the adds below, so
                        // it does not wait for the request to finish.
                        Device.BeginInvokeOnMainThread(() => { notifications.Clear(); });//clear Notifications
                        List<pushmsg> oldPushMsg = SqlDatabase.GetPushMsgList().Where(w => (DateTime.Now - w.LastReceived).Days >= 2).ToList();
                        if (oldPushMsg != null)
                        {
                            foreach (pushmsg pm in oldPushMsg)
                            {//2 Tage alte GetPushMsg aus der Datenbank entfernen
                                SqlDatabase.DelPushMsgList(pm);
                            }
                        }
                        // Read markers are aged against DateTime.UtcNow, while push messages above
                        // use DateTime.Now. .Days counts whole days, so an entry 47 hours old
                        // gives 1 and is kept.
                        List<pushMsgRead> inputList = SqlDatabase.GetPushMsgRead(con.Gnr).Where(w => (DateTime.UtcNow - w.ReadDate).Days >= 2).ToList();
                        if (inputList != null)
                        {
                            foreach (pushMsgRead pmr in inputList)
                            {//2 Tage alte PushMsgRead aus der Datenbank entferenen
                                SqlDatabase.pushMsgReadDel(pmr);
                            }
                        }
                        // The markers left after the cleanup decide below which messages count as
                        // read.
                        List<pushMsgRead> readList = SqlDatabase.GetPushMsgRead(con.Gnr).ToList();//lokale gelesene Push Messages Liste holen
                        List<KeyValuePair<string, string>> param = new List<KeyValuePair<string, string>>();
                        if (Gem2GoHttpConnection.PushGid != null) param.Add(new KeyValuePair<string, string>("pgid", Gem2GoHttpConnection.PushGid.ToString()));
                        // The device id is URL-escaped; an empty id still sends the parameter with
                        // an empty value.
                        param.Add(new KeyValuePair<string, string>("deviceRegId", (!string.IsNullOrEmpty(Gem2GoHttpConnection.AppDeviceId)) ? Uri.EscapeDataString(Gem2GoHttpConnection.AppDeviceId) : ""));
                        param.Add(new KeyValuePair<string, string>("platformid", ((int)Gem2GoHttpConnection.AppPushPlatform).ToString()));
                        param.Add(new KeyValuePair<string, string>("appName", Uri.EscapeDataString(Gem2GoHttpConnection.PkgAppName)));
                        // IfVersion that is not numeric gives 0. chkversion=true is sent when the
                        // stored function version is lower. Example: stored 5 and IfVersion "7"
                        // send it; with no stored value the default -1 is lower than 0, so it is
                        // sent even then.
                        int i = 0; int.TryParse(Gem2GoHttpConnection.IfVersion, out i);
                        if (SqlDatabase.getSetting<int>(0, userSetting.SettingType.functionVersion, -1) < i)
                            param.Add(new KeyValuePair<string, string>("chkversion", "true"));
                        // ShowInfo chooses findPushMsgInfo instead of findPushMsg as the request
                        // category.
                        List<jsonNotificationListItem> inputNot = await con.getDataList<jsonNotificationListItem>((ShowInfo ? Gem2GoHttpConnection.Gem2GoFunktion.findPushMsgInfo : Gem2GoHttpConnection.Gem2GoFunktion.findPushMsg).ToString(), param.ToArray());
                        if (inputNot != null && inputNot.Count > 0)
                        {
                            string defFoto = "";
                            // The default photo is the FavImage of the connection's municipality
                            // from the local list, or "" when it is not listed.
                            var gmdListe = SqlDatabase.gemeindeListItemGetList();
                            if(gmdListe != null && gmdListe.Any(a => a.Gnr == con.Gnr))
                                defFoto = gmdListe.FirstOrDefault(a => a.Gnr == con.Gnr).FavImage;
                            foreach (jsonNotificationListItem jsonItem in inputNot)
                            {
                                notificationItem sni = new notificationItem();
                                sni.loadFromJson(con.Gnr, true, jsonItem);
                                // A message is read when a marker has the same MsgId and the same
                                // onr, with onr 0 compared as Int32.MinValue. A read message with
                                // ShowInSlider is skipped by continue and not added to
                                // notifications.
                                if (readList != null && readList.Any(a => a.MsgId == sni.MsgId && a.Onr == ((sni.onrAsInt == 0) ? Int32.MinValue : sni.onrAsInt)))
                                { //nur wenn die push gelesen wurde -> read = true
                                    if (sni.ShowInSlider) continue;//everytime show 'nachrichtensetting' push msg in slider
                                    sni.Gelesen = true;
                                }
                                if (string.IsNullOrEmpty(sni.Foto))
                                {
                                    sni.Foto = defFoto;
                                }
                                if (string.IsNullOrWhiteSpace(sni.Header))
                                {
                                    sni.Header = AppResourceTexts.appTitle;
                                }
                                // Only for info requests: a message with neither onr nor onrgnr
                                // (both Int32.MinValue) has "{0}" in its Bezeichnung filled with
                                // MobileName. Example: "Hello {0}" with MobileName "Town" gives
                                // "Hello Town". Without a mobile name the Bezeichnung is emptied.
                                if ((sni.onrAsInt == Int32.MinValue) && (sni.onrGnrAsInt == Int32.MinValue) && !string.IsNullOrEmpty(sni.Bezeichnung) && ShowInfo)
                                {
                                    if (!string.IsNullOrEmpty(instanceConfig.MobileName))
                                    {
                                        sni.Bezeichnung = sni.Bezeichnung.Replace("{0}", instanceConfig.MobileName);
                                    }
                                    else
                                    {
                                        sni.Bezeichnung = "";
                                    }
                                }
                                // Each item is posted separately; sni is a new local on each pass,
                                // so every lambda adds its own item.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    notifications.Add(sni);//Dem Notifications-Container die Nachrichten hinzufuegen
                                });
                            }

                            // New-tile entries are built only in the Default world and only when
                            // the server returned at least one message.
                            if (eWorlds == Worlds.Default)
                            {
                                List<int> NewItems = new List<int>();
                                foreach (newMenuItem newItem in SqlDatabase.gemeindeKachelGetListNew(con.Gnr))
                                {
                                    // Skips tiles used within the last day, tiles without funktion
                                    // or without FontChar. Example: a tile last used 20 hours ago
                                    // is skipped, one used 30 hours ago can be listed.
                                    if (DateTime.Now.AddDays(-1) < newItem.LastUsed || newItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.none || string.IsNullOrEmpty(newItem.FontChar)) continue;
                                    // NewItems holds the ids already added, so each KachelId is
                                    // listed once.
                                    if (NewItems.Any(a => a.Equals(newItem.KachelId)) || newItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.none) continue;
                                    NewItems.Add(newItem.KachelId);
                                    notificationItem sni = new notificationItem();
                                    sni.loadMenuItem(newItem);
                                    sni.Foto = null;
                                    if (string.IsNullOrWhiteSpace(sni.Header))
                                    {
                                        sni.Header = AppResourceTexts.lblFunkion;
                                    }
                                    // Transparent from getColor means the tile sets no colour; the
                                    // instance config's colours are used instead.
                                    sni.BackgroundColor = newItem.getColor(newItem.BackgroundColor);
                                    if (sni.BackgroundColor == Color.Transparent)
                                    {
                                        sni.BackgroundColor = instanceConfig.GetBackgroundColor;
                                    }
                                    sni.BorderColor = newItem.getColor(newItem.BorderColor);
                                    if (sni.BorderColor == Color.Transparent)
                                    {
                                        sni.BorderColor = instanceConfig.GetBorderColor;
                                    }
                                    sni.HeaderInfo = AppResourceTexts.lblUdate;
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        notifications.Add(sni);//Notifications-Container mit Neue Nachricht erweitern
                                    });
                                }
                            }
                        }
                        // The badge is cleared after every completed load, even when the server
                        // returned no messages.
                        Gem2GoBotBarController.SetBadge(false);
                        nachrichtenDienstLoading = false;
                        return true;
                    }
                }
                catch (Exception e)
				{
					// Errors are only logged; the finally resets the flag and the method then
					// returns false.
					Log.Invoke("Notifications could not be loaded: " + e.ToString());
				}
                finally
				{
					nachrichtenDienstLoading = false;
				}
			}

            return false;
		}

        /// <summary>
        /// Does nothing in kiosk mode (KioskGnr not 0); otherwise it runs in a background task and
        /// the caller does not wait.
        /// </summary>
        public static void SetFavorit(int gnr, bool removed = false)
        {
            if (App.KioskGnr == 0)
            {
                Task.Factory.StartNew(async () =>
                {
                    try
                    {
                        await Task.Delay(0);
                        bool doIt = false;
                        if (!removed)
                        {
                            long lastOpen = SqlDatabase.getSetting<long>(gnr, userSetting.SettingType.gemeindeFavoriteLastOpen, Int64.MinValue);
                            // Adding is sent at most once per 7 days per municipality: the last
                            // send is stored as DateTime.Now ticks. Example: a send 3 days ago
                            // gives TotalDays 3 and nothing is sent; a stamp of Int64.MinValue
                            // always sends.
                            doIt = (lastOpen == Int64.MinValue || (DateTime.Now - new DateTime(lastOpen)).TotalDays > 7);
                        }
                        if (removed || doIt)
                        {//if doIt (7 tage überschritten) or removed is true then send update to server
                            Gem2GoHttpConnection con = new Gem2GoHttpConnection(gnr, (int)App.CurrentLanguage, null, false);
                            // Blocks on .Result inside the task and ignores the server's reply. If
                            // the call throws, the stamp below is not written, so the next call
                            // tries again.
                            string ret = new Gem2GoHttpConnection(con.Gnr, con.SprachId, null, false).setFavorit(gnr, removed).Result;
                            // A removal resets the stamp to Int64.MinValue, so a later add is sent
                            // at once.
                            SqlDatabase.setSetting<long>(gnr, userSetting.SettingType.gemeindeFavoriteLastOpen, removed ? Int64.MinValue : DateTime.Now.Ticks);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Invoke(ex.ToString());
                    }
                });
            }
        }

        /// <summary>
        /// Returns true when the input is invalid. Text is read only from EditorRender or
        /// EntryRender; other InputView types leave Value null and count as invalid. Value keeps
        /// the cleaned text even when invalid.
        /// </summary>
        public static bool IsInputInvalid(InputView input, string validationExpression, out string Value)
        {
            Value = null;
            if (input is EditorRender && !string.IsNullOrEmpty(((EditorRender)input).Text))
                Value = ((EditorRender)input).Text.Trim();
            if (input is EntryRender && !string.IsNullOrEmpty(((EntryRender)input).Text))
                Value = ((EntryRender)input).Text.Trim();
            if (Value != null)
                Value = Value.Replace(" ", ""); // entferne Leerzeichen
            // Regex.IsMatch is not anchored unless validationExpression is, so "\d+" also accepts
            // "a1". Invalid input turns the background red and valid input resets it to
            // transparent.
            if (string.IsNullOrEmpty(Value) || !Regex.IsMatch(Value, validationExpression))
            {
                input.BackgroundColor = ThemeColor.Instance.ColorRed;
                return true;
            }
            input.BackgroundColor = Color.Transparent;
            return false;
        }

        public static void SetNFCLanguage()
        {
            // Configures the NFC plugin with German as default language and German texts for its
            // dialogs and results.
            Plugin.NFC.CrossNFC.Current.SetConfiguration(new Plugin.NFC.NfcConfiguration
            {
                DefaultLanguageCode = "de",
                Messages = new Plugin.NFC.UserDefinedMessages
                {
                    NFCSessionInvalidated = "Sitzung für ungültig erklärt",
                    NFCSessionInvalidatedButton = "OK",
                    NFCWritingNotSupported = "Das Schreiben von NFC TAGs wird auf diesem Gerät nicht unterstützt",
                    NFCDialogAlertMessage = "Bewegen Sie Ihr Gerät näher an das NFC-Tag heran",
                    NFCErrorRead = "Lesefehler. Bitte versuchen Sie es erneut",
                    NFCErrorEmptyTag = "Dieses Tag ist leer",
                    NFCErrorReadOnlyTag = "Dieses Tag ist nicht beschreibbar",
                    NFCErrorCapacityTag = "Die Kapazität dieses TAGs ist zu gering",
                    NFCErrorMissingTag = "Kein Tag gefunden",
                    NFCErrorMissingTagInfo = "Keine Informationen zum Schreiben auf das Tag",
                    NFCErrorNotSupportedTag = "Dieses Tag wird nicht unterstützt",
                    NFCErrorNotCompliantTag = "Dieses Tag ist nicht NDEF-kompatibel",
                    NFCErrorWrite = "Keine Informationen auf das Tag zu schreiben",
                    NFCSuccessRead = "Erfolgreiches Lesen",
                    NFCSuccessWrite = "Schreiben erfolgreich",
                    NFCSuccessClear = "Erfolgreiche Löschung"
                }
            });
        }

        /// <summary>
        /// Rebuilds the bonus-neighbour rows: first it removes rows pointing to gnr and to each
        /// neighbour, then adds for each neighbour other than gnr a row keyed by the neighbour that
        /// points to the list item's Gnr. Example: neighbours 11 and 12 listing Gnr 10 give rows
        /// 11→10 and 12→10, so GetBonusNeighborsGemeinde resolves 11 to 10.
        /// </summary>
        public static void AddBonusNeighborsGemeinde(int gnr)
        {
            ClearBonusNeighborsGemeinde(gnr);
            List<neighboursBonus> nBonus = SqlDatabase.gemeindeNeighboursBonusGetList(gnr);
            if (nBonus != null)
            {
                foreach (neighboursBonus n in nBonus)
                {
                    ClearBonusNeighborsGemeinde(n.onrGnrAsInt);
                }
                foreach (neighboursBonus n in nBonus)
                {
                    if (n.onrGnrAsInt != gnr)
                    {
                        neighboursBonusGemeinde nBonusGemeinde = new neighboursBonusGemeinde { Gnr = n.onrGnrAsInt, onrgnr = n.Gnr.ToString() };
                        SqlDatabase.neighboursBonusGemeindeAdd(nBonusGemeinde);
                    }
                }
            }
        }

        public static void ClearBonusNeighborsGemeinde(int gnr)
        {
            // Deletes the rows whose target (onrgnr) is gnr, not the rows keyed by gnr.
            List<neighboursBonusGemeinde> inputList = SqlDatabase.neighboursBonusGemeindeGetList().Where(w => w.onrGnrAsInt == gnr).ToList();
            if (inputList != null)
            {
                foreach (neighboursBonusGemeinde nBonusGemeinde in inputList)
                {
                    SqlDatabase.neighboursBonusGemeindeDel(nBonusGemeinde);
                }
            }
        }

        public static int GetBonusNeighborsGemeinde()
        {
            List<neighboursBonusGemeinde> inputList = SqlDatabase.neighboursBonusGemeindeGetList();
            // The row keyed by the active municipality gives the municipality whose bonus data is
            // used; without a row or with a target of 0 or below, the active gnr itself is
            // returned.
            neighboursBonusGemeinde nBonusGemeinde = SqlDatabase.neighboursBonusGemeindeGetList().Where(w => w.Gnr == instanceConfig.Gnr).FirstOrDefault();
            if (nBonusGemeinde != null && nBonusGemeinde.onrGnrAsInt > 0)
            {
                return nBonusGemeinde.onrGnrAsInt;
            }
            return instanceConfig.Gnr;
        }

        /// <summary>
        /// Switches the current world when a function targets a world the instance supports and
        /// that is not already active. startinstance leaves any other world for the default one.
        /// bonwewebview never enters the bonus world.
        /// </summary>
        public static bool RedirectToWorld(gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion funktion)
        {
            // Checks run in order, so bonuswelt is tested first. A world is entered only when the
            // instance config enables it. A funktion of the world already active returns false and
            // changes nothing; any funktion other than startinstance leaves a non-default world as
            // it is.
            bool ret = false;
            if (!IsBonusWorld && instanceConfig.HasBonusWelt && funktion != Gem2GoHttpConnection.Gem2GoFunktion.bonwewebview && funktion.ToString().Contains("bonuswelt"))
            {
                ret = true;
                eWorlds = Worlds.Bonus;
            }
            else if (!IsTalberexWorld && funktion.ToString().Contains("talberexwelt") && instanceConfig.HasTalberexWelt)
            {
                ret = true;
                eWorlds = Worlds.Talberex;
            }
            else if (!IsGemeindekarteWorld && funktion.ToString().Contains("gemeindekarte") && instanceConfig.HasGemeindekarte)
            {
                ret = true;
                eWorlds = Worlds.Gemeindekarte;
            }
            else if (eWorlds != Worlds.Default && funktion == Gem2GoHttpConnection.Gem2GoFunktion.startinstance)
            {
                ret = true;
                eWorlds = Worlds.Default;
            }
            return ret;
        }
    }

    /// <summary>A world's entry of the bottom sheet: the newest records of its start funktion.</summary>
    public class BssInfo
    {
        /// <summary>
        /// Municipality whose start list this is.
        /// </summary>
        public int Gnr { get; set; }
        public Gem2GoHttpConnection.Gem2GoFunktion Funktion { get; set; }
        /// <summary>
        /// The list as returned by getDataList; entries added by GetNewDataList never hold null
        /// here, though the list can be empty.
        /// </summary>
        public List<jsonDataItem> Items { get; set; }
    }
}
