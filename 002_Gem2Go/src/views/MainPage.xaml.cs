/*
 * Drives the main page's navigation between municipality start views, menu tiles, an intro overlay
 * and content opened from a start parameter or URL. A URL or start parameter goes through
 * loadContentFromUrl and loadFromUrl, then SwitchByStartParam, then MainPage_OnGemeindeSwitch,
 * which runs LoadGemeinde on a background task. LoadGemeinde fetches and parses the municipality
 * JSON, updates the local database and picks the tile set for the current world. It then reuses an
 * existing start view on the UI thread or hands off to PrepareStartView. Two flag-and-retry pairs,
 * isUrlLoading/retryLoadUrl and isGemeindeLoading/retryLoadGemeinde, make overlapping calls wait
 * up to about 30 polls before they go ahead. Tile clicks raise usage counters that
 * GetLastUsedItems reads to rebuild the most-used row.
 */
using Gem2Go.Contracts;
using Gem2Go.Contracts.Models;
using Gem2Go.Contracts.Views;
using gem2go.data;
using static gem2go.data.Logger;
using gem2go.data.sql;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Closes the menu.
        /// </summary>
        private void closeMenu()
        {
            // Gives accessibility back to the main layout, which showIntro turns off while the
            // intro covers it.
            mainLayout.RemoveAccessibility = false;

            // The last child of rootGrid is removed only when it is a BoxView, so other overlays
            // placed there stay.
            if (rootGrid.Children.Last() is BoxView)
            {
                rootGrid.Children.Remove(rootGrid.Children.Last());
            }

            // The topmost container is the view the user returns to, so only its bar buttons are
            // restored.
            if (viewContainers != null && viewContainers.Any())
            {
                MainPageViewContainer tmpLht = viewContainers.Last();
                if (tmpLht != null && tmpLht.Content is ViewContainer)
                {
                    ((ViewContainer)tmpLht.Content).RestoreBarButtons();
                }
            }

            // A settings panel parked on the right is moved exactly one container width to the
            // right, which puts it just past the visible area.
            if (settingLayout.ParkPosition == MainPageViewContainer.ViewParking.Right)
            {
                settingLayout.TranslationX = LayoutSettings.appContainerWidthCurrent;
            }

            // With a reduce factor below 1 the root grid keeps its stored offsets, so a
            // scaled-down layout stays in place; at 1 or above it is reset to the origin.
            if (LayoutSettings.reduzeFaktor < 1)
            {
                rootGrid.TranslationX = LayoutSettings.MainTranslationX;
                rootGrid.TranslationY = LayoutSettings.MainTranslationY;
            }
            else
            {
                rootGrid.TranslationY = 0;
                rootGrid.TranslationX = 0;
            }

            // Closing the menu also closes the bottom info sheet, so neither stays open once the
            // other is gone.
            CloseBottomInfoSheet();
        }

        private void menuClicked(object sender, MenuItemClickedEventArgs e)
        {
            // The busy indicator is switched on before the lookup; it is not switched off in this
            // method.
            busyIndicator.setLoading(true);

            // Tiles are matched by KachelGid; a tile that is not in instanceMenuItems gives null
            // and goes to the fallback branch.
            var mi = instanceMenuItems.FirstOrDefault(x => x.KachelGid == e.MenuGuid);
            if (mi != null)
            {
                // The usage update and database write run off the UI thread, and every view change
                // inside is marshalled back with BeginInvokeOnMainThread.
                Task.Factory.StartNew(() =>
                {
                    // Outside the Default world the click only opens the tile, and no usage
                    // statistics are kept.
                    if (Tools.eWorlds != Tools.Worlds.Default)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            MainPage_SwitchContent(sender, new LoadContentEventArgs
                            {
                                Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                TargetFunktion = mi.KachelFunktion,
                                SourceItemData = mi
                            });
                        });
                    }
                    else
                    {
                        // Usage is tracked only in the Default world; LastUsed records the time of
                        // this click.
                        mi.LastUsed = DateTime.Now;
                        // The reference value is the UsedCounter at index Count/2 of the counters
                        // sorted in descending order. With counters 9,7,4,2,1 it skips 2 and takes
                        // 4. A single tile gives 1 instead.
                        int max = instanceMenuItems.Count() > 1 ? instanceMenuItems.OrderByDescending(x => x.UsedCounter).Skip(instanceMenuItems.Count() / 2).First().UsedCounter : 1;
                        // One above the middle value; in the example 4 becomes 5.
                        max = max + 1;

                        // A clicked tile jumps to at least just above the middle, or gains 1 if it
                        // already is there. With max 5, a tile at 2 becomes 5 and a tile at 9
                        // becomes 10.
                        mi.UsedCounter = max > mi.UsedCounter ? max : (mi.UsedCounter + 1);
                        // The new counter is persisted at once, so the ranking still holds after a
                        // restart.
                        SqlDatabase.gemeindeKachelUpdate(mi);

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            MainPage_SwitchContent(sender, new LoadContentEventArgs
                            {
                                Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                TargetFunktion = mi.KachelFunktion,
                                SourceItemData = mi
                            });

                            // The first group counts as the most-used row only when its
                            // MenuGroupReihung is -1; otherwise no row is refreshed.
                            if (menuGroupsView != null && menuGroupsView.Children.Count > 0 && ((menuGroupView)menuGroupsView.Children[0]).MenuGroupReihung == -1)
                            {
                                List<menuItem> lastUsed = GetLastUsedItems();

                                var menuItems = ((menuGroupView)menuGroupsView.Children[0]).GetMenuItems();
                                // The row is rebuilt only if the number of tiles or the KachelGid
                                // order differs from the new ranking, so the view is left alone
                                // when nothing moved.
                                bool needToBuild = menuItems.Count != lastUsed.Count;
                                for (int i = 0; i < lastUsed.Count && !needToBuild; i++)
                                {
                                    if (menuItems[i] != lastUsed[i].KachelGid)
                                    {
                                        needToBuild = true;
                                        break;
                                    }
                                }

                                if (needToBuild)
                                {
                                    // The start view's most-used strip is rebuilt from the same
                                    // list, so it matches the group row.
                                    if (gsv != null) gsv.BuildMostUsed(lastUsed);
                                    ((menuGroupView)menuGroupsView.Children[0]).ClearMenuItems();
                                    foreach (menuItem menuItem in lastUsed)
                                    {
                                        ((menuGroupView)menuGroupsView.Children[0]).AddMenuItem(menuItem);
                                    }
                                }
                            }
                        });
                    }
                });
            }
            else
            {
                // A click on the Bonuswelt tile that GetLastUsedItems creates has no matching
                // entry in instanceMenuItems, so it is opened here by its function alone.
                if (e.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.Bonuswelt)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MainPage_SwitchContent(sender, new LoadContentEventArgs
                        {
                            Target = LoadContentEventArgs.SwitchTarget.GenericView,
                            TargetFunktion = e.KachelFunktion
                        });
                    });
                }
                else
                {
                    // Any other unknown tile is only logged and nothing opens.
                    Log.Invoke("Menu not found?");
                }
            }
        }

        private List<menuItem> GetLastUsedItems()
        {
            // The TVBRalsaZa run mode takes the three highest counters, breaking ties by Position
            // and then GruppeReihung. A null tile list gives an empty list.
            if (App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa)
            {
                return instanceMenuItems == null ? new List<menuItem>() : instanceMenuItems.OrderByDescending(x => x.UsedCounter).ThenBy(o => o.Position).ThenBy(o => o.GruppeReihung).Take(3).ToList();
            }
            else if (Tools.IsBonusWorld || Tools.IsTalberexWorld || Tools.IsGemeindekarteWorld)
            {
                List<menuItem> retList = new List<menuItem>();

                // With no tiles loaded the result stays empty.
                if (instanceMenuItems != null)
                {
                    List<favoritObjektItem> Favoriten = null;
                    // Favourites are read only when a connection exists; without them the
                    // Bonus-world filtering below is skipped.
                    if (instanceHttpConnection != null) Favoriten = SqlDatabase.favoritObjektGetList(instanceHttpConnection.Gnr);

                    // These worlds show the first tiles by Position instead of by usage: 4 in the
                    // Talberex world, 6 in the others.
                    foreach (menuItem item in instanceMenuItems.OrderBy(x => x.Position).Take(Tools.IsTalberexWorld ? 4 : 6).ToList())
                    {
                        // In the Bonus world the Bonuspunkte and Ausgabe tiles exclude each other,
                        // depending on whether any favourite has the Lieblingspartner function
                        // type.
                        if (Favoriten != null && Tools.IsBonusWorld)
                        {
                            if (item.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.Bonuspunkte)
                            {
                                if (Favoriten.Any(a => a.Funktiontypid == (int)Gem2GoHttpConnection.Gem2GoFunktion.Lieblingspartner))
                                {
                                    // A favourite with Lieblingspartner hides Bonuspunkte. The
                                    // skipped tile is not replaced, so the row can hold fewer than
                                    // 6 tiles.
                                    continue;
                                }
                            }

                            if (item.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.Ausgabe)
                            {
                                // Without such a favourite the Ausgabe tile is left out instead.
                                if (!Favoriten.Any(a => a.Funktiontypid == (int)Gem2GoHttpConnection.Gem2GoFunktion.Lieblingspartner))
                                {
                                    continue;
                                }
                            }
                        }

                        retList.Add(item);
                    }

                }

                return retList;
            }
            else
            {
                // The default case is the three tiles with the highest UsedCounter, or an empty
                // list when no tiles are loaded.
                List<menuItem> retList = instanceMenuItems != null ? instanceMenuItems.OrderByDescending(x => x.UsedCounter).Take(3).ToList() : new List<menuItem>();
                // In kiosk mode (KioskGnr above 0) a notice-board tile is pinned first in place of
                // pure usage order.
                if (App.KioskGnr > 0 && instanceMenuItems != null)
                {
                    var amtstafel = instanceMenuItems.FirstOrDefault(f => f.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.Amtstafel);

                    if (amtstafel == null)
                    {
                        // Falls back to the Alarmmeldung tile when no Amtstafel tile exists.
                        amtstafel = instanceMenuItems.FirstOrDefault(f => f.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.Alarmmeldung);
                    }

                    if (amtstafel != null)
                    {
                        // The pinned tile leads, followed by the two most used other tiles, so the
                        // row still has at most three tiles.
                        retList = new List<menuItem>();
                        retList.Add(amtstafel);
                        retList.AddRange(instanceMenuItems.Where(w => w.KachelGid != amtstafel.KachelGid).OrderByDescending(x => x.UsedCounter).Take(2));
                    }
                }

                // Outside kiosk mode, when a bottom-sheet world exists and the config has a
                // Bonuswelt, a Bonuswelt tile is put first if the row lacks one. The row can then
                // hold four tiles.
                if (App.KioskGnr == 0 && IsBottomSheetWorldAvailable && Tools.instanceConfig.HasBonusWelt)
                {
                    if (!retList.Any(a => a.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.Bonuswelt))
                    {
                        // This tile exists only in the returned list and is not saved or added to
                        // instanceMenuItems.
                        retList.Insert(0, new menuItem()
                        {
                            KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.Bonuswelt,
                            Text = AppResourceTexts.lblBonusweltKachel,
                            FontChar = FontAwesome.FAGift
                        });
                    }
                }

                return retList;
            }

        }

        /// <summary>
        /// Loads content from URL.
        /// </summary>
        /// <param name="param">The parameter.</param>
        public void loadContentFromUrl(App.AppStartParameter param)
        {
            // isUrlLoading marks a URL load in progress; the first caller sets it and loads on the
            // UI thread.
            if (!isUrlLoading)
            {
                isUrlLoading = true;

                Device.BeginInvokeOnMainThread(new Action(() =>
                {
                    loadFromUrl(param);
                }));

            }
            else
            {
                // A later caller polls once per second while the flag is set, at most retryLoadUrl
                // times (30 after each loadFromUrl). It then loads anyway, from this background
                // task rather than the UI thread.
                Task.Factory.StartNew(async () =>
                {
                    while (isUrlLoading && retryLoadUrl > 0)
                    {
                        Log.Invoke("Waiting For Url Loading");
                        await Task.Delay(1000);
                        retryLoadUrl--;
                    }

                    isUrlLoading = true;

                    loadFromUrl(param);
                });
            }
        }

        /// <summary>
        /// Loads from URL.
        /// </summary>
        /// <param name="param">The parameter.</param>
        public void loadFromUrl(App.AppStartParameter param)
        {
            // Resets the wait budget that loadContentFromUrl counts down for callers queued behind
            // this load.
            retryLoadUrl = 30;

            // A start parameter counts only with a positive Gnr.
            bool startParameterGiven = param != null && param.Gnr > 0;
            if (param != null && param.Gnr == 0 && param.IsListCampain)
            {
                // A list campaign without a Gnr takes the last Gnr used for its function. A result
                // of 0 leaves startParameterGiven false.
                param.Gnr = tools.GetLastUsedGnr(param.Funktion);
                if (param.Gnr > 0) startParameterGiven = true;
            }

            // The container stack is cleaned before a targeted load, and also for a UrlAwareWelt
            // parameter without a Gnr.
            if (startParameterGiven || (param != null && param.Gnr == 0 && param.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.UrlAwareWelt))
            {
                Log.Invoke("ViewContainers: " + (viewContainers != null ? viewContainers.Count.ToString() : "null"));

                cleanViewContainer(false);

                Log.Invoke("ViewContainers: " + (viewContainers != null ? viewContainers.Count.ToString() : "null"));
            }

            // In the TVBRalsaZa and Valvolio run modes an API user that is not yet initialized
            // gets the authentication view first, and the rest of the load is skipped.
            if ((App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa || App.ApplicationRunAs == App.AppRunAs.Valvolio) && App.ReloadInitialization != null && !SqlDatabase.getSetting(0, userSetting.SettingType.ApiUserInitialized, false))
            {
                busyIndicator.setLoading(true);

                var detail = new userAuthentificationDetailView(busyIndicator, true);
                detail.ContentLoaded += Content_Loaded;

                var vcAuth = new MainPageViewContainer
                {
                    Content = detail,
                    ContentType = MainPageViewContainer.ViewContentType.MainLayout,
                    ParkPosition = MainPageViewContainer.ViewParking.Visible
                };

                // Submitting the authentication view calls App.ReloadInitialization, which the
                // condition above requires to be non-null.
                detail.Submit += Detail_Submit;

                addViewContainer(new MainPageViewContainer
                {
                    Content = detail,
                    ContentType = MainPageViewContainer.ViewContentType.GemeindeStart,
                    ParkPosition = MainPageViewContainer.ViewParking.Visible
                });

                // Authentication data is loaded with App.IndependentGnr and the current language,
                // not with the Gnr from the start parameter. isUrlLoading is cleared right after,
                // because this path returns early.
                detail.LoadDetailData(new Gem2GoHttpConnection(App.IndependentGnr, (int)App.CurrentLanguage, Tools.instanceRootDomain, false), new MasterDetailView.DetailLoadingData()
                {
                    Funktion = gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.BenutzerAuthentifizierung
                }, false); isUrlLoading = false;

                SetBackButtonAccessibility(false);

                // The early return skips the end of the method, so the initial-load flag is
                // cleared here as well.
                isInitialContentLoading = false;
                return;
            }
            else if (App.ApplicationRunAs == App.AppRunAs.Talberex ||
                App.ApplicationRunAs == App.AppRunAs.FensaRen ||
                App.ApplicationRunAs == App.AppRunAs.Valvolio ||
                App.ApplicationRunAs == App.AppRunAs.Shell ||
                App.ApplicationRunAs == App.AppRunAs.FensaRenShell)
            {
                // Kiosk mode (KioskGnr above 0) skips the favourites view entirely.
                if (App.KioskGnr == 0)
                {
                    // The favourites view is created only as the very first container; later loads
                    // reuse it.
                    if (viewContainers.Count == 0)
                    {

                        Log.Invoke("Create new favview: " + (viewContainers != null ? viewContainers.Count.ToString() : "null"));

                        favoritenLayout = new FavoritenView(busyIndicator, FavoritenView.FavoriteViewMode.ViewFavoriten);
                        favoritenLayout.OnGemeindeSwitch += MainPage_OnGemeindeSwitch;
                        favoritenLayout.SetBarButtons += SetBarButtons;
                        favoritenLayout.ContentLoaded += Content_Loaded;
                        favoritenLayout.ResetAllPushes += Favoriten_ResetAllPushes;

                        addViewContainer(new MainPageViewContainer
                        {
                            Content = favoritenLayout,
                            ContentType = MainPageViewContainer.ViewContentType.FavoritenLayout,
                            ParkPosition = MainPageViewContainer.ViewParking.Visible
                        });
                    }
                    else
                    {
                        // This cast assumes the first container always holds the FavoritenView
                        // made above.
                        favoritenLayout = (FavoritenView)viewContainers[0].Content;
                    }

                    // The favourites list is loaded again only on the first content load or while
                    // the favourites view is the only container.
                    if (isInitialContentLoading || viewContainers.Count < 2)
                    {
                        busyIndicator.setIntro();
                        Log.Invoke("fav startParameterGiven: " + startParameterGiven.ToString());
                        // The first argument is true when there is no start parameter. The second
                        // is true when the parameter comes from a push or carries an InstanceId.
                        favoritenLayout.LoadListData(!startParameterGiven, (param != null && (param.isPush || !String.IsNullOrEmpty(param.InstanceId))));
                        // With a start parameter the flag stays set; the callbacks in
                        // SwitchByStartParam clear it once the target content is open.
                        if (!startParameterGiven)
                            isUrlLoading = false;
                    }
                    else
                    {
                        Log.Invoke("favview loaded: " + (viewContainers != null ? viewContainers.Count.ToString() : "null"));

                        if (!startParameterGiven)
                            isUrlLoading = false;
                    }
                }
            }

            if (startParameterGiven)
            {
                // The switch runs on a background task so the caller is not blocked while the
                // municipality loads.
                Task.Factory.StartNew(() =>
                {
                    // When the page is hidden the flag is cleared at once, so later URL loads do
                    // not wait on a switch the user cannot see.
                    if (this.IsVisible == false)
                    {
                        Log.Invoke("isUrlLoading: set false (MainPage not visible!)");
                        isUrlLoading = false;
                    }

                    SwitchByStartParam(param);

                    return Task.CompletedTask;
                });
            }

            isInitialContentLoading = false;
        }

        private void Detail_Submit(object sender, EventArgs e)
        {
            // Rebuilds the app initialization once the authentication view is submitted.
            App.ReloadInitialization();
        }

        private void SwitchByStartParam(App.AppStartParameter param)
        {
            // AppForeground either opens a specific tile (MenuKachelId) or the parameter's own
            // function once the municipality has loaded.
            if (param.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.AppForeground)
            {
                // When MenuKachelId is 0 or no tiles are loaded yet, the else branch opens the
                // parameter's function.
                if (param.MenuKachelId > 0 && instanceMenuItems != null)
                {
                    menuItem mi = null;
                    mi = instanceMenuItems.FirstOrDefault(x => x.KachelId == param.MenuKachelId);
                    if (mi != null)
                    {
                        // The content switch is passed as a callback that the load runs on the UI
                        // thread after it prepares the municipality; only then is isUrlLoading
                        // cleared.
                        MainPage_OnGemeindeSwitch(param.Gnr, FavoritenView.GemeindeSwitchMode.LoadGemeindeNoForeground, () =>
                        {
                            MainPage_SwitchContent(this, new LoadContentEventArgs
                            {
                                Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                TargetFunktion = mi.KachelFunktion,
                                SourceItemData = mi
                            });
                            isUrlLoading = false;
                        }, param);
                    }
                }
                else
                {
                    MainPage_OnGemeindeSwitch(param.Gnr, FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome, () =>
                    {
                        // The numeric Onr and OnrGnr are copied into their string fields before
                        // the parameter is passed on as SourceItemData.
                        param.onr = param.Onr.ToString();
                        param.onrgnr = param.OnrGnr.ToString();

                        MainPage_SwitchContent(this, new LoadContentEventArgs
                        {
                            Target = LoadContentEventArgs.SwitchTarget.GenericView,
                            TargetFunktion = param.Funktion,
                            SourceItemData = param
                        });
                        isUrlLoading = false;

                    }, param);
                }
            }
            else
            {
                // The same string copies are made here, before the load starts.
                param.onr = param.Onr.ToString();
                param.onrgnr = param.OnrGnr.ToString();

                MainPage_OnGemeindeSwitch(param.Gnr, FavoritenView.GemeindeSwitchMode.LoadGemeindeNoForeground, () =>
                {
                    MainPage_SwitchContent(this, new LoadContentEventArgs
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = param.Funktion,
                        Schnitzeljagd = param.Schnitzeljagd,
                        SourceItemData = param
                    });
                    isUrlLoading = false;
                }, param);
            }
        }

        private void clearViewContainers()
        {
            // Removes one container per call and recurses until the list is empty. It relies on
            // each removeViewContainer(null) call shrinking the list.
            if (viewContainers != null && viewContainers.Any())
            {
                removeViewContainer(null);
                clearViewContainers();
            }
        }

        private void showIntro(bool initialShow)
        {
            // Hiding the favourites is queued on the UI thread, while the intro is built and added
            // on the calling thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                mainLayout.RemoveAccessibility = true;

                if (favoritenLayout != null)
                {
                    favoritenLayout.IsVisible = false;
                    // The favourites view is moved out of bounds as well as hidden.
                    favoritenLayout.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                }
            });

            introPage = new IntroPage(initialShow);
            introPage.OnCloseIntro += removeIntro;
            // Proportional bounds 0,0,1,1 with all flags proportional make the intro fill the
            // whole page.
            AbsoluteLayout.SetLayoutBounds(introPage, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(introPage, Xamarin.Forms.AbsoluteLayoutFlags.All);

            // Pan-gesture removal is turned off while the intro is shown and turned back on by
            // removeIntro.
            RemovePanGestureRecognizer = false;

            ((AbsoluteLayout)this.Content).Children.Add(introPage);
        }

        /// <summary>
        /// Undoes showIntro on the UI thread: restores accessibility and the favourites position,
        /// then drops the intro page.
        /// </summary>
        private void removeIntro()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                mainLayout.RemoveAccessibility = false;

                if (favoritenLayout != null)
                {
                    favoritenLayout.TranslationX = 0;
                    favoritenLayout.IsVisible = true;
                }

                // introPage is set to null after removal, so a second call finds nothing to
                // remove.
                if (introPage != null) ((AbsoluteLayout)this.Content).Children.Remove(introPage);
                introPage = null;

                RemovePanGestureRecognizer = true;

                SetBackButtonAccessibility(false);

                // Forces a garbage collection after the intro page is released.
                GC.Collect();
            });
        }

        public void OnAppStart()
        {
            // A saved offline-mode setting switches HttpRequest into offline mode at app start and
            // tells the user with a note dialog.
            if (SqlDatabase.getSetting(0, userSetting.SettingType.OfflineMode, false))
            {
                HttpRequest.EnableOfflineMode = true;
                Device.BeginInvokeOnMainThread(() => {

                    App.GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, AppResourceTexts.lblOfflineModeEnabled, App.MessageBoxButtons.Ok, null);

                });
            }
        }

        private void MainPage_OnGemeindeSwitch(int gnr, FavoritenView.GemeindeSwitchMode mode, Action afterPrepareOnUiThread = null, App.AppStartParameter Params = null, bool ForceNewList = false, bool IsRedirect = false)
        {
            // isGemeindeLoading serialises municipality loads: the first caller loads at once.
            if (!isGemeindeLoading)
            {
                isGemeindeLoading = true;

                LoadGemeinde(gnr, mode, afterPrepareOnUiThread, Params, ForceNewList, IsRedirect);
            }
            else
            {
                // Later callers poll every 500 ms while the flag is set, at most retryLoadGemeinde
                // times (30, so about 15 seconds). They then load anyway.
                Task.Factory.StartNew(async () =>
                {
                    while (isGemeindeLoading && retryLoadGemeinde > 0)
                    {
                        Log.Invoke("Waiting For Gemeinde Loading");
                        await Task.Delay(500);
                        retryLoadGemeinde--;
                    }

                    isGemeindeLoading = true;

                    LoadGemeinde(gnr, mode, afterPrepareOnUiThread, Params, ForceNewList, IsRedirect);

                });
            }
        }

        private void LoadGemeinde(int gnr, FavoritenView.GemeindeSwitchMode mode, Action afterPrepareOnUiThread = null, App.AppStartParameter Params = null, bool ForceNewList = false, bool IsRedirect = false)

        {
            // The same counter that queued callers count down also limits the connection retries
            // below, so it is reset for each load.
            retryLoadGemeinde = 30;
            isInitialRegister = true;

            Log.Invoke("OnGemeindeSwitch(" + gnr.ToString() + ", " + mode.ToString() + ")");

            // All network and database work runs on this task. UI changes are queued with
            // BeginInvokeOnMainThread, except setIntro in NoForeground mode.
            gemeindeSwitchLoaderTask = Task.Factory.StartNew(() =>
            {
                // In LoadGemeindeNoForeground mode setIntro is called from this task after a 50 ms
                // pause; the other modes queue it on the UI thread. The same pattern repeats
                // below.
                if (mode == FavoritenView.GemeindeSwitchMode.LoadGemeindeNoForeground)
                {
                    Task.Delay(50).Wait();
                    busyIndicator.setIntro();
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        busyIndicator.setIntro();
                    });
                }


                Log.Invoke("MainPage_OnGemeindeSwitch: getting Json for " + gnr.ToString());

                JObject jo;
                Gem2GoHttpConnection tmpGv = tools.GetHttpConnectionByGnr(gnr, IsRedirect);

                // Without a connection for the Gnr the load stops with an error dialog and
                // releases isGemeindeLoading on the UI thread.
                if (tmpGv == null)
                {

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.lblServerConnectionError, App.MessageBoxButtons.Ok, null);
                        busyIndicator.setLoading(false);
                        isGemeindeLoading = false;
                    });

                    return Task.CompletedTask;
                }

                Log.Invoke("MainPage_OnGemeindeSwitch: HTTPPost BulletinBoardInfo (" + gnr.ToString() + ")");

                if (mode == FavoritenView.GemeindeSwitchMode.LoadGemeindeNoForeground)
                {
                    Task.Delay(50).Wait();
                    busyIndicator.setIntro();
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        busyIndicator.setIntro();
                    });
                }

                string json = "";
                try
                {
                    // Two failure paths: JSON that cannot be parsed, and any exception from the
                    // request. Both show the same connection error and release the loading flag.
                    json = tmpGv.GetJSON();
                    try
                    {
                        jo = JObject.Parse(json);
                    }
                    catch (JsonReaderException e)
                    {
                        Log.Invoke("MainPage_OnGemeindeSwitch(" + gnr + "): " + e.Message + " -> RAW: '" + json + "'", debugMessage.DebugCategory.Error);
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.lblServerConnectionError, App.MessageBoxButtons.Ok, null);
                            busyIndicator.setLoading(false);
                            isGemeindeLoading = false;
                        });

                        return Task.CompletedTask;
                    }
                }
                catch (Exception e)
                {
                    Log.Invoke("MainPage_OnGemeindeSwitch Serverconnection_error", debugMessage.DebugCategory.Error, e);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.lblServerConnectionError, App.MessageBoxButtons.Ok, null);
                        busyIndicator.setLoading(false);
                        isGemeindeLoading = false;
                    });

                    return Task.CompletedTask;
                }

                // gnrIntern stays -1 unless the response holds instanceSettings or
                // bulletinBoardInfo with a gnr. An error while reading either only gets logged.
                int gnrIntern = -1;
                try
                {
                    if (jo["instanceSettings"] != null)
                    {
                        BusinessData.instanceSetting SettingsIntern = jo["instanceSettings"].ToObject<BusinessData.instanceSetting>();
                        gnrIntern = SettingsIntern.gnr;
                    }
                    else if (jo["bulletinBoardInfo"] != null)
                    {
                        BusinessData.GemeindeLogin gemeindeLoginData = jo["bulletinBoardInfo"].ToObject<BusinessData.GemeindeLogin>();

                        gnrIntern = gemeindeLoginData.gnr;
                    }
                }
                catch (Exception ex)
                {
                    Log.Invoke("MainPage_OnGemeindeSwitch(" + gnr + "): error on get instance\n" + json + "\n message: " + ex.Message, debugMessage.DebugCategory.Error, ex);
                }

                // When CheckConnection fails, GetJSON is retried up to the remaining
                // retryLoadGemeinde count, once per second.
                if (!tmpGv.CheckConnection())
                {
                    while (retryLoadGemeinde > 0)
                    {
                        // The attempt number is 31 minus the remaining count, so the first retry
                        // (count 30) logs 1.
                        Log.Invoke("Retry To Load Gemeinde: " + (31 - retryLoadGemeinde).ToString());
                        retryLoadGemeinde--;
                        try
                        {
                            json = tmpGv.GetJSON();
                            if (!string.IsNullOrWhiteSpace(json))
                            {
                                try
                                {
                                    jo = JObject.Parse(json);
                                    break;
                                }
                                catch (JsonReaderException e)
                                {
                                    Log.Invoke("MainPage_OnGemeindeSwitch(" + gnr + "): " + e.Message + " -> RAW: '" + json + "'", debugMessage.DebugCategory.Error);
                                }
                            }
                            // Any request that returns without an exception ends the loop, even
                            // when the body is empty or cannot be parsed. Only thrown exceptions
                            // lead to the 1-second wait and another try.
                            break;
                        }
                        catch { };

                        Task.Delay(1000).Wait();
                    }
                }

                Log.Invoke("MainPage_OnGemeindeSwitch: GNR OK (" + gnr.ToString() + "): " + gnrIntern.ToString());

                // When the connection still fails after the retries are used up, the container
                // stack is cleared and a generic view with no function is opened. The load then
                // goes on.
                if (!tmpGv.CheckConnection() && retryLoadGemeinde == 0)
                {
                    clearViewContainers();

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MainPage_SwitchContent(null, new LoadContentEventArgs
                        {
                            Target = LoadContentEventArgs.SwitchTarget.GenericView
                        });
                    });
                }

                Gem2GoHttpConnection viewGv = null;

                // A new view connection is made only for a positive gnrIntern; otherwise viewGv
                // stays null and the load ends below.
                if (gnrIntern > 0)
                {
                    if (mode == FavoritenView.GemeindeSwitchMode.LoadGemeindeNoForeground)
                    {
                        Task.Delay(50).Wait();

                        busyIndicator.setIntro();
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            busyIndicator.setIntro();
                        });
                    }

                    // The view connection is built for the requested gnr and takes over the filter
                    // of the probe connection.
                    viewGv = tools.CreateConnectionForGemeindeMenu(gnr);

                    viewGv.Filter = tmpGv.Filter;

                    // LoadGemeindeWithF2GWelcome requests no menu; every other mode requests the
                    // welcome menu as JSON.
                    viewGv.dataType = mode == FavoritenView.GemeindeSwitchMode.LoadGemeindeWithF2GWelcome ? Gem2GoHttpConnection.dataTypes.noMenu : Gem2GoHttpConnection.dataTypes.welcomeMenu;
                    viewGv.dataFormat = Gem2GoHttpConnection.dataFormats.json;

                    using (Database conn = new Database())
                    {
                        int lastUser = SqlDatabase._getLoggedInUser(gnrIntern);
                        string sessionid = SqlDatabase._getLoggedInUserSessasionId(gnrIntern);
                    }

                    Log.Invoke("MainPage_OnGemeindeSwitch: loadwith Gem2GoHttpConnection(" + gnrIntern + ", 0, " + viewGv.getRootDomain() + ")");

                    try
                    {

                        // Google Chrome loads the data directly; other browsers go through
                        // LoadWebview.
                        if (App.browser == App.Browsers.GoogleChrome)
                        {

                            viewGv.LoadData();
                        }
                        else
                        {
                            viewGv.LoadWebview();
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Invoke("MainPage_OnGemeindeSwitch: Fehler beim Laden (" + gnr.ToString() + ")", debugMessage.DebugCategory.Error, e);

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.lblServerConnectionError, App.MessageBoxButtons.Ok, null);
                            busyIndicator.setLoading(false);
                            isGemeindeLoading = false;
                        });

                        return Task.CompletedTask;
                    }

                    Task.Delay(50).Wait();

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        busyIndicator.setOutro();
                    });
                }

                // Ends the load without a view when no positive gnrIntern was found, and releases
                // the loading flag on the UI thread.
                if (viewGv == null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        busyIndicator.setLoading(false);
                        isGemeindeLoading = false;
                    });

                    return Task.CompletedTask;
                }

                fztPage jsonPage;
                GemeindeData.gemeinde currentGem;
                // The parsed municipality data, its menu items and the optional page come from the
                // JSON text of the first request.
                var result = GemeindeDataSource.LoadFromJson(json);
                var menuItems = GemeindeDataSource.fromDataSource(result, out currentGem, out var portalSettings, out jsonPage, gnrIntern);

                // The database updates run under DBLock, so other DBLock users cannot run at the
                // same time.
                lock (Database.DBLock)
                {
                    using (Database conn = new Database())
                    {
                        conn.gemeindeCustomBackgroundSetToUse(viewGv.hatCustomBackground, gnr);

                        // Administrators and representatives that are no longer in the
                        // municipality's arrays are deleted.
                        conn.gemeindeAdministrator_deleteExcept(gnr, currentGem.administratorArray);

                        conn.gemeindebeauftragte_deleteExcept(gnr, currentGem.gemeindebeauftragteArray);

                        if (jsonPage != null && jsonPage.userListe != null)
                        {
                            SqlDatabase.InitializeUserInCurrentGemeinde(gnr, jsonPage.userListe);
                        }

                        // The last logged-in user is kept only while that user still exists for
                        // the municipality; otherwise 0. The session id is looked up for whichever
                        // user remains.
                        int lastUser = conn.gemeindeLastloginGet(gnrIntern);
                        if (lastUser > 0
                            && !conn.gemeindeUserExists(gnrIntern, lastUser))
                        {
                            lastUser = 0;
                        }

                        viewGv.CurrentLoginUnr = lastUser;
                        viewGv.CurrentSessionId = SqlDatabase.gemeindeUserGetSessionid(gnrIntern, lastUser);
                    }
                }

                {
                    if (currentGem != null)
                    {

                        if (mode == FavoritenView.GemeindeSwitchMode.LoadGemeindeNoForeground)
                        {
                            Task.Delay(50).Wait();
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                busyIndicator.setIntro();
                            });
                        }

                        // The municipality config is fetched synchronously (.Result) on this
                        // background task. The world checks below read it.
                        Tools.instanceConfig = new GemeindeData(App.IndependentGnr).GetGmdKonfig(gnr, ForceNewList).Result;
                        // The tile set follows the world, as PrepareNewGemeinde chooses it.
                        if (Tools.IsBonusWorld && Tools.instanceConfig.HasBonusWelt)
                        {
                            instanceMenuGroups = SqlDatabase.gemeindeKachelGruppeBonusGetList(gnr).ToList();
                            instanceMenuItems = SqlDatabase.gemeindeKachelBonusGetList(gnr).Cast<menuItem>().ToList();
                        }
                        else if (Tools.IsTalberexWorld && Tools.instanceConfig.HasTalberexWelt)
                        {
                            instanceMenuGroups = SqlDatabase.gemeindeKachelGruppeTalberexGetList(gnr).ToList();
                            instanceMenuItems = SqlDatabase.gemeindeKachelTalberexGetList(gnr).ToList();
                        }
                        else if (Tools.IsGemeindekarteWorld && Tools.instanceConfig.HasGemeindekarte)
                        {
                            instanceMenuGroups = SqlDatabase.gemeindeKachelGruppeGemeindekarteGetList(gnr).ToList();
                            instanceMenuItems = SqlDatabase.gemeindeKachelGemeindekarteGetList(gnr).ToList();
                        }
                        else
                        {
                            Tools.eWorlds = Tools.Worlds.Default;
                            instanceMenuGroups = SqlDatabase.gemeindeKachelGruppeGetList(gnr);
                            instanceMenuItems = SqlDatabase.gemeindeKachelGetList(gnr).Where(x => !x.HideInOtherWorlds).ToList();
                        }

                        Device.BeginInvokeOnMainThread(delegate
                        {
                            Log.Invoke("Case: OnGemeindeSwitch CreateList");

                            // As PrepareNewGemeinde does, a switch takes what covers the main layout (a kiosk view or
                            // slideshow) off the root grid, except on the first load and a reload.
                            if (mode != FavoritenView.GemeindeSwitchMode.FirstLoadGemeinde && mode != FavoritenView.GemeindeSwitchMode.ReloadGemeinde)
                            {
                                foreach (var overlay in rootGrid.Children.Where(x => x != mainLayout && x != Menu).ToList())
                                    rootGrid.Children.Remove(overlay);
                                mainLayout.Opacity = 1;
                            }

                            // An existing start view is reused: first one whose activeGnr equals
                            // the requested gnr, and failing that one with activeGnr 0.
                            var pageExistsFav = viewContainers.FirstOrDefault(x => (x.Content as ViewContainer)?.activeGnr == gnr);
                            var pageExists = viewContainers.FirstOrDefault(x => (x.Content as ViewContainer)?.activeGnr == 0);
                            MainPageViewContainer vcGemeindeLogin = null;

                            if (pageExistsFav != null)
                            {
                                vcGemeindeLogin = pageExistsFav;
                            }
                            else if (pageExists != null)
                            {
                                vcGemeindeLogin = pageExists;
                            }

                            // With no reusable view, the new connection becomes current, the
                            // loading flag is released and PrepareStartView builds the start view
                            // with the callback.
                            if (vcGemeindeLogin == null)
                            {
                                instanceHttpConnection = viewGv;
                                isGemeindeLoading = false;
                                PrepareStartView(mode, false, afterPrepareOnUiThread, Params);
                                return;
                            }
                            else
                            {
                                // A reused view that is not last is moved to the end of the list,
                                // then removeViewContainer() is called and the view is re-added
                                // with addViewContainer.
                                if (vcGemeindeLogin == viewContainers.Last())
                                {
                                    vcGemeindeLogin.ParkPosition = MainPageViewContainer.ViewParking.Visible;
                                    removeViewContainer();
                                }
                                else
                                {
                                    vcGemeindeLogin.ParkPosition = MainPageViewContainer.ViewParking.Visible;
                                    if (viewContainers.Contains(vcGemeindeLogin))
                                    {
                                        { viewContainers.Remove(vcGemeindeLogin); viewContainers.Add(vcGemeindeLogin); }
                                    }

                                    removeViewContainer(); gsv = null;

                                    addViewContainer(vcGemeindeLogin);
                                }
                            }

                            // The reused view is wired up as the current start view; gsv is null
                            // when no view was reused.
                            gsv = (IGemeindeStartView)vcGemeindeLogin?.Content;

                            if (gsv != null)
                            {
                                gsv.SetBarButtons += SetBarButtons;

                                // The -= before each += keeps a reused view from holding these
                                // handlers twice.
                                gsv.ContentLoaded -= Content_Loaded;
                                gsv.ContentLoaded += Content_Loaded;

                                gsv.Background = settingLayout.Background;

                                gsv.mainPageWidth = LayoutSettings.appContainerWidth;
                                gsv.mainPageHeight = LayoutSettings.appContainerHeight;

                                gsv.OnGemeindeStartActivityLoad -= MainPage_OnGemeindeStartActivityLoad;
                                gsv.OnGemeindeStartActivityLoad += MainPage_OnGemeindeStartActivityLoad;

                                gsv.OnGemeindeStartPrepareBusy -= MainPage_OnGemeindeStartPrepareBusy;
                                gsv.OnGemeindeStartPrepareBusy += MainPage_OnGemeindeStartPrepareBusy;

                                gsv.OnDynamicMenuOpenClose -= MainPage_DynamicMenuOpenClose;
                                gsv.OnDynamicMenuOpenClose += MainPage_DynamicMenuOpenClose;

                                gsv.Content = menuItems;

                                gsv.Content.IsVisible = true;

                                gsv.RestoreBarButtons();

                                // enableOrDisableMenu is called only when no view with activeGnr 0
                                // exists.
                                if (pageExists == null)
                                {
                                    gsv.enableOrDisableMenu();
                                }

                                // A logged-in user bound to the content is announced through
                                // MessagingCenter, and that user's unr and session id are copied
                                // into the view connection.
                                if (gsv.Content.BindingContext is userData)
                                {
                                    MessagingCenter.Send(this, "LoginAvailable", new Tuple<int, bool>(((userData)gsv.Content.BindingContext).unr, false));

                                    viewGv.CurrentLoginUnr = ((userData)gsv.Content.BindingContext).unr;
                                    viewGv.CurrentSessionId = ((userData)gsv.Content.BindingContext).sessionid;
                                }

                                foreach (menuGroup mg in currentGem.menuGroups)
                                {
                                    // In the group "Gesellschaft/Freizeit" the first
                                    // KommunaleLinks tile is removed.
                                    if (mg.gruppeName == "Gesellschaft/Freizeit")
                                    {
                                        if (mg.menuItems.Any(a => a.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.KommunaleLinks))
                                        {
                                            mg.menuItems.Remove(mg.menuItems.FirstOrDefault(a => a.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.KommunaleLinks));
                                        }
                                    }
                                }

                                // The most-used strip is built last, from the tile set chosen
                                // above.
                                gsv.BuildMostUsed(GetLastUsedItems());
                            }

                            Task.Delay(100).Wait();

                            // A start parameter is applied only when the reused view belongs to
                            // the municipality itself, not the activeGnr 0 view.
                            if (vcGemeindeLogin != null && pageExists == null && App.AppStartParameter.IsSet(Params))
                            {
                                vcGemeindeLogin.IsVisible = true;

                                // Outside the Default world with a bottom sheet, the sheet info is
                                // reset and data lists are requested for each world the config
                                // enables.
                                if (Tools.eWorlds != Tools.Worlds.Default && IsBottomSheetWorldAvailable)
                                {
                                    Tools.CurrentBottomSheetInfo = new List<BssInfo>();

                                    busyIndicator.ForceShow = true;

                                    if (Tools.instanceConfig.HasNewsWelt)
                                    {
                                        App.AppStartParameter paramTmp = new App.AppStartParameter();
                                        paramTmp.Funktion = Gem2GoHttpConnection.Gem2GoFunktion.Infoportal;
                                        // News uses the municipality Gnr, the Bonus world the
                                        // RedirectGnr, and the map world the GemeindeKarteGnr.
                                        paramTmp.Gnr = Tools.instanceConfig.GemeindeGnr;

                                        Tools.GetNewDataList(paramTmp);
                                    }



                                    if (Tools.instanceConfig.HasBonusWelt)
                                    {
                                        App.AppStartParameter paramTmp = new App.AppStartParameter();
                                        paramTmp.Funktion = Gem2GoHttpConnection.Gem2GoFunktion.UrlAwareWelt;
                                        paramTmp.Gnr = Tools.instanceConfig.RedirectGnr;

                                        Tools.GetNewDataList(paramTmp);
                                    }


                                    if (Tools.instanceConfig.HasGemeindekarteWelt)
                                    {
                                        App.AppStartParameter paramTmp = new App.AppStartParameter();
                                        paramTmp.Funktion = Gem2GoHttpConnection.Gem2GoFunktion.UrlAwareObjektkarte;
                                        paramTmp.Gnr = Tools.instanceConfig.GemeindeKarteGnr;

                                        Tools.GetNewDataList(paramTmp);
                                    }
                                }

                                // The start parameter is applied again through SwitchByStartParam,
                                // which opens its target after another municipality switch.
                                SwitchByStartParam(Params);
                            }
                            else if (pageExists != null)
                            {
                                // The activeGnr 0 view is shown and moved back to its place.
                                pageExists.IsVisible = true;
                                pageExists.TranslationX = 0;

                                if (IsRedirect)
                                {
                                    // On a redirect the binding follows the config. A matching
                                    // municipality Gnr binds the config, and a matching Bonus
                                    // RedirectGnr clears the binding; if both match, the second
                                    // wins.
                                    if (Tools.instanceConfig.isAnGemeinde && Tools.instanceConfig.GemeindeGnr == viewGv.Gnr)
                                    {
                                        gsv.Content.BindingContext = Tools.instanceConfig;
                                    }

                                    if (Tools.instanceConfig.HasBonusWelt && Tools.instanceConfig.RedirectGnr == viewGv.Gnr)
                                    {
                                        gsv.Content.BindingContext = null;
                                    }
                                }
                            }

                            Log.Invoke("CreateList for " + gnr.ToString() + " executed");
                        });

                        // Flags the favourites list for a reload after the UI work has been
                        // queued.
                        FavoritenView.needToReload = true;
                    }
                }

                return Task.CompletedTask;
            });
        }

        private void MainPage_OnGemeindeStartActivityLoad(object sender, EventArgs e)
        {
            busyIndicator.setLoading(true);
        }

        private void MainPage_OnGemeindeStartPrepareBusy(object sender, EventArgs e)
        {
            busyIndicator.setIntro();
        }

        private void MainPage_DynamicMenuOpenClose(object sender, EventArgs e)
        {
            // Opening or closing the dynamic menu goes through the same Menu target of
            // MainPage_SwitchContent.
            MainPage_SwitchContent(sender, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.Menu });
        }

        public void StopTasks(bool OnlyTasksAndAutoReset = false)
        {
            // Sets KioskEndTask and signals the idle-timer wait handle so the kiosk loop can end,
            // then drops the handles.
            if (Tools.areIdleTimer != null)
            {
                Tools.KioskEndTask = true;
                Tools.areIdleTimer.Set();
                if (taskIdleTimer != null) taskIdleTimer = null;
            }

            Tools.areIdleTimer = null;
            areKioskGuard = null;
            taskIdleTimer = null;

            // The push-tag sync handle is signalled and its task waited on, so this call blocks
            // until that task finishes.
            if (Tools.arePushTagSync != null)
            {
                Tools.arePushTagSync.Set();
                if (taskPushTagSync != null) taskPushTagSync.Wait();
            }
            Tools.arePushTagSync = null;

            // The autoSwitched and solvingQuiz app flags are reset only on a full stop.
            if (!OnlyTasksAndAutoReset)
            {
                App.autoSwitched = false;
                App.solvingQuiz = false;
            }
        }
    }
}
