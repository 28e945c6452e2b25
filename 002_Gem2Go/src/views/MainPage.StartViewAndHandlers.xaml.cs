/*
 * Builds the start view for the current Gemeinde and handles the page's dialog, kiosk layout and
 * reload events. PrepareStartView first rebinds the top bar on the UI thread. After a short delay
 * it creates the start view that matches the world flags, adds it as a view container and loads
 * its data. It may then register or offer push tags, depending on a login timestamp stored per
 * Gnr. The reload and Gemeinde-switch handlers clean the view containers and call reloadGmdConfig,
 * refreshing the favourites on a background task and marshalling their reload back to the main
 * thread. Shared state includes gsv, viewContainers, favoritenLayout, busyIndicator and
 * Tools.instanceConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;

using Gem2Go.Contracts.Models;
using Gem2Go.Contracts.Views;

using static Gem2Go.LayoutSettings;

using static Gem2Go.Tools;
using gem2go.data;
using gem2go.data.sql;


namespace Gem2Go.views
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Returns at once: all view work is queued to the main thread in two steps. The second
        /// step runs 350 ms later, or 500 ms later when Params is given. isPrepared set to true
        /// skips the SetTopStandardView call in that delayed step. afterPrepareOnUiThread is queued
        /// to the main thread as the very last action of the delayed step.
        /// </summary>
        public void PrepareStartView(FavoritenView.GemeindeSwitchMode mode, bool setPushGelesen, System.Action afterPrepareOnUiThread, App.AppStartParameter Params = null, bool isPrepared = false)
        {
            // Created up front so that its InitAsync can be started on a background task once the
            // start view has been built.
            AreaTagController areaTagController = new AreaTagController(this);

            System.Threading.AutoResetEvent areWaitUIThread2 = new AutoResetEvent(false);
            // The first main-thread step rebinds the top bar to the current instanceConfig. It
            // resets the top view only for the Initialize and ReloadGemeinde modes.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (TopBarController != null)
                {
                    TopBarController.SetBindingContext(Tools.instanceConfig);
                }

                Logger.Log("Tools.instanceConfig (" + instanceHttpConnection.Gnr.ToString() + ") loading...");
                if (mode == FavoritenView.GemeindeSwitchMode.Initialize || mode == FavoritenView.GemeindeSwitchMode.ReloadGemeinde)
                {
                    this.SetTopStandardView(Params);
                }

                areWaitUIThread2.Set();
            });

            System.Threading.AutoResetEvent areWaitUIThread3 = new AutoResetEvent(false);
            new TaskFactory().StartNew(() => {
                // Task.Delay followed by ContinueWith runs the continuation off the UI thread, so
                // the work is marshalled back with BeginInvokeOnMainThread before any view is
                // touched.
                Task.Delay(new TimeSpan(0, 0, 0, 0, Params != null ? 500 : 350)).ContinueWith(t => Device.BeginInvokeOnMainThread(new System.Action(() =>
                {
                    // Pan gestures are enabled again for the new start view; OnZoomedIn sets this
                    // flag back to true while a file view is zoomed in.
                    RemovePanGestureRecognizer = false;
                    this.SetBackButtonAccessibility(!IsBottomSheetWorldAvailable);
                    Logger.Log("Params: " + Params?.ToString());

                    Logger.Log("startView loading (" + Tools.instanceConfig.Gnr.ToString() + ")...");
                    if (gsv != null)
                    {    // Update GSV sollen die Timer des alten GSV (in der PageView) gelöscht werden
                        gsv.StopTasks();
                    }

                    // The world flags choose the start view type; Talberex takes precedence over
                    // Gemeindekarte, and the plain start view is the fallback.
                    if (Tools.IsTalberexWorld)
                    {
                        gsv = new Gem2Go.views.Xaml.Talberex.TalberexStartViewXaml(this.busyIndicator, this.TalberexApiInstance);
                    }
                    else if (Tools.IsGemeindekarteWorld)
                    {
                        gsv = new GemeindeKarteStartView();
                    }
                    else
                    {
                        gsv = new GemeindeStartView();
                    }
                    // Only the new view is subscribed here; the previous gsv is replaced by this
                    // assignment after its tasks were stopped above.
                    gsv.MenuItemClicked += new System.EventHandler<MenuItemClickedEventArgs>(menuClicked);
                    gsv.AreaItemClicked += new System.EventHandler(MapButton_Tapped);

                    MainPageViewContainer vc = new MainPageViewContainer
                    {
                        Content = gsv as Xamarin.Forms.View,
                        ContentType = MainPageViewContainer.ViewContentType.GemeindeStart,
                        ParkPosition = MainPageViewContainer.ViewParking.Visible
                    };
                    // The container is added with ParkPosition Visible. Whether it is actually
                    // moved into view depends on the mode below.
                    addViewContainer(vc);
                    // the favourites below the start view are parked, as cleanViewContainer parks them
                    if (viewContainers[0].ContentType == MainPageViewContainer.ViewContentType.FavoritenLayout && viewContainers[0].ParkPosition == MainPageViewContainer.ViewParking.Visible)
                        viewContainers[0].viewMove(MainPageViewContainer.ViewParking.Left, true, false);
                    // In LoadGemeindeNoForeground mode the start view is built and loaded but not
                    // animated into view. The busy indicator is also left untouched in this mode.
                    if (mode != FavoritenView.GemeindeSwitchMode.LoadGemeindeNoForeground)
                    {
                        vc.viewMove(MainPageViewContainer.ViewParking.Visible,true, true);
                    }

                    {
                        // The last used menu items are handed to the start view together with the
                        // connection, config and menu items of the instance.
                        List<menuItem> lli = GetLastUsedItems();

                        // The last argument is true for SOLNOREN builds or when no login timestamp
                        // has ever been stored for this Gnr.
                        gsv.LoadData(instanceHttpConnection, Tools.instanceConfig, instanceMenuItems, lli,
                                        (App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell || SqlDatabase.getSetting<System.DateTime>(Tools.instanceConfig.Gnr, userSetting.SettingType.DateTimeAppLogin, System.DateTime.MinValue) == System.DateTime.MinValue));

                        // The status bar is reloaded after LoadData has been called on the new
                        // view.
                        this.ReloadStatusBar();
                    }
                    // When isPrepared is false and the mode is Initialize or ReloadGemeinde,
                    // SetTopStandardView runs twice: once in the first main-thread step and again
                    // here.
                    if (!isPrepared)
                    {
                        this.SetTopStandardView(Params);
                    }
                    Logger.Log("DBG: " + viewContainers.Count.ToString() + " (" + System.DateTime.Now.ToString() + ")");

                    if (mode != FavoritenView.GemeindeSwitchMode.LoadGemeindeNoForeground)
                    {
                        busyIndicator.setLoading(false);
                    }
                    // The settings page is refreshed in kiosk form whenever a kiosk Gnr is set,
                    // that is, when App.KioskGnr is above 0.
                    updateSettingsPage(App.KioskGnr > 0);

                    // Operator precedence groups this as (HasApp and not kiosk) or a SOLNOREN run
                    // mode, so SOLNOREN builds enter the push handling even in kiosk mode or
                    // without HasApp.
                    if (Tools.instanceConfig.HasApp && (App.KioskGnr == 0) || (App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell) )
                    {
                        // Push handling starts only in foreground modes and only when this Gnr has
                        // no push entry with Onr 0 and an empty KachelGid. Otherwise the else
                        // branch requests a tag resync instead.
                        if (mode != FavoritenView.GemeindeSwitchMode.LoadGemeindeNoForeground && !SqlDatabase.gemeindePushList(Tools.instanceConfig.Gnr).Any(x => (x.Onr == 0 && x.KachelGid == Guid.Empty)))
                        {
                            // Asks again at most once a month. Example: a login stored 40 days ago
                            // plus one month lies in the past, so the prompt shows. A Gnr that has
                            // never been stored yields DateTime.MinValue plus one month, which is
                            // always in the past. When setPushGelesen is true the prompt is
                            // skipped.
                            if ((SqlDatabase.getSetting<DateTime>(Tools.instanceConfig.Gnr, userSetting.SettingType.DateTimeAppLogin, System.DateTime.MinValue).AddMonths(1) < System.DateTime.UtcNow) && (setPushGelesen == false))
                            {
                                // SOLNOREN builds register push tags silently without asking; all
                                // other run modes show the yes/no dialog.
                                if (App.ApplicationRunAs != App.AppRunAs.FensaRen && App.ApplicationRunAs != App.AppRunAs.FensaRenShell)
                                {
                                    // The first two platform variants of OnPlatform show Yes/No
                                    // buttons and the third shows Cancel/Ok. The callback below
                                    // treats Yes, or Ok on the third variant, as consent.
                                    App.GetMessageBoxDialog(AppResourceTexts.pushMsgBoxTitle, string.Format(AppResourceTexts.pushSvcGemeinde, Tools.instanceConfig.HeaderTitle),
                                                                 DeviceExtensions.OnPlatform<App.MessageBoxButtons>(App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Cancel | App.MessageBoxButtons.Ok),
                                                (sender, e) =>
                                                {
                                                    if (e.ButtonClicked == DeviceExtensions.OnPlatform<App.MessageBoxButtons>(App.MessageBoxButtons.Yes, App.MessageBoxButtons.Yes, App.MessageBoxButtons.Ok))
                                                    {
                                                        // The analytics event is sent on a background task
                                                        // so the dialog callback does not wait for it.
                                                        Task.Factory.StartNew(() =>
                                                        {
                                                            var p = new Dictionary<string, string>();
                                                            p.Add("pushEnabled", "1");
                                                            App.LogEvent("pushSubscribed", p);
                                                        });
                                                        // PushEnabled is stored under Gnr 0, as one setting
                                                        // for all Gemeinden. The login timestamp, by
                                                        // contrast, is stored per Gnr.
                                                        SqlDatabase.setSetting<bool>(0, userSetting.SettingType.PushEnabled, true);
                                                        if (App.ApplicationRunAs != App.AppRunAs.Shell && App.ApplicationRunAs != App.AppRunAs.Valvolio && App.ApplicationRunAs != App.AppRunAs.Kommunalmesse)
                                                        {
                                                            // Shell, Valvolio and Kommunalmesse builds do not
                                                            // show the busy indicator while the tags are added.
                                                            busyIndicator.setLoading(true);
                                                        }
                                                        // Tag registration runs on a background task; the
                                                        // busy indicator possibly set just before is not
                                                        // reset in this method.
                                                        new TaskFactory().StartNew(new Action(() =>
                                                        {
                                                            pushTagAdd(new pushTags()
                                                            {
                                                                Gnr = Tools.instanceConfig.Gnr
                                                            });
                                                            // A second tag with a TypoOnr is added only for the
                                                            // FensaRen run mode combined with this one fixed
                                                            // Gnr.
                                                            if ((App.ApplicationRunAs == App.AppRunAs.FensaRen) && (Tools.instanceConfig.Gnr == 2411))
                                                            {
                                                                pushTagAdd(new pushTags()
                                                                {
                                                                    Gnr = Tools.instanceConfig.Gnr,
                                                                    TypoOnr = "225096915" // Gottesdienste Hauptort
                                                                });
                                                            }
                                                        }));
                                                    }
                                                    else
                                                    {
                                                        Task.Factory.StartNew(() =>
                                                        {
                                                            var p = new Dictionary<string, string>();
                                                            p.Add("pushEnabled", "0");
                                                            App.LogEvent("pushSubscribed", p);
                                                        });
                                                    }
                                                    // The timestamp is written whatever the answer, so a
                                                    // declined prompt is not shown again for another
                                                    // month.
                                                    SqlDatabase.setSetting<DateTime>(Tools.instanceConfig.Gnr, userSetting.SettingType.DateTimeAppLogin, System.DateTime.UtcNow);
                                                });
                                }
                                else
                                {
                                    // Same tag registration as after a Yes in the dialog, but done
                                    // directly on the UI thread, with the timestamp stored
                                    // straight away.
                                    pushTagAdd(new pushTags()
                                    {
                                        Gnr = Tools.instanceConfig.Gnr
                                    });
                                    if ((App.ApplicationRunAs == App.AppRunAs.FensaRen) && (Tools.instanceConfig.Gnr == 2411))
                                    {
                                        pushTagAdd(new pushTags()
                                        {
                                            Gnr = Tools.instanceConfig.Gnr,
                                            TypoOnr = "225096915" // Gottesdienste Hauptort
                                        });
                                    }
                                    SqlDatabase.setSetting<DateTime>(Tools.instanceConfig.Gnr, userSetting.SettingType.DateTimeAppLogin, System.DateTime.UtcNow);
                                }
                            }
                        }
                        else
                        {
                            // The resync flag is the inverse of setPushGelesen. Setting
                            // arePushTagSync, when it exists, signals any code waiting on that
                            // event.
                            this.pushNeedResync = !setPushGelesen;
                            if (arePushTagSync != null)
                            {
                                arePushTagSync.Set();
                            }
                        }
                    }

                    // Area tags are initialised on a background task after the start view has been
                    // set up, so the UI step does not wait for them.
                    Task.Factory.StartNew(areaTagController.InitAsync);
                    this.ResumeAfterPrepare();

                    if (afterPrepareOnUiThread != null)
                    {
                        // Queued rather than called directly, so the callback runs only after this
                        // main-thread block has finished.
                        Device.BeginInvokeOnMainThread(afterPrepareOnUiThread);
                    }

                    areWaitUIThread3.Set();
                })));
            });
        }

        /// <summary>
        /// Asks whether the menu item found by the beacon scanner should be opened
        /// </summary>
        /// <param name="mi"></param>
        private void ShowBeaconMenuItemDialog(menuItem mi)
        {
            // PopUpVisible stays true while the dialog is open and is reset in the callback for
            // either answer.
            App.PopUpVisible = true;
            App.GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, AppResourceTexts.lblBeaconscanneraktiviert, DeviceExtensions.OnPlatform<App.MessageBoxButtons>(App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Cancel | App.MessageBoxButtons.Ok),
                (sender, resp) =>
                {
                    if (resp.ButtonClicked == DeviceExtensions.OnPlatform<App.MessageBoxButtons>(App.MessageBoxButtons.Yes, App.MessageBoxButtons.Yes, App.MessageBoxButtons.Ok))
                    {
                        // A Yes or Ok opens the menu item as a generic view, using the item's own
                        // KachelFunktion and the item itself as source data.
                        MainPage_SwitchContent(this, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = mi.KachelFunktion, SourceItemData = mi });
                    }
                    App.PopUpVisible = false;
                });
        }

        /// <summary>
        /// Reloads the list of Gemeinden when it has been modified
        /// </summary>
        /// <param name="gmdData"></param>
        private async Task UpdateGemeindeListAsync(GemeindeData gmdData)
        {
            // The list is fetched only when it has been modified. The result replaces the static
            // FavoritenView.gemeinden, which is shared by every FavoritenView.
            if (await gmdData.IsGemeindeListModified())
            {
                FavoritenView.gemeinden = await gmdData.UpdateGemeindeList();
            }
        }

        #region private ActionEvents
        /// <summary>
        /// Used to handle tapgesture for contactaction
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ale"></param>
        private void OnShowContactActionDialog(object sender, MasterDetailView.ActionLoadEventArgs ale) {
            // ActionValue must be a ContactData. Any other type makes the cast throw
            // InvalidCastException before the dialog is shown.
            App.GetMessageBoxDialog(((ContactData)ale.ActionValue).Name, AppResourceTexts.contactActionDialogMessage, DeviceExtensions.OnPlatform<App.MessageBoxButtons>(App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Cancel | App.MessageBoxButtons.Ok), (sb, eb) => {
                if (eb.ButtonClicked == DeviceExtensions.OnPlatform<App.MessageBoxButtons>(App.MessageBoxButtons.Yes, App.MessageBoxButtons.Yes, App.MessageBoxButtons.Ok)) {
                    App.GetContactManager((ContactData)ale.ActionValue);
                }
            });
        }

        /// <summary>
        /// Used to handle tapgesture for fileview
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ale"></param>
        private void OnShowFileActionDialog(object sender, MasterDetailView.ActionLoadEventArgs ale) {
            // ActionValue must be a MasterDetailView.FileData. A Download click launches its
            // FileUrl, and an Open click shows the file in the PDF viewer instead.
            App.GetMessageBoxDialog(((MasterDetailView.FileData)ale.ActionValue).FileBez, AppResourceTexts.fileActionDialogMessage, DeviceExtensions.OnPlatform<App.MessageBoxButtons>(App.MessageBoxButtons.Download, App.MessageBoxButtons.Download, App.MessageBoxButtons.Download), (sb, eb) => {
                if (eb.ButtonClicked == DeviceExtensions.OnPlatform<App.MessageBoxButtons>(App.MessageBoxButtons.Download, App.MessageBoxButtons.Download, App.MessageBoxButtons.Download)) {
                    App.GetUriLauncher(((MasterDetailView.FileData)ale.ActionValue).FileUrl);
                }
                else if (eb.ButtonClicked == DeviceExtensions.OnPlatform<App.MessageBoxButtons>(App.MessageBoxButtons.Open, App.MessageBoxButtons.Open, App.MessageBoxButtons.Open)) {
                    this.OpenPDFViewer(ale);
                }
            });
        }

        /// <summary>
        /// Used to handle tapgesture for urlaction
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ale"></param>
        private void OnShowUrlActionDialog(object sender, MasterDetailView.ActionLoadEventArgs ale) {
            // The dialog title is the FileBez of the FileData in ActionValue. Confirming launches
            // its FileUrl.
            App.GetMessageBoxDialog(((MasterDetailView.FileData)ale.ActionValue).FileBez, AppResourceTexts.urlActionDialogMessage, DeviceExtensions.OnPlatform<App.MessageBoxButtons>(App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Cancel | App.MessageBoxButtons.Ok), (sb, eb) => {
                if (eb.ButtonClicked == DeviceExtensions.OnPlatform<App.MessageBoxButtons>(App.MessageBoxButtons.Yes, App.MessageBoxButtons.Yes, App.MessageBoxButtons.Ok)) {
                    App.GetUriLauncher(((MasterDetailView.FileData)ale.ActionValue).FileUrl);
                }
            });
        }

        /// <summary>
        /// Event for Zoom-Container on File-Page
        /// used to remove panrecognizer
        /// </summary>
        /// <param name="se"></param>
        /// <param name="zoomedIn"></param>
        private void OnZoomedIn(object se, bool zoomedIn) {
            // Keeps RemovePanGestureRecognizer equal to zoomedIn, so panning is removed while the
            // file page is zoomed in and restored when it zooms out.
            if (zoomedIn) {
                RemovePanGestureRecognizer = true;
            }
            else {
                RemovePanGestureRecognizer = false;
            }
        }


        /// <summary>
        /// Event handler called by all event-triggers when ContentView has loaded
        /// </summary>
        /// <param name="s"></param>
        /// <param name="ef"></param>
        private void Content_Loaded(object s, EventArgs ef) {
            // Hides the busy indicator for every content view that reports it has loaded.
            this.busyIndicator.setLoading(false);
        }

        /// <summary>
        /// Updates the settings page after a change of the settings
        /// </summary>
        /// <param name="s"></param>
        /// <param name="eS"></param>
        private void OnSettingsChanged(object s, EventArgs eS) {
            updateSettingsPage(App.KioskGnr > 0);
        }

        /// <summary>
        /// Opens the QR scanner when the permission was granted
        /// </summary>
        /// <param name="allowed"></param>
        private void OnQrScannerPermissionResult(bool allowed) {
            if (allowed) {
                // Nothing happens when permission is denied. On success, a null sender and an
                // empty menuItem are passed because the scanner needs no source item.
                MainPage_SwitchContent(null, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.QrScanner, SourceItemData = new menuItem() });
            }
        }
        #endregion

        #region KioskMethods
        /// <summary>
        /// Event for File/LinkView -> back to KioskStart
        /// </summary>
        /// <param name="s"></param>
        /// <param name="ef"></param>
        private void OnBackToScreensaver(object s, EventArgs ef) {
            // The back navigation is always sent; the idle timeout is reset only when a kiosk Gnr
            // is set.
            this.SendBackButton();

            if (App.KioskGnr > 0) {
                this.ResetIdleTimeout();
            }
        }

        /// <summary>
        /// Resets the main splitter in kiosk landscape mode
        /// </summary>
        private void ResetKioskLandscapeLayout() {
            // Has no effect outside kiosk landscape mode. There, both grid columns are restored to
            // the current container width and menuFaktor, and the horizontal shift is undone.
            if (isKioskLandscape) {
                ((DefinitionCollection<ColumnDefinition>)rootGrid.ColumnDefinitions)[0].Width = appContainerWidthCurrent / 1;
                ((DefinitionCollection<ColumnDefinition>)rootGrid.ColumnDefinitions)[1].Width = menuFaktor / 1;
                rootGrid.TranslationX = 0;

                // With AbsoluteLayoutFlags.All the rectangle is read as proportions, so (0, 0, 1,
                // 1) makes innerLayout fill the whole parent.
                AbsoluteLayout.SetLayoutBounds(this.innerLayout, new Rectangle(0, 0, 1, 1));//left, top, width, height
                AbsoluteLayout.SetLayoutFlags(this.innerLayout, AbsoluteLayoutFlags.All);

                closeMenu();
                CloseBottomInfoSheet();
            }
        }

        /// <summary>
        /// Delete an opened overlay - will be managed by UI-Objects
        /// </summary>
        public void CloseKioskOverlay() {
            ((DefinitionCollection<ColumnDefinition>)rootGrid.ColumnDefinitions)[0].Width = appContainerWidthCurrent / 1;
            ((DefinitionCollection<ColumnDefinition>)rootGrid.ColumnDefinitions)[1].Width = menuFaktor / 1;
            ((DefinitionCollection<RowDefinition>)rootGrid.RowDefinitions)[0].Height = appContainerHeightCurrent / 1;

            // Unlike ResetKioskLandscapeLayout, this resets the row height and both translations
            // in every mode, not only in landscape.
            rootGrid.TranslationX = 0;
            rootGrid.TranslationY = 0;

            AbsoluteLayout.SetLayoutBounds(this.innerLayout, new Rectangle(0, 0, 1, 1));//left, top, width, height
            AbsoluteLayout.SetLayoutFlags(this.innerLayout, AbsoluteLayoutFlags.All);

            if (isKioskLandscape) {
                // The menu and the bottom sheet are closed only in kiosk landscape when
                // reduzeFaktor is 1.
                if (reduzeFaktor == 1) {
                    closeMenu();
                    CloseBottomInfoSheet();
                }
            }
        }

        /// <summary>
        /// Closes the menu when another menu is opening
        /// </summary>
        /// <param name="s"></param>
        /// <param name="ev"></param>
        private void OnMenuOpening(object s, EventArgs ev) {
            closeMenu();
        }

        /// <summary>
        /// Load Filecontent by URL action
        /// </summary>
        /// <param name="s"></param>
        /// <param name="ef"></param>
        private void OnLoadFileFromUrl(object s, EventArgs ef) {
            // Evaluated before the Gemeinde switch because the callback below captures ef and
            // needs to know whether a PDF should be opened.
            bool isPDFView = (ef != null) && (ef is kioskView.KioskLoadEventArgs) && ((kioskView.KioskLoadEventArgs)ef).TypeOfAction == MasterDetailView.ActionType.File;
            // On Android the soft keyboard is closed before the views are torn down.
            if (Device.RuntimePlatform == Device.Android) {
                App.CloseKeyboard();
            }

            // Cleans the containers without the flag; MainPage_OnGemeindeSwitch then cleans them
            // again with true before reloading.
            cleanViewContainer(false);

            // Reloads the kiosk Gemeinde without its welcome view. When preparation finishes, the
            // callback opens a PDF for File actions. For a DetailPage action with a kioskItem it
            // opens a Newslist view when the item's Funktion contains "newslist", and an Event
            // view otherwise. Failing both, it opens the configured exit-screensaver tile.
            MainPage_OnGemeindeSwitch(App.KioskGnr, FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome, () => {
                if (isPDFView) {
                    OpenPDFViewer((kioskView.KioskLoadEventArgs)ef);
                }
                else if ((ef != null) && (ef is kioskView.KioskLoadEventArgs) && ((kioskView.KioskLoadEventArgs)ef).TypeOfAction == MasterDetailView.ActionType.DetailPage && ((kioskView.KioskLoadEventArgs)ef).ActionValue != null && ((kioskView.KioskLoadEventArgs)ef).ActionValue.GetType() == typeof(kioskItem)) {
                    kioskItem ki = (kioskItem)((kioskView.KioskLoadEventArgs)ef).ActionValue;
                    if (!string.IsNullOrEmpty(ki.Funktion)) {
                        MainPage_SwitchContent(s, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = ki.Funktion.Contains("newslist") ? Gem2GoHttpConnection.Gem2GoFunktion.Newslist : Gem2GoHttpConnection.Gem2GoFunktion.Event, SourceItemData = ki });
                    }
                }
                else if (this.kiosk != null && this.kiosk.exitScreensaverKachelId > 0 && this.instanceMenuItems != null) {
                    // Any guards FirstOrDefault, so mi is never null when menuClicked is called.
                    // MenuGroupReihung -1 goes with a lookup by KachelGid.
                    if (this.instanceMenuItems.Any(a => a.KachelId == this.kiosk.exitScreensaverKachelId)) {
                        menuItem mi = this.instanceMenuItems.FirstOrDefault(a => a.KachelId == this.kiosk.exitScreensaverKachelId);
                        this.menuClicked(s, new MenuItemClickedEventArgs() { MenuGroupReihung = -1, MenuGuid = mi.KachelGid });
                    }
                }
            }, null, false, false);
            // The idle timeout is reset at once, without waiting for the Gemeinde switch callback.
            ResetIdleTimeout();
        }
        #endregion

        /// <summary>
        /// Reloads the content of the given request as generic view
        /// </summary>
        /// <param name="lcd"></param>
        private void ReloadGenericContent(LoadContentEventArgs lcd) {
            // Builds a fresh argument object with the GenericView target, copying only
            // TargetFunktion and SourceItemData from the request.
            MainPage_SwitchContent(this, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = lcd.TargetFunktion, SourceItemData = lcd.SourceItemData });

            // The busy indicator is hidden through the main-thread queue, after the content switch
            // call has returned.
            Device.BeginInvokeOnMainThread(() => busyIndicator.setLoading(false));
        }

        /// <summary>
        /// Switcher for normal Menuentries and Groups
        /// </summary>
        /// <param name="s"></param>
        /// <param name="ef"></param>
        private void Menu_ReloadPageNeeded(object s, EventArgs ef) {
            // Rebuilds the menu list when a menu controller exists, removes all bar buttons, and
            // reloads the bottom sheet content, without reloading the Gemeinde config.
            if (MenuController != null) {
                this.MenuController.UpdateMenuList();
            }

            SetBarButtons(null, new ViewContainer.BarButtonEventArgs() { addButton = false, barButtons = BarButtons.None }, IconImage.TapImageType.None);

            this.ReloadBottomSheetContent();
        }

        /// <summary>
        /// Used for initRebuilding MenuList
        /// </summary>
        /// <param name="s"></param>
        /// <param name="ef"></param>
        private void Menu_ReinitPageNeeded(object s, EventArgs ef) {
            // Full rebuild: containers are cleaned, the Gemeinde config is reloaded, and then the
            // favourites and menu items are refreshed.
            cleanViewContainer(false);

            // Kiosk builds reload as LoadGemeinde, all others as Initialize; the reload flag is
            // set only for SOLNOREN builds.
            reloadGmdConfig(App.KioskGnr > 0 ? FavoritenView.GemeindeSwitchMode.LoadGemeinde : FavoritenView.GemeindeSwitchMode.Initialize, App.ApplicationRunAs == App.AppRunAs.FensaRen);

            // UpdateSearchView runs on a background task, and the favourites list is reloaded
            // afterwards on the main thread. Here the search view is updated with true, whereas
            // the profile handler passes false.
            if (favoritenLayout != null) {
                Task.Factory.StartNew(() =>
                {
                    this.favoritenLayout.UpdateSearchView(true);
                    Device.BeginInvokeOnMainThread(() => {
                        this.favoritenLayout.ReloadFavorites(null, null);
                    });
                });
            }

            if (MenuController != null) {
                this.MenuController.RefreshMenuItems();
            }
        }

        /// <summary>
        /// EventHandler for Keep your Profile Settings
        /// </summary>
        /// <param name="s"></param>
        /// <param name="ef"></param>
        private void Menu_ReinitProfileNeeded(object s, EventArgs ef) {
            // Same sequence as Menu_ReinitPageNeeded, except that the menu list is updated first
            // and the reload flag for reloadGmdConfig is always false.
            if (MenuController != null) {
                this.MenuController.UpdateMenuList();
            }

            cleanViewContainer(false);

            reloadGmdConfig(App.KioskGnr > 0 ? FavoritenView.GemeindeSwitchMode.LoadGemeinde : FavoritenView.GemeindeSwitchMode.Initialize, false);

            if (favoritenLayout != null) {
                Task.Factory.StartNew(() =>
                {
                    this.favoritenLayout.UpdateSearchView(false);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.favoritenLayout.ReloadFavorites(null, null);
                    });
                });
            }

            if (MenuController != null) {
                this.MenuController.RefreshMenuItems();
            }
        }

        /// <summary>
        /// EventHandler for Favoriten- and Bottom-Navigation
        /// </summary>
        /// <param name="gnr"></param>
        /// <param name="switchMode"></param>
        /// <param name="afterPrepare"></param>
        /// <param name="Params"></param>
        /// <param name="reload"></param>
        private void MainPage_OnGemeindeSwitch(int gnr, FavoritenView.GemeindeSwitchMode switchMode, Action afterPrepare, App.AppStartParameter Params, bool reload) {
            // Every switch starts from cleaned view containers, with the flag set to true.
            cleanViewContainer(true);

            // Favourites are changed here only in the Valvolio run mode and only when the
            // favourites layout exists; other run modes go straight to reloadGmdConfig.
            if ((App.ApplicationRunAs == App.AppRunAs.Valvolio) && (this.favoritenLayout != null)) {
                int gtWorld = gem2go.data.SqlDatabase.getSetting<int>(App.IndependentGnr, userSetting.SettingType.ConfigWorldGnr,-1);
                // Under Valvolio the stored world Gnr, -1 when unset, is added as favourite instead
                // of the requested gnr.
                this.favoritenLayout.appendFavorit(App.ApplicationRunAs == App.AppRunAs.Valvolio ? gtWorld : gnr);
                this.favoritenLayout.UpdateSearchView(false);

                Device.BeginInvokeOnMainThread(() =>
                {
                    this.favoritenLayout.ReloadFavorites(null, null);
                });
            }

            // The switch mode, reload flag and afterPrepare callback are passed on unchanged;
            // Params is not passed on.
            this.reloadGmdConfig(switchMode, reload, afterPrepare);
        }
    }
}
