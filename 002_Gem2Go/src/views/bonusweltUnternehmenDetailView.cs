/*
 * Builds the detail page for one bonus-program business: it fetches the business record, then its
 * coupons, stamp passes, news and events, and lays them out as carousels, a short event list and
 * contact, map and opening-hours blocks. loadDetailData runs the server requests one after another
 * and blocks on each result. It reads the local push-subscription and favorite tables, then builds
 * every view inside a single main-thread callback. The two DataTemplate factories produce the
 * event rows and the carousel tiles, and DoSwitchContent turns taps in both into navigation
 * requests. Shared state is itemData, which is filled by the first request and read by every later
 * step, plus the carousel and list fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FFImageLoading.Svg.Forms;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Newtonsoft.Json;
using Syncfusion.XForms.ComboBox;
using Xamarin.Essentials;
using Xamarin.Forms;
using WebView = Xamarin.Forms.WebView;


namespace Gem2Go.views

{
    /// <summary>
    /// Detail view for a business in the bonus program. MasterDetailView supplies the container,
    /// action-bar and navigation helpers that this class calls.
    /// </summary>
    public class bonusweltUnternehmenDetailView : MasterDetailView
    {
        /// <summary>
        /// Holds the most recently built carousel. When news exist, the news carousel replaces the
        /// coupon carousel here.
        /// </summary>
        CarouselView carousel;
        /// <summary>
        /// Title plus carousel for the news section. It is only created when at least one news item
        /// came back.
        /// </summary>
        TorreviaStacklayout slNewsCarousel;
        /// <summary>
        /// One-row grid that wraps slNewsCarousel and fixes its height to a third of the computed
        /// tile height.
        /// </summary>
        Grid gridNewsCarousel;
        /// <summary>
        /// Title plus carousel for the merged coupon and stamp-pass highlights.
        /// </summary>
        TorreviaStacklayout slCouponCarousel;
        /// <summary>
        /// One-row grid that wraps slCouponCarousel. The page shows the coupon section only when
        /// this grid exists and has children.
        /// </summary>
        Grid gridCouponCarousel;
        /// <summary>
        /// Image converter for the thumbnail branch of getKalenderItemTemplate. It is sized to the
        /// list-image dimensions in the constructor.
        /// </summary>
        private ImageSourceValueConverter imageSrcConverter;
        /// <summary>
        /// List of at most five upcoming events. It is only built when the record's showva flag is
        /// true and events exist.
        /// </summary>
        private TorreviaListView VAListView;
        /// <summary>
        /// Holds the "more" button for news. Its visibility depends on the total news count and on
        /// newsAreFiltered.
        /// </summary>
        StackLayout slMehrNews;
        /// <summary>
        /// When true, the news "more" button stays hidden regardless of count. Nothing in this
        /// class sets it.
        /// </summary>
        bool newsAreFiltered = false;
        /// <summary>
        /// Holds the "more" button for events. Its visibility depends on the total event count and
        /// on vaAreFiltered.
        /// </summary>
        StackLayout slMehrVA;
        /// <summary>
        /// When true, the events "more" button stays hidden regardless of count.
        /// </summary>
        bool vaAreFiltered = false;

        /// <summary>
        /// The business record shown on the page. It starts empty and is filled by loadFromJson
        /// during loadDetailData. Most later steps, the map data and the navigation parameters read
        /// from it.
        /// </summary>
        private gelbeseiteItem itemData { get; set; }

        /// <summary>
        /// Creates an empty item so that getOnMapClickData and other members never see a null
        /// record before loading finishes.
        /// </summary>
        public bonusweltUnternehmenDetailView()
        {
            itemData = new gelbeseiteItem();
	        // The preferred width and height of the converter come from the list-image layout
	        // size, so event thumbnails are requested at the size they are shown.
	        imageSrcConverter = new ImageSourceValueConverter { PreferedWidth = (int)LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImage), PreferedHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListImage) };
        }

        /// <summary>
        /// Reports to the base view that this page can always be shared.
        /// </summary>
        public override bool CanShare()
        {
            return true;
        }

        /// <summary>
        /// Supplies the data for the map button as a single pin built from the loaded business. It
        /// is the same pin that the inline map uses further down.
        /// </summary>
        public override mapViewData getOnMapClickData()
        {
            // Before loading, itemData is an empty record, not null. This guard only triggers if
            // the property was set to null elsewhere.
            if (itemData == null)
                return null;

            // The pin list is created here so that Pins is never null for the map consumer.
            var mapData = new mapViewData
            {
                Pins = new List<mapViewDataPin>()
            };

            // Coordinates may be NaN when the business has no location. They are passed through
            // unchanged.
            mapData.Pins.Add(new mapViewDataPin
            {
                Latitude = itemData.Latitude,
                Longitude = itemData.Longitude,
                PinTitle = itemData.Title,
                PinFoto = itemData.Foto,
                PinIcon = itemData.MapIcon,
                PinIconDesc = itemData.MapIconDesc
            });

            // The caller receives a fresh object on each call, so changes to it do not affect
            // itemData.
            return mapData;
        }

        /// <summary>
        /// Runs the whole load for the page. It fetches the business record, its highlights, news
        /// and events, reads the local push and favorite data, and then builds all views on the
        /// main thread. Every request blocks on Result, so this method must not run on the UI
        /// thread. Nothing is shown unless the detail request returns exactly one record.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // The request name is taken from data.Funktion, so it is set to itemDetail just for
            // this call. The isBonus flag marks it as a bonus-program lookup.
            data.Funktion = Gem2GoHttpConnection.Gem2GoFunktion.itemDetail;
            var detailItemData =
                connection.getDataList<jsonGelbeSeiteListItem>(data.Funktion.ToString(),
                    new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
                    new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString()),
                    new KeyValuePair<string, string>("isBonus", "true")).Result;
            // After the request, Funktion is set to the bonus business detail value. Whatever
            // reads the loader data afterwards sees that value, not itemDetail.
            data.Funktion = Gem2GoHttpConnection.Gem2GoFunktion.bonusUnternehmenDetail;

            // Zero or several matches, or a failed request that returns null, leave the page
            // without content. No error is shown.
            if (detailItemData != null && detailItemData.Count == 1)
            {
                // Tracks whether a section has already been placed, so that a separator line is
                // inserted only between sections and never above the first one.
                var NavSegLeiste = false;
                List<veranstaltungItem> kalenderItemList = new List<veranstaltungItem>();
                List<newsItem> newsItemList = new List<newsItem>();
                List<jsonVeranstaltungListItem> VeranstaltungList = null;
                List<jsonNewsListItem> NewsList = null;
                List<jsonBonusCouponlist> CouponList = null;
                List<jsonBonusStempelpasslist> StempelpassList = null;
                // Stays empty unless coupons or stamp passes produce at least one usable
                // highlight.
                var hlitemList = new List<highlightItem>();

                // Fills itemData from the single record. From here on, the other requests use
                // onrAsInt and onrGnrAsInt from this item, not the values from the loader data.
                itemData.loadFromJson(connection.Gnr, false, detailItemData[0]);
	            // Event section container. It is created here even when events are off, because
	            // the UI code later checks its child count to decide whether to show it.
	            var slVeranstaltungen = new StackLayout();

                //HighLights holen
                List<jsonHighlight> hlJson = new List<jsonHighlight>();
                // Coupons are requested by the same business keys. A null or empty result simply
                // adds nothing to the highlight list.
                CouponList = connection.getDataList<jsonBonusCouponlist>(Gem2GoHttpConnection.Gem2GoFunktion.bonusCouponList.ToString(),
                    new KeyValuePair<string, string>("detailonr", itemData.onrAsInt.ToString()),
                    new KeyValuePair<string, string>("onrgnr", itemData.onrGnrAsInt.ToString())).Result;
                // Each coupon is mapped to a highlight that points to the coupon detail function.
                // It is kept only if it has a validity date and a photo: icon is set to null, so
                // the photo alone decides. For example, a coupon with gueltigAb set to
                // DateTime.MinValue, or with an empty foto, is dropped.
                if (CouponList != null && CouponList.Count != 0)
                {
                    //Liste auf Highlightliste
                    hlJson.AddRange(CouponList.Select(s => new jsonHighlight()
                            {
                                onr = s.onr,
                                onrgnr = s.onrgnr,
                                bez = s.bez,
                                datum = s.gueltigAb == DateTime.MinValue ? DateTime.MinValue : s.gueltigAb.ToLocalTime(),
                                externallink = null,
                                foto = s.foto,
                                icon = null,
                                isrss = 0,
                                objektlink = s.objektlink,
                                objekttyp = s.objekttyp,
                                KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.bonusCoupon
                            })
                            .Where(w => w.datum != DateTime.MinValue && (!string.IsNullOrEmpty(w.foto) || !string.IsNullOrEmpty(w.icon))));
                }
                // Stamp passes are fetched and mapped the same way as coupons, but their
                // highlights point to the stamp-pass detail function. Both kinds end up in one
                // carousel.
                StempelpassList = connection.getDataList<jsonBonusStempelpasslist>(Gem2GoHttpConnection.Gem2GoFunktion.bonusStempelpasslist.ToString(),
                    new KeyValuePair<string, string>("detailonr", itemData.onrAsInt.ToString()),
                    new KeyValuePair<string, string>("onrgnr", itemData.onrGnrAsInt.ToString())).Result;
                // The same date and photo filter applies. Stamp passes without a validity start
                // never appear in the carousel.
                if (StempelpassList != null && StempelpassList.Count != 0)
                {
                    //Liste auf Highlightliste
                    hlJson.AddRange(StempelpassList.Select(s => new jsonHighlight()
                            {
                                onr = s.onr,
                                onrgnr = s.onrgnr,
                                bez = s.bez,
                                datum = s.gueltigAb == DateTime.MinValue ? DateTime.MinValue : s.gueltigAb.ToLocalTime(),
                                externallink = null,
                                foto = s.foto,
                                icon = null,
                                isrss = 0,
                                objektlink = s.objektlink,
                                objekttyp = s.objekttyp,
                                KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.bonusStempelpass
                            })
                            .Where(w => w.datum != DateTime.MinValue && (!string.IsNullOrEmpty(w.foto) || !string.IsNullOrEmpty(w.icon))));
                }
                // hlJson is never null at this point, so only the count matters. With no usable
                // coupon or stamp pass, the coupon section is not built and gridCouponCarousel
                // stays null.
                if (hlJson != null && hlJson.Count != 0)
                {
                    //Datum Sortieren
                    hlJson = hlJson.OrderByDescending(o => o.datum).ToList();
                    // The merged highlights are already ordered newest validity date first,
                    // because of the descending sort on datum. Each one is turned into a display
                    // item in that order.
                    hlitemList = new List<highlightItem>();

                    foreach (var hlItem in hlJson)
                    {
                        var hlDetail = new highlightItem();
                        // The true flag and the community number are passed through to the item's
                        // own JSON loader, which decides how they are used.
                        hlDetail.loadFromJson(connection.Gnr, true, hlItem);

                        if (hlDetail != null) hlitemList.Add(hlDetail);
                    }

                    // Tile height is the container height minus three top/bottom bar heights and a
                    // fixed 60. For example, a container of 800 with a bar height of 50 gives 800
                    // − 150 − 60 = 590.
                    var kachelHeight = LayoutSettings.appContainerHeight - (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) * 3) - 60;
                    // Both branches subtract the bottom safe-area inset whenever it is positive,
                    // so this applies on every platform. An inset of 34 turns 590 into 556.
                    if (Device.RuntimePlatform == Device.iOS && Tools.safeArea.Bottom > 0)
                        kachelHeight -= Tools.safeArea.Bottom;
                    else if (Tools.safeArea.Bottom > 0)
                        kachelHeight -= Tools.safeArea.Bottom;

                    // Carousel images use the full container width and a third of the tile height.
                    // With 556, that is (int)(556 × .33) = 183. UseCentering is turned off for
                    // these images.
                    var itemImgSrcConverter = new ImageSourceValueConverter
                    {
                        PreferedWidth =  (int)LayoutSettings.appContainerWidth,
                        PreferedHeight = (int)(kachelHeight * .33),
                        UseCentering = false
                    };

                    slCouponCarousel = new TorreviaStacklayout
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };

                    // Section title label in the bonus subtitle style, truncated at the end to a
                    // single line. Its text is the upper-cased "current rewards" resource.
                    var clTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderSubTitleBonus);
                    clTitle.LineBreakMode = LineBreakMode.TailTruncation;
                    clTitle.VerticalTextAlignment = TextAlignment.Center;
                    clTitle.HorizontalTextAlignment = TextAlignment.Center;
                    clTitle.Text = AppResourceTexts.lblBonusAktuellePraemien.ToUpper();
                    clTitle.Padding = new Thickness(0, 0, 0, 0);

                    slCouponCarousel.Children.Add(clTitle);

                    // Horizontal carousel with mandatory snapping to the centered item. The peek
                    // inset of twice the left content spacing leaves part of the neighbouring
                    // tiles visible.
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
                        },
                    };
                    // The carousel itself is hidden from accessibility. Each tile template marks
                    // its own row as accessible and names it after the item title.
                    AutomationProperties.SetIsInAccessibleTree(carousel, false);

                    // Tiles from this carousel route taps through the highlight case of
                    // DoSwitchContent, which navigates using each item's own KachelFunktion.
                    carousel.ItemTemplate = getHighLightTemplate(itemImgSrcConverter, Gem2GoHttpConnection.Gem2GoFunktion.bonusHighlight);
                    // An empty highlightItem serves as the carousel's binding context. The tiles
                    // bind to their own items from ItemsSource.
                    carousel.BindingContext = new highlightItem();
                    carousel.ItemsSource = hlitemList;

                    slCouponCarousel.Children.Add(carousel);

                    // The single row gets the same height as the carousel images, so the carousel
                    // area is exactly one image tall.
                    gridCouponCarousel = new Grid
                    {
                        ColumnSpacing = 0,
                        ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
                        RowDefinitions = { new RowDefinition { Height = (int)(kachelHeight * .33) } },
                        Padding = new Thickness(0, 0, 0, 0)
                    };

                    // Grid is filled here but only attached to the page later, inside the
                    // main-thread callback.
                    gridCouponCarousel.Children.Add(slCouponCarousel, 0, 0);
                }

    		//News holen
	            NewsList = connection.getDataList<jsonNewsListItem>(Gem2GoHttpConnection.Gem2GoFunktion.news.ToString(),
		            new KeyValuePair<string, string>("detailonr", itemData.onrAsInt.ToString()),
		            new KeyValuePair<string, string>("onrgnr", itemData.onrGnrAsInt.ToString())).Result;

	            // Starts empty so that the count check below works even when the news request
	            // returned null.
	            List<jsonNewsListItem> NewsJsonList = new List<jsonNewsListItem>();
	            if (NewsList != null && NewsList.Count != 0)
	            {
		            // Copies the server list. NewsList itself stays untouched and is used later
		            // for the total count behind the "more" button.
		            NewsJsonList = NewsList.ToList();
	            }

	            if (NewsJsonList != null && NewsJsonList.Count != 0)
	            {
		            newsItemList = new List<newsItem>();

		            // Only the first five news items are shown. The rest are reached through the
		            // "more" button.
		            foreach (var newsJsonItem in NewsJsonList.Take(5))
		            {
			            var nwsDetail = new newsItem();
			            nwsDetail.loadFromJson(connection.Gnr, true, newsJsonItem);

			            if (nwsDetail != null) newsItemList.Add(nwsDetail);
		            }

		            // Same height calculation as for the coupon carousel. Its result is computed
		            // again here because that local is scoped to the coupon block.
		            var kachelHeight = LayoutSettings.appContainerHeight - (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) * 3) - 60;
		            if (Device.RuntimePlatform == Device.iOS && Tools.safeArea.Bottom > 0)
			            kachelHeight -= Tools.safeArea.Bottom;
		            else if (Tools.safeArea.Bottom > 0)
			            kachelHeight -= Tools.safeArea.Bottom;

		            var itemImgSrcConverter = new ImageSourceValueConverter
		            {
			            PreferedWidth = (int)LayoutSettings.appContainerWidth,
			            PreferedHeight = (int)(kachelHeight * .33),
			            UseCentering = false
		            };

		            slNewsCarousel = new TorreviaStacklayout
		            {
			            VerticalOptions = LayoutOptions.FillAndExpand,
			            HorizontalOptions = LayoutOptions.FillAndExpand
		            };

		            var itemTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderSubTitleBonus);
		            itemTitle.LineBreakMode = LineBreakMode.TailTruncation;
		            itemTitle.VerticalTextAlignment = TextAlignment.Center;
		            itemTitle.HorizontalTextAlignment = TextAlignment.Center;
		            itemTitle.Text = AppResourceTexts.lblNews.ToUpper();
		            itemTitle.Padding = new Thickness(0, 0, 0, 0);
		            // Unlike the coupon title, the news title is also removed from the
		            // accessibility tree.
		            AutomationProperties.SetIsInAccessibleTree(itemTitle, false);

		            slNewsCarousel.Children.Add(itemTitle);

		            // Assigning to the carousel field replaces the reference to the coupon
		            // carousel. The coupon carousel stays alive only through its grid.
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
			            },
		            };
		            AutomationProperties.SetIsInAccessibleTree(carousel, false);

		            // newsDetail is passed as the target, so tapping a news tile falls into the
		            // last branch of DoSwitchContent, which reads the tap parameter as a newsItem.
		            carousel.ItemTemplate = getHighLightTemplate(itemImgSrcConverter, Gem2GoHttpConnection.Gem2GoFunktion.newsDetail);
		            carousel.BindingContext = new highlightItem();
		            // newsItem objects are bound to the highlight template, so they need the
		            // Title, SubTitle, Image and Item properties that the template binds to.
		            carousel.ItemsSource = newsItemList;

		            slNewsCarousel.Children.Add(carousel);

		            // Same one-row grid sizing as the coupon carousel, so both sections have the
		            // same height.
		            gridNewsCarousel = new Grid
		            {
			            ColumnSpacing = 0,
			            ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
			            RowDefinitions = { new RowDefinition { Height = (int)(kachelHeight * .33) } },
			            Padding = new Thickness(0, 0, 0, 0)
		            };

		            gridNewsCarousel.Children.Add(slNewsCarousel, 0, 0);
	            }

	            // Events are only fetched when the business record's showva flag is set. Otherwise
	            // slVeranstaltungen stays empty and the section is skipped.
	            if (detailItemData[0].showva == true)
                {
                    //Veranstaltungen holen
                    VeranstaltungList = connection.getDataList<jsonVeranstaltungListItem>(Gem2GoHttpConnection.Gem2GoFunktion.eventList.ToString(),
                    new KeyValuePair<string, string>("detailonr", itemData.onrAsInt.ToString()),
                    new KeyValuePair<string, string>("onrgnr", itemData.onrGnrAsInt.ToString())).Result;

                    // A null or empty list leaves the event section empty without any message.
                    if (VeranstaltungList != null && VeranstaltungList.Count != 0)
                    {
                        // The inner count check repeats the outer one on a copy, so it always
                        // passes when reached.
                        var VAlistWeek = VeranstaltungList.ToList();
                        if (VAlistWeek.Count != 0)
                        {
                            var itemTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderSubTitleBonus);
                            itemTitle.LineBreakMode = LineBreakMode.TailTruncation;
                            itemTitle.VerticalTextAlignment = TextAlignment.Center;
                            itemTitle.HorizontalTextAlignment = TextAlignment.Center;
                            itemTitle.Text = AppResourceTexts.lblVeranstaltungsTermine.ToUpper();

                            // Only the first five events are turned into display items.
                            kalenderItemList = new List<veranstaltungItem>();

                            foreach (var VAItem in VAlistWeek.Take(5))
                            {
                                var kalDetail = new veranstaltungItem();
                                kalDetail.loadFromJson(connection.Gnr, true, VAItem);

                                if (kalDetail != null) kalenderItemList.Add(kalDetail);
                            }

                            VAListView = new TorreviaListView();
                            // If any of the shown events has a photo, the row template reserves
                            // space for a thumbnail. Because hasDateView is passed as true below,
                            // the date column is used instead.
                            var hasImages = kalenderItemList.Any(x => !string.IsNullOrEmpty(x.Foto));
                            // The selector receives an even and an odd variant of the row
                            // template, which differ in background color.
                            var dataTmpl = new AlternateColorDataTemplateSelector
                            {
                                EvenTemplate = getKalenderItemTemplate(hasImages, true, true),
                                OddTemplate = getKalenderItemTemplate(hasImages, true, false)
                            };
                            VAListView.ItemTemplate = dataTmpl;
                            // Items are wrapped as itemBase in an observable collection, and
                            // DoSwitchContent later casts tapped items back to itemBase.
                            VAListView.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<itemBase>(kalenderItemList);
                            // The list height is fixed to fit all rows without scrolling: 10
                            // scaled units plus one row height per item. With a factor of 1, a row
                            // height of 60 and 5 events, that gives 10 + 300 = 310.
                            VAListView.HeightRequest = (10 * LayoutSettings.reduzeFaktor)
                                                       + LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) *
                                                       kalenderItemList.Count;
                            // Tapping a row passes ItemTappedEventArgs, which DoSwitchContent
                            // sends to the event detail with the tapped item as source.
                            VAListView.ItemTapped += (s, e) =>
                                DoSwitchContent(s, e, Gem2GoHttpConnection.Gem2GoFunktion.veranstaltungDetail);
                            VAListView.RowHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem);
                            // The list background depends on the row count. An even count uses the
                            // odd color and an odd count uses the even color, so 5 events give
                            // ColorBackgroundEven.
                            VAListView.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(kalenderItemList.Count % 2 == 0
                                ? "ColorBackgroundOdd" : "ColorBackgroundEven"));

                            // The title goes in first so that it sits above the list. A non-zero
                            // child count later marks the section as present.
                            slVeranstaltungen.Children.Add(itemTitle);
                            slVeranstaltungen.Children.Add(VAListView);
                        }
                    }
                }

                #region Pushabo

                // Decides whether the subscribe button starts in its subscribed state.
                var hasPushAbo = false;

                // Reads the locally stored push subscriptions for this community. A null result
                // leaves hasPushAbo false.
                var tmpPush = SqlDatabase.gemeindePushList(connection.Gnr);
                if (tmpPush != null)
                {
                    // The three tags below describe the push topics this business offers. They all
                    // share the business keys and differ only in FunktionTypId and label.
                    var pushTagsToAdd = new List<pushTags>();
                    //Gutscheine
                    pushTagsToAdd.Add(new pushTags
                    {
                        Onr = itemData.onrAsInt,
                        Gnr = connection.Gnr,
                        OnrGnr = itemData.onrGnrAsInt,
                        FunktionTypId = 7222,
                        Bez = AppResourceTexts.lblPushCoupons
                    });

                    pushTagsToAdd.Add(new pushTags
                    {
                        Onr = itemData.onrAsInt,
                        Gnr = connection.Gnr,
                        OnrGnr = itemData.onrGnrAsInt,
                        FunktionTypId = 7101,
                        Bez = AppResourceTexts.lblPushNews
                    });

                    pushTagsToAdd.Add(new pushTags
                    {
                        Onr = itemData.onrAsInt,
                        Gnr = connection.Gnr,
                        OnrGnr = itemData.onrGnrAsInt,
                        FunktionTypId = 7100,
                        Bez = AppResourceTexts.lblPushVeranstaltungen
                    });

                    // True when any stored subscription has this business's Onr and OnrGnr and its
                    // FunktionTypId equals one of the three tags. A match on any single topic is
                    // enough.
                    hasPushAbo = tmpPush.Any(x => pushTagsToAdd.Any(a => a.Onr == x.Onr && a.OnrGnr == x.OnrGnr) &&
                                                  pushTagsToAdd.Any(a => a.FunktionTypId == x.FunktionTypId));
                }

                #endregion

                // The favorite lookup uses the keys from the loader data, while other lookups use
                // the keys loaded into itemData.
                var isFavorit = SqlDatabase.favoritObjektGet(data.DetailOnr.ToString(), data.DetailOnrGnr.ToString(), connection.Gnr) != null;

                // Every view is created and attached inside this callback because the method
                // itself runs off the UI thread. The order of the calls below is the order of the
                // sections on the page.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Action-bar entries must be added before LoadStartElements, because that call
                    // receives !hasActionBarItems() to decide its layout.
                    addActionBarItem(ActionType.BonusFavoriten, itemData, itemData.Bez, null, null, isFavorit);
                    // The subscribe action gets hasPushAbo as its initial state. The favorite
                    // action above gets isFavorit the same way.
                    addActionBarItem(ActionType.BonusAbo, itemData, null, null, null, hasPushAbo);
                    addActionBarItem(ActionType.GutscheinScannen, itemData);
                    addActionBarItem(ActionType.BonusWeltInfo);

                    // Builds the page header from the business photo, title and photo gallery. The
                    // other flags are passed through to the base view unchanged.
                    LoadStartElements(itemData.Foto, itemData.Title, null, !hasActionBarItems(), false, true, false, itemData.Fotos);

                    addActionsGrid();

                    // The coupon section comes first after the actions. It is only shown when the
                    // highlight grid was built.
                    if (gridCouponCarousel != null && gridCouponCarousel.Children.Count > 0)
                    {
                        // The line is only added if a section was placed earlier. Here that is
                        // never the case, since this is the first section that sets the flag.
                        if (NavSegLeiste) addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

                        NavSegLeiste = true;

                        var slCoupons = new StackLayout {Spacing = 0};
                        slCoupons.Children.Add(gridCouponCarousel);

                        // Full width is used so that the carousel peeks can reach the screen
                        // edges.
                        addContainer(ContainerType.FullWidth, slCoupons);
                    }

                    // The map is shown when at least one coordinate is a number, not NaN.
                    if (!double.IsNaN(itemData.Latitude) || !double.IsNaN(itemData.Longitude) )
                    {
                        if (NavSegLeiste) addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

                        NavSegLeiste = true;
                        //Map
                        addContainer(ContainerType.FullWidth, ViewContainer.GetMap(
                            new mapViewDataPin
                            {
                                Latitude = itemData.Latitude,
                                Longitude = itemData.Longitude,
                                PinTitle = itemData.Title,
                                PinFoto = itemData.Foto,
                                PinIcon = itemData.MapIcon,
                                PinIconDesc = itemData.MapIconDesc
                            }, connection, this));

                        // Turns on the map button in the main bar. That button uses
                        // getOnMapClickData.
                        OnBarButtons(MainPage.BarButtons.ButtonMap, true);
                    }

                        //Kontaktblock
                        var kontakt = addContactBlockBonus(null, new ContactBlockData
                        {
                            Plz = itemData.AdrPlz,
		                    Ort = itemData.AdrOrt,
		                    Hausnummer = itemData.AdrHNr,
		                    Strasse = itemData.AdrStrasse,
		                    EMail = itemData.AdrEmail,
		                    Web = itemData.AdrLink,
		                    WebBez = itemData.AdrLinkBez,
		                    Telefon1 = itemData.AdrTel1,
		                    Telefon2 = itemData.AdrTel2 }, ContactBlockVerwendung.Kontakt);

                        // The contact heading is only added when the contact block has at least
                        // one child, so an empty block gets no heading.
                        if (kontakt != null && kontakt.Children.Count > 0)
                        {
                            //Kontaktüberschrift
                            var lblKontakt = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderSubTitleBonus);
                            lblKontakt.LineBreakMode = LineBreakMode.TailTruncation;
                            lblKontakt.VerticalTextAlignment = TextAlignment.Center;
                            lblKontakt.HorizontalTextAlignment = TextAlignment.Center;
                            lblKontakt.Text = AppResourceTexts.lblKontakt.ToUpper();

                            addContainer(ContainerType.Content, lblKontakt);
                        }

                        // The contact block is added even with zero children as long as it is not
                        // null. This and the description section do not touch the separator flag.
                        if (kontakt != null) addContainer(ContainerType.Content, kontakt);

                        // The description is shown only when the record has text. It appears as an
                        // expandable web view in rounded corners.
                        if(!string.IsNullOrEmpty(itemData.Text))
                        {
                            // Background container bound to the odd theme color. It is not
                            // attached to the page afterwards.
                            var expanderBodyGrid = new StackLayout { Spacing = 0, 
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            };
                            expanderBodyGrid.SetBinding(BackgroundColorProperty,ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
                            // The description expander gets the description title and the item
                            // text. The two flags are passed through to the base helper.
                            var contentExpander = GetWebViewExpander(AppResourceTexts.lblBonusBeschreibung,itemData.Text,false, true);
                            var expanderGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand};
                            expanderGrid.Children.Add(contentExpander);
                            // Clips the expander to rounded corners scaled by reduzeFaktor. It has
                            // no border and no shadow.
                            var panView = new Xamarin.Forms.PancakeView.PancakeView
                            {
                                CornerRadius = 10 * LayoutSettings.reduzeFaktor,
                                Border = new Xamarin.Forms.PancakeView.Border{Thickness = 0, Color = Color.Transparent},
                                Padding = 0,
                                Content = expanderGrid,
                                HasShadow = false,
                                IsClippedToBounds = true
                            };

                            var viewContainer = new StackLayout { Spacing = 0 };
                            viewContainer.Children.Add(panView);
                            addContainer(ContainerType.Content, viewContainer);
                        }

                        // The news section follows the description, with a separator if an earlier
                        // section set the flag.
                        if (gridNewsCarousel != null && gridNewsCarousel.Children.Count > 0)
                        {
                            if (NavSegLeiste) addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

                            NavSegLeiste = true;

                            var slNews = new StackLayout { Spacing = 0, Padding = new Thickness(0, 0, 0, 0) };
                            slNews.Children.Add(gridNewsCarousel);

                            // The "more" button opens the full news list for this business. It
                            // passes itemData as the tap parameter so that DoSwitchContent can
                            // read its keys.
                            var filterBtnNews = new TerminFilter.FilterButton(AppResourceTexts.lblMehr, 0,  false);
                            filterBtnNews.WidthRequest = LayoutSettings.appContainerWidth / 3;
                            filterBtnNews.Clicked += (s, e) =>
                                DoSwitchContent(s, new TappedEventArgs(itemData), Gem2GoHttpConnection.Gem2GoFunktion.news);

                            slMehrNews = new StackLayout { Spacing = 0, HorizontalOptions = LayoutOptions.Center, Padding = new Thickness(0, 0, 0, 0) };
                            slMehrNews.Children.Add(filterBtnNews);

                            // Visible only when the server returned more than five news items, the
                            // number shown in the carousel, and news are not marked as filtered.
                            // For example, 7 news items show the button and 5 do not.
                            slMehrNews.IsVisible = NewsList != null && NewsList.Count > 5 && !newsAreFiltered;

                            // The button stack goes in as an extra layout argument, next to the
                            // news grid.
                            addContainer(ContainerType.FullWidth, slNews, null, slMehrNews);
                        }

                        // The event section exists only if the showva flag was set and at least
                        // one event was loaded. In that case the title and the list were added
                        // above.
                        if (slVeranstaltungen.Children.Count > 0)
                        {
                            if (NavSegLeiste) addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

                            NavSegLeiste = true;

                            // The "more" button for events opens the full event list for this
                            // business, the same way the news button does.
                            var filterBtnVA = new TerminFilter.FilterButton(AppResourceTexts.lblMehr, 0, false);
                            filterBtnVA.WidthRequest = LayoutSettings.appContainerWidth / 3;
                            filterBtnVA.Clicked += (s, e) =>
                                DoSwitchContent(s, new TappedEventArgs(itemData), Gem2GoHttpConnection.Gem2GoFunktion.veranstaltung);

                            slMehrVA = new StackLayout { Spacing = 0, HorizontalOptions = LayoutOptions.Center, Padding = new Thickness(0, 0, 0, 0) };
                            slMehrVA.Children.Add(filterBtnVA);

                            // Same rule as for news: the button shows only when there are more
                            // than five events and events are not marked as filtered.
                            slMehrVA.IsVisible = VeranstaltungList != null && VeranstaltungList.Count > 5 && !vaAreFiltered;

                            addContainer(ContainerType.Content, slVeranstaltungen, null, slMehrVA);
                        }

                        // Industry text is HTML shown in a web view, with the record's own
                        // heading. It is skipped when empty.
                        if (!string.IsNullOrEmpty(itemData.Branchen))
                        {
                            var webView = new WebViewRender(true, false, false);
                            webView.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
                            webView.HtmlBodyContent = itemData.Branchen;
                            addBonusContainer(ContainerType.Content, webView, itemData.BranchenUe);
                        }

                    // Product text is also HTML, with a fixed "products" heading from the
                    // resources.
                    if (!string.IsNullOrEmpty(itemData.Produkte))
                    {
                        var webView = new WebViewRender(true, false, false);
                        webView.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
                        webView.HtmlBodyContent = itemData.Produkte;
                        addBonusContainer(ContainerType.Content, webView, AppResourceTexts.lblProducts);
                    }

                    // The opening-hours block is used when there is hours text or any status other
                    // than Keine. The alternative Zeiten text is only used when neither applies.
                    if (!string.IsNullOrEmpty(itemData.Oeffnungszeiten) || itemData.Oeffnungsstatus != Oeffnungsstatus.Keine)
                        {
                            var zeitenContainer = new StackLayout();

                            // The heading text comes from the record, not from the resources.
                            var lblZeitenUeberschrift = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlockFrameBonus);
                            lblZeitenUeberschrift.Text = itemData.Oeffnungszeitenue;

                            // Only open and closed get a colored status line. Any other status
                            // adds neither the heading nor a status label.
                            switch (itemData.Oeffnungsstatus)
                            {
                                // An open business gets a green "now open" line under the heading.
                                case Oeffnungsstatus.Geoeffnet:
                                    var lblGo = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                                    
                                    lblGo.Text = AppResourceTexts.lblNowOpen;
                                    lblGo.TextColor = Color.Green;

                                    zeitenContainer.Children.Add(lblZeitenUeberschrift);
                                    zeitenContainer.Children.Add(lblGo);
                                    break;
                                // A closed business gets a red "now closed" line under the
                                // heading.
                                case Oeffnungsstatus.Geschlossen:
                                    var lblGc = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                                    
                                    lblGc.Text = AppResourceTexts.lblNowClosed;
                                    lblGc.TextColor = Color.Red;

                                    zeitenContainer.Children.Add(lblZeitenUeberschrift);
                                    zeitenContainer.Children.Add(lblGc);
                                    break;
                            }

                            // The container is only placed when hours text exists. A status with
                            // empty hours text builds labels that never reach the page.
                            if (!string.IsNullOrEmpty(itemData.Oeffnungszeiten))
                            {
                                var webView = new WebViewRender(true, false, false);
                                webView.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
                                webView.HtmlBodyContent = itemData.Oeffnungszeiten;
                                zeitenContainer.Children.Add(webView);

                                // The heading and status labels are already inside
                                // zeitenContainer, so no separate title is passed here.
                                addBonusContainer(ContainerType.Content, zeitenContainer);
                            }
                        }
                        else if (!string.IsNullOrEmpty(itemData.Zeiten))
                        {
                            // Fallback HTML block with the emergency-service-hours heading.
                            var webView = new WebViewRender(true, false, false);
                            webView.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
                            webView.HtmlBodyContent = itemData.Zeiten;
                            addBonusContainer(ContainerType.Content, webView, AppResourceTexts.lblNotdienstZeiten);
                        }

                        // Contact persons are added last, after all other sections on the page.
                        AddAnsprechpersonen();
                    });
            }
        }

        /// <summary>
        /// Builds the row template for the event list. Rows have a fixed height, a left column with
        /// either a day/month date stack or a thumbnail, a title and subtitle, and a trailing
        /// arrow. The caller in this file always passes hasDateView as true, so the thumbnail
        /// branch only runs for other callers. even selects the alternating background color.
        /// </summary>
        protected DataTemplate getKalenderItemTemplate(bool hasImages, bool hasDateView, bool even)
        {
            return new DataTemplate(() =>
            {
                // The left padding is only applied with the date view. The first column is the
                // list-image width with the date view, the list-image width plus spacing with
                // thumbnails, or 0 when neither is used.
                var itemRow = new Grid
                {
                    Padding = new Thickness(hasDateView ? LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) : 0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = hasDateView ? LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImage) : hasImages ? LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing) : 0 },
                        new ColumnDefinition()
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) }
                    }
                };
                // The even variant uses the even color and the odd variant the odd color. The same
                // choice is used again for the shimmer below.
                itemRow.SetBinding(VisualElement.BackgroundColorProperty,
                    ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));

                var lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                // Remains null when there is neither a date view nor thumbnails, and then the
                // first column stays empty.
                View layout = null;

                if (hasDateView)
                {
                    // Two equal rows hold the day above and the month below.
                    var dateGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0,
                        ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } },
                        Padding = new Thickness(5, 0, 0, 0),
                        RowDefinitions =
                        {
                            new RowDefinition(),
                            new RowDefinition()
                        }
                    };

                    var lblTag = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListDateItem);
                    // The converter receives the "dd" parameter and the result is formatted with
                    // "{0}.", so a trailing dot follows the day.
                    lblTag.SetBinding(Label.TextProperty, new Binding("DateListViewDate", BindingMode.OneWay, new ListSourceValueConverter(), "dd", "{0}."));
                    lblTag.HorizontalOptions = LayoutOptions.Center;
                    // The day sits at the bottom of its row and the month at the top of its row,
                    // so the two lines meet in the middle.
                    lblTag.VerticalOptions = LayoutOptions.End;

                    dateGrid.Children.Add(lblTag, 0, 0);

                    var lblMonat = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListDateItem);
                    // Same binding as the day, with the "MM" parameter for the month.
                    lblMonat.SetBinding(Label.TextProperty, new Binding("DateListViewDate", BindingMode.OneWay, new ListSourceValueConverter(), "MM", "{0}."));
                    lblMonat.HorizontalOptions = LayoutOptions.Center;
                    lblMonat.VerticalOptions = LayoutOptions.Start;

                    dateGrid.Children.Add(lblMonat, 0, 1);

                    layout = dateGrid;
                } else if (hasImages)
                {
                    // Thumbnail branch: a cached image with a shimmer placeholder of the same size
                    // behind it.
                    var img = new CachedImageFF();
                    LayoutSettings.setLayoutImage(img, LayoutSettings.LayoutImage.ListImage);
                    // Takes one unit off the list-image height set by the layout helper. The
                    // shimmer below copies the reduced value.
                    img.HeightRequest = img.HeightRequest - 1;

                    var shimmer = new Syncfusion.XForms.Shimmer.SfShimmer();
                    Grid template = new Grid
                    {
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = GridLength.Star },
                        },
                        RowDefinitions =
                        {
                            new RowDefinition {Height = GridLength.Star },
                        }
                    };

                    // The shimmer draws a box in the row background color as its custom view, so
                    // the placeholder matches the row.
                    var shimmerBackground = new BoxView
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };
                    shimmerBackground.SetBinding(VisualElement.BackgroundColorProperty,
                        ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                    template.Children.Add(shimmerBackground, 0, 0);

                    shimmer.CustomView = template;
                    shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.WaveColorProperty,
                        ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                    shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.ColorProperty,
                        ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                    // The size is copied from the image after its height was reduced, so the
                    // placeholder and the image cover the same area.
                    shimmer.WidthRequest = img.WidthRequest;
                    shimmer.HeightRequest = img.HeightRequest;
                    AbsoluteLayout abs = new AbsoluteLayout();
                    abs.Children.Add(shimmer);
                    // The image is added after the shimmer, so it is drawn on top of it.
                    abs.Children.Add(img);

                    // Once the image has loaded, the shimmer is stopped and hidden on the main
                    // thread. The loading event is not guaranteed to fire on the main thread.
                    img.AfterLoading += delegate (object sender, EventArgs ev)
                    {
                        Device.BeginInvokeOnMainThread((() =>
                        {
                            shimmer.IsActive = false; 
                            shimmer.IsVisible = false;    
                        }));
                    };

                    // The shimmer and the image both follow the item's HasImage flag, so items
                    // without an image show neither.
                    shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.IsActiveProperty, "HasImage");
                    img.SetBinding(VisualElement.IsVisibleProperty, "HasImage");
                    // The image URL comes from the item's Image property through the class-level
                    // list-image converter.
                    img.SetBinding(CachedImageFF.CacheUrlSource, "Image", BindingMode.OneWay,
                                imageSrcConverter);

                    shimmer.SetBinding(VisualElement.IsVisibleProperty, "HasImage");

                    // Whenever the title text changes, the image alt text is set to the title.
                    // Outside iOS, the resource prefix is added before the title.
                    lblTitle.PropertyChanged += delegate (object sender, PropertyChangedEventArgs ev)
                    {
                        if (ev.PropertyName == Label.TextProperty.PropertyName)
                            img.AltText = (Device.RuntimePlatform != Device.iOS ? AppResourceTexts.sprbildfor + " " : "") + " " + lblTitle.Text;
                    };

                    layout = abs;
                }

                if (layout != null)
                {
                    // Width and height of −1 mean automatic size. The Y value of .5 with
                    // YProportional centers the block vertically in the row, while X stays at 0.
                    AbsoluteLayout.SetLayoutBounds(layout, new Rectangle(0, .5, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(layout, AbsoluteLayoutFlags.YProportional);

                    itemRow.Children.Add(new AbsoluteLayout
                    {
                        Children = { layout }
                    }, 0, 0);
                }

                // Title and subtitle are centered vertically in the second column.
                var itemTextContainer = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand };
                lblTitle.SetBinding(Label.TextProperty, "Title");
                itemTextContainer.Children.Add(lblTitle);

                var lblSubTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                lblSubTitle.SetBinding(Label.TextProperty, "SubTitle");
                itemTextContainer.Children.Add(lblSubTitle);

                itemRow.Children.Add(itemTextContainer, 1, 0);

                // Adds the trailing arrow from the base view to the row grid.
                AddArrowToList(itemRow);

                // A ViewCell is returned because the template is used by a list view.
                return new ViewCell
                {
                    View = itemRow
                };
            });
        }

        /// <summary>
        /// Builds the carousel tile template used for highlights and news. Each tile is a rounded
        /// image, darkened by the base helper, with a shimmer placeholder and a translucent bottom
        /// band holding the title. The converter fixes both the image request size and the tile
        /// size, and fnc decides how a tap is routed.
        /// </summary>
        protected DataTemplate getHighLightTemplate(ImageSourceValueConverter isvc, Gem2GoHttpConnection.Gem2GoFunktion fnc)
        {
            return new DataTemplate(() =>
            {
                var shimmer = new Syncfusion.XForms.Shimmer.SfShimmer();
                // The shimmer's custom view is a box in the even background color that fills the
                // tile.
                Grid template = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                    },
                    RowDefinitions =
                    {
                        new RowDefinition {Height = GridLength.Star },
                    }
                };
                var shimmerBackground = new BoxView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                shimmerBackground.SetBinding(VisualElement.BackgroundColorProperty,
                    ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
                template.Children.Add(shimmerBackground, 0, 0);

                shimmer.CustomView = template;
                // The shimmer takes the converter's preferred size so the placeholder matches the
                // final image.
                shimmer.WidthRequest = isvc.PreferedWidth;
                shimmer.HeightRequest = isvc.PreferedHeight;
                shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.WaveColorProperty,
                    ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.ColorProperty,
                    ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
                // Bounds of (0, 0, 1, 1) with SizeProportional make the shimmer cover its whole
                // parent.
                AbsoluteLayout.SetLayoutBounds(shimmer, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(shimmer, AbsoluteLayoutFlags.SizeProportional);

                // Half of the content spacing on each side gives the gap between neighbouring
                // tiles, because the carousel itself has no item spacing.
                var itemRow = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition()
                    },
                    Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0)
                };

                var img = new CachedImageFF();
                img.HeightRequest = isvc.PreferedHeight;
                img.WidthRequest = isvc.PreferedWidth;
                // AspectFill crops the image to fill the fixed tile size instead of letting it get
                // smaller.
                img.Aspect = Aspect.AspectFill;
                AutomationProperties.SetIsInAccessibleTree(img, false);
                img.VerticalOptions = LayoutOptions.Start;
                AbsoluteLayout.SetLayoutBounds(img, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(img, AbsoluteLayoutFlags.SizeProportional);

                // The base helper wraps the image in a layout. Later children of that layout are
                // drawn on top of the image.
                var darkedImg = getDarkedImage(img, 0);

                AbsoluteLayout.SetLayoutBounds(darkedImg, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(darkedImg, AbsoluteLayoutFlags.SizeProportional);

                // The title band sits at the bottom of the tile and stretches across its full
                // width.
                var overlayImg = new AbsoluteLayout
                {
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };

                // The band background is the bonus main color at half opacity.
                var overlayBackground = new BoxView { Color = ThemeColor.Instance.ColorBonusWeltMainColor, Opacity = 0.5 };
                AbsoluteLayout.SetLayoutBounds(overlayBackground, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(overlayBackground, AbsoluteLayoutFlags.SizeProportional);

                // Only the bottom corners are rounded, so they match the tile's rounded container.
                var pancakeBackground =
                    new Xamarin.Forms.PancakeView.PancakeView
                    {
                        CornerRadius = new
                            CornerRadius(0, 0, 10 * LayoutSettings.reduzeFaktor, 10 * LayoutSettings.reduzeFaktor),
                        Border = new Xamarin.Forms.PancakeView.Border { Thickness = 0, Color = Color.Transparent },
                        Padding = 0,
                        Content = overlayBackground,
                        HasShadow = false,
                        IsClippedToBounds = true
                    };
                AbsoluteLayout.SetLayoutBounds(pancakeBackground, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(pancakeBackground, AbsoluteLayoutFlags.SizeProportional);

                overlayImg.Children.Add(pancakeBackground);

                // The title is centered in the band, with content spacing at the sides and 5
                // scaled units above and below.
                var overlayStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 5 * LayoutSettings.reduzeFaktor, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 5 * LayoutSettings.reduzeFaktor)
                };

                var lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderTitle);
                lblTitle.LineBreakMode = LineBreakMode.TailTruncation;
                lblTitle.VerticalTextAlignment = TextAlignment.Center;
                lblTitle.HorizontalTextAlignment = TextAlignment.Center;
                lblTitle.TextColor = Color.White;

                // The subtitle label gets its binding below but is never added to the band, so
                // only the title is visible.
                var lblSub = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderSubTitle);
                lblSub.VerticalTextAlignment = TextAlignment.Center;
                lblSub.HorizontalTextAlignment = TextAlignment.Center;
                lblSub.TextColor = Color.White;

                overlayStack.Children.Add(lblTitle);


                // The size of (1, 1) with SizeProportional makes the title stack fill the band.
                // The Y value of 1 is absolute because position is not proportional here.
                AbsoluteLayout.SetLayoutBounds(overlayStack, new Rectangle(0, 1, 1, 1));
                AbsoluteLayout.SetLayoutFlags(overlayStack, AbsoluteLayoutFlags.SizeProportional);

                overlayImg.Children.Add(overlayStack);

                // Bounds (0, 1, 1, −1) with proportional position and width pin the band to the
                // bottom edge at full width. The height is set below.
                AbsoluteLayout.SetLayoutBounds(overlayImg, new Rectangle(0, 1, 1, -1));
                AbsoluteLayout.SetLayoutFlags(overlayImg, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

                // The band is twice the title font size tall. With a font size of 16, it is 32
                // units tall.
                overlayImg.HeightRequest = lblTitle.CustomFontSize * 2;

                // The band goes on top of the darkened image.
                darkedImg.Children.Add(overlayImg);

                // Places the shimmer at index 1 of the darkened layout, so it is drawn above the
                // first child and below later children such as the band.
                darkedImg.Children.Insert(1, shimmer);

                // Hides the shimmer once the image has loaded. The switch back to the main thread
                // is needed because the event may come from another thread.
                img.AfterLoading += delegate (object sender, EventArgs ev)
                {
                    Device.BeginInvokeOnMainThread((() =>
                    {
                        shimmer.IsActive = false; 
                        shimmer.IsVisible = false;    
                    }));
                };

                // The tile's accessible name follows the title text. On non-iOS platforms the
                // resource prefix is added first.
                lblTitle.PropertyChanged += delegate (object sender, PropertyChangedEventArgs ev)
                {
                    if (ev.PropertyName == Label.TextProperty.PropertyName)
                        AutomationProperties.SetName(itemRow, (Device.RuntimePlatform != Device.iOS ? AppResourceTexts.sprbildfor + " " : "") + " " + lblTitle.Text);
                };

                lblTitle.SetBinding(Label.TextProperty, "Title");
                lblSub.SetBinding(Label.TextProperty, "SubTitle");

                // The URL comes from the item's Image property, through the converter that was
                // passed in.
                img.SetBinding(CachedImageFF.CacheUrlSource, "Image", BindingMode.OneWay,
                    isvc);
                // Rounds all four corners and clips the darkened image to them.
                var containerLayout =
                    new Xamarin.Forms.PancakeView.PancakeView
                    {
                        CornerRadius = 10 * LayoutSettings.reduzeFaktor,
                        Border = new Xamarin.Forms.PancakeView.Border { Thickness = 0, Color = Color.Transparent },
                        Padding = 0,
                        Content = darkedImg,
                        HasShadow = false,
                        IsClippedToBounds = true
                    };
                // The inner container is hidden from accessibility. The row itself is exposed
                // below with the name set from the title.
                AutomationProperties.SetIsInAccessibleTree(containerLayout, false);

                itemRow.Children.Add(containerLayout, 0, 0);

                var tghRow = new TapGestureRecognizer();
                // The tap parameter is bound to the item's Item property. DoSwitchContent casts
                // this parameter to highlightItem or newsItem.
                tghRow.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Item");
                tghRow.Tapped += (sender, ev) =>
                {
                    // Taps do nothing when the function is undefined.
                    if (fnc != Gem2GoHttpConnection.Gem2GoFunktion.undefined) DoSwitchContent(sender, ev, fnc);
                };

                itemRow.GestureRecognizers.Add(tghRow);
                AutomationProperties.SetIsInAccessibleTree(lblTitle, false);
                AutomationProperties.SetIsInAccessibleTree(itemRow, true);

                return itemRow;
            });
        }

        /// <summary>
        /// Turns a tap into a navigation request to the generic view. List rows pass
        /// ItemTappedEventArgs and go straight to fnkt with the tapped item. Gesture taps and
        /// "more" buttons pass TappedEventArgs and are split by function. Any other event type is
        /// ignored.
        /// </summary>
        protected virtual void DoSwitchContent(object sender, EventArgs e, Gem2GoHttpConnection.Gem2GoFunktion fnkt)
        {
            // List-row taps also pass the loader's tile position on, which the other branches do
            // not.
            if (e is ItemTappedEventArgs)
                OnSwitchContent(sender, new LoadContentEventArgs
                {
                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                    TargetFunktion = fnkt,
                    KachelPosition = _loaderData.KachelPosition,
                    SourceItemData = (itemBase)((ItemTappedEventArgs)e).Item
                });
            else if(e is TappedEventArgs)
            {
                // The "more" buttons pass itemData as the parameter. A new item is built that
                // keeps the keys and carries a list title for the events or news list.
                if (fnkt == Gem2GoHttpConnection.Gem2GoFunktion.veranstaltung || fnkt == Gem2GoHttpConnection.Gem2GoFunktion.news)
                {
                    // The cast requires the parameter to be a gelbeseiteItem. The "more" buttons
                    // above meet this by passing itemData.
                    var sourceItemData = (gelbeseiteItem)((TappedEventArgs)e).Parameter;

                    OnSwitchContent(sender, new LoadContentEventArgs
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = fnkt,
                        SourceItemData = new gelbeseiteItem
                        {
                            Bez = fnkt == Gem2GoHttpConnection.Gem2GoFunktion.veranstaltung
                                ? AppResourceTexts.lblVeranstaltungen : AppResourceTexts.lblNews,
                            onr = sourceItemData.onr,
                            onrgnr = sourceItemData.onrgnr,
                        }
                    });
                }
                else if (fnkt == Gem2GoHttpConnection.Gem2GoFunktion.bonusHighlight)
                {
                    // Highlight tiles navigate to the function stored in the item, for example the
                    // coupon or stamp-pass detail set when the highlights were built.
                    var sourceItemData = (highlightItem)((TappedEventArgs)e).Parameter;
                    // The highlight item itself is passed as the source, so the target view
                    // receives its keys and data.
                    OnSwitchContent(sender, new LoadContentEventArgs
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = sourceItemData.KachelFunktion,
                        SourceItemData = sourceItemData,
                    });
                }
                else

                    OnSwitchContent(sender, new LoadContentEventArgs
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = fnkt,
                        SourceItemData = (newsItem)((TappedEventArgs)e).Parameter
                    });
            }
        }
        /// <summary>
        /// Adds up to three contact-person blocks, the board contact and two contact persons, each
        /// followed by a separator line. Each block is shown only when its first or last name is
        /// set. The heading is the stored function, or the generic contact label when that is
        /// empty.
        /// </summary>
        private void AddAnsprechpersonen()
        {
            // Records with type id "2" get no contact-person blocks at all.
            if (itemData.TypId != "2")
            {
                // A board member with neither first nor last name gets no block, even if address
                // or phone fields are set.
                var vorstandBlock = string.IsNullOrEmpty(itemData.VorVorname) && string.IsNullOrEmpty(itemData.VorNachname) ? null :
                                    addContactBlockBonus(!string.IsNullOrEmpty(itemData.VorFunktion) ? itemData.VorFunktion : AppResourceTexts.contactContact,  new ContactBlockData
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
                                        Telefon1 = itemData.VorTel1 }
                                        , ContactBlockVerwendung.Vorstand);

                // The separator goes in as the second layout of the container, so each block
                // carries its own line.
                if (vorstandBlock != null) addContainer(ContainerType.Content, vorstandBlock, layout2: LayoutSettings.getLayoutLine());

                // The first contact person follows the same rules, filled from the Kon fields.
                var ansprechpartnerBlock1 = string.IsNullOrEmpty(itemData.KonVorname) && string.IsNullOrEmpty(itemData.KonNachname) ? null :
                    addContactBlockBonus(!string.IsNullOrEmpty(itemData.KonFunktion) ? itemData.KonFunktion : AppResourceTexts.contactContact, new ContactBlockData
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
                    }, ContactBlockVerwendung.Ansprechperson);

                if (ansprechpartnerBlock1 != null) addContainer(ContainerType.Content, ansprechpartnerBlock1, layout2: LayoutSettings.getLayoutLine());

                // The second contact person uses the fields ending in 2, and its phone comes from
                // KonTel2.
                var ansprechpartnerBlock2 = string.IsNullOrEmpty(itemData.KonVorname2) && string.IsNullOrEmpty(itemData.KonNachname2) ? null :
                                            addContactBlockBonus(!string.IsNullOrEmpty(itemData.KonFunktion2) ? itemData.KonFunktion2 : AppResourceTexts.contactContact, new ContactBlockData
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
                                            }, ContactBlockVerwendung.Ansprechperson);

                // When all three blocks are skipped, the page ends with the opening-hours or times
                // section.
                if (ansprechpartnerBlock2 != null) addContainer(ContainerType.Content, ansprechpartnerBlock2, layout2: LayoutSettings.getLayoutLine());

                
            }
        }
    }
}
