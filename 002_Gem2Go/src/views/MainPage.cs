/*
 * Builds and sizes the app's main screen. The constructor reads the stored kiosk number, counts a
 * rating action and binds the page to the shared config and theme colour. InitMainPage then stacks
 * a hidden web view, a background layer, a two-column root grid and a busy indicator. Column 0
 * holds the top bar, the content containers and the bottom bar; column 1 holds the menu. The bar
 * and menu controllers send their events to shared page handlers. OnSizeAllocated stores the new
 * height and calls ReloadLayout, which resizes the grids from LayoutSettings; most layout work is
 * skipped until InitMainPage has created rootGrid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Gem2Go.Api.TalberexMobileApi;
using Gem2Go.Contracts.Api.AccessControl;
using Gem2Go.Contracts.Models;
using Gem2Go.Contracts.Views;
using Xamarin.Forms;
using iOS = Xamarin.Forms.PlatformConfiguration.iOS;

using AbsoluteLayout = Xamarin.Forms.AbsoluteLayout;
using Grid = Xamarin.Forms.Grid;

namespace Gem2Go.views
{
    public partial class MainPage : ContentPage
    {
        #region Felder
        private jsonKiosk kiosk;
        private List<menuGroup> instanceMenuGroups;
        private List<menuItem> instanceMenuItems;
        public Gem2GoHttpConnection instanceHttpConnection;
        private bool isInitialContentLoading;
        private TorreviaStatusBar torreviaStatusBar;
        private busyIndicatorView busyIndicator;
        private StackLayout menuGroupsView;
        private IGemeindeStartView gsv;
        private INavBarController TopBarController;
        private INavBarController BotBarController;
        private IMenuController MenuController;
        /// <summary>
        /// Content containers searched by EnableVoiceOver and updateSettingsPage; it stays null
        /// until InitMainPage creates it empty.
        /// </summary>
        private List<MainPageViewContainer> viewContainers;
        /// <summary>
        /// Two-column grid: column 0 is the app container and column 1 is the menu, sized by
        /// menuFaktor. While it is null, ReloadLayout only refreshes the bottom sheets.
        /// </summary>
        private Grid rootGrid;
        private AbsoluteLayout mainContainer;
        /// <summary>
        /// Its grid has four rows: top bar, an extra row that starts at zero height, content, and
        /// bottom bar.
        /// </summary>
        private MainPageViewContainer mainLayout;
        private MainPageViewContainer innerLayout;
        private MainPageViewContainer settingLayout;
        private WebViewRender wvrUA;
        private TorreviaAbsolutelayout alBgImg;
        private IntroPage introPage;
        private OverlayKioskLinker overlayKioskLinker;
        private BottomSheetMenu bottomSheetWorld;
        private BottomSheetMenu bottomInfoSheet;
        /// <summary>
        /// Last positive width passed to OnSizeAllocated; zero and repeated widths leave it
        /// unchanged.
        /// </summary>
        private double curWidth;
        private FavoritenView favoritenLayout;
        private bool isUrlLoading;
        private Task gemeindeSwitchLoaderTask;
        private AutoResetEvent areKioskGuard;
        private Task taskPushTagSync;
        private bool pushNeedResync;
        private bool pushNeedReset;
        private bool isGemeindeLoading;
        private TapGestureRecognizer tgrGlobalKlick;
        private Task taskIdleTimer;
        private Task taskGuard;
        private bool isSettingsAktiv;
        private bool _userTapped;
        private Tools tools;
        private OverlayRating overlayRating;
        private int retryLoadUrl = 30;
        private int retryLoadGemeinde = 30;
        private bool isInitialRegister = true;
        #endregion

        #region Eigenschaften
        private View TopBar { get; set; }
        private View BotBar { get; set; }
        private View Menu { get; set; }

        /// <summary>
        /// Stored through the bindable property system so bindings can observe changes;
        /// InitMainPage sets it to false.
        /// </summary>
        public bool RemovePanGestureRecognizer
        {
            get { return (bool)GetValue(RemovePanGestureRecognizerProperty); }
            set { SetValue(RemovePanGestureRecognizerProperty, value); }
        }

        /// <summary>
        /// Created once for each page instance when the page is constructed, and never replaced
        /// afterwards.
        /// </summary>
        private ITalberexRestApiClient TalberexApiInstance { get; } = new TalberexAccessApi();
        #endregion

        #region Konstruktoren
        public MainPage()
        {
            // Lets iOS inset the page content by the device's safe area.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);
            Tools.piwikTracker = new PiwikTracking(false, 0);
            // Falls back to 0 when no kiosk has been stored; InitRating treats 0 or less as "not a
            // kiosk".
            App.KioskGnr = SqlDatabase.getSetting<int>(0, userSetting.SettingType.selectedKiosk);
            // 20210409.gemeindependent
            LayoutSettings.reduzeFaktor = 1.0;

            // 20240131.v32 - tools
            tools = new Tools();
            // Must stay after App.KioskGnr is set above, because InitRating decides from that
            // value whether to count the action.
            InitRating();

            isInitialContentLoading = true;
            // Bindings on this page without an explicit source resolve against the shared config
            // object.
            this.BindingContext = Tools.instanceConfig; // 20230110.config
            // Bound rather than assigned, so a theme colour change also updates the page
            // background.
            this.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite")); // 20221114.olc - we can add new color in our theme mapping
        }
        #endregion

        #region Methoden

        #region public
        /// <summary>
        /// Build mainpage. this is called from app_mainpage_loaded, because we need <br/>
        /// config and gemeinden first.
        /// </summary>
        public void InitMainPage()
        {
            // 20230110.config
            #region Create app layout
            rootGrid = new Grid() { ColumnDefinitions = { new ColumnDefinition() { Width = LayoutSettings.appContainerWidthCurrentWithFaktor }, new ColumnDefinition() { Width = LayoutSettings.menuFaktor } }, RowDefinitions = { new RowDefinition() { Height = LayoutSettings.appContainerHeightCurrentWithFaktor } }, ColumnSpacing = 0 };
            #endregion

            #region Busyindicator
            // Bounds (0,0,1,1) with AbsoluteLayoutFlags.All are proportional, so the indicator
            // covers the whole page.
            busyIndicator = new busyIndicatorView();
            AbsoluteLayout.SetLayoutBounds(busyIndicator, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(busyIndicator, AbsoluteLayoutFlags.All);
            #endregion

            // Added to the layout invisible with an empty body; only its DetectUserAgentData flag
            // is turned on.
            wvrUA = new WebViewRender(true, false, true) { DetectUserAgentData = true, HtmlBodyContent = "", IsVisible = false };
            alBgImg = new TorreviaAbsolutelayout() { IsVisible = false, BackgroundColor = Color.Transparent };
            AbsoluteLayout.SetLayoutBounds(alBgImg, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(alBgImg, AbsoluteLayoutFlags.All);

            #region App content
            // Children are drawn in the order they are added. The busy indicator goes last so it
            // covers everything, and overlays are later inserted just before it.
            AbsoluteLayout alMainPage = new AbsoluteLayout();
            alMainPage.Children.Add(wvrUA);
            alMainPage.Children.Add(alBgImg);
            alMainPage.Children.Add(rootGrid);
            alMainPage.Children.Add(busyIndicator);
            // Clipping keeps children translated off-screen, such as a parked settings container,
            // from drawing outside the page.
            alMainPage.IsClippedToBounds = true; // 20211119.menu - no menuflip over toolbar and whole screen

            Content = alMainPage;
            this.Content.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite")); // 20221114.olc - we can add new color in our theme mapping

            #endregion
            // 20221025 FontsAndOut
            DeviceExtensions.OnPlatform(null, null, () =>
            {
                // The action runs only on the platform that the third OnPlatform argument targets.
                // It adds one label per font style other than Default.
                var fontCollection = new StackLayout() { Orientation = StackOrientation.Horizontal };
                foreach (var fc in Enum.GetValues(typeof(TextLabel.FontStyle))) { if ((TextLabel.FontStyle)fc != TextLabel.FontStyle.Default) { fontCollection.Children.Add(new TextLabel() { CustomFont = (TextLabel.FontStyle)fc, Text = "dummy" }); } }
                // Y is -50 and the width is -1 (AbsoluteLayout.AutoSize), so the labels are
                // measured with their fonts but sit above the visible area. Inserting at index 0
                // also puts them behind every other child.
                Xamarin.Forms.AbsoluteLayout.SetLayoutBounds(fontCollection, new Rectangle(0, -50, -1, 1));
                ((AbsoluteLayout)this.Content).Children.Insert(0, fontCollection);
            }, null);

            // The busy indicator is shown in its intro state while the rest of the shell is built.
            busyIndicator.setIntro(); // 20230112.UA

            Tools.instanceConfig.HeaderTitle = AppResourceTexts.appTitle;

            #region MainLayout
            // A fresh empty list on every call, so calling InitMainPage again drops the containers
            // it tracked before.
            viewContainers = new List<MainPageViewContainer>();

            // Sets the starting height of rows 0 and 3. ReloadLayout recomputes all four bar rows
            // on each full resize.
            double h = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar);
            mainLayout = new MainPageViewContainer()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ContentType = MainPageViewContainer.ViewContentType.MainLayout,
                Content = new Grid()
                {
                    ColumnDefinitions = new ColumnDefinitionCollection() { new ColumnDefinition() { Width = GridLength.Star } },
                    RowDefinitions = new RowDefinitionCollection()
                        {
                            new RowDefinition() { Height = h },
                            new RowDefinition() { Height = 0 },
                            new RowDefinition() { Height = GridLength.Star },
                            new RowDefinition() { Height = h }
                        },
                    RowSpacing = 0
                }
            };
            // Parked to the right and placed full size inside mainContainer.
            innerLayout = new MainPageViewContainer()
            {
                ContentType = MainPageViewContainer.ViewContentType.InnerLayout,
                ParkPosition = MainPageViewContainer.ViewParking.Right, // 20210226.Fix - Sonst ist das Inner View zwischen dem Main und dem Settings View zentriert auf dem Display ... Das kann aber passieren, wenn das App Fenster auf dem Desktop sich vergrößert und wir zunächst keinen size neu bekommen. Mit diesem Wert hier behalten wir das recht unten etwas vergrößerte Fenster (meist zufällig beim Start) genau rechts unten - sodass es auch zu iOS passt (siehe auch Defaultwert im MainPageViewContainer.xaml.cs)
                Content = new Grid()
                {
                    RowDefinitions = { new RowDefinition() { Height = GridLength.Star } },
                    RowSpacing = 0
                }
            };

            // Parked to the right; on a full resize ReloadLayout moves it right by the container
            // width so it stays off-screen.
            settingLayout = new MainPageViewContainer()
            {
                ContentType = MainPageViewContainer.ViewContentType.Settings,
                ParkPosition = MainPageViewContainer.ViewParking.Right,
                Content = new Grid()
                {
                    RowDefinitions = { new RowDefinition() { Height = GridLength.Star } },
                    RowSpacing = 0
                }
            };
            // Proportional bounds (0,0,1,1) make innerLayout fill whatever cell holds
            // mainContainer.
            mainContainer = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutBounds(innerLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(innerLayout, AbsoluteLayoutFlags.All);
            mainContainer.Children.Add(innerLayout);

            #endregion
#region 20210920.aLaF.kommunalmesse
            // In this run mode the container starts at row 0 and spans rows 0 to 2, so it also
            // covers the top bar area. The top bar is hidden further down. In every other mode it
            // occupies only content row 2.
            if( App.ApplicationRunAs == App.AppRunAs.Kommunalmesse)
            {
                Grid.SetColumn(mainContainer,0);
                Grid.SetRow(mainContainer,0);
                Grid.SetRowSpan(mainContainer,3);
                ((Grid)mainLayout.Content).Children.Add(mainContainer);
            }
            else
            {
                ((Grid)mainLayout.Content).Children.Add(mainContainer, 0, 2);
            }
#endregion
            ((Grid)mainLayout.Content).Children.Add(settingLayout, 0, 2);


            #region 20230112.UA - A and O
            // Both bottom sheets are added before the bar controllers are created, because the
            // controllers receive IsBottomSheetWorldAvailable.
            this.AddBottomInfoSheetMenu();
            #endregion
            #region 20230112.UA - all other knows as world menu
            this.AddBottomSheetWorldMenu();
            #endregion

            // The settings container was added to content row 2 just before this. Being added
            // later, it draws above the inner container when it is moved on-screen.
            rootGrid.Children.Add(mainLayout, 0, 0);

            #region create new IMenuController
            // 20230114.View.onFocus
            MenuController = new Gem2GoMenuController();
            // The menu uses the same tap and switch handlers as both bars, so any of them can
            // trigger the same navigation.
            this.MenuController.TapBarClicked += TapEvent_Tapped;
            this.MenuController.SwitchContent += MainPage_SwitchContent;
            this.MenuController.MenuItemClicked += menuClicked;

            #region 20230123.MenuController.CloseMenu
            
            // Closing is routed through the page's closeMenu instead of being handled inside the
            // controller.
            this.MenuController.CloseMenu += (s, e) => { closeMenu(); };
            this.Menu = this.MenuController.GetView();

            #endregion
            // Column 1, whose width ReloadLayout keeps at menuFaktor.
            rootGrid.Children.Add(this.Menu,1,0);
            #endregion
             
            this.menuGroupsView = new StackLayout();
            var settingsScrollView = new ScrollView { IsClippedToBounds = false };
            settingsScrollView.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite")); // 20221114.olc - we can add new color in our theme mapping

            ((Grid)settingLayout.Content).Children.Add(new MainPageViewContainer() { Content = buildSettingsPage(false), ContentType = MainPageViewContainer.ViewContentType.Settings, ParkPosition = MainPageViewContainer.ViewParking.Visible } , 0, 0);

            // The top bar's constructor receives whether the world bottom sheet exists.
            this.TopBarController = new Gem2GoTopBarController(this.IsBottomSheetWorldAvailable); // 20230113.addA/O - add A/O button to top navbar
            this.TopBarController.TapBarClicked += TapEvent_Tapped; // 20230113.addA/O - put A/O button on screen
            this.TopBarController.SwitchContent += MainPage_SwitchContent;
            this.TopBar = this.TopBarController.GetView();
            #region 20211005.aLaF.kommunalmesse - we prefer no head and title line for our event area screen
            if (App.ApplicationRunAs == App.AppRunAs.Kommunalmesse)
            {
                // The bar stays in row 0 but is invisible, leaving mainContainer, which spans that
                // row, uncovered.
                this.TopBar.IsVisible = false;
            }
            #endregion
            ((Grid)mainLayout.Content).Children.Add(this.TopBar, 0, 0);

            // Wired to the same handlers as the top bar and placed in row 3, which ReloadLayout
            // collapses to zero height in kiosk landscape.
            this.BotBarController = new Gem2GoBotBarController(this.IsBottomSheetWorldAvailable);
            this.BotBarController.TapBarClicked += TapEvent_Tapped;
            this.BotBarController.SwitchContent += MainPage_SwitchContent;
            this.BotBar = this.BotBarController.GetView();
            
            ((Grid)mainLayout.Content).Children.Add(this.BotBar, 0, 3);

            #region Statusbar
            // Added last, after both bars and the menu exist.
            this.AddStatusBar();
            #endregion
            // The app orientation is set only after every part of the layout exists.
            this.RemovePanGestureRecognizer = false;
            App.SetScreenOrientation(true);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (height > 0 && Xamarin.Forms.Device.RuntimePlatform != Device.iOS) // iOS tranfers smaller height, after eg. opening keybord and touch into textfield
            {
                // Stores the usable height without the safe-area insets, e.g. height 800 with a
                // vertical thickness of 60 stores 740.
                LayoutSettings.appContainerHeightCurrent = height - Tools.safeArea.VerticalThickness; // 20230110.config
            }
            if (curWidth != width && width > 0)
            {
                curWidth = width;
            }

            // Runs on every allocation, including zero sizes. Without force, ReloadLayout rebuilds
            // the grid only when the expected column width has changed.
            ReloadLayout();
        }

        /// <summary>
        /// Resizes the shell from LayoutSettings. The bottom sheets and the top bar and menu views
        /// are refreshed on every call. The full resize runs only when forced or when column 0 no
        /// longer has its expected width.
        /// </summary>
        public void ReloadLayout(bool force = false)
        {
            // Runs before the rootGrid null check, so the bottom sheets are refreshed even before
            // InitMainPage.
            ReloadBottomSheetContent();
            if (this.rootGrid != null)
            {
                // When a kioskView is the topmost grid child and the layout is reduced or in kiosk
                // landscape, the grid uses the current sizes without the factor.
                if ((LayoutSettings.reduzeFaktor < 1 || LayoutSettings.isKioskLandscape) && rootGrid.Children.Any() && rootGrid.Children.Last() is kioskView)
                {
                    rootGrid.ColumnDefinitions[0].Width = LayoutSettings.appContainerWidthCurrent;
                    rootGrid.ColumnDefinitions[1].Width = LayoutSettings.menuFaktor;
                    rootGrid.RowDefinitions[0].Height = LayoutSettings.appContainerHeightCurrent;
                }
                else
                {
                    rootGrid.RowDefinitions[0].Height = LayoutSettings.appContainerHeightCurrentWithFaktor;
                }

                if (TopBarController != null)
                {
                    TopBarController.UpdateView(false);
                }
                if (MenuController != null)
                {
                    MenuController.UpdateView(false);
                }

                // Expected width is the factored container width minus the menu width in kiosk
                // landscape, unless a kioskView is on top. Example: width 1000, menu 300, kiosk
                // landscape, no kioskView gives 700. If column 0 is already 700 and force is
                // false, the rest is skipped.
                if (force || (rootGrid.ColumnDefinitions[0].Width.Value != (LayoutSettings.appContainerWidthCurrentWithFaktor - (LayoutSettings.isKioskLandscape ? (rootGrid.Children.Any() && rootGrid.Children.Last() is kioskView ? 0 : LayoutSettings.menuFaktor) : 0))))
                {
                    // A running idle slideshow in kiosk landscape keeps its current sizes, even
                    // when force is set.
                    if (LayoutSettings.isKioskLandscape && rootGrid.Children.Any() && rootGrid.Children.Last() is fotoView && ((fotoView)rootGrid.Children.Last()).IsIdleTimerSlideshow)
                    {
                        return;
                    }
                    if (LayoutSettings.reduzeFaktor < 1 && rootGrid.Children.Any() && rootGrid.Children.Last() is kioskView)
                    {
                        return;
                    }

                    #region 20210409.gemeindependent
                    // A reduced layout is shifted by the configured translation; at factor 1 any
                    // earlier shift is undone.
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
                    #endregion
                    rootGrid.ColumnDefinitions[0].Width = LayoutSettings.appContainerWidthCurrentWithFaktor - (LayoutSettings.isKioskLandscape ? LayoutSettings.menuFaktor : 0);
                    rootGrid.ColumnDefinitions[1].Width = LayoutSettings.menuFaktor;
                    rootGrid.RowDefinitions[0].Height = LayoutSettings.appContainerHeightCurrentWithFaktor;

                    if (mainLayout != null)
                    {
                        var mainGrid = (Grid)mainLayout.Content;
                        if (Xamarin.Forms.Device.RuntimePlatform == Device.Android && LayoutSettings.isKioskLandscape)
                        {
                            // Android in kiosk landscape gets a fixed width rounded up, e.g.
                            // 1000.4 - 300 = 700.4 becomes 701.
                            mainGrid.ColumnDefinitions[0].Width = (int)Math.Ceiling(LayoutSettings.appContainerWidthCurrentWithFaktor - LayoutSettings.menuFaktor);
                        }
                        else
                        {
                            mainGrid.ColumnDefinitions[0].Width = GridLength.Star;
                        }
                        double barHeight = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar);
                        // Kiosk landscape halves the top row, e.g. a bar height of 60 becomes 30.
                        mainGrid.RowDefinitions[0].Height = !LayoutSettings.isKioskLandscape ? barHeight : barHeight * 0.5;
                        // The extra row 1 is shown at half bar height (30 for a bar height of 60)
                        // only in the bonus world outside kiosk landscape; otherwise it stays
                        // collapsed.
                        if (Tools.IsBonusWorld)
                        {
                            mainGrid.RowDefinitions[1].Height = LayoutSettings.isKioskLandscape ? 0 : barHeight / 2;
                        }
                        else
                        {
                            mainGrid.RowDefinitions[1].Height = 0;
                        }
                        // A zero height hides the bottom bar in kiosk landscape.
                        mainGrid.RowDefinitions[3].Height = LayoutSettings.isKioskLandscape ? 0 : barHeight;
                    }

                    // Views are redrawn with true only after all grid sizes are set, so they
                    // measure against the new sizes.
                    if (TopBarController != null)
                    {
                        TopBarController.UpdateView(true);
                    }
                    if (BotBarController != null)
                    {
                        BotBarController.UpdateView(true);
                    }
                    if (MenuController != null)
                    {
                        MenuController.UpdateView(true);
                    }
                    if (settingLayout != null)
                    {
                        if (settingLayout.ParkPosition == MainPageViewContainer.ViewParking.Right)
                        {
                            // When the root grid has been shifted, the parked settings view is
                            // pushed further right by the menu width so it stays out of sight.
                            if (rootGrid.TranslationX != 0)
                            {
                                settingLayout.TranslationX = LayoutSettings.appContainerWidthCurrentWithFaktor + LayoutSettings.menuFaktor;
                            }
                            else
                            {
                                settingLayout.TranslationX = LayoutSettings.appContainerWidthCurrentWithFaktor;
                            }
                        }
                        else if (settingLayout.ParkPosition == MainPageViewContainer.ViewParking.Left)
                        {
                            // Parking on the left moves it left by exactly the width of column 0.
                            settingLayout.TranslationX = -(LayoutSettings.appContainerWidthCurrentWithFaktor - (LayoutSettings.isKioskLandscape ? LayoutSettings.menuFaktor : 0));
                        }
                    }

                    // The full proportional bounds are re-applied so the inner container follows
                    // the resized cell.
                    AbsoluteLayout.SetLayoutBounds(innerLayout, new Rectangle(0, 0, 1, 1));
                    AbsoluteLayout.SetLayoutFlags(innerLayout, AbsoluteLayoutFlags.All);
                }
            }
        }

        /// <summary>
        /// Clears the RemoveAccessibility flag on each marked container. Map, favourites and text
        /// search contents also get their accessibility switched back on; other contents only lose
        /// the flag.
        /// </summary>
        public void EnableVoiceOver()
        {
            // Before InitMainPage the list is null, so the call does nothing.
            if (viewContainers != null && viewContainers.Any())
            {
                foreach (var viewCon in viewContainers.Where(w => w.RemoveAccessibility))
                {
                    viewCon.RemoveAccessibility = false;

                    if (viewCon.Content is mapView)
                    {
                        ((mapView)viewCon.Content).EnableDisableAccessibility(true);
                    }
                    if (viewCon.Content is FavoritenView)
                    {
                        ((FavoritenView)viewCon.Content).EnableDisableAccessibility(true);
                    }
                    if (viewCon.Content is textSearchListView)
                    {
                        ((textSearchListView)viewCon.Content).EnableDisableAccessibility(true);
                    }
                }
            }
        }

        public void InitRating()
        {
            // Counting happens only outside kiosk mode and while automatic showing is enabled
            // (true when unset). A stored count of 4 becomes 5, and the reset count goes back to
            // 0.
            if (App.KioskGnr <= 0 && SqlDatabase.getSetting<bool>(0, userSetting.SettingType.RatingOverlayAutoShow, true))
            {
                int cnt = SqlDatabase.getSetting<int>(0, userSetting.SettingType.RatingOverlayAktionCount);
                SqlDatabase.setSetting<int>(0, userSetting.SettingType.RatingOverlayAktionCount, ++cnt);
                SqlDatabase.setSetting<int>(0, userSetting.SettingType.RatingOverlayResetCount, 0);
            }
        }

        /// <summary>
        /// Replaces the settings view with a new one built for the given kiosk mode. Needs
        /// InitMainPage first, since settingLayout is dereferenced.
        /// </summary>
        public void updateSettingsPage(bool isKiosk = false)
        {
            if (this.viewContainers != null)
            {
                // Every tracked container of type Settings is dropped from the list before the
                // grid is rebuilt.
                if (this.viewContainers.Any(a => a.ContentType == (MainPageViewContainer.ViewContentType.Settings)))
                {
                    this.viewContainers.RemoveAll(r => r.ContentType == MainPageViewContainer.ViewContentType.Settings);
                }
            }

            // Only the first grid child whose content is a SettingsView is removed; the new
            // container is then added to cell 0,0.
            if ((Xamarin.Forms.Grid)this.settingLayout.Content != null)
            {
                ((Xamarin.Forms.Grid)this.settingLayout.Content).Children.Remove(((Xamarin.Forms.Grid)this.settingLayout.Content).Children.Where(x => x is MainPageViewContainer).Where(x => ((MainPageViewContainer)x).Content is SettingsView).FirstOrDefault());
                ((Xamarin.Forms.Grid)this.settingLayout.Content).Children.Add(new MainPageViewContainer() { Content = buildSettingsPage(isKiosk), ContentType = MainPageViewContainer.ViewContentType.Settings, ParkPosition = MainPageViewContainer.ViewParking.Visible }, 0, 0);
            }

            // Settings are marked inactive after every rebuild.
            isSettingsAktiv = false;
        }

        #endregion
        #region private

        #region begin OverlayRating 
        /// <summary>
        /// Records the action, then creates a new overlay each time it is called.
        /// </summary>
        private void showRatingOverlay()
        {
            Tools.piwikTracker.trackAction(null, "Bewertung Overlay", null);

            overlayRating = new OverlayRating();
            // The overlay's close event removes it from the page through closeRatingOverlay.
            overlayRating.CloseOverlay += delegate
            {
                this.closeRatingOverlay();
            };

            ((AbsoluteLayout)this.Content).Children.Insert(((AbsoluteLayout)this.Content).Children.IndexOf(busyIndicator), overlayRating);
        }

        /// <summary>
        /// Removing the overlay and clearing the field makes a second call do nothing.
        /// </summary>
        private void closeRatingOverlay()
        {
            if (overlayRating != null)
            {
                ((AbsoluteLayout)this.Content).Children.Remove(overlayRating);
                overlayRating = null;
            }
        }
        #endregion end OverlayRating

        /// <summary>
        /// Uses the connection stored in instanceHttpConnection when it is called. Each new
        /// settings view is wired to the shared content-switch handler, so views rebuilt by
        /// updateSettingsPage keep working.
        /// </summary>
        private SettingsView buildSettingsPage(bool isKiosk)
        {
            SettingsView sv = new SettingsView(isKiosk, instanceHttpConnection);
            sv.SwitchContent += MainPage_SwitchContent;
            return sv;
        }

         
        #endregion

        #endregion
    }
}
