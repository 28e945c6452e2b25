/*
 * Turns loaded data, clicks, dialog answers and load results into content switches on the main
 * page. Most handlers branch on the type of their event arguments, post UI work to the main thread
 * with Device.BeginInvokeOnMainThread, and end in MainPage_SwitchContent or in the full
 * MainPage_OnGemeindeSwitch overload. They share the viewContainers stack, busyIndicator,
 * _userTapped and instanceMenuItems with the rest of the page. When a list or detail load fails,
 * the user gets an error dialog, with a retry option where the connection and request data were
 * kept; when it succeeds, the view is tracked, and either way the busy indicator is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Gem2Go.Contracts.Models;
using Xamarin.Forms;
using static Gem2Go.App;

namespace Gem2Go.views
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Queries the endpoint named by lcd.TargetFunktion with detailonr and onrgnr from the
        /// source item, blocking on .Result until the request ends. A file action is opened only
        /// when exactly one item with a non-empty datei comes back. An empty list, a null list or
        /// several items end silently, with no dialog.
        /// </summary>
        private void LoadZeitungFile(LoadContentEventArgs lcd)
        {
            try
            {
                var zeitunglist =
                    instanceHttpConnection
                        .getDataList<jsonZeitungListItem>(lcd.TargetFunktion.ToString(),
                            new KeyValuePair<string, string>("detailonr", lcd.SourceItemData.onrAsInt.ToString()),
                            new KeyValuePair<string, string>("onrgnr",
                                lcd.SourceItemData.onrGnrAsInt.ToString())).Result;
                // For example, two returned items or one item with an empty datei open nothing,
                // and the user sees no message.
                if (zeitunglist != null && zeitunglist.Count == 1 &&
                    !string.IsNullOrEmpty(zeitunglist[0].datei))
                {
                    // The switch changes the UI, so it is posted to the main thread; zeitunglist
                    // is not changed after this point, so the lambda reads the same first item.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MainPage_SwitchContent(this,
                            new MasterDetailView.ActionLoadEventArgs()
                            {
                                TypeOfAction = MasterDetailView.ActionType.File,
                                ActionValue = new MasterDetailView.FileData
                                {
                                    FileBez = zeitunglist[0].dateibez,
                                    FileUrl = zeitunglist[0].datei,
                                    FileSize = zeitunglist[0].dateisize,
                                    FileExtension = zeitunglist[0].dateiextension
                                }
                            });
                    });
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown by the awaited request surface here through .Result, wrapped
                // in an AggregateException, and are logged in full.
                Logger.Log.Invoke(ex.ToString());
                // Posted to the main thread like the success path, so the dialog is raised there
                // whichever thread runs this handler.
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.GetMessageBoxDialog.Invoke(AppResourceTexts.dlgTitleError,
                        AppResourceTexts.dlgErrCouldNotLoadData, App.MessageBoxButtons.Ok, null);
                });
            }
        }

        /// <summary>
        /// Works like LoadZeitungFile but requests jsonDateiListItem entries, whose extension is
        /// read from fileextenstion rather than dateiextension; the other three file fields map the
        /// same way.
        /// </summary>
        private void LoadDateiFile(LoadContentEventArgs lcd)
        {
            try
            {
                var dateilist =
                    instanceHttpConnection
                        .getDataList<jsonDateiListItem>(lcd.TargetFunktion.ToString(),
                            new KeyValuePair<string, string>("detailonr", lcd.SourceItemData.onrAsInt.ToString()),
                            new KeyValuePair<string, string>("onrgnr",
                                lcd.SourceItemData.onrGnrAsInt.ToString())).Result;
                // Only a single result with a non-empty datei opens a file; every other result
                // ends silently.
                if (dateilist != null && dateilist.Count == 1 && !string.IsNullOrEmpty(dateilist[0].datei))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MainPage_SwitchContent(this,
                            new MasterDetailView.ActionLoadEventArgs()
                            {
                                TypeOfAction = MasterDetailView.ActionType.File,
                                ActionValue = new MasterDetailView.FileData
                                {
                                    FileUrl = dateilist[0].datei,
                                    FileSize = dateilist[0].dateisize,
                                    FileBez = dateilist[0].dateibez,
                                    FileExtension = dateilist[0].fileextenstion
                                }
                            });
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Invoke(ex.ToString());
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.GetMessageBoxDialog.Invoke(AppResourceTexts.dlgTitleError,
                        AppResourceTexts.dlgErrCouldNotLoadData, App.MessageBoxButtons.Ok, null);
                });
            }
        }

        /// <summary>
        /// Passes a completion callback to the full MainPage_OnGemeindeSwitch overload, and the
        /// callback does the follow-up work. The callback takes fresh last-used items and, when gsv
        /// exists, reloads it in bonus-world mode and rebuilds its most-used list. When
        /// redirectToStartPage is set, it cleans the containers and runs a second switch without a
        /// welcome, and that switch opens the bottom info sheet afterwards.
        /// </summary>
        private void MainPage_OnGemeindeSwitch(int gnr, FavoritenView.GemeindeSwitchMode switchMode,
            bool redirectToStartPage, LoadBottomInfoSheetEventArgs bottomInfoSheet, object sender)
        {
            MainPage_OnGemeindeSwitch(gnr, switchMode, () =>
            {
                // Read once so that LoadData and BuildMostUsed work on the same list.
                var newItems = GetLastUsedItems();

                if (gsv != null)
                {
                    if (Tools.IsBonusWorld)
                    {
                        // StopTasks runs synchronously here while LoadData is only posted, so the
                        // stop always comes before the reload.
                        gsv.StopTasks();
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // The last argument is true for the SOLNOREN run modes, or when no cleaning
                            // question date has been stored yet for this municipality
                            // (DateTime.MinValue is the "never" default).
                            gsv.LoadData(instanceHttpConnection,
                                Tools.instanceConfig, instanceMenuItems, newItems,
                                ApplicationRunAs == AppRunAs.FensaRen ||
                                ApplicationRunAs == AppRunAs.FensaRenShell ||
                                SqlDatabase.getSetting<DateTime>(((itemBase) Tools.instanceConfig).Gnr,
                                    userSetting.SettingType.dtLastCleaningQuestion, DateTime.MinValue) ==
                                DateTime.MinValue);
                        });
                        // When a redirect follows, the status bar is not reloaded here; the second
                        // switch below follows in its place.
                        if (!redirectToStartPage)
                        {
                            ReloadStatusBar();
                        }
                    }
                    // Runs on the callback's thread for every gsv, in bonus world or not, and it
                    // can run before the posted LoadData has started.
                    gsv.BuildMostUsed(newItems);
                }

                if (redirectToStartPage)
                {
                    // The containers are cleaned before the nested switch starts.
                    cleanViewContainer(false);
                    MainPage_OnGemeindeSwitch(gnr, FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome,
                        () =>
                        {
                            // The sheet opens only after the nested switch has completed, using
                            // the sender of the outer call.
                            if (bottomInfoSheet != null)
                                MainPage_SwitchContent(sender, bottomInfoSheet);
                        }, null, false, false);
                }
            }, null, false, false);
        }

        /// <summary>
        /// When KioskGnr is above zero, no link is ever opened and a dialog says so. Otherwise only
        /// an amtswegeItem with a non-empty Externallink is passed to the URI launcher. Other item
        /// types and a null lcd are ignored with no message.
        /// </summary>
        private void OpenAmtswegeFormularLink(LoadContentEventArgs lcd)
        {
            try
            {
                if (KioskGnr > 0)
                {
                    App.GetMessageBoxDialog.Invoke(AppResourceTexts.dlgTitleError,
                        AppResourceTexts.lblCouldNotOpenLinkKiosk, App.MessageBoxButtons.Ok, null);
                }
                else if (lcd != null && lcd.SourceItemData != null && lcd.SourceItemData is amtswegeItem)
                {
                    var amtswegeFormularLink = ((amtswegeItem) lcd.SourceItemData).Externallink;
                    if (!string.IsNullOrEmpty(amtswegeFormularLink))
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // The null check sits inside the posted lambda, so it tests the
                            // launcher as it is when the lambda runs.
                            if (GetUriLauncher != null)
                            {
                                GetUriLauncher.Invoke(amtswegeFormularLink);
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Invoke(ex.ToString());
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.GetMessageBoxDialog.Invoke(AppResourceTexts.dlgTitleError,
                        AppResourceTexts.dlgErrCouldNotLoadData, App.MessageBoxButtons.Ok, null);
                });
            }
        }

        /// <summary>
        /// OnPlatform picks Yes for the first two platforms and Ok for the third, so that button
        /// alone counts as agreement.
        /// </summary>
        private void OnPushMessageBoxClosed(object pushMsgBoxSender, App.MessageBoxResult eRes)
        {
            if (eRes.ButtonClicked == DeviceExtensions.OnPlatform<App.MessageBoxButtons>(
                    App.MessageBoxButtons.Yes, App.MessageBoxButtons.Yes, App.MessageBoxButtons.Ok))
            {
                // Started as a separate task, so the dialog callback returns without waiting for
                // the standard pushes to be added.
                new TaskFactory().StartNew(() => AddStandardPushes());
            }
        }

        /// <summary>
        /// A denial does nothing. When allowed, a generic view opens with a new empty menuItem as
        /// its source, and only TargetFunktion is taken over from lcd.
        /// </summary>
        private void OnCameraChallenged(bool allowed, LoadContentEventArgs lcd)
        {
            if (allowed)
            {
                MainPage_SwitchContent(null,
                    new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, SourceItemData = new menuItem(), TargetFunktion = lcd.TargetFunktion });
            }
        }

        private void OnBackButtonRequested(object s, EventArgs ef)
        {
            SendBackButton();
        }

        /// <summary>
        /// Matching by KachelId comes first and KachelFunktion is only the fallback. For example,
        /// if no tile has the requested KachelId but one has the same KachelFunktion, that tile is
        /// returned. The result is null when the menu is not loaded or nothing matches.
        /// </summary>
        private menuItem GetDefaultImageMenuItem(object s, MasterListView.DefaultImageRequestEventArgs er)
        {
            if (instanceMenuItems == null)
                return null;

            return instanceMenuItems.FirstOrDefault(x => x.KachelId == er.KachelId)
                   ?? instanceMenuItems.FirstOrDefault(x => x.KachelFunktion == er.KachelFunktion);
        }

        /// <summary>
        /// The hide is posted to the main thread, but _userTapped is reset at once. t.Result blocks
        /// until the task has finished and rethrows its failure wrapped in an AggregateException.
        /// </summary>
        private bool HideViewContainerAfterLoad(Task<bool> t, MainPageViewContainer viewContainer)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                viewContainer.IsVisible = false;
            });
            _userTapped = false;
            // finishSwitchContent does not use this return value.
            return t.Result;
        }

        private void SetLoading(bool loading)
        {
            busyIndicator.setLoading(loading);
        }

        /// <summary>
        /// Only posts the stack cleanup to the main thread; the cleanup itself runs later.
        /// </summary>
        private void CleanViewContainerStackAfterLoad(Task<bool> t, bool clearStack, bool keepMenuOnStack,
            MainPageViewContainer nextViewContainer)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                CleanViewContainerStack(clearStack, keepMenuOnStack, nextViewContainer);
            });
        }

        /// <summary>
        /// Both steps post to the main thread in this order, so the hide is queued before the
        /// cleanup. If t faulted, the throw from HideViewContainerAfterLoad stops the cleanup from
        /// being queued at all.
        /// </summary>
        private void finishSwitchContent(Task<bool> t, MainPageViewContainer currentViewContainer,
            MainPageViewContainer nextViewContainer, bool clearStack, bool keepMenuOnStack)
        {
            HideViewContainerAfterLoad(t, currentViewContainer);
            CleanViewContainerStackAfterLoad(t, clearStack, keepMenuOnStack, nextViewContainer);
        }

        /// <summary>
        /// Walks every container except the last one, the top of the stack. The index advances only
        /// when a container is kept, so the loop depends on removeViewContainer taking the
        /// container out of viewContainers.
        /// </summary>
        private void CleanViewContainerStack(bool clearStack, bool keepMenuOnStack,
            MainPageViewContainer nextViewContainer)
        {
            int index = 0;
            while (index < viewContainers.Count - 1)
            {
                var container = viewContainers[index];
                // FavoritenLayout and GemeindeStart containers are always kept, and Settings and
                // Menu only with keepMenuOnStack. When clearStack is true, nothing else survives.
                // Otherwise a container is removed only when both it and the next container are
                // InnerLayout with content of the same type, and the next content is not a Grid
                // starting with a faqDetailView. For example, an old InnerLayout list of the same
                // type as the incoming list is removed, while an InnerLayout detail view stays.
                bool keepContainer =
                    container.ContentType == MainPageViewContainer.ViewContentType.FavoritenLayout ||
                    container.ContentType == MainPageViewContainer.ViewContentType.GemeindeStart ||
                    (container.ContentType == MainPageViewContainer.ViewContentType.Settings && keepMenuOnStack) ||
                    (container.ContentType == MainPageViewContainer.ViewContentType.Menu && keepMenuOnStack) ||
                    (!clearStack &&
                     (nextViewContainer.ContentType != MainPageViewContainer.ViewContentType.InnerLayout ||
                      container.ContentType != MainPageViewContainer.ViewContentType.InnerLayout ||
                      (nextViewContainer.Content is Grid grid && grid.Children[0] is faqDetailView) ||
                      container.Content.GetType() != nextViewContainer.Content.GetType()));

                if (keepContainer)
                    index++;
                else
                    removeViewContainer(container);
            }

            // The collection runs after all removals, then the stack is logged and _userTapped is
            // reset.
            GC.Collect();
            tools.printViewContainerInfo("add/clean", viewContainers);
            _userTapped = false;
        }

        /// <summary>
        /// The PDF case casts ef to KioskLoadEventArgs and returns. Otherwise a DetailPage action
        /// carrying a kioskItem opens a generic view. If the arguments don't match that, a
        /// configured exit tile is clicked.
        /// </summary>
        private void HandleKioskContent(object s, EventArgs ef, bool isPDFView)
        {
            if (isPDFView)
            {
                OpenPDFViewer((kioskView.KioskLoadEventArgs) ef);
                return;
            }

            if (ef is kioskView.KioskLoadEventArgs kioskArgs &&
                kioskArgs.TypeOfAction == MasterDetailView.ActionType.DetailPage &&
                kioskArgs.ActionValue != null &&
                kioskArgs.ActionValue.GetType() == typeof(kioskItem))
            {
                var item = (kioskItem) kioskArgs.ActionValue;
                if (!string.IsNullOrEmpty(item.Funktion))
                {
                    // A Funktion containing newslist anywhere opens the newslist function, and
                    // every other non-empty Funktion opens DetailView.
                    MainPage_SwitchContent(s, new LoadContentEventArgs()
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = item.Funktion.Contains("newslist")
                            ? Gem2GoHttpConnection.Gem2GoFunktion.newslist
                            : Gem2GoHttpConnection.Gem2GoFunktion.DetailView,
                        SourceItemData = item
                    });
                }
            }
            else if (kiosk != null && kiosk.exitScreensaverKachelId > 0 && instanceMenuItems != null)
            {
                // Any is checked first, so exitItem can't be null at the click below.
                if (instanceMenuItems.Any(x => x.KachelId == kiosk.exitScreensaverKachelId))
                {
                    var exitItem = instanceMenuItems.FirstOrDefault(x => x.KachelId == kiosk.exitScreensaverKachelId);
                    // The click is sent with MenuGroupReihung set to -1 and the exit tile's
                    // KachelGid.
                    menuClicked(s, new MenuItemClickedEventArgs() { MenuGroupReihung = -1, MenuGuid = exitItem.KachelGid });
                }
            }
        }

        /// <summary>
        /// Returns true for the favorite switch and for LoadContentEventArgs. A URL request
        /// switches content with the map view as sender and still returns false, as do all other
        /// argument types.
        /// </summary>
        private bool HandleMapClickAction(object pcSender, EventArgs clickActionData, mapView mv, object sender)
        {
            if (clickActionData is FavoritenView.FavoriteViewContentLoadedEventArgs favoriteArgs)
            {
                // The busy indicator goes on before the switch and is turned off only in its
                // completion callback.
                busyIndicator.setLoading(true);
                MainPage_OnGemeindeSwitch(favoriteArgs.GnrToPrepare,
                    FavoritenView.GemeindeSwitchMode.LoadGemeindeWithWelcome,
                    () => busyIndicator.setLoading(false), null, false, false);
                return true;
            }

            if (clickActionData is LoadContentEventArgs)
            {
                MainPage_SwitchContent(sender, clickActionData);
                return true;
            }

            if (clickActionData is LoadContentByUrlEventArgs urlArgs)
            {
                MainPage_SwitchContent(mv, CreateLoadContentFromUrl(urlArgs.Url));
            }

            return false;
        }

        /// <summary>
        /// Follows the same three branches as HandleMapClickAction with no return value, and the
        /// URL case uses the given sender.
        /// </summary>
        private void HandleClickAction(EventArgs clickActionData, object sender)
        {
            if (clickActionData is FavoritenView.FavoriteViewContentLoadedEventArgs favoriteArgs)
            {
                busyIndicator.setLoading(true);
                MainPage_OnGemeindeSwitch(favoriteArgs.GnrToPrepare,
                    FavoritenView.GemeindeSwitchMode.LoadGemeindeWithWelcome,
                    () => busyIndicator.setLoading(false), null, false, false);
                return;
            }

            if (clickActionData is LoadContentEventArgs)
            {
                MainPage_SwitchContent(sender, clickActionData);
                return;
            }

            if (clickActionData is LoadContentByUrlEventArgs urlArgs)
            {
                MainPage_SwitchContent(sender, CreateLoadContentFromUrl(urlArgs.Url));
            }
        }

        private void OpenContentFromUrl(string url, textSearchListView vc)
        {
            // An empty or null URL returns before any content switch is started.
            if (string.IsNullOrEmpty(url))
                return;

            MainPage_SwitchContent(vc, CreateLoadContentFromUrl(url));
        }

        private static LoadContentEventArgs CreateLoadContentFromUrl(string url)
        {
            // A map pin or AR marker without a link opens nothing: MainPage_SwitchContent ignores null.
            if (string.IsNullOrEmpty(url))
                return null;

            App.AppStartParameter startParameter = Tools.GetStartParameter(string.Concat("gem2go://", url));
            // The string fields are set from the parsed numbers before the object is used as
            // SourceItemData, so both forms hold the same values.
            startParameter.onr = startParameter.Onr.ToString();
            startParameter.onrgnr = startParameter.OnrGnr.ToString();
            return new LoadContentEventArgs()
            {
                Target = LoadContentEventArgs.SwitchTarget.GenericView,
                TargetFunktion = startParameter.Funktion,
                SourceItemData = startParameter,
                TypId = startParameter.Typ,
                KachelGid = startParameter.KachelGid,
                Schnitzeljagd = startParameter.Schnitzeljagd,
                SenderOnr = startParameter.SenderOnr,
                LebenslagePageContentId = startParameter.ContentId,
                LebenslagePageLk = startParameter.Lk,
                ProviderId = startParameter.ProviderId,
                PCardId = startParameter.PCardId
            };
        }

        /// <summary>
        /// Waits 75 ms and only then posts the removal of the previous pin view to the main thread.
        /// </summary>
        private async Task RemoveBlueCodePinViewDelayed(MainPageViewContainer prevBlueCodePinView)
        {
            await Task.Delay(75);
            Device.BeginInvokeOnMainThread(() =>
            {
                removeViewContainer(prevBlueCodePinView);
            });
        }

        /// <summary>
        /// The top bar is updated only when it is a Gem2GoTopBarController. The enableBC event is
        /// logged only when the switch turns on, a config with Gnr above zero is loaded, and
        /// logParam has no gemeinde key yet. The key is added before logging, so a second enable
        /// with the same dictionary logs nothing.
        /// </summary>
        private void OnBlueCodeSwitched(object s, PushSwitchSwitchedEventArgs eF, Dictionary<string, string> logParam)
        {
            if (TopBarController != null && TopBarController is Gem2GoTopBarController topBar)
            {
                topBar.EnableDisableBlueCode(eF.NewState);
            }

            if (Tools.instanceConfig != null && ((itemBase) Tools.instanceConfig).Gnr > 0 && eF.NewState &&
                !logParam.ContainsKey("gemeinde"))
            {
                logParam.Add("gemeinde", Tools.instanceConfig.MobileName);
                App.LogEvent.Invoke("enableBC", logParam);
            }
        }

        /// <summary>
        /// A failed load shows an error dialog, and a successful one is tracked. Any ef that is not
        /// a ContentLoadedEventArgs takes the success branch. The busy indicator is cleared in both
        /// cases; after a failure it stays off until the user picks Retry.
        /// </summary>
        private void OnListContentLoaded(object s, EventArgs ef, MasterListView masterListView, menuItem miTapped,
            LoadContentEventArgs lcd)
        {
            if (ef is ViewContainer.ContentLoadedEventArgs loadedArgs && !loadedArgs.loadSuccess)
            {
                try
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Retry is offered only when the connection and request data were kept,
                        // since they are what the reload needs.
                        if (loadedArgs.connection != null && loadedArgs.data != null)
                        {
                            App.GetMessageBoxDialog.Invoke(AppResourceTexts.dlgTitleError,
                                AppResourceTexts.dlgErrCouldNotLoadData,
                                DeviceExtensions.OnPlatform<App.MessageBoxButtons>(
                                    App.MessageBoxButtons.Ok | App.MessageBoxButtons.Retry,
                                    App.MessageBoxButtons.Ok | App.MessageBoxButtons.Retry,
                                    App.MessageBoxButtons.Ok | App.MessageBoxButtons.Retry),
                                (se, em) =>
                                {
                                    // OnPlatform returns Retry on all three platforms.
                                    if (em.ButtonClicked == DeviceExtensions.OnPlatform<App.MessageBoxButtons>(
                                            App.MessageBoxButtons.Retry, App.MessageBoxButtons.Retry,
                                            App.MessageBoxButtons.Retry))
                                    {
                                        busyIndicator.setLoading(true);
                                        // The reload reuses the failed request's connection and
                                        // data and passes true as its last argument.
                                        masterListView.LoadListData(loadedArgs.connection,
                                            (MasterListView.ListLoadingData) loadedArgs.data, true);
                                    }
                                });
                            return;
                        }

                        App.GetMessageBoxDialog.Invoke(AppResourceTexts.dlgTitleError,
                            AppResourceTexts.dlgErrCouldNotLoadData, App.MessageBoxButtons.Ok, null);
                    });
                }
                catch (Exception ex)
                {
                    // Only errors raised while posting are caught here; exceptions inside the
                    // posted lambda happen later on the main thread.
                    Logger.Log.Invoke("Could not load List: " + ex.Message);
                }
            }
            else
            {
                // The title is built from Liste / and the tapped item's title. When no title is
                // available, it falls back to the container's tracking title or -unknown-.
                var trackingTitle = new StringBuilder("Liste / ");
                if (miTapped != null && ((itemBase) miTapped).Title != null)
                {
                    trackingTitle.Append(((itemBase) miTapped).Title);
                }
                else
                {
                    trackingTitle.Append((s as ViewContainer).getTrackingTitle() ?? "-unknown-");
                }

                // For example, a TargetFunktion of newslist gives v1?view=newslist followed by the
                // list view's URL parameters, or by nothing when s is not a MasterListView.
                Tools.piwikTracker.trackAction(
                    "v1?view=" + lcd.TargetFunktion.ToString() +
                    (s is MasterListView listView ? listView.getUrlParameter() : ""),
                    trackingTitle.ToString(), (string) null);
            }

            busyIndicator.setLoading(false);
        }

        /// <summary>
        /// Works like OnListContentLoaded for detail views: retry calls LoadDetailData, and
        /// tracking uses a Detail / title.
        /// </summary>
        private void OnDetailContentLoaded(object s, EventArgs ef, MasterDetailView masterDetailView,
            LoadContentEventArgs lcd)
        {
            if (ef is ViewContainer.ContentLoadedEventArgs loadedArgs && !loadedArgs.loadSuccess)
            {
                try
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (loadedArgs.connection != null && loadedArgs.data != null)
                        {
                            // The offline-mode text replaces the generic error only in the retry
                            // dialog; the plain dialog below always shows the generic text.
                            App.GetMessageBoxDialog.Invoke(AppResourceTexts.dlgTitleError,
                                HttpRequest.EnableOfflineMode
                                    ? AppResourceTexts.lblOfflineModeEnabled
                                    : AppResourceTexts.dlgErrCouldNotLoadData,
                                DeviceExtensions.OnPlatform<App.MessageBoxButtons>(
                                    App.MessageBoxButtons.Ok | App.MessageBoxButtons.Retry,
                                    App.MessageBoxButtons.Ok | App.MessageBoxButtons.Retry,
                                    App.MessageBoxButtons.Ok | App.MessageBoxButtons.Retry),
                                (se, em) =>
                                {
                                    if (em.ButtonClicked == DeviceExtensions.OnPlatform<App.MessageBoxButtons>(
                                            App.MessageBoxButtons.Retry, App.MessageBoxButtons.Retry,
                                            App.MessageBoxButtons.Retry))
                                    {
                                        busyIndicator.setLoading(true);
                                        masterDetailView.LoadDetailData(loadedArgs.connection,
                                            (MasterDetailView.DetailLoadingData) loadedArgs.data, true);
                                    }
                                });
                            return;
                        }

                        App.GetMessageBoxDialog.Invoke(AppResourceTexts.dlgTitleError,
                            AppResourceTexts.dlgErrCouldNotLoadData, App.MessageBoxButtons.Ok, null);
                    });
                }
                catch (Exception ex)
                {
                    Logger.Log.Invoke("Could not load data: " + ex.Message);
                }
            }
            else
            {
                // The title falls back to -unknown(2)- when s is not a MasterDetailView, and the
                // URL parameters are then left out.
                Tools.piwikTracker.trackAction(
                    "v1?view=" + lcd.TargetFunktion.ToString() +
                    (s is MasterDetailView detailView ? detailView.getUrlParameter() : ""),
                    "Detail / " + (s is MasterDetailView trackedView
                        ? trackedView.getTrackingTitle()
                        : "-unknown(2)-"),
                    (string) null);
            }

            busyIndicator.setLoading(false);
        }
    
        // Loads the shown detail view again, e.g. after the watch list changed.
        private void reLoadDetailView()
        {
            // Only the topmost container is checked, and nothing happens when the stack is null or
            // empty or its content is not a MasterDetailView.
            Device.BeginInvokeOnMainThread(() => (viewContainers?.LastOrDefault()?.Content as MasterDetailView)?.ReloadDetailData());
        }
}
}
