/*
 * Shows awards earned with collected points, in two modes chosen by loadDetailData: one award's
 * detail page, or a filterable list of one route's awards with a points total, a progress bar and
 * a two-column image grid. In list mode the awards and the route filter come from a server request
 * and the user's points come from SQLite items. Selecting a filter entry rebuilds the route
 * section, and awards whose points threshold is met but that are not yet stored in SQLite are
 * queued as overlay pop-ups. ShowNextPopUp puts the pop-ups onto alRootLayout one at a time;
 * closing one stores its award and shows the next. Tiles below the first screen get their image
 * URL later from the scroll handler, and tapping a tile or a pop-up's more button opens the award
 * detail through DoSwitchContent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Forms;
using System.Runtime.CompilerServices;


namespace Gem2Go.views
{
	public class awardDetailView : MasterDetailView
	{
        /// <summary>
        /// Every award from the last list response, across all routes; it is replaced on each list
        /// load, and both the filter handler and the pass over the other routes read it.
        /// </summary>
        List<awardItem> awardList;
        /// <summary>
        /// The selected route's awards in the same order as the tiles in fotoContainer; the scroll
        /// handler pairs entry i of this list with grid child i, so both must be built from the
        /// same filter over awardList.
        /// </summary>
        List<awardItem> fotoAwardList = new List<awardItem>();
        /// <summary>
        /// Null until the first filter selection builds a route section; the scroll handler does
        /// nothing while it is null. Each selection replaces it with a new grid.
        /// </summary>
        Grid fotoContainer;

        /// <summary>
        /// Pop-up overlays waiting to be shown, last in first out, so ShowNextPopUp shows the most
        /// recently pushed one first.
        /// </summary>
        Stack<AbsoluteLayout> popUps = new Stack<AbsoluteLayout>();
        /// <summary>
        /// Awards that already have a pop-up queued; its Add returns false for an award already in
        /// the set, so running the filter handler again does not queue the same award twice.
        /// </summary>
        HashSet<awardItem> queuedAwards = new HashSet<awardItem>();
        /// <summary>
        /// The overlay last put on screen. ShowNextPopUp treats it as finished once it is hidden or
        /// detached.
        /// </summary>
        AbsoluteLayout currentPopUp;

		public awardDetailView()
        {

            awardList = new List<awardItem>();


            // Image loading for grid tiles below the first screen is deferred to this handler.
            scrollView.Scrolled += ScrollView_Scrolled;


        }

        /// <summary>
        /// Navigates to the detail page of the award carried by a tap. Every tap recognizer in this
        /// view that calls it sets CommandParameter to an awardItem, and that value arrives here as
        /// tapArgs.Parameter.
        /// </summary>
        protected override void DoSwitchContent(object sender, EventArgs e)
        {

            // Only taps lead to navigation; any other event args are ignored.
            if (e is TappedEventArgs tapArgs)
            {
                
                // The target view is opened with awardDetails and the tapped award as source item,
                // keeping the current tile position.
                OnSwitchContent(sender, new LoadContentEventArgs()
                {
                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                    TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.awardDetails,
                    KachelPosition = this._loaderData.KachelPosition,

                    SourceItemData = (awardItem)tapArgs.Parameter
                });

            }
        }

        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }


        /// <summary>
        /// Builds the page in one of two modes. If the source item is an awardItem it shows that
        /// award alone; otherwise it loads the award list and the route filter from the server and
        /// builds the filterable list with its pop-ups.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {


            // Single-award mode: no request is made, because everything shown comes from the award
            // object.
            if (data.SourceItem != null && data.SourceItem is awardItem)
            {

                awardItem awardItem = (awardItem)data.SourceItem;
                

                Device.BeginInvokeOnMainThread(() => {

                    // The award photo is only shown once the award is reached; before that the
                    // header gets an empty image value.
                    this.LoadStartElements(awardItem.reached ? awardItem.foto : "", awardItem.Title, null, true, false, true,false);

                    // A reached award shows its text, otherwise its info; the web view is only
                    // added when the chosen string is not empty.
                    if (!string.IsNullOrEmpty(awardItem.reached? awardItem.text : awardItem.info))
                    {
                        WebViewRender wv = new WebViewRender(false, false, true)
                        {
                            HtmlBodyContent = awardItem.reached ? awardItem.text : awardItem.info
                        };

                        this.addContainer(ContainerType.FullWidth, wv);
                    }

                    if (awardItem.reached)
                    {
                        //add award in SqliteDb
                        var sqlList = SqlDatabase.AwardList(connection.Gnr);
                        // The award is stored only if no stored row matches it on Gnr, routesonr
                        // and onr, so opening the same reached award again adds no duplicate.
                        if(sqlList == null || !sqlList.Any(a=> a.Gnr == connection.Gnr && a.routesonr == awardItem.routesonr && a.onr == awardItem.onr))
                        { 
                          SqlDatabase.AwardAdd(awardItem);
                        }
                    }

                });

               
                
            }
            else
            {

                // The request waits on .Result, so the calling thread blocks until the server
                // answers. The detail key is sent as the "onrgnr" parameter.
                List<jsonAward> jsonAwardList = connection.getDataList<jsonAward>(data.Funktion.ToString(), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;

                // A null or empty response builds nothing, leaving the page without content.
                if (jsonAwardList != null && jsonAwardList.Count > 0)
                {
                    // A fresh list replaces the old one, so awards from an earlier load are not
                    // carried over.
                    awardList = new List<awardItem>();

                    // Only the first element of the response is used, both for the awards and for
                    // the filter entries below.
                    foreach (jsonAwardItem ji in jsonAwardList[0].awards)
                    {
                        var item = new awardItem();
                        item.loadFromJson(connection.Gnr, true, ji);
                       
                        awardList.Add(item);
                    }

                    List<ListBoxHelper.ListBoxEntry> awardFilter = new List<ListBoxHelper.ListBoxEntry>();

                    foreach (jsonAwardFilter ji in jsonAwardList[0].filter)
                    {
                        // A filter entry's Value is a route number (routesonr), which the
                        // selection handler compares with each award's routesonr.
                        awardFilter.Add(new ListBoxHelper.ListBoxEntry { Value = ji.routesonr, Text = ji.bez });
                    }


                    Device.BeginInvokeOnMainThread(() => {

                        List<schnitzeljagdUserPunkteItem> sqlSchnitzelJagdItems;


                        // The user's point items are read from SQLite, using the two stored
                        // settings as query arguments.
                        sqlSchnitzelJagdItems = SqlDatabase.SchnitzelJagdList(connection.Gnr, SqlDatabase.getSetting(0, userSetting.SettingType.SchnitzelJagdPunkte, ""), SqlDatabase.getSetting(0, userSetting.SettingType.SchnitzelJagdMaxEnd, ""));
                        if (sqlSchnitzelJagdItems != null)
                        {
                            foreach (var sqlSchnitzelJagdItem in sqlSchnitzelJagdItems)
                            {
                                // An item counts as active if any filter entry has value 0 or
                                // equals the item's onrAsInt. For example, filter values {3, 5}
                                // make items 3 and 5 active, while a single entry 0 makes every
                                // item active. The flag is written back for each item.
                                sqlSchnitzelJagdItem.aktiv = awardFilter.Any(a => (int)a.Value == 0 || (int)a.Value == sqlSchnitzelJagdItem.onrAsInt);
                                SqlDatabase.SchnitzelJagdUpdate(sqlSchnitzelJagdItem);
                            }
                        }


                        // A non-null source item in this mode is cast to menuItem for the title;
                        // without one the default awards label is used.
                        this.LoadStartElements(null, (data.SourceItem != null) ? ((menuItem)data.SourceItem).Title : AppResourceTexts.lblAwards, null,false,false,true,false);

                        FilterCombo comboAwardFilter = new FilterCombo(AppResourceTexts.lblFontSize, false, false, null, null, true);

                        // The combo gets a source only when the response held filter entries.
                        if (awardFilter.Any())
                            comboAwardFilter.ComboBoxSource = awardFilter;


                        Grid grFilter = new Grid
                        {
                            Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)),
                            ColumnDefinitions =
                            {
                                new ColumnDefinition
                                {
                                    Width = GridLength.Auto
                                },
                                new ColumnDefinition()
                            }
                        };

                        grFilter.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));

                        StackLayout slFilter = new StackLayout()
                        {
                            Padding = new Thickness(0, 0, 0, LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot))
                        };

                        slFilter.Children.Add(grFilter);

                        TextLabel lblFilter = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFilterActionLarger);
                        lblFilter.VerticalOptions = LayoutOptions.Center;
                        lblFilter.Text = "";

                        grFilter.Children.Add(lblFilter, 0, 0);
                        grFilter.Children.Add(comboAwardFilter, 1, 0);

                        // The filter row is only visible with two or more routes, since a single
                        // entry offers no choice.
                        slFilter.IsVisible = awardFilter.Count > 1;

                        this.addContainer(ContainerType.FullWidth, slFilter, true, true, null, null, true);


                        // This container stays in place and is emptied and refilled by each filter
                        // selection.
                        StackLayout slDetailData = new StackLayout();

                        this.addContainer(ContainerType.FullWidth, slDetailData, true, true, null, null, true);

                         
                        // Rebuilds the route section for the selected route. The section holds one
                        // title-and-points row per award, the collected points, a progress bar and
                        // the image grid, and the handler queues pop-ups for newly reached awards.
                        comboAwardFilter.SelectionChanged += (s, e) =>
                        {

                            // Removing the previous route's content first keeps each selection
                            // from stacking on top of the last one.
                            slDetailData.Children.Clear();

                            int routesonr = (int)comboAwardFilter.SelectedItem.Value;

                            
                            // Holds the collected-points row.
                            StackLayout slInfos = new StackLayout() {
                                Padding = new Thickness()
                                {
                                    Left = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                    Right = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                    Top = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                                    Bottom = 0
                                },
                            };

                            // Holds the progress bar.
                            StackLayout slPunkteForschritt = new StackLayout()
                            {
                                Padding = new Thickness()
                                {
                                    Left = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                    Right = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                    Top = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                                    Bottom = 0
                                },
                            };

                            // Holds one title-and-points row per award.
                            StackLayout slPopups = new StackLayout()
                            {
                                Padding = new Thickness()
                                {
                                    Left = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                    Right = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                    Top = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                                    Bottom = 0
                                },
                            };

                            // Two equal columns; tiles are placed left then right, then on the
                            // next row. Assigning the field makes the scroll handler work on this
                            // new grid.
                            this.fotoContainer = new Grid
                            {
                                  ColumnDefinitions =
                                    {
                                        new ColumnDefinition(),
                                        new ColumnDefinition()
                                    },

                                  
                                  RowDefinitions =
                                    {
                                        new RowDefinition()
                                    }
                            };

                            // The order in which the children are added is the order on screen:
                            // award rows, points, progress bar, then the image grid.
                            slDetailData.Children.Add(slPopups);
                            slDetailData.Children.Add(slInfos);
                            slDetailData.Children.Add(slPunkteForschritt);
                            slDetailData.Children.Add(this.fotoContainer);




                            var gamesItemEnu = awardList.Where(x => x.routesonr.Equals(routesonr));

                            // A snapshot for the scroll handler, in the same order as the loop
                            // below adds tiles.
                            this.fotoAwardList = gamesItemEnu.ToList();

                            // A route without awards gets no rows, progress bar or pop-up call.
                            if (gamesItemEnu != null && gamesItemEnu.Any())
                            {



                                        // Stays 0 when there are no SQLite items, so every award
                                        // with a positive threshold is shown locked.
                                        int schnitzelJagdPunkte = 0;

                                        if (sqlSchnitzelJagdItems != null)
                                        {


                                            // Points are summed over active items of this route;
                                            // when the selected route value is 0, all active items
                                            // count regardless of their onrAsInt.
                                            schnitzelJagdPunkte = sqlSchnitzelJagdItems.Where(w => w.aktiv && (w.onrAsInt == routesonr || routesonr == 0)).Sum(sum => sum.userpunkte);

                                            Grid gr = new Grid
                                            {
                                                ColumnDefinitions =
                                                {
                                                    new ColumnDefinition(),
                                                    new ColumnDefinition()
                                                }
                                            };

                                            TextLabel lblEntrys = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailAction);
                                            lblEntrys.HorizontalOptions = LayoutOptions.Start;
                                            lblEntrys.Text = AppResourceTexts.lblPunkteGesammelt;

                                            TextLabel lblValue = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailAction);
                                            lblValue.HorizontalOptions = LayoutOptions.End;
                                            // "Punkt" is used only for exactly 1, "Punkte" for
                                            // every other value including 0.
                                            lblValue.Text = string.Concat(schnitzelJagdPunkte.ToString(), " ", (schnitzelJagdPunkte != 1) ? AppResourceTexts.lblPunkte : AppResourceTexts.lblPunkt);

                                            gr.Children.Add(lblEntrys, 0, 0);
                                            gr.Children.Add(lblValue, 1, 0);

                                            slInfos.Children.Add(gr);


                                        }

                                var sqlJilItems = SqlDatabase.AwardList(connection.Gnr);


                                // The same filter as fotoAwardList, so tile i belongs to award i
                                // of that list.
                                foreach (var jil in awardList.Where(x => x.routesonr.Equals(routesonr)))
                                {

                                   

                                    StackLayout st = new StackLayout();

                                    // image click
                                    var tapGestureRecognizer = new TapGestureRecognizer();
                                    // Handed to DoSwitchContent as the tap parameter, which
                                    // identifies the award to open.
                                    tapGestureRecognizer.CommandParameter = jil;
                                    // Opening an award also removes the highlight frame from its
                                    // tile.
                                    tapGestureRecognizer.Tapped += (sender, ev) =>
                                    {

                                        this.DoSwitchContent(sender, ev);
                                        st.Padding = new Thickness(0, 0, 0, 0);
                                        st.BackgroundColor = Color.Transparent;


                                    };

                                    // Square tiles half the container width wide, so two fit side
                                    // by side.
                                    var foto = new CachedImageFF()
                                    {
                                        GestureRecognizers = { tapGestureRecognizer },
                                        WidthRequest = LayoutSettings.appContainerWidth / 2,
                                        HeightRequest = LayoutSettings.appContainerWidth / 2,
                                        Aspect = Aspect.AspectFill
                                    };


                                    // Awards not yet reached are drawn almost transparent.
                                    if (schnitzelJagdPunkte < jil.punkte)
                                    {
                                        foto.Opacity = 0.1d;
                                    }


                                    foto.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));

                                    // Opacity starts at the default of 1 and only the branch above
                                    // lowers it, so this is true exactly when the points reach the
                                    // threshold. With 40 points, an award needing 50 is not
                                    // reached, while one needing 40 is.
                                    jil.reached = foto.Opacity == 1d;

                                    // A pop-up and highlight are only given to reached awards that
                                    // are not yet stored in SQLite, matched on routesonr and onr.
                                    if (jil.reached)
                                    {

                                        //set popup if award not already in sqlite db
                                        if (sqlJilItems == null || !sqlJilItems.Any(a => a.routesonr == jil.routesonr && a.onr == jil.onr))
                                        {
                                            // The 3-unit padding over a coloured background shows
                                            // as a frame around the image, marking a newly won
                                            // award until it is tapped or its pop-up is closed.
                                            st.Padding = new Thickness(3,3,3,3);
                                            st.BackgroundColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ImageBorderColor);

                                            // The tile is passed along so that the pop-up can
                                            // clear its frame.
                                            if (this.queuedAwards.Add(jil))
                                                this.popUps.Push(this.CreatePopupPanel(AppResourceTexts.lblGewonnen, jil.bez, string.Empty, st, jil));


                                        }
                                    }


                                    // Tile size in device pixels, so the requested image matches
                                    // the screen resolution.
                                    int awardBoxSize = (int)(foto.WidthRequest * LayoutSettings.appDisplayDensity);

                                    // Loads the image now only for rows that fit on the first
                                    // screen. With a width of 400 and a height of 900, rows are
                                    // 200 high and 4.5 rows fit; the integer row index Count / 2
                                    // stays below 4.5 for the first 10 tiles, so tiles 0–9 load
                                    // now and later ones wait for the scroll handler.
                                    if (LayoutSettings.appContainerHeight / (LayoutSettings.appContainerWidth / 2d) > this.fotoContainer.Children.Count / 2)
                                    {
                                        foto.UrlSource = jil.getResizedImageUrl(jil.foto, awardBoxSize, awardBoxSize, true, true);
                                    }

                                    st.Children.Add(foto);

                                    // The column is Count % 2 and the row is Count / 2: tile 0
                                    // goes to (0,0), tile 1 to (1,0) and tile 2 to (0,1).
                                    this.fotoContainer.Children.Add(st, this.fotoContainer.Children.Count % 2, this.fotoContainer.Children.Count / 2);



                                    Grid grItem = new Grid
                                    {
                                        ColumnDefinitions =
                                                {
                                                    new ColumnDefinition(),
                                                    new ColumnDefinition()
                                                }
                                    };


                                    TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                                    lblTitle.HorizontalOptions = LayoutOptions.Start;
                                    lblTitle.Text = jil.bez;

                                    TextLabel lblPoints = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                                    lblPoints.HorizontalOptions = LayoutOptions.End;
                                    // The same singular and plural rule as the collected-points
                                    // label.
                                    lblPoints.Text = string.Concat(jil.punkte.ToString(), " ", (jil.punkte != 1) ? AppResourceTexts.lblPunkte : AppResourceTexts.lblPunkt);

                                    grItem.Children.Add(lblTitle,0,0);
                                    grItem.Children.Add(lblPoints,1,0);

                                    slPopups.Children.Add(grItem);






                                }

                                //add progress bar
                                double prozent = 0;

                                // The bar's full scale is the highest threshold on the route.
                                int iHoeheCircle = 0;
                                if (awardList.Any(a => a.routesonr.Equals(routesonr)))
                                {
                                    iHoeheCircle = awardList.Where(x => x.routesonr.Equals(routesonr)).Max(max => max.punkte);

                            }


                                    if (iHoeheCircle > 0)
                                    {
                                        // With 30 points and a highest threshold of 120, the bar
                                        // fills to 0.25.
                                        prozent = Convert.ToDouble(schnitzelJagdPunkte) / Convert.ToDouble(iHoeheCircle);
                                    }
                                    else
                                    {
                                        // A highest threshold of 0 or less shows the bar as full
                                        // instead of dividing by it.
                                        prozent = 1;
                                    }

                                    // Points above the highest threshold are capped at a full bar.
                                    if (prozent > 1)
                                    {
                                        prozent = 1;
                                    }

                                // Starting at 0 and animating over 500 ms shows the bar filling
                                // up.
                                var pbPunkte = new ColorProgressBar() { Progress = 0 };
                                pbPunkte.BarColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ImageBorderColor);

                                pbPunkte.ProgressTo(prozent, 500, Easing.Linear);


                                slPunkteForschritt.Children.Add(pbPunkte);

                                // Shows a queued pop-up if none is on screen yet.
                                this.ShowNextPopUp();



                            }

                        };


                        // The handler is attached before this so that selecting the first entry
                        // can build the first route's section.
                        comboAwardFilter.SelectedIndex = 0;

                        if (comboAwardFilter.SelectedItem != null)
                        {
                            // The selected route was handled by the selection handler; the loop
                            // below checks the other routes so their newly reached awards also get
                            // a pop-up.
                            int selOnr = (int)comboAwardFilter.SelectedItem.Value;

                            var sqlAwardItems = SqlDatabase.AwardList(connection.Gnr);

                            foreach (var otherRoutesonr in awardList.Where(x => !x.routesonr.Equals(selOnr)).Select(x => x.routesonr).Distinct())
                            {
                                int routePunkte = 0;

                                if (sqlSchnitzelJagdItems != null)
                                {
                                    // Unlike the selection handler, there is no value-0 case here:
                                    // only active items whose onrAsInt equals this route count.
                                    routePunkte = sqlSchnitzelJagdItems.Where(w => w.aktiv && w.onrAsInt == otherRoutesonr).Sum(sum => sum.userpunkte);
                                }

                                foreach (var jil in awardList.Where(x => x.routesonr.Equals(otherRoutesonr)))
                                {
                                    // Reached here means the route's points are at least the
                                    // award's threshold, the same rule the opacity test applies
                                    // for the selected route.
                                    if (routePunkte >= jil.punkte)
                                    {
                                        jil.reached = true;

                                        //set popup if award not already in sqlite db
                                        if (sqlAwardItems == null || !sqlAwardItems.Any(a => a.routesonr == jil.routesonr && a.onr == jil.onr))
                                        {
                                            // These awards have no tile on screen, so no tile is
                                            // passed for the pop-up to clear.
                                            if (this.queuedAwards.Add(jil))
                                                this.popUps.Push(this.CreatePopupPanel(AppResourceTexts.lblGewonnen, jil.bez, string.Empty, null, jil));
                                        }
                                    }
                                }
                            }
                        }

                        // Called again because the pop-ups queued just above may be the first ones
                        // in the stack.
                        this.ShowNextPopUp();

                    });

                }






            }

        }

        /// <summary>
        /// Fills in image URLs for tiles that come into reach while scrolling, up to the bottom of
        /// the visible area plus the grid offset.
        /// </summary>
        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {

            if(this.fotoContainer != null)
            {
        
                // The scroll offset plus the grid's top plus one screen height, in layout units.
                int itemPostion = (int)(e.ScrollY + this.fotoContainer.Bounds.Top + LayoutSettings.appContainerHeight);
                int imgSize = (int)((LayoutSettings.appContainerWidth / 2) * LayoutSettings.appDisplayDensity);

                // Rows are half the container width high. With ScrollY 300, a grid top of 100, a
                // height of 900 and a width of 400: 1300 / 200 = 6.5, rounded up to 7 rows, so up
                // to 14 tiles.
                int rowsLoad = (int)Math.Ceiling(itemPostion / (LayoutSettings.appContainerWidth / 2d));

                // Also bounded by the number of tiles and the number of awards, so a short route
                // never indexes past either list.
                for(int i = 0; i < (rowsLoad*2) && i < fotoContainer.Children.Count && i < fotoAwardList.Count; i++)
                {
                    // Each grid child is a StackLayout whose first child is the tile image; only
                    // tiles without a URL are set, so images already loaded are not requested
                    // again.
                    if(string.IsNullOrEmpty(((CachedImageFF)((StackLayout)this.fotoContainer.Children[i]).Children[0]).UrlSource))
                        ((CachedImageFF)((StackLayout)this.fotoContainer.Children[i]).Children[0]).UrlSource = fotoAwardList[i].getResizedImageUrl(fotoAwardList[i].foto, imgSize,imgSize,true,true);
                }               
            }

        }


        /// <summary>
        /// Shows at most one pop-up at a time: the next one is popped only when none has been shown
        /// yet, or the last one is hidden or detached. Closed pop-ups are hidden rather than
        /// removed, which is why IsVisible is checked.
        /// </summary>
        private void ShowNextPopUp()
        {
            if ((this.currentPopUp == null || !this.currentPopUp.IsVisible || this.currentPopUp.Parent == null) && this.popUps.Count > 0)
            {
                this.currentPopUp = this.popUps.Pop();
                // Adding to the root layout puts the overlay above the page content.
                this.alRootLayout.Children.Add(this.currentPopUp);
            }
        }

        /// <summary>
        /// Builds a full-screen overlay: a half-transparent black backdrop with a centred card
        /// holding a header with a close icon, an award image, the award name and a more button.
        /// The tile st may be null; jil is the award that closing stores and that the more button
        /// opens.
        /// </summary>
        private AbsoluteLayout  CreatePopupPanel(string HeaderText, string AwardBez, string AwardText, StackLayout st, awardItem jil)
        {

            AbsoluteLayout overlayPopUp = new AbsoluteLayout();

            // Proportional bounds of 0,0,1,1 make the overlay cover the whole parent.
            AbsoluteLayout.SetLayoutBounds(overlayPopUp, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(overlayPopUp, AbsoluteLayoutFlags.All);

            var tapGestureRecognizer = new TapGestureRecognizer();


            FontAwesomeIconTextLabel lblCancelCircle = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightActionClose);
            lblCancelCircle.Text = FontAwesome.FATimes;
            lblCancelCircle.AltText = AppResourceTexts.sprclosewindow;
            // The close icon's size scales with the container height, at 4.1 percent of it.
            lblCancelCircle.CustomFontSize = LayoutSettings.appContainerHeight * 0.041d;

            TaggedImage imgLock = new TaggedImage();

            



            // Closing clears the tile's frame, then hides the overlay, stores the award if it is
            // not yet stored (matched on Gnr, routesonr and onr) and shows the next queued pop-up.
            tapGestureRecognizer.Tapped += (s, e) =>
            {


                // No tile is passed for awards of routes other than the selected one.
                if (st != null)
                {
                    st.Padding = new Thickness(0, 0, 0, 0);
                    st.BackgroundColor = Color.Transparent;
                }

                // Posting through a background task and then back to the main thread runs the
                // hiding and the database write after this tap handler returns, with the UI
                // changes still on the main thread.
                Task.Run(new Action(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {

                        overlayPopUp.IsVisible = false;

                        var sqlJilItems = SqlDatabase.AwardList(jil.Gnr);

                        if (sqlJilItems == null || !sqlJilItems.Any(a => a.Gnr == jil.Gnr && a.routesonr == jil.routesonr && a.onr == jil.onr))
                        {
                            SqlDatabase.AwardAdd(jil);
                        }


                        // Called after hiding this overlay, so the check in ShowNextPopUp sees it
                        // as finished and the queue moves on.
                        this.ShowNextPopUp();



                    });


                }));




            };


            AbsoluteLayout overlayPopUpPanel = new AbsoluteLayout();
            overlayPopUpPanel.BackgroundColor = Color.Black;

            AbsoluteLayout.SetLayoutBounds(overlayPopUpPanel, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(overlayPopUpPanel, AbsoluteLayoutFlags.All);


            // The backdrop dims the page but stays transparent enough to show what is behind it.
            overlayPopUpPanel.Opacity = 0.5d;

            StackLayout slRouteText = new StackLayout();



            slRouteText.VerticalOptions = LayoutOptions.Center;


            slRouteText.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));

            // Centred by proportional position, with an absolute width of 80 percent of the
            // container; the height of -1 lets the card size itself to its content.
            AbsoluteLayout.SetLayoutBounds(slRouteText, new Rectangle(0.5, 0.5, LayoutSettings.appContainerWidth * 0.8, -1));
            AbsoluteLayout.SetLayoutFlags(slRouteText, AbsoluteLayoutFlags.PositionProportional);

           
           
            // The header row: an auto-width title column and the remaining width for the close
            // icon, which is aligned to the end.
            Grid gr1 = new Grid
            {
                HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailHeader),
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)),
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        Width = GridLength.Auto

                    },
                    new ColumnDefinition()
                    
                }

            };


            gr1.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));

            TextLabel lbl1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderTitle,null,false);
            lbl1.VerticalOptions = LayoutOptions.Center;
            lbl1.HorizontalOptions = LayoutOptions.Start;
            lbl1.Text = HeaderText;


            gr1.Children.Add(lbl1, 0, 0);
       
            lblCancelCircle.GestureRecognizers.Add(tapGestureRecognizer);

            AbsoluteLayout.SetLayoutBounds(lblCancelCircle, new Rectangle(1, 0, -1,-1));
            AbsoluteLayout.SetLayoutFlags(lblCancelCircle, AbsoluteLayoutFlags.PositionProportional);


            lblCancelCircle.AltText = AppResourceTexts.sprclosewindow;



            lblCancelCircle.VerticalOptions = LayoutOptions.Center;
            lblCancelCircle.HorizontalOptions = LayoutOptions.End;

            gr1.Children.Add(lblCancelCircle, 1, 0);


            StackLayout stDescription = new StackLayout()
            {

                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)),
                Orientation = StackOrientation.Horizontal,
                WidthRequest = LayoutSettings.appContainerWidth * 0.8
            };

            StackLayout stImg = new StackLayout()
            {
                WidthRequest = LayoutSettings.appContainerWidth * 0.35,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

         


            // The same image file on each platform; only the third argument carries an "Assets/"
            // folder prefix.
            imgLock.Source = ImageSource.FromFile(DeviceExtensions.OnPlatform<string>("hotButtonsAward.png", "hotButtonsAward.png", "Assets/hotButtonsAward.png"));
            imgLock.VerticalOptions = LayoutOptions.Center;
            imgLock.HorizontalOptions = LayoutOptions.Center;
            imgLock.Aspect = Aspect.AspectFit;

            stImg.Children.Add(imgLock);

            stDescription.Children.Add(stImg);


            TextLabel lblbez = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
            lblbez.Text = AwardBez;
            lblbez.HorizontalOptions = LayoutOptions.Center;



            TextLabel lblPrompt = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
            lblPrompt.Text = AwardText;
            lblPrompt.HorizontalOptions = LayoutOptions.Center;


            // The more button opens the award's detail page.
            ActionImage acImgMerh = new ActionImage(LayoutSettings.LayoutImage.ActionHotButton, FontAwesome.FAAngleRight, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularActionRight);
            acImgMerh.CircleSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailHeader);
            acImgMerh.AltText = AppResourceTexts.sprbtnmehr;


            acImgMerh.HorizontalOptions = LayoutOptions.End;

            var tapGestureRecognizer2 = new TapGestureRecognizer();


            tapGestureRecognizer2.CommandParameter = jil;


            // Clears the tile's frame, hides this overlay, shows the next queued pop-up, then
            // navigates to the award. Unlike the close icon, this handler does not write the award
            // to SQLite itself.
            tapGestureRecognizer2.Tapped += (sender, ev) =>
            {


                if (st != null)
                {
                    st.Padding = new Thickness(0, 0, 0, 0);
                    st.BackgroundColor = Color.Transparent;
                }

                Task.Run(new Action(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {

                        overlayPopUp.IsVisible = false;

                        

                        this.ShowNextPopUp();


                        // The recognizer's CommandParameter is the award, so DoSwitchContent
                        // receives it as the tap parameter.
                        this.DoSwitchContent(sender, ev);


                    });


                }));




            };

            acImgMerh.GestureRecognizers.Add(tapGestureRecognizer2);

            // Together with the 35 percent image column this fills the card's 80 percent width.
            StackLayout stTextButton = new StackLayout()
            {
                WidthRequest = LayoutSettings.appContainerWidth * 0.65,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.End
              
            };

            stTextButton.Children.Add(lblbez);
            stTextButton.Children.Add(lblPrompt);
            stTextButton.Children.Add(acImgMerh);


            stDescription.Children.Add(stTextButton);

            // The backdrop is added before the card, so the card is drawn above it.
            overlayPopUp.Children.Add(overlayPopUpPanel);

            slRouteText.Children.Add(gr1);

            // Long award text scrolls inside the card instead of stretching it past the screen.
            ScrollView infoScroll = new ScrollView();
            infoScroll.Content = stDescription;

            slRouteText.Children.Add(infoScroll);

            overlayPopUp.Children.Add(slRouteText);

            return overlayPopUp;
        }


    }
}
