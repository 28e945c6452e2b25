/*
 * Implements the shared base for list screens: it loads rows, picks which list control shows them,
 * builds the row, header and footer templates, and turns taps into navigation requests.
 * LoadListData must run first; it stores the loader data that the URL parameters, titles and tap
 * handling read later. It then runs the abstract loadListData on a background task. On the main
 * thread it sets list and empty-state visibility, fixes the header height, refreshes the filter
 * badge and raises OnContentLoaded. Rows appear in collectionvItems when that exists and in
 * lvItems otherwise. GemeindeTemplate builds each row from the image type that EListImageTyp
 * derives from the current menu item and the first loaded item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using gem2go.data;
using gem2go.data.sql;
using Xamarin.Forms;
using static gem2go.data.Gem2GoHttpConnection;
using static Gem2Go.LayoutSettings;
using AbsoluteLayout = Xamarin.Forms.AbsoluteLayout;
using Device = Xamarin.Forms.Device;
using sql = gem2go.data.sql;

namespace Gem2Go.views
{
    public abstract partial class MasterListView : ViewContainer
    {
        protected AbsoluteLayout alRootLayout;
        /// <summary>
        /// Passed as the converter to every ImageSource binding in GemeindeTemplate, each time with
        /// an object array parameter; the template reads this field when each row is created.
        /// </summary>
        protected ImageSourceValueConverter imageSrcConverter;
        protected ListSourceValueConverter listSourceValueConverter;
        
        /// <summary>
        /// Whenever collectionvItems is non-null it takes precedence over lvItems: ItemsSource, the
        /// visibility update after loading and the templates all check collectionvItems first and
        /// fall back to lvItems.
        /// </summary>
        public TorreviaListView lvItems;
        public TorreviaColletionView collectionvItems;

        EntryRender entrySearch;
        StackLayout slSearch;        
        public TorreviaStacklayout slHeaderAndList;
        StackLayout slBeforeList;
        TorreviaStacklayout slList;
        TorreviaStacklayout slMap;

        TextLabel lblNoEntries, lblHeader;
        /// <summary>
        /// Empty-state grid, shown as the opposite of the active list's visibility.
        /// </summary>
        Grid slNoEntries;
        Grid gHeader;
        protected AbsoluteLayout headerTitleSearch;
        /// <summary>
        /// After a load the empty-state grid shows only when the list is hidden and this flag is
        /// true; the ItemsSource setter does not consult it.
        /// </summary>
        protected bool ShowEmptyLabel = true;
        public StackLayout slActionBar;
        public StackLayout slFooterAction;

        public StackLayout slFilter;
        public StackLayout slFilterContent;
        public TorreviaAbsolutelayout hotButtonFilter;
        public ActionImage hotButtonFilterClose;
        StackLayout slFooterFilter;

        /// <summary>
        /// OnSizeAllocated arranges the footer bar and the floating filter buttons only when this
        /// is true.
        /// </summary>
        public bool hasFilter = false;
        bool hasFilterOnly = false;
        bool hasMoreFilters = false;

        public PushPicker pushPicker;
        public List<TorreviaDatePicker> datePickers = new List<TorreviaDatePicker>();
        protected PushSwitch swPush;

        string typoOnr = "";
        /// <summary>
        /// Parsed into HnrId when an item is tapped: an empty value sends int.MinValue, while a
        /// non-numeric value sends 0 because int.TryParse writes 0 when it fails.
        /// </summary>
        string hnrId = "";
        string strassenName = "";
        string hausnummer = "";

        BadgeLabel lblBadge;
        FontAwesomeIconTextLabel imgFontFilter;

        /// <summary>
        /// Last width handled by OnSizeAllocated. It starts at 0, so the first real width runs the
        /// layout; later calls with the same width skip it even when the height changes.
        /// </summary>
        double curWidth;

        TextLabel lblDelFilter;

        AbsoluteLayout alProviderPopUp;

        FontAwesomeIconTextLabel imgListIcon;
        FontAwesomeIconTextLabel imgMapIcon;
        public mapView map;
        FontAwesomeIconTextLabel fALabelFilter;
        FontAwesomeIconTextLabel fALabelBack;

        /// <summary>
        /// Filled on the background load task through OnRequestCurrentMenuItem. When it is null,
        /// EListImageTyp yields None and the icon converter in GemeindeTemplate uses 0 for
        /// FolderSource and Function.
        /// </summary>
        sql.menuItem currentMenuItem;

        Grid FilterGrid;
        List<ActionBarItem> actionItemsData;
        int actionBarItems;
        public bool InitShowFilter;
        List<PushSwitch> pushSwitchesList;

        #region delegates

        /// <summary>
        /// Runs on the background task after currentMenuItem has been requested. The main-thread
        /// step afterwards reads Items.Count and GroupItems.Count, so both need to be non-null by
        /// then. An exception thrown here is logged and reported as loadSuccess false.
        /// </summary>
        protected abstract void loadListData(Gem2GoHttpConnection connection, ListLoadingData data);
        /// <summary>
        /// Supplies TargetFunktion for the navigation request that DoSwitchContent builds when an
        /// item is tapped.
        /// </summary>
        protected abstract Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction();

        #endregion

        #region events

        public event SwitchListDelegate SwitchList;

        #endregion

        #region data

        /// <summary>
        /// EListImageTyp inspects the first element to override the menu item's image type, and the
        /// post-load visibility check counts it together with GroupItems.
        /// </summary>
        public ObservableCollection<sql.itemBase> Items { get; set; }
        public ObservableCollection<sql.groupItem> GroupItems { get; set; }
        /// <summary>
        /// Set by LoadListData before its background task starts. While it is null, getUrlParameter
        /// returns an empty string and both title methods defer to the base class.
        /// </summary>
        protected ListLoadingData _loaderData { get; private set; } = null;

        #endregion

        #region UI - elements

        /// <summary>
        /// Routes reads and writes to whichever list control is active, so callers need not know
        /// which of the two exists.
        /// </summary>
        public System.Collections.IEnumerable ItemsSource
        {

            get
            {
                if (collectionvItems != null)
                {
                    return collectionvItems.ItemsSource;
                }

                return lvItems.ItemsSource;
            }
            // Assigns the value to the active list. For a non-null value it then shows the list
            // only when it has at least one entry and sets the empty-state grid to the opposite. A
            // null value clears the source and leaves visibility as it was.
            set
            {
                
                if (collectionvItems != null)
                {
                    collectionvItems.ItemsSource = value;

                    if (value != null)
                    {
                        // Exact type check. A grouped collection counts groups rather than items,
                        // so two empty groups still count 2 and keep the list visible. Any other
                        // value is read as ObservableCollection<sql.itemBase>.
                        if (value.GetType() == typeof(ObservableCollection<sql.groupItem>))
                        {
                            collectionvItems.IsVisible = (collectionvItems.ItemsSource as ObservableCollection<sql.groupItem>).Count > 0;
                        }
                        else
                        {
                            collectionvItems.IsVisible = (collectionvItems.ItemsSource as ObservableCollection<sql.itemBase>).Count > 0;
                        }

                        if (slNoEntries != null)
                        {
                            slNoEntries.IsVisible = !collectionvItems.IsVisible;
                        }
                    }

                }
                else
                {                
                    lvItems.ItemsSource = value;

                    if (value != null)
                    {
                        if (value.GetType() == typeof(ObservableCollection<sql.groupItem>))
                        {
                            lvItems.IsVisible = (lvItems.ItemsSource as ObservableCollection<sql.groupItem>).Count > 0;
                        }
                        else
                        {
                            lvItems.IsVisible = (lvItems.ItemsSource as ObservableCollection<sql.itemBase>).Count > 0;
                        }

                        if (slNoEntries != null)
                        {
                            slNoEntries.IsVisible = !lvItems.IsVisible;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// The layout work runs only when the width changes. For example, a change from 400 to 700
        /// wide applies it once, while a change in height alone does nothing.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (curWidth != width)
            {
                curWidth = width;

                if (hasFilter)
                {
                    // In kiosk landscape the footer bar is hidden and moved out by
                    // appContainerOutOfBounds, and the floating filter button is brought back to 0
                    // and shown. Otherwise the roles swap, and the close button is also hidden and
                    // moved out.
                    if (isKioskLandscape)
                    {
                        slFooterAction.IsVisible = false;
                        slFooterAction.TranslationX = -appContainerOutOfBounds;
                        hotButtonFilter.TranslationX = 0;
                        hotButtonFilter.IsVisible = true;
                    }
                    else
                    {
                        // Setting both the minimum and the requested height gives the footer
                        // exactly the top/bottom bar height.
                        slFooterAction.MinimumHeightRequest = getLayoutHeight(LayoutHeight.TopBottomBar);
                        slFooterAction.HeightRequest = getLayoutHeight(LayoutHeight.TopBottomBar);
                        hotButtonFilter.IsVisible = false;

                        hotButtonFilter.TranslationX = -appContainerOutOfBounds;
                        slFooterAction.TranslationX = 0;
                        slFooterAction.IsVisible = true;
                        
                        hotButtonFilterClose.IsVisible = false;
                        hotButtonFilterClose.TranslationX = -appContainerOutOfBounds;
                    }

                    if (slFooterFilter != null)
                    {
                        // The filter footer spacer gets the same bottom spacer size that
                        // GetFooterTemplate uses under the list.
                        slFooterFilter.MinimumHeightRequest = GetBottomSpacerSize();
                        slFooterFilter.HeightRequest = GetBottomSpacerSize();
                    }
                }

                // Proportional bounds (0, 0, 1, 1) with AbsoluteLayoutFlags.All make
                // slHeaderAndList fill its AbsoluteLayout parent at any size.
                AbsoluteLayout.SetLayoutBounds(slHeaderAndList, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(slHeaderAndList, AbsoluteLayoutFlags.All);

                if (collectionvItems != null)
                {
                    collectionvItems.HorizontalOptions = LayoutOptions.FillAndExpand;
                    collectionvItems.VerticalOptions = LayoutOptions.FillAndExpand;
                }

                if (lvItems != null)
                {
                    lvItems.HorizontalOptions = LayoutOptions.FillAndExpand;
                    lvItems.VerticalOptions = LayoutOptions.FillAndExpand;
                }

                // Clipping hides the bars and buttons that were translated out by
                // appContainerOutOfBounds, so they do not draw outside this view.
                IsClippedToBounds = true;
            }
        }

        #endregion

        #region private helper

        /// <summary>
        /// For a grouped source this returns a new flat collection of every group's items in order;
        /// for example, groups [a, b] and [c] give [a, b, c], and edits to it do not reach the
        /// groups. Otherwise it returns the source itself, or null for any other type.
        /// </summary>
        protected ObservableCollection<sql.itemBase> CurrentListItems
        {
            get
            {
                if (ItemsSource is ObservableCollection<sql.groupItem>)
                {
                    return new ObservableCollection<sql.itemBase>((ItemsSource as ObservableCollection<sql.groupItem>).SelectMany(s => s.Select(a => a)));
                }
                else
                {
                    return ItemsSource as ObservableCollection<sql.itemBase>;
                }
            }
        }

        #endregion

        #region layout settings

        public eListImageTyp EListImageTyp
        {
            get
            {
                // Yields None when there is no menu item or when its ListImageTyp number is not a
                // defined member of the enum.
                if (currentMenuItem != null && Enum.IsDefined(typeof(eListImageTyp), currentMenuItem.ListImageTyp))
                {
                    if (Items != null && Items.Any())
                    {
                        // Exact type match on the first item: a bonusWalletCouponItem or a
                        // bonusWalletBelegItem forces the Datum layout, whatever the menu item
                        // says.
                        if (Items[0].GetType() == typeof(sql.bonusWalletCouponItem))
                        {
                            return eListImageTyp.Datum;
                        }
                        if (Items[0].GetType() == typeof(sql.bonusWalletBelegItem))
                        {
                            return eListImageTyp.Datum;
                        }
                    }

                    if (currentMenuItem.ListImageTyp == (int)eListImageTyp.BackgroundSmall )
                    {
                        // For BackgroundSmall, a first item whose DateListViewDate is set but is
                        // not a DateTime drops the image to None. A null date or a DateTime keeps
                        // BackgroundSmall.
                        if (Items != null && Items.Any() && Items.FirstOrDefault().DateListViewDate != null && Items.FirstOrDefault().DateListViewDate.GetType() != typeof(DateTime))
                        {
                            return eListImageTyp.None;
                        }
                    }                    

                    return (eListImageTyp)currentMenuItem.ListImageTyp;

                }
                return eListImageTyp.None;
            }
        }

        #endregion

        #region Tracking
        public event RequestCurrentMenuItem OnRequestCurrentMenuItem;

        /// <summary>
        /// Builds a query fragment in which each part starts with '&amp;'. For example, KachelId
        /// 12, GelbeSeiteTypId 0 and KatId "7" give "&amp;kid=12&amp;cid=7". Ids of zero or less
        /// are left out, and so is an empty KatId.
        /// </summary>
        public virtual string getUrlParameter()
        {
            if (_loaderData == null)
            {
                return "";
            }

            System.Text.StringBuilder sb = new StringBuilder();

            if (_loaderData.KachelId > 0)
            {
                sb.AppendFormat("&kid={0}",_loaderData.KachelId);
            }

            if(_loaderData.GelbeSeiteTypId>0)
            {
                sb.AppendFormat("&tid={0}",_loaderData.GelbeSeiteTypId);
            }

            if (!string.IsNullOrEmpty(_loaderData.KatId))
            {
                sb.AppendFormat("&cid={0}", _loaderData.KatId);
            }

            return sb.ToString();
        }

        /// <summary>
        /// After a load the Capiton text is returned even if it is empty; the base title is used
        /// only while no loader data is set.
        /// </summary>
        public override string getTrackingTitle()
        {
            if (_loaderData == null)
            {
                return base.getTrackingTitle();
            }
            return _loaderData.Capiton;
        }
        public override string getPageTitle()
        {
            if (_loaderData == null)
            {
                return base.getPageTitle();
            }

            return _loaderData.Capiton;
        }
        #endregion

        public itemBase source { get; set; }

        /// <summary>
        /// Returns as soon as the task has started; completion is reported through OnContentLoaded
        /// on the main thread, with loadSuccess showing whether loading threw.
        /// </summary>
        public void LoadListData(Gem2GoHttpConnection connection, ListLoadingData data, bool isReload = false)
        {
            _loaderData = data;

            // A non-empty Capiton shows the title header and hides the search row. Otherwise the
            // whole title/search header is hidden, which also skips the header height pinning
            // after loading.
            if (!string.IsNullOrEmpty(_loaderData.Capiton))
            {
                lblHeader.Text = _loaderData.Capiton;
                lblHeader.AltText = lblHeader.Text;

                gHeader.IsVisible = true;
                slSearch.IsVisible = false;
            }
            else
            {
                headerTitleSearch.IsVisible = false;
            }

            // A fresh list is made on each load, reloads included.
            pushSwitchesList = new List<PushSwitch>();

            // new Task(...).Start() runs the work on the thread pool, keeping the network load off
            // the UI thread.
            new Task(new Action(() =>
            {
                bool loaded = false;
                try
                {
                    // The menu item is requested before loadListData, so currentMenuItem is
                    // already available to the loading code and to EListImageTyp. The request
                    // carries KachelId and Funktion, or 0 and the default Gem2GoFunktion when the
                    // loader data is null.
                    if (OnRequestCurrentMenuItem != null)
                    {
                        currentMenuItem = OnRequestCurrentMenuItem(this, new DefaultImageRequestEventArgs { KachelId = _loaderData?.KachelId ?? 0, KachelFunktion = _loaderData?.Funktion ?? default(Gem2GoFunktion) });
                    }
                    loadListData(connection, _loaderData);
                    loaded = true;
                }
                catch (Exception exc)
                {
                    // Any failure, whether from the menu item request or from loading, is only
                    // logged and leaves loaded false; the main-thread step below still runs.
                    Logger.Log(exc.ToString());
                }

                // Visibility, sizes and events are marshalled to the UI thread because this code
                // runs on a pool thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (collectionvItems != null)
                    {
                        // The list shows when either the flat Items or GroupItems has entries; the
                        // empty-state grid shows only when the list is hidden and ShowEmptyLabel
                        // is set.
                        collectionvItems.IsVisible = Items.Count > 0 || GroupItems.Count > 0;
                        slNoEntries.IsVisible = !collectionvItems.IsVisible && ShowEmptyLabel;
                    }
                    else
                    {
                        lvItems.IsVisible = Items.Count > 0 || GroupItems.Count > 0;
                        slNoEntries.IsVisible = !lvItems.IsVisible && ShowEmptyLabel;
                    }

                    // On a first load with a visible header, its measured height becomes its
                    // minimum and gHeader's height request, fixing the header size. Reloads keep
                    // the earlier value.
                    if (headerTitleSearch.IsVisible && !isReload)
                    {
                        headerTitleSearch.MinimumHeightRequest = headerTitleSearch.Height;
                        gHeader.HeightRequest = headerTitleSearch.MinimumHeightRequest;
                    }

                    // The badge is refreshed after the list state is set and before listeners hear
                    // that the content loaded.
                    SetFilterBadge(false, true);

                    // The data passed on is the method argument, and connection is the one used
                    // for loading.
                    OnContentLoaded(new ContentLoadedEventArgs { loadSuccess = loaded, connection = connection, data = data });
                });
            })).Start();
        }

        /// <summary>
        /// Acts only when e is ItemTappedEventArgs; any other EventArgs does nothing. The tapped
        /// item becomes SourceItemData and the ids come from _loaderData, so LoadListData must have
        /// run first.
        /// </summary>
        protected virtual void DoSwitchContent(object sender, EventArgs e)
        {
            if (e is ItemTappedEventArgs)
            {
                // int.MinValue is the value sent when no hnrId is set; TryParse overwrites it,
                // with 0 on failure.
                int hnr = int.MinValue;
                if (!string.IsNullOrEmpty(hnrId))
                {
                    int.TryParse(hnrId, out hnr);
                }

                OnSwitchContent(sender, new LoadContentEventArgs()
                {
                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                    TargetFunktion = ItemTappedFunction(),
                    KachelPosition = _loaderData.KachelPosition,
                    KachelId = _loaderData.KachelId,
                    KachelGid = _loaderData.KachelGuid,
                    SourceItemData = (sql.itemBase)((ItemTappedEventArgs)e).Item,
                    HnrId = hnr,
                    ShowAdditionalFilter = _loaderData.ShowAdditionalFilter
                });
            }
        }

        protected virtual bool ListHasSubtitle()
        {
            return true;
        }

        /// <summary>
        /// GemeindeTemplate reads this each time it creates a row, so an override changes the
        /// layout of every row built afterwards.
        /// </summary>
        protected virtual eListImageTyp ListPicturesTyp()
        {
            return EListImageTyp;
        }

        FontAwesomeIconTextLabel imgFontBonusRechnung;
        FontAwesomeIconTextLabel imgFontBonusCoupon;

        /// <summary>
        /// Group headers show the group's Name on the theme's ColorWhite, with the same padding as
        /// item rows: half of ContentSpacingLeft on the left and 5 * reduzeFaktor above and below.
        /// ListView templates need cells, so the grid is wrapped in
        /// ListBoxHelper.ViewCellHeaderItem there and returned bare for the collection view.
        /// </summary>
        protected virtual DataTemplate getHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = getLayoutLabel(LabelLayout.LabelListItem);
                label.SetBinding(Label.TextProperty, "Name");
                label.SetBinding(Xamarin.Forms.Layout.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorWhite)));

                var grid = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    Padding = new Thickness(getLayoutWidth(LayoutWidth.ContentSpacingLeft) / 2, 5 * reduzeFaktor,
                        getLayoutWidth(LayoutWidth.ContentSpacingRight), 5 * reduzeFaktor),
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition()
                    },
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition()
                    }
                };
                grid.SetBinding(Xamarin.Forms.Layout.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorWhite)));
                var labelLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                labelLayout.SetBinding(Xamarin.Forms.Layout.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorWhite)));
                labelLayout.Children.Add(label);
                grid.Children.Add(labelLayout, 0, 0);

                if (collectionvItems != null)
                {
                    return grid;
                }

                return new ListBoxHelper.ViewCellHeaderItem() { View = grid };
            });
        }

        /// <summary>
        /// Adds a transparent spacer of GetBottomSpacerSize below the last row, matching the height
        /// given to slFooterFilter.
        /// </summary>
        protected virtual DataTemplate GetFooterTemplate()
        {
            return new DataTemplate(() =>
            {
                var footerPlaceholder = new StackLayout { BackgroundColor = Color.Transparent };
                footerPlaceholder.Spacing = 0;
                footerPlaceholder.MinimumHeightRequest = GetBottomSpacerSize();
                footerPlaceholder.HeightRequest = GetBottomSpacerSize();
                footerPlaceholder.VerticalOptions = LayoutOptions.FillAndExpand;
                footerPlaceholder.HorizontalOptions = LayoutOptions.FillAndExpand;

                return footerPlaceholder;
            });
        }

        protected virtual DataTemplate getDataTemplate()
        {
            return GetTemplate(true);
        }

        /// <summary>
        /// even selects the _even or _odd colour keys. getDataTemplate always passes true, and
        /// Tools.IsBonusWorld decides between the bonus and the Gemeinde row layout.
        /// </summary>
        protected virtual DataTemplate GetTemplate(bool even)
        {
            if (Tools.IsBonusWorld)
            {
                return BonusTemplate(even);
            }
            else
            {
                return GemeindeTemplate(even);
            }
        }

        /// <summary>
        /// Background images fill the frame and are cropped (AspectFill); content images are scaled
        /// to fit whole (AspectFit).
        /// </summary>
        Image getImageForItem(itemImageType type)
        {
            var image = new Image();
            LayoutSettings.setLayoutImage(image, LayoutImage.ListImage);
            image.Aspect = type == itemImageType.BackgroundImage ? Aspect.AspectFill : Aspect.AspectFit;
            return image;
        }

        Image getListItemEntryImage()
        {
            var image = new Image();
            LayoutSettings.setLayoutImage(image, LayoutImage.ListImage);
            return image;
        }

        Image getListItemEntrySquareImage()
        {
            var image = new Image();
            LayoutSettings.setLayoutImage(image, LayoutImage.ListImageWithCorners);
            return image;
        }

        // the list colours the municipality's config sends
        sql.gemeindeKonfig themeData { get { return Tools.instanceConfig ?? new sql.gemeindeKonfig(); } }

        /// <summary>
        /// The returned template runs its lambda for every row it creates. ListPicturesTyp,
        /// currentMenuItem and the theme colours are therefore read at row creation, not when the
        /// template object is made.
        /// </summary>
        private DataTemplate GemeindeTemplate(bool even)
        {
            return new DataTemplate(() =>
                {
                    // The tray colour becomes the row grid's initial background and the label
                    // container's background.
                    Color backgroundColorTray = even ? Tools.getColorFromHexCode(themeData.back_item_content_background_even) : Tools.getColorFromHexCode(themeData.back_item_content_background_odd);
                    Color backgroundColor = even ? Tools.getColorFromHexCode(themeData.back_item_background_even) : Tools.getColorFromHexCode(themeData.back_item_background_odd);

                    TextLabel itemLabelTop = getLayoutLabel(LabelLayout.LabelListItemTopRight);
                    // Visibility and text share one converter binding, so the label's visibility
                    // follows the same converted value as its text.
                    itemLabelTop.SetBinding(VisualElement.IsVisibleProperty, TitleWithdictionaryValueConverter.UseAltText(nameof(sql.itemBase.DictionaryValueText), "sql.itemBase.EntryDate"));
                    itemLabelTop.SetBinding(Label.TextProperty, TitleWithdictionaryValueConverter.UseAltText(nameof(sql.itemBase.DictionaryValueText), "sql.itemBase.EntryDate"));

                    TextLabel itemLabel = getLayoutLabel(LabelLayout.LabelListItem);
                    itemLabel.SetBinding(Label.TextProperty, "Name");
                    itemLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HideDataItemNameText", converter: new StringVisibility()));

                    #region Image

                    ContentView image1Cell = null;
                    FontAwesomeIconTextLabel fAIcon1 = null;
                    Image image = null;

                    var eImageType = ListPicturesTyp();

                    // Seven image types build the icon tile image1Cell. Every other type, None
                    // included, gets only an empty centred Image.
                    if (eImageType == eListImageTyp.BackgroundSmall ||
                        eImageType == eListImageTyp.Background ||
                        eImageType == eListImageTyp.BackgroundMicro ||
                        eImageType == eListImageTyp.Datum ||
                        eImageType == eListImageTyp.BonusContent ||
                        eImageType == eListImageTyp.List ||
                        eImageType == eListImageTyp.ListSquare
                    )
                    {
                        image1Cell = new ContentView
                        {
                            BackgroundColor = Color.Transparent,
                            HorizontalOptions = LayoutOptions.End,
                            VerticalOptions = LayoutOptions.Start
                        };

                        fAIcon1 = LayoutSettings.getFontAwesomeIconLabel();
                        fAIcon1.TextColor = Color.White;

                        var grid1 = new Grid
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.Start,
                            RowSpacing = 0,
                            ColumnSpacing = 0,
                            ColumnDefinitions = new ColumnDefinitionCollection
                            {
                                new ColumnDefinition
                                {
                                    // The star column takes all the width left over after the Auto
                                    // column, which sizes itself to fAIcon1.
                                    Width = new GridLength(10, GridUnitType.Star)
                                },
                                new ColumnDefinition
                                {
                                    Width = new GridLength(1, GridUnitType.Auto)
                                }
                            },
                            RowDefinitions = new RowDefinitionCollection
                            {
                                new RowDefinition
                                {
                                    // The top row is 2.2 times the item label's font size, for
                                    // example 22 for a font size of 10; it reserves room for the
                                    // icon beside the title.
                                    Height = new GridLength(itemLabel.CustomFontSize * 2.2, GridUnitType.Absolute)
                                },
                                new RowDefinition
                                {
                                    Height = new GridLength(1, GridUnitType.Auto)
                                }
                            }
                        };

                        // The tile background follows the item's CalculatedItemDataTyp through a
                        // colour converter.
                        grid1.SetBinding(BackgroundColorProperty, nameof(sql.bonusWalletItem.CalculatedItemDataTyp), converter: new SourceItemDataTypToValueSelectColorConverterImage());

                        grid1.Children.Add(new AbsoluteLayout { BackgroundColor = Color.Transparent }, 0, 0);
                        grid1.Children.Add(fAIcon1, 1, 0);

                        image1Cell.Content = grid1;

                        // The icon converter is built from the current menu item's FolderSource
                        // and Function, or 0 when there is none. One instance drives both the
                        // tile's visibility and fAIcon1's text.
                        var imageSelectList = new IconObjektCollection()
                        {
                            new IconObjekt
                            {
                                FolderSource = currentMenuItem?.FolderSource ?? 0,
                                gem2Go_FunktionCode = (Gem2GoFunktion)(currentMenuItem?.Function ?? 0)

                            }
                        };
                        var valueConverInstance = new ImageConverterWithIconSelect() { IconList = imageSelectList };

                        image1Cell.SetBinding(IsVisibleProperty, "Icon1Text", converter: valueConverInstance);
                        fAIcon1.SetBinding(sql.itemBase.Icon1TextProperty, "Icon1Text", converter: valueConverInstance);
                        fAIcon1.BackgroundColor = Tools.getColorFromHexCode(themeData.back_iconfont_counter_background);
                        fAIcon1.TextColor = Tools.getColorFromHexCode(themeData.fore_iconfont);

                        // The three background types get a cropping background image that ignores
                        // taps, so tapping still reaches the row.
                        if (eImageType == eListImageTyp.BackgroundSmall || eImageType == eListImageTyp.Background || eImageType == eListImageTyp.BackgroundMicro)
                        {
                            image = getImageForItem(itemImageType.BackgroundImage);

                            image.SetBinding(Image.SourceProperty, new Binding(nameof(itemBase.ImageSource), converter: imageSrcConverter, converterParameter: new object[] { itemImageType.BackgroundImage, null, true, null }));
                            image.InputTransparent = true;
                        }
                        else if (eImageType == eListImageTyp.Datum || eImageType == eListImageTyp.BonusContent)
                        {
                            image = getImageForItem(itemImageType.ContentImage);

                            image.SetBinding(Image.SourceProperty, new Binding(nameof(itemBase.ImageSource), converter: imageSrcConverter, converterParameter: new object[] { itemImageType.ContentImage, null, true, null }));
                            image.InputTransparent = true;

                            Grid gDatum = null;

                            if (eImageType == eListImageTyp.Datum)
                            {
                                TextLabel imgLabel = getLayoutLabel(LabelLayout.LabelListItemContentDatum);
                                imgLabel.SetBinding(Label.TextProperty, nameof(itemBase.ContentImageText), converter: valueConverInstance);
                                imgLabel.SetBinding(Label.TextColorProperty, nameof(sql.bonusWalletItem.CalculatedItemDataTyp), converter: new SourceItemDataTypToImageFontColorConverterImage());

                                // The Datum box splits the image height 85/15; for example, a
                                // height of 60 gives rows of 51 and 9.
                                image.WidthRequest = getLayoutWidth(LayoutWidth.ContentImageDatumWith);
                                image.HeightRequest = getLayoutHeight(LayoutHeight.ContentImageDatumHeight);

                                gDatum = new Grid
                                {
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    WidthRequest = image.WidthRequest,
                                    HeightRequest = image.HeightRequest,
                                    RowSpacing = 0,
                                    ColumnSpacing = 0,
                                    BackgroundColor = Color.Transparent,
                                    ColumnDefinitions = new ColumnDefinitionCollection
                                {
                                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)}
                                },
                                    RowDefinitions = new RowDefinitionCollection
                                {
                                    new RowDefinition{ Height = new GridLength(image.HeightRequest * 0.85, GridUnitType.Absolute)},
                                    new RowDefinition{ Height = new GridLength(image.HeightRequest - (image.HeightRequest * 0.85), GridUnitType.Absolute)}
                                }
                                };

                                imgLabel.BackgroundColor = Color.White;

                                var relativeLayoutDatum = new RelativeLayout { HeightRequest = image.HeightRequest, WidthRequest = image.WidthRequest };

                                // "00" shows until ImageMarkerValue binds. The text height is 35%
                                // of the image height (21 for 60), and the width is the image
                                // width / 1.3 (about 46.15 for 60). HeadTruncation keeps the end
                                // of long values.
                                var dayCount = new TextLabel
                                {
                                    Text = "00",
                                    TextColor = Color.White,
                                    TextWidth = image.WidthRequest,
                                    TextHeight = image.HeightRequest - image.HeightRequest * 0.65,
                                    FontSize = getLayoutWidth(LayoutWidth.ContentImageDatumFontSize),
                                    WidthRequest = image.WidthRequest / 1.3,
                                    LineBreakMode = LineBreakMode.HeadTruncation,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    BackgroundColor = Color.White
                                };

                                dayCount.SetBinding(Label.TextProperty, "ImageMarkerValue");
                                dayCount.SetBinding(VisualElement.IsVisibleProperty, "ImageMarkerValue", converter: new ImageMarkerValueToVisibilityConverter());

                                // One converter instance colours both the day count and the date
                                // label.
                                var calcItemDataTyp = new SourceItemDataTypToValueSelectColorConverterImage();

                                dayCount.SetBinding(BackgroundColorProperty, nameof(sql.bonusWalletItem.CalculatedItemDataTyp), converter: calcItemDataTyp);
                                imgLabel.SetBinding(BackgroundColorProperty, nameof(sql.bonusWalletItem.CalculatedItemDataTyp), converter: calcItemDataTyp);

                                var labelDateLayout = new StackLayout
                                {
                                    Padding = new Thickness(2, 0),
                                    Spacing = 0,
                                    Orientation = StackOrientation.Vertical,
                                    HeightRequest = image.HeightRequest,
                                    WidthRequest = image.WidthRequest
                                };

                                labelDateLayout.SetBinding(VisualElement.IsVisibleProperty, "ImageMarkerValue", converter: new ImageMarkerValueToVisibilityConverter());
                                labelDateLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                                labelDateLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                                labelDateLayout.Children.Add(dayCount);
                                labelDateLayout.Children.Add(imgLabel);

                                image.InputTransparent = true;
                                // The image sits at (0, 0) at full size. Because labelDateLayout's
                                // height request equals the image's, its y offset works out to 0
                                // and it covers the whole image.
                                relativeLayoutDatum.Children.Add(image, Constraint.Constant(0), Constraint.Constant(0), Constraint.Constant(image.WidthRequest), Constraint.Constant(image.HeightRequest));
                                relativeLayoutDatum.Children.Add(labelDateLayout, Constraint.Constant(0), Constraint.Constant(image.HeightRequest - labelDateLayout.HeightRequest), Constraint.Constant(image.WidthRequest), Constraint.Constant(image.HeightRequest));
                                gDatum.Children.Add(relativeLayoutDatum);
                            }
                            else if (eImageType == eListImageTyp.BonusContent)
                            {
                                image.WidthRequest = getLayoutWidth(LayoutWidth.ContentImageBonusContentWith);
                                image.HeightRequest = getLayoutHeight(LayoutHeight.ContentImageBonusContentHeight);
                            }

                            // These bonus icons start hidden. They are stored in fields, so each
                            // newly built row replaces them and the fields refer to the most
                            // recently built row.
                            imgFontBonusRechnung = LayoutSettings.getFontAwesomeIconLabel(FontAwesome.FAFileInvoice);
                            imgFontBonusRechnung.TextColor = Color.White;
                            imgFontBonusRechnung.IsVisible = false;

                            imgFontBonusCoupon = LayoutSettings.getFontAwesomeIconLabel(FontAwesome.FATags);
                            imgFontBonusCoupon.TextColor = Color.White;
                            imgFontBonusCoupon.IsVisible = false;

                            // Replaces grid1 as the tile content with a grid of the same geometry,
                            // which carries the bonus icons.
                            image1Cell.Content = new Grid
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                RowSpacing = 0,
                                ColumnSpacing = 0,
                                ColumnDefinitions = new ColumnDefinitionCollection
                            {
                                new ColumnDefinition{Width = new GridLength(10, GridUnitType.Star)},
                                new ColumnDefinition{Width = new GridLength(1, GridUnitType.Auto)}
                            },
                                RowDefinitions = new RowDefinitionCollection
                            {
                                new RowDefinition{Height = new GridLength(itemLabel.CustomFontSize*2.2, GridUnitType.Absolute)},
                                new RowDefinition{Height = new GridLength(1, GridUnitType.Auto)}
                            }
                            };
                            ((Grid)image1Cell.Content).SetBinding(BackgroundColorProperty, nameof(sql.bonusWalletItem.CalculatedItemDataTyp), converter: new SourceItemDataTypToValueSelectColorConverterImage());

                            if (gDatum == null)
                            {
                                // A label taller than 30 pushes the icons down. For example, a
                                // height of 40 gives a top margin of 5 + 88 - 30 = 63; otherwise
                                // the margin is 5 on every side.
                                imgFontBonusRechnung.Margin = itemLabel.HeightRequest > 30 ? new Thickness(5, 5 + (itemLabel.HeightRequest * 2.2) - 30, 5, 5) : new Thickness(5, 5, 5, 5);
                                imgFontBonusCoupon.Margin = imgFontBonusRechnung.Margin;

                                ((Grid)image1Cell.Content).Children.Add(image, 0, 1);
                                ((Grid)image1Cell.Content).Children.Add(new AbsoluteLayout { BackgroundColor = Color.Transparent }, 0, 0);
                                ((Grid)image1Cell.Content).Children.Add(imgFontBonusRechnung, 1, 0);
                                ((Grid)image1Cell.Content).Children.Add(imgFontBonusCoupon, 1, 0);
                                ((Grid)image1Cell.Content).Children.Add(fAIcon1, 1, 0);
                            }
                            else
                            {
                                ((Grid)image1Cell.Content).Children.Add(new AbsoluteLayout { BackgroundColor = Color.Transparent }, 0, 1);
                                ((Grid)image1Cell.Content).Children.Add(imgFontBonusRechnung, 1, 0);
                                ((Grid)image1Cell.Content).Children.Add(imgFontBonusCoupon, 1, 0);

                                ((Grid)image1Cell.Content).Children.Add(gDatum, 0, 1);
                                ((Grid)image1Cell.Content).Children.Add(fAIcon1, 1, 0);
                            }
                        }
                        else if (eImageType == eListImageTyp.List)
                        {
                            // List rows use the plain list image with a "smallImage" parameter;
                            // the third array element is true here and false for ListSquare.
                            image = getListItemEntryImage();

                            image.SetBinding(Image.SourceProperty, new Binding(nameof(itemBase.ImageSource), BindingMode.Default, imageSrcConverter, new object[] { itemImageType.ContentImage, null, true, "smallImage" }));
                        }
                        else
                        {
                            image = getListItemEntrySquareImage();

                            image.SetBinding(Image.SourceProperty, new Binding(nameof(itemBase.ImageSource), BindingMode.Default, imageSrcConverter, new object[] { itemImageType.ContentImage, null, false, "smallImage" }));
                        }
                    }
                    else
                    {
                        // Placeholder image so that the row structure is the same for types
                        // without a tile.
                        image = new Image { BackgroundColor = Color.Transparent, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
                    }
                    #endregion

                    Grid itemLayout = new Grid
                    {
                        BackgroundColor = backgroundColorTray
                    };
                    // Once bound, Selectioned switches the row between the highlight and the
                    // normal background colour, replacing the tray colour set above.
                    itemLayout.SetBinding(Xamarin.Forms.Layout.BackgroundColorProperty, new Binding(nameof(itemBase.Selectioned), converter: new BooleanValueConverter
                    {
                        ReturnWhenTrue = ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.MapSearchFilterHighlightBackgroundColor)),
                        ReturnWhenFalse = ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.MapSearchFilterBackgroundColor))
                    }));

                    itemLayout.Children.Add(itemLabelTop);
                    itemLayout.Children.Add(itemLabel);
                    // Only the image types above build the tile.
                    if (image1Cell != null)
                    {
                        itemLayout.Children.Add(image1Cell);
                    }
                    itemLayout.Children.Add(image);

                    itemLayout.ColumnSpacing = 0;
                    itemLayout.RowSpacing = 0;
                    itemLayout.Padding = new Thickness(getLayoutWidth(LayoutWidth.ContentSpacingLeft) / 2, 5 * reduzeFaktor, getLayoutWidth(LayoutWidth.ContentSpacingRight), 5 * reduzeFaktor);

                    itemLayout.ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                };

                    itemLayout.RowDefinitions = new RowDefinitionCollection();

                    // The extra top row exists only when the top label was visible at build time;
                    // its height is that label's HeightRequest.
                    if (itemLabelTop.IsVisible)
                    {
                        itemLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(itemLabelTop.HeightRequest, GridUnitType.Absolute) });
                    }
                    itemLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                    StackLayout itemLabelContainer = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Spacing = 0,
                        BackgroundColor = backgroundColorTray
                    };

                    if (itemLabelTop.IsVisible)
                    {
                        itemLabelContainer.Children.Add(itemLabelTop);
                        Grid.SetRow(itemLabelTop, 0);
                    }

                    itemLabelContainer.Children.Add(itemLabel);
                    Grid.SetRow(itemLabel, itemLabelTop.IsVisible ? 1 : 0);

                    // The label container goes into the last row: row 1 when a top row was added,
                    // row 0 otherwise.
                    itemLayout.Children.Add(itemLabelContainer, 0, itemLayout.RowDefinitions.Count - 1);

                    // The collection view takes the grid directly, while the list view needs a
                    // ViewCell whose Tapped handler feeds DoSwitchContent.
                    if (collectionvItems != null)
                    {
                        return itemLayout;
                    }
                    else
                    {
                        ViewCell vCell = new ViewCell { View = itemLayout };
                        vCell.Tapped += new EventHandler(DoSwitchContent);
                        return vCell;
                    }
                });
        }
    }
}
