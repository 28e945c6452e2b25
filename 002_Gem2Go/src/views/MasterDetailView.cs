/*
 * Builds the base layout shared by the detail pages. A root AbsoluteLayout has a themed main stack
 * with a scroll view as its first child. A hidden search area, a third-level footer bar, an action
 * footer and two filter hot buttons are layered over it. Hidden overlays are parked with IsVisible
 * false and a negative TranslationX of appContainerOutOfBounds, then brought back by resetting
 * TranslationX to 0 or by sliding them in with a 250 ms TranslateTo. The filter hot button and its
 * close button switch between a collapsed state and an open action footer, and OnSizeAllocated
 * picks one of these states whenever the width changes while hasFilter is set. Subclasses supply
 * their content by implementing loadDetailData.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Gem2Go.Contracts;
using gem2go.data;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Syncfusion.SfComboBox.XForms;
using FFImageLoading.Forms;
using FFImageLoading;
using FFImageLoading.Cache;
using FFImageLoading.Config;

namespace Gem2Go.views {
    public abstract partial class MasterDetailView : ViewContainer {

        /// <summary>
        /// Image converter sized from the ListImage layout width and height, each truncated to int
        /// by the casts in the constructor.
        /// </summary>
        protected ImageSourceValueConverter ezf;

        private TapGestureRecognizer tgrHeaderImageClick;
        protected AbsoluteLayout alRootLayout;
        protected ScrollView scrollView;
        protected TorreviaStacklayout stackView;
        protected TorreviaStacklayout slMain;
        private ActionImage actionImage;
        private Gem2GoHttpConnection connection;

        public StackLayout slSearchView;
        public AbsoluteLayout alSlSearch;
        public StackLayout slFilter, slFilterContent;

        protected StackLayout slActionBar;
        protected StackLayout slThirdLevelBar;
        protected StackLayout slThirdLevelFooterAction;
        protected StackLayout slFooterAction;
        /// <summary>
        /// Views kept in last-in, first-out order.
        /// </summary>
        protected Stack<View> containerBlocks;
        public TorreviaAbsolutelayout hotButtonFilter;
        public ActionImage hotButtonFilterClose;

        /// <summary>
        /// Read by OnSizeAllocated: only when this is true does a width change reposition the
        /// action footer and the hot buttons and reset the bottom padding.
        /// </summary>
        public bool hasFilter = false;

        /// <summary>
        /// Last width seen by OnSizeAllocated. It starts at 0, so the first allocation with a
        /// non-zero width always runs the relayout, and later calls that change only the height
        /// skip it.
        /// </summary>
        private double curWidth;
        private StackLayout slFooterFilter;
        private bool hasFilterOnly;
        private bool hasMoreFilters;
        private FontAwesomeIconTextLabel fALabelFilter;
        private FontAwesomeIconTextLabel fALabelBack;
        private BadgeLabel lblBadge;
        private TextLabel lblDelFilter;
        private FontAwesomeIconTextLabel pushAboImgFont;

        private string _pageTitle;
        private string _trackingTitle;
        private List<MasterDetailView.ActionBarItem> actionItemsData;
        private int actionBarItems;
        private List<PushSwitch> pushSwitchesList;
        private Grid grid;
        private PushPicker pushPicker;
        private AbsoluteLayout overlayPopUp;
        private AbsoluteLayout alProviderPopUp;
        private Button btnSaveCalenderOK;
        protected bool pushTimeSet;
        public EntryRender entrySearch;

        public MasterDetailView() {
            containerBlocks = new Stack<View>();
            pushSwitchesList = new List<PushSwitch>();
            btnSaveCalenderOK = LayoutSettings.getLayoutButton();
            
            // The Start or FillAndExpand choice below compares GetType() for exact equality, so a
            // subclass of one of the three listed views still gets Start.
            ezf = new ImageSourceValueConverter { PreferedWidth = (int)LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImage), PreferedHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListImage) };

            alRootLayout = new AbsoluteLayout { };

            slMain = new TorreviaStacklayout { Spacing = 0 };
            slMain.VerticalOptions = LayoutOptions.FillAndExpand;
            slMain.HorizontalOptions = LayoutOptions.FillAndExpand;
            scrollView = new ScrollView();
            
            if (Device.RuntimePlatform == "iOS") {
                // On iOS only these three exact view types let the scroll view fill and expand
                // vertically. All other types, and every type on other platforms, keep it at
                // Start.
                if (GetType() == typeof(PdfDetailView) || GetType() == typeof(htmlDetailView) || GetType() == typeof(vorDetailView)) {
                    scrollView.VerticalOptions = LayoutOptions.FillAndExpand;
                    scrollView.HorizontalOptions = LayoutOptions.FillAndExpand;
                } else {
                    scrollView.VerticalOptions = LayoutOptions.Start;
                    scrollView.HorizontalOptions = LayoutOptions.FillAndExpand;
                }
            } else {
                scrollView.VerticalOptions = LayoutOptions.Start;
                scrollView.HorizontalOptions = LayoutOptions.FillAndExpand;
            }

            slMain.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));

            // Bounds (0,0,1,1) with the All flag make the main stack fill the whole root layout.
            AbsoluteLayout.SetLayoutBounds(slMain, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(slMain, AbsoluteLayoutFlags.All);

            // Children added later to alRootLayout are drawn above earlier ones. The main content
            // goes in first so the search area, footers and hot buttons added after it overlay it.
            alRootLayout.Children.Add(slMain);

            slMain.Children.Add(scrollView);

            stackView = new TorreviaStacklayout { Spacing = 0 };
            stackView.VerticalOptions = LayoutOptions.FillAndExpand;
            stackView.HorizontalOptions = LayoutOptions.FillAndExpand;

            scrollView.Content = stackView;
            
            scrollView.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));

            slSearchView = new StackLayout { IsVisible = false, Spacing = 0 };
            // A height of -1 equals AbsoluteLayout.AutoSize, so the search view spans the full
            // width at the top and takes its natural height.
            AbsoluteLayout.SetLayoutBounds(slSearchView, new Rectangle(0, 0, 1, -1));
            AbsoluteLayout.SetLayoutFlags(slSearchView, AbsoluteLayoutFlags.WidthProportional);

            alSlSearch = new AbsoluteLayout { IsVisible = false };
            AbsoluteLayout.SetLayoutBounds(alSlSearch, new Rectangle(0, 0, 1, -1));
            AbsoluteLayout.SetLayoutFlags(alSlSearch, AbsoluteLayoutFlags.WidthProportional);
            alSlSearch.Children.Add(slSearchView);
            alRootLayout.Children.Add(alSlSearch);

            slSearchView.Children.Add(getSearchBar());

            // The third-level bar is 15 units taller than a normal top or bottom bar, both as its
            // minimum and as its requested height.
            slThirdLevelBar = new StackLayout { Spacing = 0, MinimumHeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) + 15, HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) + 15 };
            slThirdLevelBar.VerticalOptions = LayoutOptions.FillAndExpand;
            slThirdLevelBar.HorizontalOptions = LayoutOptions.FillAndExpand;


            if (Tools.eWorlds != Tools.Worlds.Default) {
                slThirdLevelBar.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWeltMainColor"));
            } else {
                slThirdLevelBar.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
            }

            // The CornerRadius order is top-left, top-right, bottom-left, bottom-right, so only
            // the top corners are rounded, by 10 times reduzeFaktor.
            var shadowLayoutContainer = new PancakeView {
                Border = new Border { Color = Color.Transparent, Thickness = 0 },
                CornerRadius = new CornerRadius(Convert.ToSingle(10 * LayoutSettings.reduzeFaktor), Convert.ToSingle(10 * LayoutSettings.reduzeFaktor), 0, 0),
                Padding = 0,
                Content = slThirdLevelBar,
                IsClippedToBounds = false,
                HasShadow = false
            };

            slThirdLevelFooterAction = new StackLayout { Spacing = 0, MinimumHeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) + 15, HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) + 15 };
            slThirdLevelFooterAction.IsVisible = false;
            slThirdLevelFooterAction.TranslationX = -LayoutSettings.appContainerOutOfBounds;
            // Raises the bar by the bar height minus 15. For example, with a bar height of 60 the
            // container is 75 high and sits 45 above the bottom edge.
            slThirdLevelFooterAction.TranslationY = -(LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar)-15);
            // Position (0,1) with PositionProportional anchors the container to the bottom edge.
            // Width 1 with WidthProportional makes it full width, and height -1 makes it
            // auto-sized.
            AbsoluteLayout.SetLayoutBounds(slThirdLevelFooterAction, new Rectangle(0, 1, 1, -1));
            AbsoluteLayout.SetLayoutFlags(slThirdLevelFooterAction, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            slThirdLevelFooterAction.Children.Add(shadowLayoutContainer);

            // shadowLayoutContainer is reused for the action bar just below, so this first wrapper
            // has to be added to slThirdLevelFooterAction before the variable is reassigned.
            alRootLayout.Children.Add(slThirdLevelFooterAction);
       
            // Rounds the bar height up to a whole number, e.g. 56.4 becomes 57. This value is what
            // the close-button handler restores slActionBar to.
            int actionHeight = (int)Math.Ceiling(LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar));
            slActionBar = new StackLayout { Spacing = 0, MinimumHeightRequest = actionHeight, HeightRequest = actionHeight };
            slActionBar.VerticalOptions = LayoutOptions.FillAndExpand;
            slActionBar.HorizontalOptions = LayoutOptions.FillAndExpand;

           if (Tools.IsBonusWorld) {
                slActionBar.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
            } else {
                slActionBar.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
            }
            shadowLayoutContainer = new PancakeView {
                Border = new Border { Color = Color.Transparent, Thickness = 0 },
                CornerRadius = new CornerRadius(Convert.ToSingle(10 * LayoutSettings.reduzeFaktor), Convert.ToSingle(10 * LayoutSettings.reduzeFaktor), 0, 0),
                Padding = 0,
                Content = slActionBar,
                IsClippedToBounds = false
            };

            // Only the bonus world gets a drop shadow: zero offset, bound to the black theme
            // colour, with blur 1 on iOS and 5 elsewhere.
            if (!Tools.IsBonusWorld) {
                shadowLayoutContainer.HasShadow = false;
            } else {

            var shadow = new DropShadow(); 
            shadow.SetBinding(DropShadow.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
            shadow.Offset = new Point(0, 0);
            shadow.BlurRadius = Device.RuntimePlatform == "iOS" ? 1 : 5;
            shadowLayoutContainer.Shadow = shadow;

            }

            slFooterAction = new StackLayout { Spacing = 0, MinimumHeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar), HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) };
            slFooterAction.IsVisible = false;
            slFooterAction.TranslationX = -LayoutSettings.appContainerOutOfBounds;
            AbsoluteLayout.SetLayoutBounds(slFooterAction, new Rectangle(0, 1, 1, -1));
            AbsoluteLayout.SetLayoutFlags(slFooterAction, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            slFooterAction.Children.Add(shadowLayoutContainer);
            alRootLayout.Children.Add(slFooterAction);


            hotButtonFilter = new TorreviaAbsolutelayout();

            // A square of half a list-item height. For example, a list item of 80 gives a 40 by 40
            // background, a filter icon of size 20 (one quarter) and a back chevron of size 10
            // (one eighth).
            var alBGHF = new BoxView { HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2, BackgroundColor = ThemeColor.Instance.ColorActionBar };
            alBGHF.WidthRequest = alBGHF.HeightRequest;
            hotButtonFilter.Children.Add(alBGHF);

            fALabelFilter = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
            fALabelFilter.Text = FontAwesome.FAFilter;
            fALabelFilter.CustomFontSize = (int)(LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 4);
            fALabelFilter.AltText = AppResourceTexts.lblFilter;
            
            fALabelBack = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
            fALabelBack.Text = FontAwesome.FAChevronLeft;
            fALabelBack.CustomFontSize = (int)(LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 8);
            fALabelBack.AltText = AppResourceTexts.lblFilter;

            // Both icons sit vertically centred. The back chevron is placed 20 percent across the
            // button and the filter icon 70 percent across.
            AbsoluteLayout.SetLayoutBounds(fALabelBack, new Rectangle(0.2, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(fALabelBack, AbsoluteLayoutFlags.PositionProportional);

            AbsoluteLayout.SetLayoutBounds(fALabelFilter, new Rectangle(0.7, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(fALabelFilter, AbsoluteLayoutFlags.PositionProportional);
            // Only the filter icon is removed from the accessibility tree, so the chevron's
            // AltText is the one left for screen readers.
            AutomationProperties.SetIsInAccessibleTree(fALabelFilter, false);
       
            hotButtonFilter.Children.Add(fALabelBack);
            hotButtonFilter.Children.Add(fALabelFilter);

            hotButtonFilter.IsVisible = false;
            hotButtonFilter.TranslationX = -LayoutSettings.appContainerOutOfBounds;

            var gestureRecognizerhot = new TapGestureRecognizer();
            // This tap has two paths. With a single filter and no further filters it opens the
            // slFilter panel directly and reloads the multiselect lists. Otherwise it slides the
            // action footer in from the right and swaps this button for the close button.
            gestureRecognizerhot.Tapped += (s, e) => {
                if (!hasMoreFilters && hasFilterOnly) {
                    // Without animation the panel is placed at TranslationY 0 at once. With
                    // animation it is made visible first so the 250 ms slide to 0 can be seen.
                    // Both branches set RemoveAccessibility on slMain while the panel is open.
                    if (!App.IsAnimationEnabled()) {
                        slFilter.TranslationY = 0;
                        slFilter.IsVisible = true;
                        slMain.RemoveAccessibility = true;
                    } else {
                        slFilter.IsVisible = true;
                        slMain.RemoveAccessibility = true;
                        slFilter.TranslateTo(0, 0, 250).ContinueWith(t => {
                            return;
                        });
                    }
                    ReloadMultiselectDD();
                    return;
                }
                // Starts the footer just past the right edge, at the current container width, so
                // TranslateTo(0,0) slides it in from the right.
                slFooterAction.TranslationX = LayoutSettings.appContainerWidthCurrent;
                // The chained assignment shrinks both the footer and the action bar to half a
                // list-item height, matching the hot-button size, while the footer is opened from
                // the hot button.
                slFooterAction.MinimumHeightRequest = slActionBar.MinimumHeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2;
                slFooterAction.HeightRequest = slActionBar.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2;
                slFooterAction.IsVisible = true;

                hotButtonFilter.IsVisible = false;
                hotButtonFilter.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                slFooterAction.TranslateTo(0,0,250).ContinueWith(t => {
                    // The TranslateTo continuation may run off the UI thread, so the close button
                    // is shown through BeginInvokeOnMainThread. It appears only after the slide
                    // has finished.
                    Device.BeginInvokeOnMainThread(() => {
                        hotButtonFilterClose.TranslationX = 0;
                        hotButtonFilterClose.IsVisible = true;

                    });
                });
            };
            hotButtonFilter.GestureRecognizers.Add(gestureRecognizerhot);

            // (1,1) with PositionProportional pins the hot button to the bottom-right corner at
            // its natural size. The close button below uses (0,1), the bottom-left corner.
            AbsoluteLayout.SetLayoutBounds(hotButtonFilter, new Rectangle(1, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(hotButtonFilter, AbsoluteLayoutFlags.PositionProportional);
            alRootLayout.Children.Add(hotButtonFilter);

            hotButtonFilterClose = new ActionImage(LayoutSettings.LayoutImage.ActionHotButton, FontAwesome.FAChevronRight, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
            hotButtonFilterClose.CircleSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2;
            hotButtonFilterClose.IsVisible = false;
            hotButtonFilterClose.TranslationX = -LayoutSettings.appContainerOutOfBounds;
            hotButtonFilterClose.CustomFontSize = (int)(LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 4);
            var gestureRecognizer = new TapGestureRecognizer();
            // Reverses the hot-button tap. It hides the close button, slides the footer out to the
            // right, and then on the UI thread brings back the hot button, parks the footer off
            // screen and restores the bar heights.
            gestureRecognizer.Tapped += (s, e) => {
                hotButtonFilterClose.IsVisible = false;
                hotButtonFilterClose.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                slFooterAction.TranslateTo(LayoutSettings.appContainerWidthCurrent, 0, 250).ContinueWith(t => {
                    Device.BeginInvokeOnMainThread(() => {
                        hotButtonFilter.TranslationX = 0;
                        hotButtonFilter.IsVisible = true;
                        slFooterAction.IsVisible = false;
                        slFooterAction.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                        slActionBar.MinimumHeightRequest = actionHeight;
                        slActionBar.HeightRequest = actionHeight;
                        slFooterAction.MinimumHeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar);
                        slFooterAction.HeightRequest = slActionBar.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar);
                    });
                });
    
            };
            hotButtonFilterClose.GestureRecognizers.Add(gestureRecognizer);

            AbsoluteLayout.SetLayoutBounds(hotButtonFilterClose, new Rectangle(0, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(hotButtonFilterClose, AbsoluteLayoutFlags.PositionProportional);
            alRootLayout.Children.Add(hotButtonFilterClose);

            hotButtonFilterClose.AltText = String.Format(AppResourceTexts.lblClickToClose, AppResourceTexts.lblFilter);

            AbsoluteLayout.SetLayoutBounds(alRootLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(alRootLayout, AbsoluteLayoutFlags.All);

        // Content is the root layout. IsClippedToBounds keeps the parked overlays and the footer
        // sliding in from the right from drawing outside this view.
        Content = alRootLayout;

        Content.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
        IsClippedToBounds = true;
            
            AddFilter();
        }

        /// <summary>
        /// Shows or hides the third-level footer at once, with no animation, by switching between
        /// TranslationX 0 and the parked negative offset.
        /// </summary>
        public void ShowThirdLevelMenu() {
            slThirdLevelFooterAction.TranslationX = 0;
            slThirdLevelFooterAction.IsVisible = true;
        }


        public void HideThirdLevelMenu() {
            slThirdLevelFooterAction.IsVisible = false;
            slThirdLevelFooterAction.TranslationX = -LayoutSettings.appContainerOutOfBounds;
        }

        protected override void OnSizeAllocated(double width, double height) {
            base.OnSizeAllocated(width, height);
            // Only a change of width triggers the relayout. In kiosk landscape the footer
            // collapses into the bottom-right hot button. Otherwise the full-height footer is
            // shown and both hot buttons are parked.
            if (curWidth != width) {
                curWidth = width;
                if (hasFilter) {
                    if (LayoutSettings.isKioskLandscape) {
                        slFooterAction.IsVisible = false; 
                        slFooterAction.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                        hotButtonFilter.TranslationX = 0;
                        hotButtonFilter.IsVisible = true;
                    } else {
                        int actionHeight = (int)Math.Ceiling(LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar));
                        slActionBar.MinimumHeightRequest = actionHeight;
                        slActionBar.HeightRequest = actionHeight;
                        slFooterAction.MinimumHeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar);
                        slFooterAction.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar);
                        hotButtonFilter.IsVisible = false;
                        hotButtonFilter.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                        slFooterAction.TranslationX = 0;
                        slFooterAction.IsVisible = true;
                        hotButtonFilterClose.IsVisible = false;
                        hotButtonFilterClose.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                    }
                    if (slFooterFilter != null) {
                        // The filter footer follows the same rule as the hot button: half a
                        // list-item height in kiosk landscape, the full top or bottom bar height
                        // otherwise. It is skipped while slFooterFilter is still null.
                        slFooterFilter.MinimumHeightRequest = (LayoutSettings.isKioskLandscape ? LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2 : LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar));
                        slFooterFilter.HeightRequest = (LayoutSettings.isKioskLandscape ? LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2 : LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar));
                    }
                    // Resets the bottom padding of the scrolled content to the value from
                    // GetBottomSpacerSize on every qualifying width change, after the footer state
                    // has been chosen.
                    stackView.Padding = new Thickness(0, 0, 0, GetBottomSpacerSize());
                }
            }
        }

        /// <summary>
        /// Only code in MasterDetailView can assign this; subclasses and other callers can only
        /// read it.
        /// </summary>
        protected MasterDetailView.DetailLoadingData _loaderData { get; private set; }

        /// <summary>
        /// Each concrete detail view implements this to load its content, given an HTTP connection
        /// and the loading data.
        /// </summary>
        protected abstract void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data);
    }
}
