/*
 * Switches the page to the municipality numbered by gnr, running on a background flow that
 * repeatedly posts work to the UI thread and blocks on an AutoResetEvent until that work has
 * signalled. Scanning and offline downloading for a different municipality are stopped first, then
 * the visible views are reset and a connection is created. Configuration and tile groups and items
 * are then loaded from the local database for the active world and filtered by kiosk mode, world
 * visibility and, for one run mode, the user's stored age and gender. The result is handed to the
 * menu, and the favorites menu, tracking, push state, update gallery and screen orientation are
 * finished last. In the Bonus world, a different main municipality makes the method restart the
 * switch for that municipality and return early.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using MvvmHelpers;
using Newtonsoft.Json;
using Syncfusion.DataSource.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using static Gem2Go.App;
using static gem2go.data.Gem2GoHttpConnection;
using FFImageLoading.Forms;
using System.Net.Http;
using XF.Material.Forms.UI;
using System.Net.Http.Headers;

namespace Gem2Go.views
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// gnr is the target municipality and mode decides how much of the UI is reset.
        /// afterPrepareOnUiThread runs only for first-load and reload modes, push_data marks a
        /// launch from a push, list campaign or beacon instance, forceNewList bypasses cached
        /// lists, and isRedirect marks the second pass after a Bonus-world redirect.
        /// </summary>
        private async Task PrepareNewGemeinde(int gnr, FavoritenView.GemeindeSwitchMode mode, Action afterPrepareOnUiThread = null, PushRed push_data = null, bool forceNewList = false, bool isRedirect = false)
        {
            MainPage mainPage = this;
            Action buildMenu = new Action(() => mainPage.SetTopStandardView(null));
            bool isPrepared = false;
            bool setPushGelesen = false;
            // isPrepared is true when the current connection already targets gnr. In that case
            // loading is mostly skipped, favorites restore old positions, and the final bottom
            // sheet reload at the end is not reached.
            isPrepared = mainPage.instanceHttpConnection != null && mainPage.instanceHttpConnection.Gnr == gnr;
            // A running beacon scanner bound to another municipality is stopped and the global (0)
            // beacon setting is switched off. That setting is read again further down, so no
            // beacon popup or scanner start follows unless it is enabled again.
            if (!isPrepared && App.taskBeaconScanner != null && App.ScannerGnr != gnr)
            {
                LayoutSettings.reduzeFaktor = 1;
                App.StopBeaconScannerTask();
                SqlDatabase.setSetting<bool>(0, userSetting.SettingType.isBeaconEnabled, false);
                Device.BeginInvokeOnMainThread((Action)(() => App.LogEvent("onBeaconScanner", new Dictionary<string, string>()
        {
          {
            "action",
            "stop"
          }
        })));
            }
            // The offline download of the previous municipality is cancelled and stopped before the
            // new one loads. The stop is only logged outside kiosk mode.
            if (!isPrepared && App.offlineDownloader != null && App.offlineDownloader.isRunning)
            {
                if (App.offlineDownloader.ctsMapDownload != null)
                    App.offlineDownloader.ctsMapDownload.Cancel();
                App.offlineDownloader.Stop();
                if (App.KioskGnr == 0)
                    Device.BeginInvokeOnMainThread((Action)(() => App.LogEvent("offlineDownloadControl", new Dictionary<string, string>()
        {
          {
            "action",
            "stop"
          }
        })));
            }
            // The background flow waits here until the UI block below calls Set. After WaitOne
            // returns, the views are reset and instanceHttpConnection is non-null.
            AutoResetEvent areWaitUIThread1 = new AutoResetEvent(false);
            Device.BeginInvokeOnMainThread((Action)(() =>
            {
                // The busy indicator is changed only when it is not already showing. The welcome
                // mode shows the intro, the no-welcome mode shows the loading state, and every
                // other mode leaves it unchanged.
                if (!mainPage.busyIndicator.IsLoading)
                {
                    if (mode == FavoritenView.GemeindeSwitchMode.LoadGemeindeWithWelcome)
                    {
                        mainPage.busyIndicator.setIntro();
                    }
                    else if (mode == FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome)
                    {
                        mainPage.busyIndicator.setLoading(true);
                    }
                }
                
                mainPage.CloseBottomInfoSheet();
                // Only real switches clear the screen. Every view container except the menu and
                // favorites layout is removed, and the index is stepped back after each removal
                // because the remaining items shift down by one.
                if (mode != FavoritenView.GemeindeSwitchMode.FirstLoadGemeinde && mode != FavoritenView.GemeindeSwitchMode.ReloadGemeinde)
                {
                    mainPage.SetBarButtons(null, new ViewContainer.BarButtonEventArgs()
                    {
                        addButton = false,
                        barButtons = MainPage.BarButtons.None
                    });
                    for (int index = 0; index < mainPage.viewContainers.Count; ++index)
                    {
                        if (mainPage.viewContainers[index].ContentType == MainPageViewContainer.ViewContentType.Menu || mainPage.viewContainers[index].ContentType == MainPageViewContainer.ViewContentType.FavoritenLayout)
                            continue;
                        mainPage.removeViewContainer(mainPage.viewContainers[index]);
                        --index;
                    }
                    // The same shift-and-step-back pattern removes every root grid child except
                    // mainLayout and Menu.
                    for (int index = 0; index < mainPage.rootGrid.Children.Count; ++index)
                    {
                        if (mainPage.rootGrid.Children[index] != mainPage.mainLayout && mainPage.rootGrid.Children[index] != mainPage.Menu)
                        {
                            mainPage.rootGrid.Children.RemoveAt(index);
                            --index;
                        }
                    }
                    if (mainPage.viewContainers.Count > 0 && mainPage.viewContainers[0].ContentType == MainPageViewContainer.ViewContentType.FavoritenLayout && mainPage.viewContainers[0].ParkPosition == MainPageViewContainer.ViewParking.Left)
                        mainPage.viewContainers[0].viewMove(MainPageViewContainer.ViewParking.Left, true);
                    // Both paths end with mainLayout fully opaque. FadeTo with duration 0 is used
                    // only when animations are enabled.
                    if (!App.IsAnimationEnabled())
                        mainPage.mainLayout.Opacity = 1.0;
                    else
                        mainPage.mainLayout.FadeTo(1.0, 0);
                    mainPage.innerLayout.viewMove(MainPageViewContainer.ViewParking.Right, true);
                    mainPage.settingLayout.viewMove(MainPageViewContainer.ViewParking.Right, true);
                }
                // The connection is created here, before Set, so that code after WaitOne can rely
                // on it. It is replaced again at 124 when the full load runs.
                if (!isPrepared)
                    mainPage.instanceHttpConnection = new Gem2GoHttpConnection(gnr, (int)App.CurrentLanguage, Tools.instanceRootDomain, false);
                areWaitUIThread1.Set();
            }));
            areWaitUIThread1.WaitOne();
            // A full load runs for a new municipality with gnr > 0, for a push, list-campaign or
            // beacon-instance launch, or for a reload. For example, isPrepared true with no push
            // data in a welcome mode skips to the else branch and keeps the current menu lists.
            if ((!isPrepared && gnr > 0) || (push_data != null && (push_data.isPush || push_data.IsListCampain || !string.IsNullOrEmpty(push_data.InstanceId))) || mode == FavoritenView.GemeindeSwitchMode.ReloadGemeinde)
            {
                GemeindeData gmdData = new GemeindeData(App.IndependentGnr);
                // Two run modes also refresh the municipality list. The server fetch runs on the
                // thread pool and is awaited, and only when there is no push, no instance id and
                // the connection counts as fast.
                if (App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa || App.ApplicationRunAs == App.AppRunAs.Kommunalmesse)
                {
                    FavoritenView.gemeinden = gmdData.GetGemeindeList(false, true);
                    if ((push_data == null || !push_data.isPush) && ((push_data == null || push_data.InstanceId == null || !(push_data.InstanceId != string.Empty)) && App.IsConnectedFast.Invoke()) && gmdData != null)
                        await Task.Factory.StartNew(() => gmdData.LoadGemeindeJsonDataFromServer(false, true, forceNewList));
                }
                // The configuration is fetched fresh on reload or when forceNewList is set, and
                // the connection is rebuilt afterwards.
                Tools.instanceConfig = await gmdData.GetGmdKonfig(gnr, mode == FavoritenView.GemeindeSwitchMode.ReloadGemeinde || forceNewList);
                mainPage.instanceHttpConnection = new Gem2GoHttpConnection(gnr, (int)App.CurrentLanguage, Tools.instanceRootDomain, false);
                Device.BeginInvokeOnMainThread(new Action(mainPage.PreLoadSetupMethod));
                // setPushGelesen is set for a push that has a message id and no Onrs. It later
                // decides pushNeedResync in the first-load and reload branch.
                if (mainPage.instanceHttpConnection != null && push_data != null)
                {
                    if (push_data.MsgId != Guid.Empty && string.IsNullOrEmpty(push_data.Onrs))
                        setPushGelesen = true;
                }
                if (Device.RuntimePlatform != "WPF" && !(Gem2GoBotBarController.imgBotBarNotificationCenter == null) && App.KioskGnr == 0)
                {
                    Device.BeginInvokeOnMainThread((Action)(() => Gem2GoBotBarController.SetBadge(add: false)));
                    Gem2GoBotBarController.SetBadge(false);
                }
                Device.BeginInvokeOnMainThread((Action)(() => mainPage.SetTopStandardView(null)));
                List<menuGroup> gemeindeKachelGruppe = null;
                List<menuItem> gemeindeKachelItem = null;
                // The first world whose flag is set both globally and in the configuration selects
                // the tile tables. If none matches, the Default world is forced, so the
                // world-specific visibility checks below can only pass through the
                // HideInOtherWorlds test.
                if (Tools.IsBonusWorld && Tools.instanceConfig.HasBonusWelt)
                {
                    int neighborsBonusMainGemeinde = Tools.GetBonusNeighborsGemeinde();
                    // With a different Bonus main municipality and no earlier redirect, the switch
                    // restarts for that municipality with isRedirect true and this call returns at
                    // once. On the second pass the Bonus tiles load for that gnr, so the redirect
                    // cannot loop.
                    if (neighborsBonusMainGemeinde != gnr && !isRedirect)
                    {
                        mainPage.isGemeindeLoading = false;
                        mainPage.MainPage_OnGemeindeSwitch(neighborsBonusMainGemeinde, mode, afterPrepareOnUiThread, push_data, forceNewList, true);
                        return;
                    }
                    else
                    {
                        // The Bonus world turns on HasWikitude in the shared configuration,
                        // whatever the server sent.
                        Tools.instanceConfig.HasWikitude = true;
                        gemeindeKachelGruppe = SqlDatabase.gemeindeKachelGruppeBonusGetList(gnr).Cast<menuGroup>().ToList<menuGroup>();
                        gemeindeKachelItem = SqlDatabase.gemeindeKachelBonusGetList(gnr).Cast<menuItem>().ToList<menuItem>();
                    }
                      
                }
                else if (Tools.IsTalberexWorld && Tools.instanceConfig.HasTalberexWelt)
                {
                    gemeindeKachelGruppe = SqlDatabase.gemeindeKachelGruppeTalberexGetList(gnr).Cast<menuGroup>().ToList<menuGroup>();
                    gemeindeKachelItem = SqlDatabase.gemeindeKachelTalberexGetList(gnr).Cast<menuItem>().ToList<menuItem>();
                }
                else if (Tools.IsGemeindekarteWorld && Tools.instanceConfig.HasGemeindekarte)
                {
                    gemeindeKachelGruppe = SqlDatabase.gemeindeKachelGruppeGemeindekarteGetList(gnr).Cast<menuGroup>().ToList<menuGroup>();
                    gemeindeKachelItem = SqlDatabase.gemeindeKachelGemeindekarteGetList(gnr).Cast<menuItem>().ToList<menuItem>();
                }
                else
                {
                    Tools.eWorlds = Tools.Worlds.Default;
                    gemeindeKachelGruppe = SqlDatabase.gemeindeKachelGruppeGetList(gnr);
                    gemeindeKachelItem = SqlDatabase.gemeindeKachelGetList(gnr);
                }
                // With no group list the menu is not rebuilt and only an error is logged.
                // instanceMenuGroups and instanceMenuItems keep their previous contents.
                if (gemeindeKachelGruppe != null)
                {
                    mainPage.instanceMenuGroups = new List<menuGroup>();
                    mainPage.instanceMenuItems = new List<menuItem>();
                    // Tracking id per app variant. 1511 is the default, SOLNOREN uses 1934 for
                    // German and 1935 otherwise, and the listed variants use 5.
                    int trackId = 1511;
                    switch (App.ApplicationRunAs)
                    {
                        case App.AppRunAs.FensaRen:
                            trackId = App.CurrentLanguage == App.Language.German ? 1934 : 1935;
                            break;
                        case App.AppRunAs.TalroNo:
                        case App.AppRunAs.FensaRenShell:
                        case App.AppRunAs.Shell:
                        case App.AppRunAs.CompanyGreen:
                        case App.AppRunAs.Company:
                        case App.AppRunAs.TVBRalsaZa:
                        case App.AppRunAs.Valvolio:
                        case App.AppRunAs.Kommunalmesse:
                            trackId = 5;
                            break;
                    }
                    // The tracker label prefers a push over a beacon instance. It stays null for
                    // plain launches.
                    string arg = null;
                    if (push_data != null)
                    {
                        if (push_data.isPush)
                            arg = "Push Aufruf";
                        else if (push_data.InstanceId != null && push_data.InstanceId != string.Empty)
                            arg = "Beacon Aufruf";
                    }
                    // The tracker gets the configuration name, id and domain, the app container
                    // size, the user agent and the chosen trackId and label. A true flag is passed
                    // for two run modes, and a region name for one of them.
                    Tools.piwikTracker.setupTracker(Tools.instanceConfig.MobileName, Tools.instanceConfig.MobilePiwikId, Tools.instanceConfig.Domain, (int)LayoutSettings.appContainerWidth, (int)LayoutSettings.appContainerHeight, mainPage.wvrUA.UserAgentData, trackId, arg, (App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa || App.ApplicationRunAs == App.AppRunAs.Valvolio), ((App.ApplicationRunAs == App.AppRunAs.Valvolio) ? "Region Sample" : null), Tools.instanceConfig.Gnr);
                    List<int> kachelIdTrack = new List<int>();
                    // Both values stay 0 outside the one run mode that reads them. Each setting is
                    // a semicolon-separated string and only its first field is parsed. For
                    // example, "3;x" gives 3, while an empty setting splits into one empty field,
                    // fails TryParse and leaves 0.
                    int authAlter = 0;
                    int authTyp = 0;
                    if (App.ApplicationRunAs == App.AppRunAs.Valvolio)
                    {
                        string[] tmpA = SqlDatabase.getSetting<string>((App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa) ? 0 : mainPage.instanceHttpConnection.Gnr, userSetting.SettingType.UserAuthAlter, "").Split(';');
                        string[] tmpT = SqlDatabase.getSetting<string>((App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa) ? 0 : mainPage.instanceHttpConnection.Gnr, userSetting.SettingType.UserAuthTyp, "").Split(';');
                        if (tmpA.Length != 0)
                            int.TryParse(tmpA[0], out authAlter);
                        if (tmpT.Length != 0)
                            int.TryParse(tmpT[0], out authTyp);
                    }
                    // Age and gender ordering applies only when both values are positive, which
                    // can only happen for Valvolio. Groups are filtered by their per-age ordering
                    // entries and by world visibility.
                    if (authAlter > 0 && authTyp > 0)
                    {

                        // A group is kept when none of its entries for this age minimum is
                        // gender-valid but age-invalid, or when all entries matching both age and
                        // gender are valid. All is true on an empty set, so a group without
                        // ordering entries passes. Goto groups pass only in the Bonus world. The
                        // query is deferred and is evaluated again at 234 and at 247.
                        IOrderedEnumerable<menuGroup> orderedEnumerable = from x in gemeindeKachelGruppe
                                                                          where (!x.TypoReihungList.Where(y => y.AltersgruppenMin == authAlter).Select(z => new
                                                                          {
                                                                              isValidAltersgruppe = z.isValidAltersgruppe(authAlter),
                                                                              isValidGenderType = z.isValidGenderType(authTyp)
                                                                          }).Any(w => w.isValidGenderType && !w.isValidAltersgruppe) || x.TypoReihungList.Where(y => y.AltersgruppenMin == authAlter && y.Geschlecht == authTyp).Select(z => new
                                                                          {
                                                                              isValidAltersgruppe = z.isValidAltersgruppe(authAlter),
                                                                              isValidGenderType = z.isValidGenderType(authTyp)
                                                                          }).All(w => w.isValidGenderType && w.isValidAltersgruppe)) && (x.IsGoto == 0 || Tools.eWorlds == Tools.Worlds.Bonus) && (x.HideInOtherWorlds == null || !(x.HideInOtherWorlds == true) || Tools.eWorlds == Tools.Worlds.Bonus && x.ShowInBonusWorld == 1 || Tools.eWorlds == Tools.Worlds.Talberex && x.ShowInTalberexWorld == 1 || Tools.eWorlds == Tools.Worlds.Gemeindekarte && x.ShowInGemeindekartenWorld == 1)
                                                                          orderby x.Reihung
                                                                          select x;
                        foreach (menuGroup menugroup in orderedEnumerable)
                        {
                            // FirstOrDefault may return null when no entry matches both age and
                            // gender, and then the group's own Reihung is used.
                            int gruppenReihung = menugroup.TypoReihungList.FirstOrDefault(x => x.AltersgruppenMin == authAlter && x.isValidGenderType(authTyp) && x.isValidAltersgruppe(authAlter))?.Reihung ?? menugroup.Reihung;
                            (from x in gemeindeKachelItem
                             where (x.LockForAltersgruppen == 1 && x.IsValidForAuthData(authAlter, authTyp) || x.LockForAltersgruppen == 0) && menugroup.KachelIds.Contains(x.KachelId) && (x.HideInOtherWorlds == null || !(x.HideInOtherWorlds == true) || Tools.eWorlds == Tools.Worlds.Bonus && x.ShowInBonusWorld != 0 || Tools.eWorlds == Tools.Worlds.Talberex && x.ShowInTalberexWorld == 1 || Tools.eWorlds == Tools.Worlds.Gemeindekarte && x.ShowInGemeindekartenWorld == 1) && ((x.KachelFunktion != Gem2GoHttpConnection.Gem2GoFunktion.Goto || Tools.eWorlds == Tools.Worlds.Bonus) && x.KachelFunktion != Gem2GoHttpConnection.Gem2GoFunktion.WindyCam && x.KachelFunktion != Gem2GoHttpConnection.Gem2GoFunktion.AdvertisingCube && x.KachelFunktion != Gem2GoHttpConnection.Gem2GoFunktion.Login && x.KachelFunktion != Gem2GoHttpConnection.Gem2GoFunktion.Logout && x.KachelFunktion != Gem2GoHttpConnection.Gem2GoFunktion.PaymentTransactions)
                             select x).ForEach((Action<menuItem>)(x => x.GruppeReihung = gruppenReihung));
                            // GruppeReihung carries the age-specific order onto the group and its
                            // visible tiles. Valvolio then sorts by it.
                            menugroup.GruppeReihung = gruppenReihung;
                        }

                        // The one run mode orders the filtered groups by GruppeReihung. Any other
                        // case falls back to all groups ordered by Reihung, so filtered-out groups
                        // return there.
                        if (App.ApplicationRunAs == App.AppRunAs.Valvolio && orderedEnumerable != null && orderedEnumerable.Any<menuGroup>())
                            gemeindeKachelGruppe = (from x in orderedEnumerable
                                                    orderby x.GruppeReihung
                                                    select x).ToList<menuGroup>();
                        else
                            gemeindeKachelGruppe = (from x in gemeindeKachelGruppe
                                                    orderby x.Reihung
                                                    select x).ToList<menuGroup>();
                    }
                    // Every group enters instanceMenuGroups in Reihung order, but its tiles are
                    // added only when its Reihung is nonzero. kachelIdTrack records a tile id the
                    // first time it is seen even when it is not added. For example, tile 7 in
                    // group A (Reihung 0) and group B (Reihung 2) is tracked under A and skipped
                    // under B, so it never appears.
                    foreach (menuGroup mgj in from x in gemeindeKachelGruppe
                                              orderby x.Reihung
                                              select x)
                    {
                        mainPage.instanceMenuGroups.Add(mgj);
                        if (gemeindeKachelItem != null)
                        {
                            foreach (menuItem ki in from x in gemeindeKachelItem
                                                    where mgj.KachelIds.Contains(x.KachelId) && (x.HideInOtherWorlds == null || !(x.HideInOtherWorlds == true) || Tools.eWorlds == Tools.Worlds.Bonus && x.ShowInBonusWorld != 0 || Tools.eWorlds == Tools.Worlds.Talberex && x.ShowInTalberexWorld == 1 || Tools.eWorlds == Tools.Worlds.Gemeindekarte && x.ShowInGemeindekartenWorld == 1)
                                                    select x)
                            {
                                // Outside kiosk mode (KioskGnr 0) every tile passes this check. In
                                // kiosk mode a browser tile passes only with an external link that
                                // opens natively or contains one of the two listed addresses. Any
                                // tile is also dropped if its function is the gallery bottom
                                // sheet, code 138, code 168, payment, login or logout.
                                if ((App.KioskGnr > 0 && ((ki.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.Func_Browser && ki.ExternalLink != null && (ki.OpenNativ || ki.ExternalLink.Contains("kundenprojekte-extra.portal-a.example/odata/corona") || ki.ExternalLink.Contains("kundenprojekte-extra.portal-b.example/odata/corona"))) || ki.KachelFunktion != Gem2GoHttpConnection.Gem2GoFunktion.Func_Browser) && (ki.KachelFunktion != Gem2GoHttpConnection.Gem2GoFunktion.GuideTyp_Bottom_Sheet_Gallery && (int)ki.KachelFunktion != 138 && (int)ki.KachelFunktion != 168 && ki.KachelFunktion != Gem2GoHttpConnection.Gem2GoFunktion.PaymentTransactions && ki.KachelFunktion != Gem2GoHttpConnection.Gem2GoFunktion.Login && ki.KachelFunktion != Gem2GoHttpConnection.Gem2GoFunktion.Logout)) || App.KioskGnr == 0)
                                {
                                    // Func_NONE tiles are neither tracked nor added, so they
                                    // cannot block a later tile with the same id.
                                    if (!kachelIdTrack.Any(x => x == ki.KachelId) && ki.KachelFunktion != Gem2GoHttpConnection.Gem2GoFunktion.Func_NONE)
                                    {
                                        kachelIdTrack.Add(ki.KachelId);
                                        if (mgj.Reihung != 0)
                                            mainPage.instanceMenuItems.Add(ki);
                                    }
                                }
                            }
                        }
                    }
                    // The beacon popup appears only on a non-push launch with beacons enabled
                    // globally, no popup already visible and a beacon-list tile in the menu. The
                    // popup is shown even when the scanner was already running or no beacons came
                    // back.
                    if (push_data == null && SqlDatabase.getSetting<bool>(0, userSetting.SettingType.isBeaconEnabled, false) && !App.PopUpVisible)
                    {
                        menuItem mi = mainPage.instanceMenuItems.FirstOrDefault<menuItem>((Func<menuItem, bool>)(x => x.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.func_LIST_BEACONS));
                        if (mi != null)
                        {
                            if (App.taskBeaconScanner == null)
                            {
                                beaconListView beaconListView = new beaconListView();
                                beaconListView.connection = mainPage.instanceHttpConnection;
                                List<jsonBeacon> jb;
                                Gem2GoFunktion funktion = Gem2GoFunktion.func_LIST_BEACONS;
                                // Result blocks this flow until the beacon list arrives. The
                                // scanner starts only when at least one beacon is returned, and
                                // the listener is subscribed before the task starts.
                                jb = mainPage.instanceHttpConnection.getDataList<jsonBeacon>(funktion.ToString(), null).Result;
                                if (jb != null && jb.Count > 0)
                                {
                                    beaconListView.Items.Clear();
                                    foreach (jsonDataItem jsonItem in jb)
                                    {
                                        beaconItem beaconItem = new beaconItem();
                                        beaconItem.loadFromJson(mainPage.instanceHttpConnection.Gnr, true, jsonItem);
                                        beaconListView.Items.Add((itemBase)beaconItem);
                                    }
                                    App.subscribeForBeacon(beaconListView);
                                    App.StartBeaconScannerTask(mainPage.instanceHttpConnection.Gnr);
                                }
                            }
                            Device.BeginInvokeOnMainThread((Action)(() => mainPage.ShowPopUp(mi.ExtMessage, mi)));
                        }
                    }
                    // A fresh event is used for this second UI hand-off. The menu must be set
                    // before the lines after WaitOne run.
                    areWaitUIThread1 = new AutoResetEvent(false);
                    Device.BeginInvokeOnMainThread((Action)(() =>
                    {
                        // Each group's Gnr gets an empty task-loading list unless one already
                        // exists, so existing lists are kept.
                        foreach (KeyValuePair<int, menuGroup> gemeindeMenuGroup in mainPage.instanceMenuGroups.ToDictionary<menuGroup, int>((Func<menuGroup, int>)(x => x.Gnr)))
                        {
                            if (!mainPage.tmlLoading.ContainsKey(gemeindeMenuGroup.Key))
                                mainPage.tmlLoading.Add(gemeindeMenuGroup.Key, new List<TaskLoadingData>());
                        }
                        mainPage.Menu.setMenu(mainPage.instanceMenuGroups);
                        MainPage.gmdKonfigBitOptions = new List<GemeindeKonfigOptions>();
                        MainPage.gmdKonfigBitOptions.Clear();
                        // The configuration bit options are rebuilt from gmdKonfig each time a
                        // menu is built.
                        MainPage.gmdKonfigBitOptions.AddRange((IEnumerable<GemeindeKonfigOptions>)Tools.GetGmdConfigBitOptions(mainPage.gmdKonfig));
                        areWaitUIThread1.Set();
                    }));
                    areWaitUIThread1.WaitOne();
                }
                else
                    Logger.Log(">> LOADER FEHLER!!!");
            }
            else
            {
                // Nothing is loaded on this path. For gnr 0 the busy indicator is switched off,
                // because no later step would clear it.
                Logger.Log("no Tools.instanceConfig loader!!!");
                if (gnr == 0)
                    mainPage.busyIndicator.setLoading(false);
            }
            // This UI block is posted without waiting, so it may run after the code that follows.
            // instanceHttpConnection is non-null here, because it either already existed or was
            // created at 110.
            Device.BeginInvokeOnMainThread((Action)(() =>
            {
                mainPage.CheckLockForOnlyFavorites();
                // The favorites count comes from the first group's Gnr, and only when favorites
                // are enabled and at least one group exists.
                if (!mainPage.isFavoritenDisabled && mainPage.instanceMenuGroups.Count > 0)
                    mainPage.instanceFavoritenCounter = FavoriteAndDeviceHistory.LoadFavoritenCount(mainPage.instanceMenuGroups[0].Gnr);
                mainPage.instanceHttpConnection._createConfig = new Gem2GoHttpConnection.CreateConfigCallback(mainPage.readCreateItem);
                mainPage.instanceHttpConnection._renderEditImage = new Gem2GoHttpConnection.RenderEditImageCallback(mainPage.readRenderEditImage);
            }));
            if (mode != FavoritenView.GemeindeSwitchMode.FirstLoadGemeinde && mode != FavoritenView.GemeindeSwitchMode.ReloadGemeinde)
            {
                AutoResetEvent areWaitUIThread = new AutoResetEvent(false);
                // The home view is tracked unless the mode loads without foreground. Its label is
                // "Startseite" in the Default world and the world's name otherwise.
                if (mode != FavoritenView.GemeindeSwitchMode.LoadGemeindeNoForeground)
                    Tools.piwikTracker.trackAction("v1?view=home", (Tools.eWorlds == Tools.Worlds.Default ? "Startseite" : Tools.eWorlds.ToString()), null);
                Device.BeginInvokeOnMainThread((Action)(() =>
                {
                    // TopMenu is saved before the favorites menu loads and is restored afterwards,
                    // so the loading cannot change it.
                    AtPosition topMenu = mainPage.Menu.TopMenu;
                    mainPage.FavoritenMenu.menuAreaVisible = true;
                    if (isPrepared)
                        mainPage.FavoritenMenu.loadOldPositions();
                    else
                        mainPage.FavoritenMenu.LoadMenu(true, null, true);
                    mainPage.Menu.TopMenu = topMenu;
                    mainPage.closeMenu();
                    if (mode == FavoritenView.GemeindeSwitchMode.FirstLoadGemeinde)
                    {
                        mainPage.FavoritenMenu.openMenuArea();
                    }
                    else
                    {
                        // The favorites menu moves into the top bar area, full width and
                        // topBarHeight high.
                        mainPage.FavoritenMenu.TransitionTo(new Rectangle(0, 0, LayoutSettings.fullWidth, LayoutSettings.topBarHeight));
                    }                        
                    areWaitUIThread.Set();
                }));
                areWaitUIThread.WaitOne();
            }
            else if (afterPrepareOnUiThread != null)
            {
                // This runs only for first-load and reload modes that pass a callback. A push
                // already marked as read needs no resync, and the posted bottom sheet reload comes
                // before the caller's callback.
                mainPage.StartKioskGuard();
                mainPage.pushNeedResync = !setPushGelesen;
                if (Tools.arePushTagSync != null)
                    Tools.arePushTagSync.Set();
                mainPage.ResumeTasks();
                Device.BeginInvokeOnMainThread((Action)(() => mainPage.ReloadBottomSheetContent()));
                Device.BeginInvokeOnMainThread(afterPrepareOnUiThread);
            }
            if (mainPage.instanceHttpConnection != null && push_data != null)
            {
                if (push_data.MsgId != Guid.Empty && string.IsNullOrEmpty(push_data.Onrs))
                {
                    setPushGelesen = true;
                    Device.StartTimer(new TimeSpan(0, 0, 0, 0, 5000), (Func<bool>)(() => true));
                }
            }
            // By operator precedence, this runs for a new municipality with gnr > 0 on a non-WPF
            // platform with IfVersionId at least 300, or for any push launch, or for a reload.
            if (Device.RuntimePlatform != "WPF" && Gem2GoHttpConnection.IfVersionId >= 300 && !isPrepared && gnr > 0 || (push_data != null && push_data.isPush || mode == FavoritenView.GemeindeSwitchMode.ReloadGemeinde))
            {
                // The update gallery is shown only outside kiosk mode, when the configuration has
                // an app, or has a nonzero Gnr for two run modes. Push functions 135 and 136 are
                // excluded.
                if (App.KioskGnr == 0 && (Tools.instanceConfig.HasApp || Tools.instanceConfig.Gnr != 0 && (App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell)) && (push_data == null || (int)push_data.Funktion != 135 && (int)push_data.Funktion != 136))
                {
                    // The timer callback returns false, so the gallery loads once: after 10000 ms
                    // for a push and immediately otherwise.
                    Device.StartTimer(new TimeSpan(0, 0, 0, 0, push_data != null && push_data.isPush ? 10000 : 0), (Func<bool>)(() =>
                    {
                        mainPage.LoadAppUpdateGallery();
                        return false;
                    }));
                    // Large lists are preloaded only for plain launches: no push, no beacon
                    // instance id and no Schnitzeljagd.
                    if (push_data == null || push_data != null && (!push_data.isPush && (push_data.InstanceId == null || !(push_data.InstanceId != string.Empty)) && !push_data.Schnitzeljagd))
                    {
                        mainPage.tools.PreLoadLargeLists(mainPage.instanceHttpConnection.Gnr, mainPage.instanceHttpConnection.SprachId, mainPage.instanceMenuItems);
                    }
                }
                // The startup screen and the start event run whenever the outer condition holds,
                // whatever the inner one decided.
                mainPage.InitHandicappedStartupScreen(Tools.instanceConfig);
                App.LogEvent("startCommunity", new Dictionary<string, string>()
        {
          {
            "gemeinde",
            Tools.instanceConfig.MobileName
          }
        });
                // This one-time iOS report fires only while the first-use setting is "1". It logs
                // consent as 1 or 0 and sends it to the tracker, then writes "0" so it is not sent
                // again.
                if (Device.RuntimePlatform == "iOS" && App.ApplicationRunAs == App.AppRunAs.Shell && SqlDatabase.getSetting<string>(0, userSetting.SettingType.TrakingFirstUse2401, null) == "1")
                {
                    int isTrackingAllowedIOS = SqlDatabase.getSetting<bool>(0, userSetting.SettingType.TrackingIOS144 ,false) ? 1 : 0;
                    App.LogEvent("iosAppTracking", new Dictionary<string, string>()
          {
            {
              "enabled",
              isTrackingAllowedIOS.ToString()
            }
          });
                    Tools.piwikTracker.trackAction(null, "App Tracking Transparency " + (isTrackingAllowedIOS > 0 ? "akzeptiert" : "abgelehnt"), null);
                    SqlDatabase.setSetting<string>(0, userSetting.SettingType.TrakingFirstUse2401, "0");
                }
            }
            Logger.Log("OnGemeindeSwitch finish!");
            // isGemeindeLoading is cleared before orientation handling. iOS closes the landscape
            // viewer on the UI thread, and other platforms apply Tools.AllowLandscape directly.
            mainPage.isGemeindeLoading = false;
            if (Device.RuntimePlatform == "iOS")
                Device.BeginInvokeOnMainThread((Action)(() => mainPage.closeLandscapeViewer()));
            else
                App.SetScreenOrientation(Tools.AllowLandscape);
            // A municipality that was already prepared keeps its bottom sheet. Only a freshly
            // prepared one reloads it, and this call runs on the current thread rather than being
            // posted.
            if (isPrepared)
                return;
            mainPage.ReloadBottomSheetContent();
        }
    }
}
