/*
 * Builds the detail page for a gelbeseiteItem entry and, for Vereine, adds an interest filter that
 * narrows the news carousel and the event list on that page. loadDetailData fetches the entry and
 * its calendar, news and event lists, waiting synchronously on each request. It turns at most five
 * news items and five events into view models, then posts all page building to the main thread,
 * where action bar items, content blocks and separator lines are added in a fixed order. The
 * filter selection is saved per entry as a semicolon-joined id string, restored into the combo box
 * on load, and reapplied by a local handler that rebuilds the carousel and event list and shows or
 * hides the More buttons. Two DataTemplate builders supply the list rows and carousel cards, and
 * DoSwitchContent turns taps from both into content switches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using FFImageLoading.Transformations;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Xamarin.Forms.PancakeView;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.Shimmer;
using Xamarin.Forms;
using XF.Material.Forms.Resources;
using static gem2go.data.Gem2GoHttpConnection;
using static gem2go.data.sql.pushSettings;
namespace Gem2Go.views
{
    public class gelbeseiteDetailView : MasterDetailView
    {
        #region properties
        /// <summary>
        /// News carousel, created only when a Verein has news. The filter handler refills it and
        /// only works on it while it is non-null.
        /// </summary>
        private CarouselView carousel;
        /// <summary>
        /// Absolute layout wrapping the carousel so it fills the space the header stack leaves.
        /// </summary>
        private TorreviaAbsolutelayout alCarousel;
        /// <summary>
        /// One-row grid holding the highlight header and carousel. The filter handler hides it when
        /// no news match, and the Verein section only adds it when it has children.
        /// </summary>
        private Grid gridCarousel;
        /// <summary>
        /// Converter for the small list images in getKalenderItemTemplate, sized once in the
        /// constructor to the ListImage layout width and height.
        /// </summary>
        private ImageSourceValueConverter imageSrcConverter;
        /// <summary>
        /// Entry shown on the page. It is created in the constructor and filled by loadFromJson
        /// from the single detail result, and every section and action reads from it.
        /// </summary>
        private gelbeseiteItem itemData { get; set; }
        /// <summary>
        /// Interest filter combo. It is built on the main thread only when filterList has entries,
        /// and it is read by the selection handler.
        /// </summary>
        private FilterCombo comboInteressenFilter;
        /// <summary>
        /// Verein interests fetched from the server, kept only where gsonr equals the requested
        /// detail onr. Null when the request returned nothing.
        /// </summary>
        private List<jsonInteressenItem> pushListInteressenVereine;
        /// <summary>
        /// Combo entries built from the interests, with no two entries sharing the same Value.
        /// </summary>
        private List<ListBoxHelper.ListBoxEntry> filterList;
        /// <summary>
        /// Event list view assigned only in the event block of loadDetailData. The calendar block
        /// declares its own local of the same name, so the filter handler only ever resizes and
        /// refills the event list.
        /// </summary>
        private TorreviaListView VAListView;

        /// <summary>
        /// Selected interest ids. An id of 0 lets items without any interests through the filter.
        /// The handler saves this list, joined with ';', as the entry's Filter push setting.
        /// </summary>
        private List<int> selFilterValObj;
        /// <summary>
        /// Positions handed to the combo's SelectedIndices to restore a saved or derived selection
        /// on load.
        /// </summary>
        private List<int> selectedIndices;

        /// <summary>
        /// Holder of the news More button. It stays null until the Verein section builds it, so the
        /// handler checks it before toggling.
        /// </summary>
        StackLayout slMehrNews;
        /// <summary>
        /// Set once the filter handler has run over the news. From then on the More button's
        /// visibility comes from the filtered count, not the full list.
        /// </summary>
        private Boolean newsAreFiltered;
        /// <summary>
        /// Holder of the events More button. It is null until built, so it is checked like
        /// slMehrNews.
        /// </summary>
        StackLayout slMehrVA;
        /// <summary>
        /// Events counterpart of newsAreFiltered, read when slMehrVA's visibility is first set.
        /// </summary>
        private Boolean vaAreFiltered;
        #endregion properties

        #region Events
        /// <summary>
        /// Creates an empty entry so getOnMapClickData and the loaders never see a null itemData
        /// before loading finishes.
        /// </summary>
        public gelbeseiteDetailView()
        {
            itemData = new gelbeseiteItem();
            // Fixes the list image size from the layout settings once, so every calendar and event
            // row requests images at the same size.
            imageSrcConverter = new ImageSourceValueConverter
            {
                PreferedWidth = (int)LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImage),
                PreferedHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListImage)
            };
        }

        /// <summary>
        /// Always reports the detail page as shareable.
        /// </summary>
        public override Boolean CanShare()
        {
            return true;
        }

        /// <summary>
        /// Turns the entry's coordinates, title, photo and map icon into a one-pin map model. It
        /// returns null only when itemData is null.
        /// </summary>
        public override mapViewData getOnMapClickData()
        {
            if (itemData == null)
            {
                return null;
            }
            mapViewData md = new mapViewData
            {
                Pins = new List<mapViewDataPin>()
            };
            md.Pins.Add(new mapViewDataPin()
            {
                Latitude = itemData.Latitude,
                Longitude = itemData.Longitude,
                PinTitle = itemData.Title,
                PinFoto = itemData.Foto,
                PinIcon = itemData.MapIcon,
                PinIconDesc = itemData.MapIconDesc
            });
            return md;
        }
        #endregion Events

        #region Methods
        /// <summary>
        /// Loads the entry and all related lists, then builds the page. The HTTP work runs first
        /// and waits on each result. All view tree changes that add containers or action bar items
        /// are posted to the main thread at the end. Nothing is built unless the detail request
        /// returns exactly one item.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // Requests the detail list for the caller's function, passing detailonr and onrgnr as
            // query pairs. .Result waits for the request before going on.
            var json = connection.getDataList<jsonGelbeSeiteListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;

            // A null result, an empty list or more than one match leaves the page unbuilt. No
            // exception is raised.
            if (json != null && json.Count == 1)
            {
                // Raw and converted list holders are declared here because the filter handler and
                // the main-thread block below both capture them.
                List<jsonKalenderListItem> KalenderList = null;
                List<kalenderItem> sqlKalenderList = new List<kalenderItem>();
                List<jsonVeranstaltungListItem> VeranstaltungList = null;
                List<veranstaltungItem> sqlVeranstaltungList = new List<veranstaltungItem>();
                List<jsonNewsListItem> NewsList = null;
                List<newsItem> sqlNewsList = new List<newsItem>();
                // Fills itemData from the single result. Every later request uses the onrAsInt and
                // onrGnrAsInt values this produces.
                itemData.loadFromJson(connection.Gnr, false, json[0]);

                // Both section layouts exist even when empty, so later code can test
                // Children.Count to decide whether to add them.
                StackLayout slKalender = new StackLayout();
                StackLayout slVeranstaltungen = new StackLayout();
                // The calendar is only fetched when the detail JSON sets showkalendar. It is keyed
                // by the entry's own onr and onrgnr.
                if (json[0].showkalendar == true)
                {
                    KalenderList = connection.getDataList<jsonKalenderListItem>(Gem2GoFunktion.Kalender.ToString(), new KeyValuePair<string, string>("detailonr", itemData.onrAsInt.ToString()), new KeyValuePair<string, string>("onrgnr", itemData.onrGnrAsInt.ToString())).Result;
                    if (KalenderList != null && KalenderList.Count != 0)
                    {
                        Label lblKalenderHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lblKalenderHeader.Text = AppResourceTexts.lblKalenderTermine;
                        sqlKalenderList = new List<kalenderItem>();
                        // Converts every calendar item. Unlike news and events, the calendar list
                        // is not cut to five.
                        for (int i = 0; i < KalenderList.Count; i++)
                        {
                            kalenderItem item = new kalenderItem();
                            item.loadFromJson(connection.Gnr, true, KalenderList[i]);
                            if (item != null)
                            {
                                sqlKalenderList.Add(item);
                            }
                        }
                        // Local list view for the calendar only. It does not touch the VAListView
                        // field.
                        TorreviaListView VAListView = new TorreviaListView();

                        // The image column is reserved only if at least one entry has a non-empty
                        // foto. Otherwise rows get a zero-width left column.
                        Boolean hasImages = sqlKalenderList.Any(x => !String.IsNullOrEmpty(x.foto));

                        AlternateColorDataTemplateSelector TempSelector = new AlternateColorDataTemplateSelector();
                        // hasDateView is false for the calendar, so rows show an image or nothing
                        // on the left, never the day/month block.
                        TempSelector.EvenTemplate = getKalenderItemTemplate(hasImages, false, true);
                        TempSelector.OddTemplate = getKalenderItemTemplate(hasImages, false, false);
                        VAListView.ItemTemplate = TempSelector;
                        VAListView.ItemsSource = new ObservableCollection<itemBase>(sqlKalenderList);
                        // Height fits every row with no inner scrolling: ten times reduzeFaktor
                        // plus one ListItem height per entry. With reduzeFaktor 1, ListItem height
                        // 60 and 3 entries this is 10 + 180 = 190.
                        VAListView.HeightRequest = (LayoutSettings.reduzeFaktor * 10) + (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) * sqlKalenderList.Count);
                        // Tapping a calendar row opens its KalenderDetail through DoSwitchContent,
                        // which takes the tapped item as the source.
                        VAListView.ItemTapped += (s, e) => DoSwitchContent(s, e, Gem2GoFunktion.KalenderDetail);
                        VAListView.RowHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem);
                        // The list background is picked from the entry count's parity: 4 entries
                        // give ColorBackgroundOdd, 5 give ColorBackgroundEven.
                        VAListView.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(sqlKalenderList.Count % 2 == 0 ? "ColorBackgroundOdd" : "ColorBackgroundEven"));

                        slKalender.Children.Add(lblKalenderHeader);
                        slKalender.Children.Add(VAListView);
                    }
                }

                #region filter
                // Filter state is reset on every load, so a previous entry's selection never
                // carries over.
                List<pushTags> pushList = null;
                List<string> ListVereinInteressen = new List<string>();
                selFilterValObj = new List<int>();
                selectedIndices = new List<int>();
                String Favorites = null;

                if (itemData.IsVerein)
                {
                    try
                    {
                        // Reads the saved filter for this Gnr and onr. null means nothing has been
                        // saved yet, while a saved empty string still counts as saved.
                        Favorites = SqlDatabase.getPushSetting<string>(connection.Gnr, itemData.onr, PushSettingType.Filter, null);

                        if (Favorites == null)
                        {
                            // With no saved filter, the starting selection comes from the
                            // community's push subscriptions.
                            pushList = SqlDatabase.gemeindePushList(Tools.instanceConfig.Gnr);
                            if (pushList != null && pushList.Any())
                            {
                                // Keeps subscriptions for this Verein that have an empty HnrId and
                                // takes their TypoOnr values as interest ids.
                                ListVereinInteressen = pushList.Where(w => w.Onr == itemData.onrAsInt && String.IsNullOrEmpty(w.HnrId)).Select(s => s.TypoOnr).ToList();
                                if (ListVereinInteressen != null && ListVereinInteressen.Any())
                                {
                                    // int.Parse throws on a non-numeric TypoOnr. The exception
                                    // goes to the catch below, which swallows it, so the selection
                                    // stays empty and no note is shown.
                                    selFilterValObj = ListVereinInteressen.Select(s => int.Parse(s)).ToList();
                                    // The note dialog is posted to the main thread, which tells
                                    // the user the filter was preset from their subscriptions.
                                    Device.BeginInvokeOnMainThread(() => App.GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, AppResourceTexts.lblHinweisGsVereinFilter, App.MessageBoxButtons.Ok, null));

                                }
                            }
                        }
                        else
                        {
                            // Parses the saved "id;id;…" string, skipping parts that are not
                            // integers. "3;7;x" gives [3, 7], and an empty string gives an empty
                            // selection.
                            var FavoritesList = Favorites.Split(';');
                            foreach (var s in FavoritesList)
                            {
                                int outVal = 0;
                                if (int.TryParse(s, out outVal))
                                {
                                    selFilterValObj.Add(outVal);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }

                }

                if (itemData.IsVerein)
                {
                    // Fetches the Verein interest list with no parameters, then keeps only the
                    // interests belonging to this entry.
                    pushListInteressenVereine = connection.getDataList<jsonInteressenItem>("interessenlistvereine", null).Result;
                    pushListInteressenVereine = pushListInteressenVereine != null ? pushListInteressenVereine.Where(f => f.gsonr == data.DetailOnr).ToList() : null;

                    filterList = new List<ListBoxHelper.ListBoxEntry>();

                    int count = 0;
                    if (pushListInteressenVereine != null && pushListInteressenVereine.Any())
                    {
                        foreach (jsonInteressenItem interesseVerein in pushListInteressenVereine)
                        {
                            ListBoxHelper.ListBoxEntry entry = new ListBoxHelper.ListBoxEntry { Text = interesseVerein.bez, Value = interesseVerein.onrAsInt };
                            // Interests are deduplicated by Value, so the combo lists each
                            // interest id once.
                            if (!filterList.Any(a => a.Value.Equals(interesseVerein.onrAsInt)))
                            {
                                filterList.Add(entry);
                            }
                            // Records the position of each interest whose id is in the current
                            // selection. count advances for every fetched interest, duplicates
                            // included.
                            if (selFilterValObj != null && selFilterValObj.Any(a => a == (int)entry.Value))
                            {
                                selectedIndices.Add(count);
                            }
                            count++;
                        }
                    }
                    // News are only fetched for Vereine. isVerein is sent as "True" or "False"
                    // from Boolean.ToString.
                    NewsList = connection.getDataList<jsonNewsListItem>(Gem2GoHttpConnection.Gem2GoFunktion.NewsListe.ToString(), new KeyValuePair<string, string>("detailonr", itemData.onrAsInt.ToString()),
                                                                        new KeyValuePair<string, string>("onrgnr", itemData.onrGnrAsInt.ToString()),
                                                                        new KeyValuePair<string, string>("isVerein", itemData.IsVerein.ToString())).Result;

                    var highlightList = new List<jsonNewsListItem>();
                    if (NewsList != null && NewsList.Count != 0)
                    {
                        // Works on a copy so NewsList keeps the full server list, which the filter
                        // handler filters again later.
                        highlightList = NewsList.ToList();
                    }
                    if (highlightList != null && highlightList.Count != 0)
                    {
                        Label lblHighlightHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lblHighlightHeader.Text = AppResourceTexts.lblNews;

                        sqlNewsList = new List<newsItem>();
                        // The carousel shows at most five news items. The More button covers the
                        // rest.
                        foreach (jsonNewsListItem item in highlightList.Take(5))
                        {
                            newsItem newsItem = new newsItem();
                            newsItem.loadFromJson(connection.Gnr, true, item);
                            if (newsItem != null)
                            {
                                sqlNewsList.Add(newsItem);
                            }
                        }

                        // The carousel height is the container height minus three top/bottom bar
                        // heights and 60. With a container of 800 and a bar of 50 this is 800 −
                        // 150 − 60 = 590.
                        double carouselHeight = LayoutSettings.appContainerHeight - LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) * 3 - 60;

                        // A bottom safe-area inset reduces the height further. For example, 590 −
                        // 34 = 556.
                        if (Device.RuntimePlatform == "iOS" && Tools.safeArea.Bottom > 0)
                        {
                            carouselHeight -= Tools.safeArea.Bottom;
                        }
                        else if (Tools.safeArea.Bottom > 0)
                        {
                            carouselHeight -= Tools.safeArea.Bottom;
                        }

                        // Card images ask for the full container width and a third of the carousel
                        // height: 0.33 × 556 = 183.48, cast to 183.
                        ImageSourceValueConverter isvc = new ImageSourceValueConverter
                        {
                            PreferedWidth = (int)LayoutSettings.appContainerWidth,
                            PreferedHeight = (int)(carouselHeight * 0.33),
                            UseCentering = false

                        };

                        alCarousel = new TorreviaAbsolutelayout();
                        // Proportional size flags let the carousel wrapper fill its parent in both
                        // directions.
                        AbsoluteLayout.SetLayoutBounds(alCarousel, new Rectangle(0, 0, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(alCarousel, AbsoluteLayoutFlags.SizeProportional);

                        // A peek inset of twice the left content spacing shows parts of the
                        // neighbouring cards. Mandatory centre snapping lands each swipe on one
                        // card.
                        carousel = new CarouselView
                        {
                            PeekAreaInsets = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) * 2,
                            Position = 0,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
                            {
                                ItemSpacing = 0,
                                SnapPointsAlignment = SnapPointsAlignment.Center,
                                SnapPointsType = SnapPointsType.Mandatory
                            }
                        };

                        // The carousel itself is kept out of the accessibility tree. Each card
                        // template exposes itself instead.
                        AutomationProperties.SetIsInAccessibleTree(carousel, false);

                        carousel.ItemTemplate = getHighLightTemplate(isvc);
                        carousel.BindingContext = new highlightItem();
                        // The carousel is bound to the list itself. The filter handler replaces
                        // ItemsSource rather than changing this list.
                        carousel.ItemsSource = sqlNewsList;

                        alCarousel.Children.Add(carousel);

                        StackLayout slHighLightHeader = new StackLayout();
                        slHighLightHeader.HorizontalOptions = LayoutOptions.CenterAndExpand;
                        slHighLightHeader.VerticalOptions = LayoutOptions.CenterAndExpand;
                        slHighLightHeader.Padding = new Thickness(5 * LayoutSettings.reduzeFaktor, 0, 5 * LayoutSettings.reduzeFaktor, 5 * LayoutSettings.reduzeFaktor);
                        TextLabel lbl = new TextLabel();
                        lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);

                        lbl.VerticalTextAlignment = TextAlignment.Center;
                        lbl.Text = AppResourceTexts.lblHighlightHeader;
                        // Caps the header font at 2.5% of the container height, so a container 800
                        // tall allows at most 20.
                        if (lbl.CustomFontSize > (LayoutSettings.appContainerHeight * 0.025))
                        {
                            lbl.CustomFontSize = LayoutSettings.appContainerHeight * 0.025;
                        }
                        slHighLightHeader.Children.Add(lbl);

                        TorreviaStacklayout stack = new TorreviaStacklayout
                        {
                            Spacing = 0,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                        };
                        stack.Children.Add(slHighLightHeader);
                        stack.Children.Add(alCarousel);
                        gridCarousel = new Grid() { ColumnSpacing = 0 };
                        gridCarousel.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                        // The grid row is fixed to the same 33% of carousel height used for the
                        // card images, so cards and row line up.
                        gridCarousel.RowDefinitions.Add(new RowDefinition { Height = (int)(carouselHeight * 0.33) });
                        gridCarousel.Children.Add(stack, 0, 0);
                    }
                }
                #endregion filter

                // Events are fetched when the detail enables them and always for Vereine. Both the
                // Verein section and the non-Verein section read the result.
                if (json[0].showva == true || itemData.IsVerein)
                {
                    VeranstaltungList = connection.getDataList<jsonVeranstaltungListItem>(Gem2GoHttpConnection.Gem2GoFunktion.Veranstaltung.ToString(), new KeyValuePair<string, string>("detailonr", itemData.onrAsInt.ToString()),
                                                                                        new KeyValuePair<string, string>("onrgnr", itemData.onrGnrAsInt.ToString()),
                                                                                        new KeyValuePair<string, string>("isVerein", itemData.IsVerein.ToString())).Result;

                    // Copies the list so VeranstaltungList keeps the full result for the filter
                    // handler. A null result becomes an empty list.
                    List<jsonVeranstaltungListItem> vaList = VeranstaltungList != null ? VeranstaltungList.ToList() : new List<jsonVeranstaltungListItem>();

                    if (vaList.Count != 0)
                    {
                        Label lblMapHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lblMapHeader.Text = AppResourceTexts.lblVeranstaltungsTermine;
                        sqlVeranstaltungList = new List<veranstaltungItem>();
                        // At most five events are listed, and more are reached through the More
                        // button.
                        foreach (jsonVeranstaltungListItem item in vaList.Take(5))
                        {
                            veranstaltungItem vaItem = new veranstaltungItem();
                            vaItem.loadFromJson(connection.Gnr, true, item);
                            if (vaItem != null)
                            {
                                sqlVeranstaltungList.Add(vaItem);
                            }
                        }
                        VAListView = new TorreviaListView();

                        // The image check here reads Foto, not the calendar's foto field.
                        Boolean hasImages = sqlVeranstaltungList.Any(x => !String.IsNullOrEmpty(x.Foto));

                        AlternateColorDataTemplateSelector TempSelector = new AlternateColorDataTemplateSelector();
                        // For Vereine the rows show the day/month block on the left instead of an
                        // image.
                        TempSelector.EvenTemplate = getKalenderItemTemplate(hasImages, itemData.IsVerein, true);
                        TempSelector.OddTemplate = getKalenderItemTemplate(hasImages, itemData.IsVerein, false);
                        VAListView.ItemTemplate = TempSelector;
                        VAListView.ItemsSource = new ObservableCollection<itemBase>(sqlVeranstaltungList);
                        // Same height rule as the calendar list: ten times reduzeFaktor plus one
                        // ListItem height per shown event.
                        VAListView.HeightRequest = (LayoutSettings.reduzeFaktor * 10) + (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) * sqlVeranstaltungList.Count);
                        // Tapping an event row opens its VeranstaltungDetails view.
                        VAListView.ItemTapped += (s, e) => DoSwitchContent(s, e, Gem2GoFunktion.VeranstaltungDetails);
                        VAListView.RowHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem);
                        VAListView.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(sqlVeranstaltungList.Count % 2 == 0 ? "ColorBackgroundOdd" : "ColorBackgroundEven"));

                        slVeranstaltungen.Children.Add(lblMapHeader);
                        slVeranstaltungen.Children.Add(VAListView);
                    }
                }

                #region ComboBox_Filter

                // Button visibility from the last filter run, used when the buttons are built
                // after the filter has already run.
                Boolean newsMehrVisible = false;
                // Both flags are captured by the handler and the main-thread block, so the result
                // of a filter run before the buttons exist is not lost.
                Boolean vaMehrVisible = false;

                // Applies the combo's selection to news and events. It saves the selection,
                // filters the full server lists, rebuilds at most five items each, and sets the
                // More button and section visibility from the filtered counts.
                void ComboInteressenFilter_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
                {

                    // The combo's SelectedItems become the new selection. A null selection lets
                    // every item through the filters below.
                    selFilterValObj = comboInteressenFilter.SelectedItems;

                    // Saves the selection as ids joined with ';', or as an empty string when null.
                    // The next load reads this string back in place of the subscription defaults.
                    SqlDatabase.setPushSetting<string>(connection.Gnr, itemData.onr, PushSettingType.Filter, selFilterValObj != null ? String.Join(";", selFilterValObj) : "");

                    List<jsonNewsListItem> newsList = new List<jsonNewsListItem>();
                    // The news are only refiltered when the carousel was built, which needs a
                    // Verein with news.
                    if (NewsList != null && NewsList.Count != 0 && carousel != null && gridCarousel != null)
                    {
                        // An item passes if there is no selection, if 0 is selected and the item
                        // has no interests, or if one of its interests is selected. With a
                        // selection of [0, 7], items with none, [7] or [3, 7] pass, and an item
                        // with [3] does not. An empty selection passes nothing.
                        newsList = NewsList.Where(w => selFilterValObj == null ||
                                                       (selFilterValObj.Any(t => t == 0) && !(w.interessen != null && w.interessen.Any())) ||
                                                       (w.interessen != null && w.interessen.Any(i => selFilterValObj.Any(filter => filter == i)))).ToList();
                        sqlNewsList = new List<newsItem>();
                        // Clears the carousel and resets it to the first card before the possibly
                        // shorter list is assigned.
                        carousel.ItemsSource = new List<newsItem>();
                        carousel.Position = 0;
                        // Hides the whole carousel grid when no news match.
                        gridCarousel.IsVisible = (newsList != null && newsList.Count != 0);
                        if (slMehrNews != null)
                        {
                            // The More button is only shown when more than five news match, since
                            // five are shown directly.
                            slMehrNews.IsVisible = (newsList != null && newsList.Count > 5);
                        }
                        newsAreFiltered = true;
                        newsMehrVisible = (newsList != null && newsList.Count > 5);
                        if (newsList != null && newsList.Count != 0)
                        {
                            foreach (jsonNewsListItem item in newsList.Take(5))
                            {
                                newsItem newsItem = new newsItem();
                                newsItem.loadFromJson(connection.Gnr, true, item);
                                if (newsItem != null)
                                {
                                    sqlNewsList.Add(newsItem);
                                }
                            }
                            carousel.ItemsSource = sqlNewsList;
                        }
                    }

                    List<jsonVeranstaltungListItem> vaList = new List<jsonVeranstaltungListItem>();
                    if (itemData.IsVerein && VeranstaltungList != null && VeranstaltungList.Count != 0 && VAListView != null)
                    {
                        // Same predicate as for the news, applied to the full event list.
                        // Non-Verein events are never refiltered because of the IsVerein check.
                        vaList = VeranstaltungList.Where(w => selFilterValObj == null ||
                                                       (selFilterValObj.Any(t => t == 0) && !(w.interessen != null && w.interessen.Any())) ||
                                                       (w.interessen != null && w.interessen.Any(i => selFilterValObj.Any(filter => filter == i)))).ToList();
                        sqlVeranstaltungList = new List<veranstaltungItem>();
                        // Hides the events section entirely when nothing matches.
                        slVeranstaltungen.IsVisible = (vaList != null && vaList.Count != 0);
                        if (slMehrVA != null)
                        {
                            slMehrVA.IsVisible = (vaList != null && vaList.Count > 5);
                        }
                        vaAreFiltered = true;
                        vaMehrVisible = (vaList != null && vaList.Count > 5);
                        if (vaList != null && vaList.Count != 0)
                        {
                            foreach (jsonVeranstaltungListItem item in vaList.Take(5))
                            {
                                veranstaltungItem vaItem = new veranstaltungItem();
                                vaItem.loadFromJson(connection.Gnr, true, item);
                                if (vaItem != null)
                                {
                                    sqlVeranstaltungList.Add(vaItem);
                                }
                            }

                        }
                        // Rebinds the list with a new collection and recomputes its height for the
                        // filtered count. Two matching events give ten times reduzeFaktor plus two
                        // ListItem heights.
                        VAListView.ItemsSource = new ObservableCollection<itemBase>(sqlVeranstaltungList);
                        VAListView.HeightRequest = (LayoutSettings.reduzeFaktor * 10) + (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) * sqlVeranstaltungList.Count);
                    }
                }

                #endregion

                // From here all page construction runs on the main thread. It reads state prepared
                // above and captured by the closure.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Boolean hasContent = false;
                    if (filterList != null && filterList.Count > 0)
                    {
                        // The filter combo and its action bar item only exist when the Verein has
                        // at least one interest.
                        comboInteressenFilter = new FilterCombo(AppResourceTexts.lblInteresse, false, true, AppResourceTexts.lblKeineAuswahl, null, true);

                        comboInteressenFilter.ComboBoxSource = filterList;
                        addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, new List<View> { comboInteressenFilter }, FontAwesome.FAFilter, false);

                        // The handler is attached before the saved selection is restored, so any
                        // SelectionChanged raised by the restore goes through the same filtering.
                        comboInteressenFilter.SelectionChanged += ComboInteressenFilter_SelectionChanged;

                        if (selectedIndices != null && selectedIndices.Any())
                        {
                            comboInteressenFilter.SelectedIndices = selectedIndices;
                        }
                    }

                    // A rating action is offered when the page was opened from a poiItem with a
                    // ratings list.
                    if (_loaderData.SourceItem != null && _loaderData.SourceItem is poiItem)
                    {
                        poiItem vw = (poiItem)_loaderData.SourceItem;
                        if (vw.ratings != null)
                        {
                            // When ratings exist, the label is prefixed with the rating value and
                            // '|', as in "<RatingValue>|<lblBewerten>".
                            addActionBarItem(ActionType.Review, vw, (vw.ratings.Count > 0 ? vw.RatingValue + "|" : "") + AppResourceTexts.lblBewerten);
                        }
                    }

                    // Adds a file action with the entry's file URL, size, name and extension when
                    // a file is set.
                    if (!String.IsNullOrEmpty(itemData.Datei))
                    {
                        addActionBarItem(ActionType.File, new FileData
                        {
                            FileUrl = itemData.Datei,
                            FileSize = itemData.DateiSize,
                            FileBez = itemData.DateiBez,
                            FileExtension = itemData.DateiExtension
                        }, AppResourceTexts.lblFile);
                    }

                    // The call action uses the first non-empty number from AdrTel1, AdrTel2,
                    // KonTel1, KonTel2 and VorTel1. The name comes from the same source: the
                    // entry's Bez for address and Vor numbers, and the contact's name and titles
                    // for Kon numbers.
                    ContactData contactTel = null;
                    if (!String.IsNullOrEmpty(itemData.AdrTel1))
                    {
                        contactTel = new ContactData
                        {
                            Telefon1 = itemData.AdrTel1,
                            Nachname = itemData.Bez,
                        };
                    }
                    else if (!String.IsNullOrEmpty(itemData.AdrTel2))
                    {
                        contactTel = new ContactData
                        {
                            Telefon1 = itemData.AdrTel2,
                            Nachname = itemData.Bez,
                        };
                    }
                    else if (!String.IsNullOrEmpty(itemData.KonTel1))
                    {
                        contactTel = new ContactData
                        {
                            Telefon1 = itemData.KonTel1,
                            Vorname = itemData.KonVorname,
                            Nachname = itemData.KonNachname,
                            TitelVorangestellt = itemData.KonTitel,
                            TitelNachgestellt = itemData.KonHTitel
                        };
                    }
                    else if (!String.IsNullOrEmpty(itemData.KonTel2))
                    {
                        contactTel = new ContactData
                        {
                            Telefon1 = itemData.KonTel2,
                            Vorname = itemData.KonVorname,
                            Nachname = itemData.KonNachname,
                            TitelVorangestellt = itemData.KonTitel,
                            TitelNachgestellt = itemData.KonHTitel
                        };
                    }
                    else if (!String.IsNullOrEmpty(itemData.VorTel1))
                    {
                        contactTel = new ContactData
                        {
                            Telefon1 = itemData.VorTel1,
                            Nachname = itemData.Bez
                        };
                    }

                    if (contactTel != null)
                    {
                        addActionBarItem(ActionType.Telefon, contactTel);
                    }

                    // The mail action uses the first non-empty address from AdrEmail, KonEmail,
                    // KonEmail2 and VorEmail, each with the matching name fields.
                    ContactData contactMail = null;
                    if (!String.IsNullOrEmpty(itemData.AdrEmail))
                    {
                        contactMail = new ContactData
                        {
                            EMail = itemData.AdrEmail,
                            Nachname = itemData.Bez,
                        };
                    }
                    else if (!String.IsNullOrEmpty(itemData.KonEmail))
                    {
                        contactMail = new ContactData
                        {
                            EMail = itemData.KonEmail,
                            Vorname = itemData.KonVorname,
                            Nachname = itemData.KonNachname,
                            TitelVorangestellt = itemData.KonTitel,
                            TitelNachgestellt = itemData.KonHTitel
                        };
                    }
                    else if (!String.IsNullOrEmpty(itemData.KonEmail2))
                    {
                        contactMail = new ContactData
                        {
                            EMail = itemData.KonEmail2,
                            Vorname = itemData.KonVorname2,
                            Nachname = itemData.KonNachname2,
                            TitelVorangestellt = itemData.KonTitel2,
                            TitelNachgestellt = itemData.KonHTitel2
                        };
                    }
                    else if (!String.IsNullOrEmpty(itemData.VorEmail))
                    {
                        contactMail = new ContactData
                        {
                            EMail = itemData.VorEmail,
                            Vorname = itemData.VorVorname,
                            Nachname = itemData.VorNachname,
                            TitelVorangestellt = itemData.VorTitel,
                            TitelNachgestellt = itemData.VorHTitel
                        };
                    }

                    if (contactMail != null)
                    {
                        addActionBarItem(ActionType.Mail, contactMail);
                    }

                    // The contact card prefers the entry's own address data, then the first
                    // contact, then the second, then the Vor person. The Vor person is only used
                    // when VorTel1 is set.
                    ContactData result = null;
                    if (!String.IsNullOrEmpty(itemData.AdrTel1) || !String.IsNullOrEmpty(itemData.AdrTel2) || !String.IsNullOrEmpty(itemData.AdrStrasse) || !String.IsNullOrEmpty(itemData.AdrEmail))
                    {
                        result = new ContactData
                        {
                            Nachname = itemData.Bez,
                            Mobile = itemData.AdrTel1,
                            Telefon1 = itemData.AdrTel2,
                            Strasse = itemData.AdrStrasse,
                            Hausnummer = itemData.AdrHNr,
                            Plz = itemData.AdrPlz,
                            Ort = itemData.AdrOrt,
                            EMail = itemData.AdrEmail,
                            Web = itemData.AdrLink
                        };
                    }
                    else if (!String.IsNullOrEmpty(itemData.KonVorname) || !String.IsNullOrEmpty(itemData.KonNachname))
                    {
                        result = new ContactData
                        {
                            Vorname = itemData.KonVorname,
                            Nachname = itemData.KonNachname,
                            TitelVorangestellt = itemData.KonTitel,
                            TitelNachgestellt = itemData.KonHTitel,
                            Telefon1 = itemData.KonTel1,
                            Strasse = itemData.KonStrasse,
                            Hausnummer = itemData.KonHNr,
                            Plz = itemData.KonPlz,
                            Ort = itemData.KonOrt,
                            EMail = itemData.KonEmail
                        };
                    }
                    else if (!String.IsNullOrEmpty(itemData.KonVorname2) || !String.IsNullOrEmpty(itemData.KonNachname2))
                    {
                        result = new ContactData
                        {
                            Vorname = itemData.KonVorname2,
                            Nachname = itemData.KonNachname2,
                            TitelVorangestellt = itemData.KonTitel2,
                            TitelNachgestellt = itemData.KonHTitel2,
                            Telefon1 = itemData.KonTel2,
                            Strasse = itemData.KonStrasse2,
                            Hausnummer = itemData.KonHNr2,
                            Plz = itemData.KonPlz2,
                            Ort = itemData.KonOrt2,
                            EMail = itemData.KonEmail2
                        };
                    }
                    else if (!String.IsNullOrEmpty(itemData.VorTel1))
                    {
                        result = new ContactData
                        {
                            Vorname = itemData.VorVorname,
                            Nachname = itemData.VorNachname,
                            TitelVorangestellt = itemData.VorTitel,
                            TitelNachgestellt = itemData.VorHTitel,
                            Telefon1 = itemData.VorTel1,
                            Strasse = itemData.VorStrasse,
                            Hausnummer = itemData.VorHNr,
                            Plz = itemData.VorPlz,
                            Ort = itemData.VorOrt,
                            EMail = itemData.VorEmail
                        };
                    }

                    if (result != null)
                    {
                        addActionBarItem(ActionType.Contact, result);
                    }

                    // Vereine also get a subscription action that carries the entry itself.
                    if (itemData.IsVerein)
                    {
                        addActionBarItem(ActionType.VereinAbo, itemData);
                    }
                    // The bonus action only appears when the entry is a bonus object and the app
                    // is not already in bonus mode.
                    if (itemData.IsBonusWeltObjekt && !Tools.IsBonusWorld)
                    {
                        addActionBarItem(ActionType.BonusUnternehmen, itemData);
                    }

                    // Runs after every action bar item is added, so the last argument shows
                    // whether any exist. addActionsGrid follows to lay them out.
                    LoadStartElements(itemData.Foto, itemData.Title, null, !hasActionBarItems());
                    addActionsGrid();

                    // Every section below follows one pattern: add a separator line only if
                    // something came before, set hasContent, then add the block. The first section
                    // gets no leading line.
                    if (!String.IsNullOrEmpty(itemData.Branchen))
                    {
                        if (hasContent)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        hasContent = true;
                        Label lblBranchenHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lblBranchenHeader.Text = itemData.BranchenUe;

                        var wvrBranchen = new WebViewRender(true, false, true);
                        wvrBranchen.HtmlBodyContent = itemData.Branchen;

                        addContainer(ContainerType.FullWidth, wvrBranchen, lblBranchenHeader);
                    }

                    // Builds the address block from the entry's Adr fields. It is only added
                    // further down if it is not null.
                    StackLayout slAdress = addContactBlock(AppResourceTexts.contactAdress, new ContactBlockData
                    {
                        Plz = itemData.AdrPlz,
                        Ort = itemData.AdrOrt,
                        Hausnummer = itemData.AdrHNr,
                        Strasse = itemData.AdrStrasse,
                        EMail = itemData.AdrEmail,
                        Web = itemData.AdrLink,
                        WebBez = itemData.AdrLinkBez,
                        Telefon1 = itemData.AdrTel1,
                        Telefon2 = itemData.AdrTel2
                    });

                    StackLayout slContact1 = null;
                    StackLayout slContact2 = null;
                    StackLayout slContact3 = null;
                    // When TypId is "2", none of the three person blocks are built. Otherwise each
                    // block exists only if a first or last name is set, and its header is the
                    // person's function or the default contact text.
                    if (itemData.TypId != "2")
                    {
                        slContact1 = (String.IsNullOrEmpty(itemData.VorVorname) && String.IsNullOrEmpty(itemData.VorNachname)) ? null : addContactBlock(!String.IsNullOrEmpty(itemData.VorFunktion) ? itemData.VorFunktion : AppResourceTexts.contactContact, new ContactBlockData
                        {
                            Vorname = itemData.VorVorname,
                            Nachname = itemData.VorNachname,
                            TitelVorangestellt = itemData.VorTitel,
                            TitelNachgestellt = itemData.VorHTitel,
                            Plz = itemData.VorPlz,
                            Ort = itemData.VorOrt,
                            Hausnummer = itemData.VorHNr,
                            Strasse = itemData.VorStrasse,
                            EMail = itemData.VorEmail,
                            Telefon1 = itemData.VorTel1
                        });
                        slContact2 = (String.IsNullOrEmpty(itemData.KonVorname) && String.IsNullOrEmpty(itemData.KonNachname)) ? null : addContactBlock(!String.IsNullOrEmpty(itemData.KonFunktion) ? itemData.KonFunktion : AppResourceTexts.contactContact, new ContactBlockData
                        {
                            Vorname = itemData.KonVorname,
                            Nachname = itemData.KonNachname,
                            TitelVorangestellt = itemData.KonTitel,
                            TitelNachgestellt = itemData.KonHTitel,
                            Plz = itemData.KonPlz,
                            Ort = itemData.KonOrt,
                            Hausnummer = itemData.KonHNr,
                            Strasse = itemData.KonStrasse,
                            EMail = itemData.KonEmail,
                            Telefon1 = itemData.KonTel1
                        });
                        slContact3 = (String.IsNullOrEmpty(itemData.KonVorname2) && String.IsNullOrEmpty(itemData.KonNachname2)) ? null : addContactBlock(!String.IsNullOrEmpty(itemData.KonFunktion2) ? itemData.KonFunktion2 : AppResourceTexts.contactContact, new ContactBlockData
                        {
                            Vorname = itemData.KonVorname2,
                            Nachname = itemData.KonNachname2,
                            TitelVorangestellt = itemData.KonTitel2,
                            TitelNachgestellt = itemData.KonHTitel2,
                            Plz = itemData.KonPlz2,
                            Ort = itemData.KonOrt2,
                            Hausnummer = itemData.KonHNr2,
                            Strasse = itemData.KonStrasse2,
                            EMail = itemData.KonEmail2,
                            Telefon1 = itemData.KonTel2
                        });
                    }

                    // With Darstellungkontakttypid 4200, the address, board, person blocks, extra
                    // HTML and map come before the description. Any other value adds the same
                    // group after the opening-hours section instead.
                    if (itemData.Darstellungkontakttypid == 4200)
                    {
                        if (slAdress != null)
                        {
                            if (hasContent)
                            {
                                addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                            }
                            hasContent = true;
                            // The address block is added with the entry's logo.
                            addContainer(ContainerType.Content, slAdress, true, true, itemData.Logo);
                        }
                        if (!String.IsNullOrEmpty(itemData.Vorstand))
                        {
                            if (hasContent)
                            {
                                addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                            }
                            hasContent = true;
                            Label lblVorstandHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                            lblVorstandHeader.Text = AppResourceTexts.lblVorstand;

                            var wvrVorstand = new WebViewRender(true, false, true);
                            wvrVorstand.HtmlBodyContent = itemData.Vorstand;

                            addContainer(ContainerType.FullWidth, wvrVorstand, lblVorstandHeader);

                        }
                        if (itemData.TypId != "2")
                        {
                            if (slContact1 != null)
                            {
                                if (hasContent)
                                {
                                    addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                                }
                                hasContent = true;
                                addContainer(ContainerType.Content, slContact1, true);
                            }
                            if (slContact2 != null)
                            {
                                if (hasContent)
                                {
                                    addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                                }
                                hasContent = true;
                                addContainer(ContainerType.Content, slContact2, true);
                            }
                            if (slContact3 != null)
                            {
                                if (hasContent)
                                {
                                    addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                                }
                                hasContent = true;
                                addContainer(ContainerType.Content, slContact3, true);
                            }
                        }
                        AddVorHtml();
                        // AddMap returns the updated hasContent, because it may add a separator
                        // and content itself.
                        hasContent = AddMap(connection, hasContent);
                    }
                    if (!String.IsNullOrEmpty(itemData.Text))
                    {
                        if (hasContent)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        hasContent = true;
                        // For Vereine, long descriptions start as a plain-text preview. Tapping it
                        // swaps in the full HTML.
                        if (itemData.IsVerein)
                        {
                            var text = itemData.Text;
                            bool partly = false;
                            // Strips tags, decodes entities and collapses whitespace to single
                            // spaces, so the preview length counts visible characters.
                            text = Regex.Replace(text, "<[^>]+>", "");
                            text = WebUtility.HtmlDecode(text);
                            text = Regex.Replace(text, @"[\s]+", " ");
                            // Keeps at most 100 characters. Exactly 100 means the text was cut,
                            // and a 60-character text stays whole with partly false.
                            text = text.Substring(0, Math.Min(100, text.Length));
                            if (partly = (text.Length == 100))
                            {
                                // Cuts back to the last space, '!', '.', '?' or '-' and adds
                                // "...". If none of these occur, LastIndexOfAny gives −1, the cut
                                // is at 0 and only "..." remains.
                                text = text.Substring(0, text.LastIndexOfAny(new char[] { ' ', '!', '.', '?', '-' }) + 1) + "...";
                            }

                            if (partly)
                            {
                                TextLabel lblDescription = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                                lblDescription.LineBreakMode = LineBreakMode.TailTruncation;
                                lblDescription.HorizontalTextAlignment = TextAlignment.Start;
                                TextLabel lblDescriptionMore = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                                lblDescriptionMore.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
                                lblDescriptionMore.HorizontalTextAlignment = TextAlignment.Start;
                                StackLayout sl = new StackLayout();
                                StackLayout slDescription = new StackLayout
                                {
                                    Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0)
                                };
                                // A hidden web view is added next to the preview and only filled
                                // when the preview is tapped.
                                WebViewRender wvr = new WebViewRender
                                {
                                    IsVisible = false
                                };

                                slDescription.Children.Add(lblDescription);
                                sl.Children.Add(slDescription);
                                sl.Children.Add(wvr);

                                addContainer(ContainerType.FullWidth, sl);

                                lblDescription.Text = text;
                                slDescription.Children.Add(lblDescriptionMore);
                                lblDescriptionMore.CustomFont = TextLabel.FontStyle.OpenSansBold;
                                lblDescriptionMore.Text = AppResourceTexts.lblMehr;
                                TapGestureRecognizer tap = new TapGestureRecognizer();
                                // The full HTML travels as the gesture's CommandParameter and is
                                // read back from TappedEventArgs.Parameter in the handler.
                                tap.CommandParameter = itemData.Text;
                                // The tap hides both labels and shows the full HTML in place.
                                // There is no way back to the preview.
                                tap.Tapped += (sender, e) =>
                                {
                                    lblDescription.IsVisible = false;
                                    lblDescriptionMore.IsVisible = false;
                                    wvr.IsVisible = true;
                                    wvr.HtmlBodyContent = (string)((TappedEventArgs)e).Parameter;
                                };
                                // One recognizer is shared by the preview and the "more" label, so
                                // tapping either expands the text.
                                lblDescription.GestureRecognizers.Add(tap);
                                lblDescriptionMore.GestureRecognizers.Add(tap);
                            }
                            else
                            {
                                WebViewRender wvr = new WebViewRender();
                                wvr.HtmlBodyContent = itemData.Text;
                                addContainer(ContainerType.FullWidth, wvr);
                            }
                        }
                        else
                        {
                            WebViewRender wvr = new WebViewRender();
                            wvr.HtmlBodyContent = itemData.Text;
                            addContainer(ContainerType.FullWidth, wvr);
                        }
                    }
                    if (itemData.IsVerein)
                    {
                        // The news carousel is only added when it was built. That needs news for
                        // this Verein.
                        if (gridCarousel != null && gridCarousel.Children.Count > 0)
                        {
                            if (hasContent)
                            {
                                addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                            }
                            hasContent = true;
                            var slMehr = new StackLayout
                            {
                                Spacing = 0
                            };
                            slMehr.Children.Add(gridCarousel);
                            TerminFilter.FilterButton btnMehr = new TerminFilter.FilterButton(AppResourceTexts.lblMehr, null);
                            btnMehr.WidthRequest = LayoutSettings.appContainerWidth / 3;
                            // The More button opens the full news list. It passes itemData as the
                            // tap parameter, which DoSwitchContent casts back to a gelbeseiteItem.
                            btnMehr.Clicked += (s, e) => DoSwitchContent(s, new TappedEventArgs(itemData), Gem2GoFunktion.NewsListe);

                            slMehrNews = new StackLayout
                            {
                                Spacing = 0,
                                HorizontalOptions = LayoutOptions.Center,
                                Padding = new Thickness(0, 20, 0, 0)
                            };

                            slMehrNews.Children.Add(btnMehr);
                            // If the filter already ran, its stored result decides. Otherwise the
                            // button shows only when the server returned more than five news.
                            slMehrNews.IsVisible = newsAreFiltered ? newsMehrVisible : ((NewsList != null) && (NewsList.Count > 5));

                            addContainer(ContainerType.FullWidth, slMehr, null, slMehrNews);
                        }
                        // The Verein events section appears here with its own More button.
                        // Non-Vereine get their events near the end of the page.
                        if (slVeranstaltungen.Children.Count > 0)
                        {
                            if (hasContent)
                            {
                                addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                            }
                            hasContent = true;

                            TerminFilter.FilterButton btnMehrVA = new TerminFilter.FilterButton(AppResourceTexts.lblMehr, null);
                            btnMehrVA.WidthRequest = LayoutSettings.appContainerWidth / 3;
                            // Opens the full event list for this Verein through the same
                            // gelbeseiteItem parameter path as the news button.
                            btnMehrVA.Clicked += (s, e) => DoSwitchContent(s, new TappedEventArgs(itemData), Gem2GoFunktion.Veranstaltung);

                            slMehrVA = new StackLayout
                            {
                                Spacing = 0,
                                HorizontalOptions = LayoutOptions.Center,
                                Padding = new Thickness(0, 20, 0, 0)
                            };

                            slMehrVA.Children.Add(btnMehrVA);
                            // Same rule as for the news button: the filter result decides when
                            // it has run, otherwise shown only for more than five events.
                            slMehrVA.IsVisible = vaAreFiltered ? vaMehrVisible : ((VeranstaltungList != null) && (VeranstaltungList.Count > 5));

                            addContainer(ContainerType.Content, slVeranstaltungen, null, slMehrVA);
                        }
                    }
                    // Product HTML gets its own headed block.
                    if (!String.IsNullOrEmpty(itemData.Produkte))
                    {
                        if (hasContent)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        hasContent = true;
                        Label lblProductsHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lblProductsHeader.Text = AppResourceTexts.lblProducts;

                        var wvrProducts = new WebViewRender(true, false, true);
                        wvrProducts.HtmlBodyContent = itemData.Produkte;

                        addContainer(ContainerType.FullWidth, wvrProducts, lblProductsHeader);
                    }
                    // Opening hours show when there is hours text or a known open status. NowOpen
                    // adds a green status label and NowClosed a red one, and other statuses add no
                    // label.
                    if (!String.IsNullOrEmpty(itemData.Oeffnungszeiten) || itemData.Oeffnungsstatus != Oeffnungsstatus.NoData)
                    {
                        if (hasContent)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        hasContent = true;
                        Label lblOeffnungszeitenTitleHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lblOeffnungszeitenTitleHeader.Text = itemData.Oeffnungszeitenue;

                        switch (itemData.Oeffnungsstatus)
                        {
                            case Oeffnungsstatus.NowOpen:
                                TextLabel lblOeffnungsstatusOpen = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                                lblOeffnungsstatusOpen.Text = AppResourceTexts.lblNowOpen;
                                lblOeffnungsstatusOpen.TextColor = Color.Green;

                                addContainer(ContainerType.Content, lblOeffnungsstatusOpen, lblOeffnungszeitenTitleHeader);
                                break;
                            case Oeffnungsstatus.NowClosed:
                                TextLabel lblOeffnungsstatusClosed = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                                lblOeffnungsstatusClosed.Text = AppResourceTexts.lblNowClosed;
                                lblOeffnungsstatusClosed.TextColor = Color.Red;

                                addContainer(ContainerType.Content, lblOeffnungsstatusClosed, lblOeffnungszeitenTitleHeader);

                                break;
                        }

                        if (!String.IsNullOrEmpty(itemData.Oeffnungszeiten))
                        {
                            var wvrOeffnungszeiten = new WebViewRender(true, false, true);
                            wvrOeffnungszeiten.HtmlBodyContent = itemData.Oeffnungszeiten;

                            addContainer(ContainerType.FullWidth, wvrOeffnungszeiten, lblOeffnungszeitenTitleHeader);

                        }
                    }
                    else if (!String.IsNullOrEmpty(itemData.Zeiten))
                    {
                        if (hasContent)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        hasContent = true;
                        Label lblZeitenHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lblZeitenHeader.Text = AppResourceTexts.lblNotdienstZeiten;

                        var wvrZeiten = new WebViewRender(true, false, true);
                        wvrZeiten.HtmlBodyContent = itemData.Zeiten;

                        addContainer(ContainerType.FullWidth, wvrZeiten, lblZeitenHeader);
                    }
                    // The same address, board, person, HTML and map group as above, for every
                    // value other than 4200, so it is added exactly once.
                    if (itemData.Darstellungkontakttypid != 4200)
                    {
                        if (slAdress != null)
                        {
                            if (hasContent)
                            {
                                addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                            }
                            hasContent = true;
                            addContainer(ContainerType.Content, slAdress, true, true, itemData.Logo);
                        }
                        if (!String.IsNullOrEmpty(itemData.Vorstand))
                        {
                            if (hasContent)
                            {
                                addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                            }
                            hasContent = true;
                            Label lblVorstandHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                            lblVorstandHeader.Text = AppResourceTexts.lblVorstand;

                            var wvrVorstand = new WebViewRender(true, false, true);
                            wvrVorstand.HtmlBodyContent = itemData.Vorstand;

                            addContainer(ContainerType.FullWidth, wvrVorstand, lblVorstandHeader);
                        }
                        if (itemData.TypId != "2")
                        {
                            if (slContact1 != null)
                            {
                                if (hasContent)
                                {
                                    addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                                }
                                hasContent = true;
                                addContainer(ContainerType.Content, slContact1, true);
                            }
                            if (slContact2 != null)
                            {
                                if (hasContent)
                                {
                                    addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                                }
                                hasContent = true;
                                addContainer(ContainerType.Content, slContact2, true);
                            }
                            if (slContact3 != null)
                            {
                                if (hasContent)
                                {
                                    addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                                }
                                hasContent = true;
                                addContainer(ContainerType.Content, slContact3, true);
                            }
                        }
                        AddVorHtml();
                        hasContent = AddMap(connection, hasContent);
                    }
                    // This separator is added whenever ShowKalendar is true, independent of
                    // hasContent and of whether any calendar entries loaded.
                    if (itemData.ShowKalendar == true)
                    {
                        addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                    }
                    if (slKalender.Children.Count > 0)
                    {
                        addContainer(ContainerType.Content, slKalender, true, true);
                    }

                    // Non-Verein events are added here without a More button or filtering. Verein
                    // events were handled above.
                    if (!itemData.IsVerein && slVeranstaltungen.Children.Count > 0)
                    {
                        addContainer(ContainerType.Content, slVeranstaltungen, true, true);
                    }
                    // Offers push subscription to Vereine outside kiosk mode (KioskGnr ≤ 0) when
                    // no prompt time is stored. The DateTime.MinValue default marks "never asked".
                    if (itemData.IsVerein && App.KioskGnr <= 0 && SqlDatabase.getPushSetting<DateTime>(connection.Gnr, itemData.onr, PushSettingType.PushAskedDateTime, DateTime.MinValue) == DateTime.MinValue)
                    {
                        App.GetMessageBoxDialog(AppResourceTexts.pushMsgBoxTitle,
                                             String.Format(AppResourceTexts.dlgHinweisVereinPush, itemData.Bez),
                                             DeviceExtensions.OnPlatform(App.MessageBoxButtons.Yes | App.MessageBoxButtons.No,
                                                               App.MessageBoxButtons.Yes | App.MessageBoxButtons.No,
                                                               App.MessageBoxButtons.Ok | App.MessageBoxButtons.Cancel), (s, e) =>
                                                                {
                                                                    // Only the affirmative button of the platform's set
                                                                    // opens the subscription view for this Verein.
                                                                    if (e.ButtonClicked == DeviceExtensions.OnPlatform(App.MessageBoxButtons.Yes,
                                                                                                             App.MessageBoxButtons.Yes,
                                                                                                             App.MessageBoxButtons.Ok))
                                                                    {
                                                                        OnSwitchContent(null, new LoadContentEventArgs
                                                                        {
                                                                            TargetFunktion = Gem2GoFunktion.GetVereinPushSubscription,
                                                                            Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                                                            SourceItemData = itemData
                                                                        });
                                                                    }
                                                                });
                        // Stores the prompt time right after the dialog is requested, whatever the
                        // answer, so the check above stops further prompts for this entry.
                        SqlDatabase.setPushSetting(connection.Gnr, itemData.onr, PushSettingType.PushAskedDateTime, DateTime.UtcNow);
                    }
                } );
            }
        }

        /// <summary>
        /// Builds the row template for calendar and event lists. The left column holds either a
        /// day/month block (hasDateView), an image with a loading shimmer (hasImages) or nothing,
        /// and the right column holds title and subtitle. even picks which alternating background
        /// the row binds to.
        /// </summary>
        protected Xamarin.Forms.DataTemplate getKalenderItemTemplate(Boolean hasImages, Boolean hasDateView, Boolean even)
        {
            return new Xamarin.Forms.DataTemplate(() =>
            {
                Grid itemRow = new Grid();
                itemRow.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                // Left padding is only applied with the date view. Image rows start flush at the
                // left edge.
                itemRow.Padding = new Thickness(hasDateView ? LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) : 0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0);
                itemRow.ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition {
                        // The left column width is ListImage for the date view,
                        // ListImageWithSpaceing for images, or 0 so the text takes the whole row.
                        Width = hasDateView ? LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImage) :
                        hasImages ? LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing) : 0 },
                    new ColumnDefinition()
                };
                itemRow.RowDefinitions = new RowDefinitionCollection
                {
                   new RowDefinition { Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) }
                };

                TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);

                View viewLeft = null;
                if (hasDateView)
                {
                    Grid DateLayout = new Grid
                    {
                        RowSpacing = 0,
                        ColumnSpacing = 0,
                        RowDefinitions = new RowDefinitionCollection { new RowDefinition(), new RowDefinition { } },
                        ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } }
                    };

                    DateLayout.Padding = new Thickness(5, 0, 0, 0);

                    TextLabel lblDay = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListDateItem);
                    // The converter gets "dd" as its parameter, and the StringFormat "{0}." adds a
                    // dot, so a converted "07" shows as "07.". The month label below does the same
                    // with "MM".
                    lblDay.SetBinding(Label.TextProperty, new Binding("DateListViewDate", BindingMode.OneWay, new ListSourceValueConverter(), "dd", "{0}."));
                    lblDay.HorizontalOptions = LayoutOptions.Center;
                    lblDay.VerticalOptions = LayoutOptions.End;
                    DateLayout.Children.Add(lblDay, 0, 0);

                    TextLabel lblMonth = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListDateItem);
                    lblMonth.SetBinding(Label.TextProperty, new Binding("DateListViewDate", BindingMode.OneWay, new ListSourceValueConverter(), "MM", "{0}."));
                    lblMonth.HorizontalOptions = LayoutOptions.Center;
                    lblMonth.VerticalOptions = LayoutOptions.Start;
                    DateLayout.Children.Add(lblMonth, 0, 1);

                    viewLeft = DateLayout;
                }
                else if (hasImages)
                {
                    CachedImageFF img = new CachedImageFF(false, true);
                    LayoutSettings.setLayoutImage(img, LayoutSettings.LayoutImage.ListImage);
                    // Takes one unit off the layout height, and the shimmer copies that reduced
                    // size below.
                    img.HeightRequest -= 1;
                    SfShimmer shimmer = new SfShimmer();

                    Grid shimmerGrid = new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitionCollection
                        {
                           new ColumnDefinition { Width = GridLength.Star }
                        },
                        RowDefinitions = new RowDefinitionCollection
                        {
                            new RowDefinition { Height = GridLength.Star },
                        },
                    };
                    BoxView bvShimmer = new BoxView()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };
                    bvShimmer.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                    shimmerGrid.Children.Add(bvShimmer, 0, 0);

                    shimmer.CustomView = shimmerGrid;
                    shimmer.SetBinding(SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                    shimmer.SetBinding(SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                    shimmer.WidthRequest = img.WidthRequest;
                    shimmer.HeightRequest = img.HeightRequest;

                    AbsoluteLayout alImage = new AbsoluteLayout();
                    alImage.Children.Add(shimmer);
                    alImage.Children.Add(img);

                    // The shimmer is switched off and hidden once the image has loaded. The change
                    // is posted to the main thread because the callback may come from elsewhere.
                    img.AfterLoading += (sender, ev) => { Device.BeginInvokeOnMainThread(() => { shimmer.IsActive = false; shimmer.IsVisible = false; }); };
                    // Without an image (HasImage false), both the image and the shimmer are
                    // hidden, and the shimmer is not animated.
                    shimmer.SetBinding(SfShimmer.IsActiveProperty, new Binding("HasImage", BindingMode.Default));
                    img.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasImage", BindingMode.Default));
                    img.SetBinding(CachedImageFF.CacheUrlSource, new Binding("Image", BindingMode.OneWay, imageSrcConverter));
                    shimmer.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasImage", BindingMode.Default));

                    // Sets the image's alternative text from the title whenever the title binding
                    // changes. Non-iOS platforms get the sprbildfor prefix.
                    lblTitle.PropertyChanged += (sender, ev) => {
                        if (ev.PropertyName == Label.TextProperty.PropertyName)
                        {
                            img.AltText = (Device.RuntimePlatform != Device.iOS ? AppResourceTexts.sprbildfor + " " : "") + " " + lblTitle.Text;
                        }
                    };

                    viewLeft = alImage;
                }

                if (viewLeft != null)
                {
                    // Centres the left view vertically: the Y of 0.5 is proportional, and width
                    // and height of −1 size it to its content.
                    AbsoluteLayout.SetLayoutBounds(viewLeft, new Rectangle(0, 0.5, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(viewLeft, AbsoluteLayoutFlags.YProportional);

                    itemRow.Children.Add(new AbsoluteLayout() { Children = { viewLeft } }, 0, 0);
                }

                StackLayout row1 = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                lblTitle.SetBinding(Label.TextProperty, "Title");
                row1.Children.Add(lblTitle);

                TextLabel lblSubTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                lblSubTitle.SetBinding(Label.TextProperty, "SubTitle");
                row1.Children.Add(lblSubTitle);

                itemRow.Children.Add(row1, 1, 0);

                // AddArrowToList adds the row's arrow before the cell is returned.
                AddArrowToList(itemRow);
                return new ViewCell
                {
                    View = itemRow,
                };
            });
        }

        /// <summary>
        /// Builds a carousel card: a rounded, darkened image with a shimmer shown while it loads,
        /// and a bottom band with up to two lines of white title on 65% black. Tapping the card
        /// opens the bound news item.
        /// </summary>
        protected Xamarin.Forms.DataTemplate getHighLightTemplate(ImageSourceValueConverter isvc)
        {
            return new Xamarin.Forms.DataTemplate((Func<object>)(() =>
            {
                Grid itemRow = new Grid();
                itemRow.ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition { Width = GridLength.Star }
                };
                itemRow.RowDefinitions = new RowDefinitionCollection
                {
                   new RowDefinition ()
                };
                // A quarter of the usual side spacing leaves a small gap between neighbouring
                // cards.
                itemRow.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 4, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 4, 0);

                // The card image takes its size from the converter passed in, so it matches the
                // carousel row height computed in loadDetailData.
                CachedImageFF imgStart = new CachedImageFF(false, true) { HeightRequest = isvc.PreferedHeight, WidthRequest = isvc.PreferedWidth };
                imgStart.Aspect = Aspect.AspectFill;
                AutomationProperties.SetIsInAccessibleTree(imgStart, false);
                imgStart.VerticalOptions = LayoutOptions.Start;
                AbsoluteLayout.SetLayoutBounds(imgStart, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(imgStart, AbsoluteLayoutFlags.All);

                AbsoluteLayout alImg = getDarkedImage(imgStart, 0);
                AbsoluteLayout.SetLayoutBounds(alImg, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(alImg, AbsoluteLayoutFlags.All);

                AbsoluteLayout alText = new AbsoluteLayout();
                alText.VerticalOptions = LayoutOptions.End;
                alText.HorizontalOptions = LayoutOptions.FillAndExpand;
                BoxView bvDark = new BoxView
                {
                    Color = Color.Black,
                    Opacity = 0.65
                };
                AbsoluteLayout.SetLayoutBounds(bvDark, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(bvDark, AbsoluteLayoutFlags.All);
                // The band's bottom corners use the same radius as the outer card, 10 times
                // reduzeFaktor, so they follow its rounded edge.
                Xamarin.Forms.PancakeView.PancakeView pvDark = new Xamarin.Forms.PancakeView.PancakeView
                {
                    Border = new Border { Thickness = 0, Color = Color.Transparent },
                    CornerRadius = new CornerRadius(0, 0, 10 * LayoutSettings.reduzeFaktor, 10 * LayoutSettings.reduzeFaktor),
                    Padding = 0,
                    Content = bvDark,
                    HasShadow = false,
                    IsClippedToBounds = true

                };

                AbsoluteLayout.SetLayoutBounds(pvDark, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(pvDark, AbsoluteLayoutFlags.All);

                alText.Children.Add(pvDark);

                StackLayout slText = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 5 * LayoutSettings.reduzeFaktor, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 5 * LayoutSettings.reduzeFaktor)
                };

                TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderTitle);
                lblTitle.Lines = 2;
                lblTitle.LineBreakMode = LineBreakMode.TailTruncation;
                lblTitle.VerticalTextAlignment = TextAlignment.Center;
                lblTitle.HorizontalTextAlignment = TextAlignment.Center;
                lblTitle.TextColor = Color.White;

                slText.Children.Add(lblTitle);
                AbsoluteLayout.SetLayoutBounds(slText, new Rectangle(0, 1, 1, 1));
                AbsoluteLayout.SetLayoutFlags(slText, AbsoluteLayoutFlags.All);

                alText.Children.Add(slText);

                AbsoluteLayout.SetLayoutBounds(alText, new Rectangle(0, 1, 1, -1));
                AbsoluteLayout.SetLayoutFlags(alText, AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);
                // The band height is 3.5 times the title font size, for example 56 for a size of
                // 16, which gives room for two lines plus padding.
                alText.HeightRequest = lblTitle.CustomFontSize * 3.5;

                alImg.Children.Add(alText);
                SfShimmer shimmer = new SfShimmer();

                Grid shimmerGrid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                       new ColumnDefinition { Width = GridLength.Star }
                    },
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Star },
                    },

                };
                BoxView bvShimmer = new BoxView()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                bvShimmer.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
                shimmerGrid.Children.Add(bvShimmer, 0, 0);

                shimmer.CustomView = shimmerGrid; shimmer.WidthRequest = imgStart.WidthRequest;
                shimmer.HeightRequest = imgStart.HeightRequest;
                shimmer.SetBinding(SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                shimmer.SetBinding(SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
                AbsoluteLayout.SetLayoutBounds(shimmer, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(shimmer, AbsoluteLayoutFlags.All);
                // The shimmer is inserted at index 1 instead of appended, so every child after
                // that index, such as the text band, stays drawn above it.
                alImg.Children.Insert(1, shimmer);

                imgStart.AfterLoading += (sender, ev) => { Device.BeginInvokeOnMainThread(() => { shimmer.IsActive = false; shimmer.IsVisible = false; }); };
                // After the title binding fills in, the accessible name goes on the whole card on
                // non-iOS platforms and on the image on iOS.
                lblTitle.PropertyChanged += (sender, ev) =>
                {
                    if (ev.PropertyName == Label.TextProperty.PropertyName)
                    {
                        if (Device.RuntimePlatform != Device.iOS)
                        {
                            AutomationProperties.SetIsInAccessibleTree(itemRow, true);
                            AutomationProperties.SetName(itemRow, lblTitle.Text);
                        }
                        else
                        {
                            AutomationProperties.SetIsInAccessibleTree(imgStart, true);
                            AutomationProperties.SetName(imgStart, lblTitle.Text);
                        }
                    }
                };

                lblTitle.SetBinding(Label.TextProperty, "Title");
                // This image binding is TwoWay, unlike the one-way binding in the list rows.
                imgStart.SetBinding(CachedImageFF.CacheUrlSource, new Binding("Image", BindingMode.TwoWay, isvc));
                Xamarin.Forms.PancakeView.PancakeView pvImg = new Xamarin.Forms.PancakeView.PancakeView
                {
                    Border = new Border { Thickness = 0, Color = Color.Transparent },
                    CornerRadius = 10 * LayoutSettings.reduzeFaktor,
                    Padding = 0,
                    Content = alImg,
                    HasShadow = false,
                    IsClippedToBounds = true

                };

                itemRow.Children.Add(pvImg, 0, 0);

                TapGestureRecognizer tap = new TapGestureRecognizer();
                // The tap parameter is bound to the item's Item property. DoSwitchContent casts it
                // to newsItem for the News target.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Item");
                tap.Tapped += (sender, ev) => { DoSwitchContent(sender, ev, Gem2GoFunktion.News); };
                itemRow.GestureRecognizers.Add(tap);
                // On non-iOS platforms the card is an accessible element from the start, before
                // the title arrives.
                if (Device.RuntimePlatform != Device.iOS)
                {
                    AutomationProperties.SetIsInAccessibleTree(itemRow, true);
                }
                return itemRow;
            }));
        }
        /// <summary>
        /// Turns the three tap sources into content switches. List rows arrive as
        /// ItemTappedEventArgs, and their item opens with the current tile position. The More
        /// buttons send the entry to open its full news or event list. Carousel cards send a
        /// newsItem. A parameter of another type makes the cast throw.
        /// </summary>
        protected virtual void DoSwitchContent(object sender, EventArgs e, Gem2GoFunktion fnkt)
        {
            if (e is ItemTappedEventArgs)
            {
                OnSwitchContent(sender, new LoadContentEventArgs
                {
                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                    TargetFunktion = fnkt,
                    KachelPosition = _loaderData.KachelPosition,
                    SourceItemData = (itemBase)((ItemTappedEventArgs)e).Item
                });
            }
            else if (e is TappedEventArgs)
            {
                if (fnkt == Gem2GoFunktion.Veranstaltung || fnkt == Gem2GoFunktion.NewsListe)
                {
                    // The More buttons pass itemData. The target gets a new gelbeseiteItem
                    // carrying only the list title, onr and onrgnr.
                    gelbeseiteItem item = (gelbeseiteItem)((TappedEventArgs)e).Parameter;
                    OnSwitchContent(sender, new LoadContentEventArgs
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = fnkt,
                        SourceItemData = new gelbeseiteItem
                        {
                            Bez = fnkt == Gem2GoFunktion.Veranstaltung ? AppResourceTexts.lblVeranstaltungen : AppResourceTexts.lblNews,
                            onr = item.onr,
                            onrgnr = item.onrgnr
                        }
                    });
                }
                else
                {
                    OnSwitchContent(sender, new LoadContentEventArgs
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = fnkt,
                        SourceItemData = (newsItem)((TappedEventArgs)e).Parameter
                    });
                }
            }
        }

        /// <summary>
        /// Adds the entry's VorHtml as a full-width web view when it is non-empty. Only in kiosk
        /// mode (KioskGnr &gt; 0) are links clickable.
        /// </summary>
        private void AddVorHtml()
        {
            if (!String.IsNullOrEmpty(itemData.VorHtml))
            {
                var wvr = new WebViewRender(true, false, true);
                if (App.KioskGnr > 0)
                {
                    wvr.AllowLinkKlick = true;
                    wvr.OnNavigateTo += (object s, Uri u) =>
                    {
                        var uStr = u.ToString();
                        // Any URL starting with "http" opens in the app's HtmlLink view, and the
                        // handler returns true. Other URLs return true unless they are
                        // "about:blank".
                        if (uStr.StartsWith("http"))
                        {
                            OnSwitchContent(this, new LoadContentEventArgs
                            {
                                SourceItemData = new htmlLinkItem
                                {
                                    Url = uStr
                                },
                                TargetFunktion = Gem2GoFunktion.HtmlLink,
                                Target = LoadContentEventArgs.SwitchTarget.GenericView
                            });
                            return true;
                        }
                        return uStr != "about:blank";
                    };
                }
                wvr.HtmlBodyContent = itemData.VorHtml;

                addContainer(ContainerType.FullWidth, wvr);
            }
        }

        /// <summary>
        /// Adds a map block with one pin for the entry and turns on the map bar button. It returns
        /// the updated hasContent so the caller's separator logic continues.
        /// </summary>
        private Boolean AddMap(Gem2GoHttpConnection connection, Boolean hasContent)
        {
            // The map is shown when at least one coordinate is a number. Only both being NaN skips
            // it.
            if (!Double.IsNaN(itemData.Latitude) || !Double.IsNaN(itemData.Longitude))
            {
                if (hasContent)
                {
                    addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                }
                hasContent = true;

                addContainer(ContainerType.FullWidth, ViewContainer.GetMap(new mapViewDataPin()
                {
                    Latitude = itemData.Latitude,
                    Longitude = itemData.Longitude,
                    PinTitle = itemData.Title,
                    PinFoto = itemData.Foto,
                    PinIcon = itemData.MapIcon,
                    PinIconDesc = itemData.MapIconDesc
                }, connection, this), true, true);
                OnBarButtons(MainPage.BarButtons.ButtonMap, true);
            }
            return hasContent;
        }
        #endregion Methods
    }
}
