/*
 * Maintains the page's stack of view containers in viewContainers, whose last entry is the top
 * view and whose first entry cleanViewContainer never removes. Adding a container records it,
 * wires its navigation and bar-button events, and places it in one of three host layouts chosen by
 * content type. Removing and cleaning detach containers using the same type-to-host mapping. After
 * each change the back-button accessibility and the pan-gesture block are recomputed from the
 * stack. The rest handles horizontal swipes for the intro, photo and kiosk screens, the
 * accessibility background and startup screen, push tags registered from server lists, a linker
 * overlay, and configuration reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Forms;
using FFImageLoading.Work;
using Gem2Go.Contracts.Views;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using MvvmHelpers;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Back-button visibility is computed before the new entry is appended, so the Any() test
        /// looks at the stack as it was. Example: a FavoritenLayout pushed onto an empty stack with
        /// KioskGnr 0 hides the back button, while the same type pushed onto a one-entry stack
        /// shows it.
        /// </summary>
        void addViewContainer(MainPageViewContainer content)
        {
            // In Kommunalmesse without a kiosk number, or while the bottom-sheet world is
            // available, only the start page and the favourites layout hide the back button.
            if ((App.ApplicationRunAs == App.AppRunAs.Kommunalmesse && App.KioskGnr == 0) || IsBottomSheetWorldAvailable)
            {
                SetBackButtonAccessibility(content.ContentType != MainPageViewContainer.ViewContentType.GemeindeStart && content.ContentType != MainPageViewContainer.ViewContentType.FavoritenLayout);
            }
            else
            {
                SetBackButtonAccessibility(content.ContentType != MainPageViewContainer.ViewContentType.FavoritenLayout || (viewContainers != null && viewContainers.Any()) || App.KioskGnr > 0);
            }

            // Menu and Settings are kept at most once in the list, and a new one ends up on top.
            // Older entries are taken out of the list only; no layout child is touched here.
            if (content.ContentType == MainPageViewContainer.ViewContentType.Menu)
                viewContainers.RemoveAll(x => x.ContentType == MainPageViewContainer.ViewContentType.Menu);

            if (content.ContentType == MainPageViewContainer.ViewContentType.Settings)
                viewContainers.RemoveAll(x => x.ContentType == MainPageViewContainer.ViewContentType.Settings);

            viewContainers.Add(content);

            // Menu and Settings return here, so they get no event wiring and are not added to any
            // host layout. Outside the kiosk, fair and land-type run modes they show only the Home
            // and Notification bar buttons.
            if (content.ContentType == MainPageViewContainer.ViewContentType.Menu || content.ContentType == MainPageViewContainer.ViewContentType.Settings)
            {
                // Mobileversion
                if (App.ApplicationRunAs != App.AppRunAs.KioskMode && App.ApplicationRunAs != App.AppRunAs.WellatroLand && App.ApplicationRunAs != App.AppRunAs.TVBRalsaZa && App.ApplicationRunAs != App.AppRunAs.Kommunalmesse)
                {
                    ViewContainer.BarButtonEventArgs e = new ViewContainer.BarButtonEventArgs();
                    e.addButton = false;
                    e.barButtons = BarButtons.ButtonHome | BarButtons.ButtonNotification;
                    SetBarButtons(null, e, IconImage.TapImageType.None);
                }

                return;
            }

            ViewContainer vc = null;
            // An InnerLayout keeps its ViewContainer as the first child of a Grid, so the cast
            // expects Children[0] to be one. Other types may hold the ViewContainer directly as
            // content.
            if (content.ContentType == MainPageViewContainer.ViewContentType.InnerLayout && (content.Content is Grid))
                vc = (ViewContainer)((Grid)content.Content).Children[0];
            else if (content.Content is ViewContainer)
                vc = (ViewContainer)content.Content;

            if (vc != null)
            {
                // Lets the contained view request content switches and bar-button changes from
                // this page.
                vc.SwitchContent += MainPage_SwitchContent;
                vc.SetBarButtons += SetBarButtons;
            }
            else if (content.ContentType == MainPageViewContainer.ViewContentType.Content)
            {
                // A plain Content entry without a ViewContainer gets an empty bar, so buttons from
                // the view below do not stay visible.
                ViewContainer.BarButtonEventArgs e = new ViewContainer.BarButtonEventArgs();
                e.addButton = false;
                e.barButtons = BarButtons.None;
                SetBarButtons(null, e, IconImage.TapImageType.None);
            }

            // Photo views go into the main layout grid at column 1, row 0, spanning two rows.
            // Every other type except Content fills the absolute mainContainer with proportional
            // bounds (0,0,1,1). Content goes into cell 0,0 of the innerLayout grid.
            // removeViewContainer and cleanViewContainer detach from the same hosts, so a new type
            // must be mapped in all three places.
            if (content.ContentType == MainPageViewContainer.ViewContentType.Foto)
            {
                ((Grid)mainLayout.Content).Children.Add(content, 1, 0);
                Grid.SetRowSpan(content, 2);
            }
            else if (content.ContentType != MainPageViewContainer.ViewContentType.Content)
            {
                AbsoluteLayout.SetLayoutBounds(content, new Rectangle(0, 0, 1.0, 1.0));
                AbsoluteLayout.SetLayoutFlags(content, AbsoluteLayoutFlags.All);
                mainContainer.Children.Add(content);
            }
            else
                ((Grid)innerLayout.Content).Children.Add(content, 0, 0);
        }

        /// <summary>
        /// With no argument the top entry is removed; the stack must then be non-empty, because
        /// Last() throws on an empty list.
        /// </summary>
        void removeViewContainer(MainPageViewContainer vc = null)
        {
            if (vc == null)
                vc = viewContainers.Last();

            viewContainers.Remove(vc);

            // MainLayout, Menu and Settings leave the list only, because addViewContainer never
            // put Menu or Settings into a host layout.
            if (vc.ContentType != MainPageViewContainer.ViewContentType.MainLayout
                && vc.ContentType != MainPageViewContainer.ViewContentType.Menu
                && vc.ContentType != MainPageViewContainer.ViewContentType.Settings)
            {
                if (vc.ContentType == MainPageViewContainer.ViewContentType.Foto)
                    ((Grid)mainLayout.Content).Children.Remove(vc);
                else if (vc.ContentType != MainPageViewContainer.ViewContentType.Content)
                    mainContainer.Children.Remove(vc);
                else
                {
                    // Per-view cleanup for Content entries: the Schnitzeljagd subscription is
                    // replaced with null, and HTTP caching goes back to the stored review setting,
                    // which defaults to true.
                    if (vc.Content is schnitzeljagdListView)
                        App.subscribeForSchnitzeljagd(null);

                    if (vc.Content is reviewObjektDetailView)
                        HttpRequest.EnableCaching = SqlDatabase.getSetting<bool>(0, userSetting.SettingType.EnableCacheReviews, true);

                    // The countdown labels of coupon and stamp-pass details are unbound before the
                    // view is dropped, so their bindings stop updating a view that is gone.
                    if (vc.Content is bonusweltCouponDetailView && (((bonusweltCouponDetailView)vc.Content).lblCouponTime != null))
                    {
                        ((bonusweltCouponDetailView)vc.Content).lblCouponTime.RemoveBinding(Label.TextProperty);
                        ((bonusweltCouponDetailView)vc.Content).lblCouponTime.BindingContext = null;
                    }
                    if (vc.Content is bonusweltStempelpassDetailView && (((bonusweltStempelpassDetailView)vc.Content).lblStempelpassTime != null))
                    {
                        ((bonusweltStempelpassDetailView)vc.Content).lblStempelpassTime.RemoveBinding(Label.TextProperty);
                        ((bonusweltStempelpassDetailView)vc.Content).lblStempelpassTime.BindingContext = null;
                        ((bonusweltStempelpassDetailView)vc.Content).lblStempelpassTime.BindingContext = null;
                    }

                    ((Grid)innerLayout.Content).Children.Remove(vc);
                }
            }

            // The remaining top counts as favourites when it is the only entry and holds a
            // FavoritenView, or when it is a Grid of exactly two children whose second child is a
            // FavoritenView. GestureMovement ignores all swipes while RemovePanGestureRecognizer
            // is set.
            if ((viewContainers.Count == 1 && viewContainers[0].Content is FavoritenView)
                || (viewContainers.Count > 0 && viewContainers[viewContainers.Count - 1].Content is Grid &&
                  ((Grid)viewContainers[viewContainers.Count - 1].Content).Children.Count == 2 &&
                  ((Grid)viewContainers[viewContainers.Count - 1].Content).Children[1] is FavoritenView))
            {
                RemovePanGestureRecognizer = true;
                if (viewContainers.Count == 1 && viewContainers[0].Content is FavoritenView)
                {
                    // On the favourites view, back is offered only while its search view exists
                    // and is visible.
                    SetBackButtonAccessibility(((FavoritenView)viewContainers[0].Content).slSearchView != null && ((FavoritenView)viewContainers[0].Content).slSearchView.IsVisible);
                }
                else if (viewContainers.Count > 0 && viewContainers[viewContainers.Count - 1].Content is Grid &&
                  ((Grid)viewContainers[viewContainers.Count - 1].Content).Children.Count == 2 &&
                  ((Grid)viewContainers[viewContainers.Count - 1].Content).Children[1] is FavoritenView)
                {
                    SetBackButtonAccessibility(((FavoritenView)((Grid)viewContainers[viewContainers.Count - 1].Content).Children[1]).slSearchView != null && ((FavoritenView)((Grid)viewContainers[viewContainers.Count - 1].Content).Children[1]).slSearchView.IsVisible);
                }
                else
                    SetBackButtonAccessibility(false);
            }
            else
            {
                RemovePanGestureRecognizer = false;
                // Example: in Kommunalmesse with a stack of [GemeindeStart, Content] and KioskGnr
                // 0, the last entry is Content, so the back button shows. In the other modes it
                // shows only when the first entry is a FavoritenLayout. Any kiosk number always
                // shows it.
                SetBackButtonAccessibility(App.KioskGnr > 0 || (viewContainers != null && viewContainers.Any() && (((App.ApplicationRunAs == App.AppRunAs.Kommunalmesse || IsBottomSheetWorldAvailable) ? viewContainers.Last().ContentType != MainPageViewContainer.ViewContentType.GemeindeStart && viewContainers.Last().ContentType != MainPageViewContainer.ViewContentType.FavoritenLayout : viewContainers.First().ContentType == MainPageViewContainer.ViewContentType.FavoritenLayout))));
            }
        }

        /// <summary>
        /// Starts at index 1, so entry 0 always stays. Index i only advances on a kept entry. A
        /// removed entry shrinks the list through removeViewContainer, and the next entry moves
        /// into slot i.
        /// </summary>
        void cleanViewContainer(bool keepStartAndMenu)
        {
            EnableVoiceOver();
            int i = 1;
            while (i < viewContainers.Count)
            {
                // With keepStartAndMenu set, start, Menu and Settings entries survive at their
                // positions.
                if ((viewContainers[i].ContentType == MainPageViewContainer.ViewContentType.GemeindeStart ||
                       viewContainers[i].ContentType == MainPageViewContainer.ViewContentType.Menu ||
                       viewContainers[i].ContentType == MainPageViewContainer.ViewContentType.Settings)
                        && keepStartAndMenu)
                {
                    i++;
                    continue;
                }

                if (viewContainers[i].ContentType != MainPageViewContainer.ViewContentType.Menu && viewContainers[i].ContentType != MainPageViewContainer.ViewContentType.Settings)
                {
                    // Detaches from the same host that addViewContainer used for this type, and
                    // only then is the entry dropped from the list.
                    if (viewContainers[i].ContentType == MainPageViewContainer.ViewContentType.Foto)
                        ((Grid)mainLayout.Content).Children.Remove(viewContainers[i]);
                    else if (viewContainers[i].ContentType != MainPageViewContainer.ViewContentType.Content)
                        mainContainer.Children.Remove(viewContainers[i]);
                    else
                        ((Grid)innerLayout.Content).Children.Remove(viewContainers[i]);
                }
                else
                {
                    // Menu and Settings are not host children added by addViewContainer, so they
                    // are slid off to the right instead. Closing Settings also clears
                    // isSettingsAktiv.
                    viewContainers[i].viewMove(MainPageViewContainer.ViewParking.Right, true, true);
                    if (viewContainers[i].ContentType == MainPageViewContainer.ViewContentType.Settings)
                        isSettingsAktiv = false;
                }

                removeViewContainer(viewContainers[i]);
            }

            ViewContainer.BarButtonEventArgs e = new ViewContainer.BarButtonEventArgs();
            e.addButton = false;
            e.barButtons = BarButtons.None;
            SetBarButtons(null, e, IconImage.TapImageType.None);

            // The surviving first entry is made visible, unless it is a favourites layout. A
            // visible favourites layout is first parked to the left.
            if (viewContainers.Count > 0)
            {
                if (viewContainers[0].ContentType != MainPageViewContainer.ViewContentType.FavoritenLayout)
                    viewContainers[0].viewMove(MainPageViewContainer.ViewParking.Visible, true, true);
                else if (viewContainers[0].ParkPosition == MainPageViewContainer.ViewParking.Visible)
                    viewContainers[0].viewMove(MainPageViewContainer.ViewParking.Left, true, false);
            }

            // The inner and settings layouts are parked on the right whatever the stack held.
            innerLayout.viewMove(MainPageViewContainer.ViewParking.Right, true, true);
            settingLayout.viewMove(MainPageViewContainer.ViewParking.Right, true, true);

            // When the favourites layout is the only entry left, it is moved back into view after
            // the parking above.
            if (viewContainers.Count == 1 && viewContainers[0].ContentType == MainPageViewContainer.ViewContentType.FavoritenLayout)
                viewContainers[0].viewMove(MainPageViewContainer.ViewParking.Visible, true, true);
        }

        /// <summary>
        /// Returns true only when a swipe has been consumed by the photo view, the kiosk view or a
        /// left-edge swipe. Intro swipes are passed to introPage but still return false.
        /// </summary>
        public bool GestureMovement(Point firstTouch, Point currentTouch, float velocityX, float velocityY)
        {
            // In kiosk mode any movement restarts the idle timer, unless the top root child is
            // already the kiosk view (when a kiosk exists) or the photo view (when none does).
            // This runs before every early return.
            if (App.KioskGnr > 0)
            {
                if ((!(rootGrid.Children.Last() is kioskView) && kiosk != null) || (!(rootGrid.Children.Last() is fotoView) && kiosk == null))
                {
                    resetIdleTimer();
                }

            }

            // The deltas are first minus current touch, so a positive X_Move means the finger
            // moved leftwards (right to left).
            double X_Move = firstTouch.X - currentTouch.X;
            double Y_Move = firstTouch.Y - currentTouch.Y;

            if (RemovePanGestureRecognizer)
                return false;

            // An open message center consumes no swipe; its scroll task flag is cleared instead.
            if (viewContainers != null && viewContainers.Count > 0 && viewContainers.Last().Content != null && viewContainers.Last().Content is nachrichtencenterView)
            {
                ((nachrichtencenterView)viewContainers.Last().Content).scrollTaskRunning = false;
                return false;
            }

            if (favoritenLayout != null && favoritenLayout.swipeStarted)
                return false;
            
            // Movements slower than 5 horizontally are ignored.
            if (Math.Abs(velocityX) < 5)
                return false;
            
            // Example: with appContainerWidth 400 a swipe needs more than 80 horizontally and must
            // be more horizontal than vertical.
            if (Math.Abs(X_Move) > LayoutSettings.appContainerWidth / 5 && Math.Abs(Y_Move) < Math.Abs(X_Move))
            {
                if (X_Move > 0)
                {
                    // A right-to-left swipe counts only when it starts in the right 10 percent (x
                    // > 360 at width 400), or when the intro, photo or kiosk screen is showing.
                    if (firstTouch.X > (LayoutSettings.appContainerWidth * 0.9) || introPage != null || 
                        rootGrid.Children.Last() is fotoView || rootGrid.Children.Last() is kioskView)
                    {
                        Logger.Log("SWIPE R>L");
                        if (introPage != null && ((AbsoluteLayout)Content).Children.Contains(introPage))
                        {
                            introPage.SwipeGesture(false);
                        }
                        else
                        {
                            if (rootGrid.Children.Last() is fotoView)
                            {
                                ((fotoView)rootGrid.Children.Last()).switchFoto(true);
                                return true;
                            }
                            else if (rootGrid.Children.Last() is kioskView)
                            { return true; }
                        }
                    }
                }
                else
                {
                    // A left-to-right swipe needs a start in the left 10 percent of
                    // appContainerWidth, or an intro, photo or kiosk screen. The final case tests
                    // against the page Width instead.
                    if (firstTouch.X < (LayoutSettings.appContainerWidth * 0.1) || introPage != null || 
                        rootGrid.Children.Last() is fotoView || rootGrid.Children.Last() is kioskView)
                    {
                        Logger.Log("SWIPE L>R");
                        if (introPage != null && ((AbsoluteLayout)Content).Children.Contains(introPage))
                        {
                            introPage.SwipeGesture(true);
                        }
                        else
                        {
                            if (rootGrid.Children.Last() is fotoView)
                            {
                                ((fotoView)rootGrid.Children.Last()).switchFoto(false);
                                return true;
                            }
                            else if (rootGrid.Children.Last() is kioskView)
                            {
                                return true;
                            }
                            else if (firstTouch.X < (Width * 0.1))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only in kiosk mode with a background photo configured does this build the full-size
        /// background image, hidden from the accessibility tree. Otherwise a visible background
        /// container is cleared and hidden.
        /// </summary>
        public void InitHandicappedView(gemeindeKonfig gmdKonfig)
        {
            if (App.KioskGnr > 0 && gmdKonfig != null && !String.IsNullOrEmpty(gmdKonfig.HandicappedBgFoto))
            {
                alBgImg.Children.Clear();
                alBgImg.IsVisible = true;
                var imgBg = new CachedImageFF() { Aspect = Aspect.AspectFill };
                imgBg.BackgroundColor = Color.Transparent;
                ImageSourceValueConverter tmp = new ImageSourceValueConverter();
                // The image URL is requested at the current container size, so the server returns
                // a resized picture.
                tmp.PreferedWidth = (int)LayoutSettings.appContainerWidthCurrent;
                tmp.PreferedHeight = (int)LayoutSettings.appContainerHeightCurrent;
                imgBg.UrlSource = tmp.getResizedImageUrl(gmdKonfig.HandicappedBgFoto, tmp.PreferedWidth, tmp.PreferedHeight, true);
                AbsoluteLayout.SetLayoutBounds(imgBg, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(imgBg, AbsoluteLayoutFlags.SizeProportional);
                alBgImg.Children.Add(imgBg);
                AutomationProperties.SetIsInAccessibleTree(imgBg, false);
            }
            else
            {
                if (alBgImg != null && alBgImg.IsVisible)
                {
                    alBgImg.Children.Clear();
                    alBgImg.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// ReduceSize is taken as a percentage: 80 gives a reduzeFaktor of 0.8.
        /// LoadBarriereFreiheitsView below uses a factor under 1 to choose the Black background.
        /// The content switch is posted to the main thread.
        /// </summary>
        public void InitHandicappedStartupScreen(gemeindeKonfig gmdKonfig)
        {
            if (App.KioskGnr > 0 && gmdKonfig != null && gmdKonfig.EnableHandicappedScreenStartup)
            {
                LayoutSettings.reduzeFaktor = gmdKonfig.ReduceSize / 100d;

                Device.BeginInvokeOnMainThread(() =>
                {
                    MainPage_SwitchContent(this, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.BarriereFreiheitsView });
                });
            }
        }

        /// <summary>
        /// Both server requests are awaited synchronously through Result, so this runs for as long
        /// as the calls take.
        /// </summary>
        void AddStandardPushes()
        {
            //bei jedem Start die Push neu holen, die der KachelDetailView gespeichert hat (also die Kacheln die Profil vorgegeben hat)
            var pushTagsList = gem2go.data.SqlDatabase.gemeindePushList(Tools.instanceConfig.Gnr);

            // auch von der Gemeinde
            var tmpPushListGemeinde = instanceHttpConnection.getDataList<jsonGemeindePushListItem>("getgemeindepush", new KeyValuePair<string, string>("gnrs", instanceHttpConnection.Gnr.ToString())).Result;
            // The municipality-wide tag carries only Gnr, with every other field at its default.
            // It is added unless a stored tag matches it on all eight compared fields.
            if (tmpPushListGemeinde != null)
            {
                var allgemeindeInfo = new pushTags { Gnr = Tools.instanceConfig.Gnr };
                if (!pushTagsList.Any(x => (x.Gnr == allgemeindeInfo.Gnr && x.Onr == allgemeindeInfo.Onr && x.KachelGid == allgemeindeInfo.KachelGid && 
                    x.TypoOnr == allgemeindeInfo.TypoOnr && x.HnrId == allgemeindeInfo.HnrId && x.OnrGnr == allgemeindeInfo.OnrGnr &&
                    x.ObjektAktionsDatum == allgemeindeInfo.ObjektAktionsDatum && x.PushDate == allgemeindeInfo.PushDate) ))
                {
                    // Füge diese Info (Alle Gemeindeinhalte), bisher fester Bestandteil, für alle Kommunalvaops aber auch als Auswahl hinzu.
                    pushTagAdd(allgemeindeInfo);
                }

                // Only the first list item's tile details are used. A tile gets a tag unless one
                // with that KachelGid and Onr 0 is stored.
                if (tmpPushListGemeinde.Any())
                {
                    var tmpPushListObjekte = tmpPushListGemeinde[0].kacheldetail;
                    foreach (var jpi in tmpPushListObjekte)
                    {
                        if (!pushTagsList.Any(x => x.KachelGid == jpi.kachelgid && x.Onr == 0))
                        {
                            pushTagAdd(new pushTags { Gnr = Tools.instanceConfig.Gnr, KachelGid = jpi.kachelgid, FunktionTypId = jpi.funktiontypid });
                        }
                    }
                }
            }

            // oder Kommunalmessen
            if (App.ApplicationRunAs == App.AppRunAs.Kommunalmesse)
            {
                // For each fair entry, a stored tag with the same Gnr and Onr is deleted and a
                // fresh tag is added. The stored tag then carries the server's current name and
                // dates. Entries without a stored match are simply added.
                var tmpPushList = instanceHttpConnection.getDataList<jsonGemeindePushListItem>("getkommunalvapush", null).Result;
                if (tmpPushList != null && tmpPushList.Any())
                {
                    var tmpPushList2 = tmpPushList[0].kacheldetail;
                    foreach (var jpi in tmpPushList2)
                    {
                        if (pushTagsList != null && pushTagsList.Any(x => x.Gnr == Tools.instanceConfig.Gnr && x.Onr == jpi.onrAsInt))
                        {
                            pushTags ptTmp = pushTagsList.FirstOrDefault(x => (x.Gnr == Tools.instanceConfig.Gnr && x.Onr == jpi.onrAsInt));
                            pushTagDel(ptTmp);
                            ptTmp.ObjektAktionsDatum = jpi.objActionDate;
                            ptTmp.PushDate = jpi.pushDate;
                            ptTmp.Bez = jpi.bez;
                            pushTagAdd(new pushTags { Gnr = Tools.instanceConfig.Gnr, Bez = jpi.bez, OnrGnr = jpi.onrGnrAsInt, Onr = jpi.onrAsInt, ObjektAktionsDatum = jpi.objActionDate, PushDate = jpi.pushDate });
                        }
                        else
                        {
                            pushTagAdd(new pushTags { Gnr = Tools.instanceConfig.Gnr, Bez = jpi.bez, OnrGnr = jpi.onrGnrAsInt, Onr = jpi.onrAsInt, ObjektAktionsDatum = jpi.objActionDate, PushDate = jpi.pushDate });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only one linker overlay can exist at a time; a second call returns while the field is
        /// set.
        /// </summary>
        public void ShowLinkerPanel(string HeaderText, string Link)
        {
            if (overlayKioskLinker != null)
                return;

            // Closing the overlay runs RemoveLinkerPanel, which clears the field so that a later
            // call can open a new panel.
            overlayKioskLinker = new OverlayKioskLinker(HeaderText, Link, instanceHttpConnection);
            overlayKioskLinker.CloseOverlay += () => RemoveLinkerPanel();
            ((AbsoluteLayout)Content).Children.Insert(((AbsoluteLayout)Content).Children.IndexOf(busyIndicator), overlayKioskLinker);
            overlayKioskLinker.AnimateEmailAndQrCode();
        }

        public void RemoveLinkerPanel()
        {
            if (overlayKioskLinker != null)
                ((AbsoluteLayout)Content).Children.Remove(overlayKioskLinker);

            overlayKioskLinker = null;
        }

        /// <summary>
        /// The connection is cleared before the switch. The callback then passes whatever
        /// instanceHttpConnection holds at that point to LoadData.
        /// </summary>
        void reloadGmdConfig(FavoritenView.GemeindeSwitchMode mode, bool forceNewList = false, Action afterPrepare = null)
        {
            instanceHttpConnection = null;
            // Inside the callback, gsv tasks stop before its data reload is posted to the main
            // thread. The busy indicator is reset next, and afterPrepare runs last.
            MainPage_OnGemeindeSwitch(Tools.instanceConfig.Gnr, mode, () =>
            {
                if (gsv != null)
                {
                    gsv.StopTasks();
                    var newItems = GetLastUsedItems();
                    // Favourites are loaded fresh for the SOLNOREN variants or when they have never
                    // been changed, meaning the stored date is still DateTime.MinValue.
                    Device.BeginInvokeOnMainThread(() => gsv.LoadData(instanceHttpConnection, Tools.instanceConfig, instanceMenuItems, newItems, App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell || SqlDatabase.getSetting<DateTime>(Tools.instanceConfig.Gnr, userSetting.SettingType.FavouritesLastChanged, DateTime.MinValue) == DateTime.MinValue));
                }
                busyIndicator.setLoading(false);
                busyIndicator.UpdateTextLabel();
                afterPrepare?.Invoke();
            }, null, ForceNewList: forceNewList);
        }

        /// <summary>
        /// A reduced layout (factor below 1) gets a black page background, and the full-size layout
        /// gets white.
        /// </summary>
        void LoadBarriereFreiheitsView()
        {
            if (LayoutSettings.reduzeFaktor < 1d)
                Content.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("Black"));
            else
                Content.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));

            // Each bar and menu controller switches itself only when it exists.
            if(TopBarController != null)
                TopBarController.LoadBarriereFreiheitsView();

            if (BotBarController != null)
                BotBarController.LoadBarriereFreiheitsView();

            if (MenuController != null)
                MenuController.LoadBarriereFreiheitsView();

            ReloadLayout(true);
            // Clears the stack above its first entry once the layout has been rebuilt; the start
            // view stays, so a switched world shows above the favourites.
            cleanViewContainer(true);
            // Reloads gsv exactly as the reloadGmdConfig callback does, after stopping its running
            // tasks.
            if (gsv != null)
            {
                gsv.StopTasks();
                var newItems = GetLastUsedItems();
                Device.BeginInvokeOnMainThread(() => gsv.LoadData(instanceHttpConnection, Tools.instanceConfig, instanceMenuItems, newItems, App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell || SqlDatabase.getSetting<DateTime>(Tools.instanceConfig.Gnr, userSetting.SettingType.FavouritesLastChanged, DateTime.MinValue) == DateTime.MinValue));
            }
        }
    }
}
