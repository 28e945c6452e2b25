/*
 * Shows the detail page for one route. loadDetailData fetches the route by its detail numbers and
 * turns the first result into a routeItem held in itemData. Then, on the main thread, it builds
 * the page from a description, a details grid, an address, a map, a list of points of interest and
 * an elevation chart. getOnMapClickData, the tap handlers and the POI row template all read
 * itemData, so they need loadDetailData to have run first. OnSizeAllocated keeps the label column
 * of the details grid at half the usable width. Wvr_OnNavigateTo sends links tapped in the HTML
 * description to other app content or to web, mail and phone actions.
 */
using Syncfusion.XForms.Shimmer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using static Gem2Go.LayoutSettings;

namespace Gem2Go.views
{
    /// <summary>
    /// Fills the page through the loadDetailData hook of MasterDetailView and builds it with that
    /// base class's container, action bar and map button helpers.
    /// </summary>
    public class routeDetailView : MasterDetailView
    {
        /// <summary>
        /// Route shown on this page, set only inside loadDetailData; until then it is null, and
        /// getOnMapClickData and the POI row template dereference it without a check.
        /// </summary>
        private gem2go.data.sql.routeItem itemData { get; set; }
        /// <summary>
        /// Device position, read only outside kiosk mode (KioskGnr == 0) and when location
        /// permission is already granted; while it is null, no POI distance texts are produced.
        /// </summary>
        private App.GpsLocation gpsLocation;

        public routeDetailView() : base() { }

        /// <summary>
        /// Route pages always offer sharing.
        /// </summary>
        public override bool CanShare()
        {
            return true;
        }

        /// <summary>
        /// Held as a field so OnSizeAllocated can resize its first column once the real page width
        /// is known; it stays null until route data has been loaded.
        /// </summary>
        private Grid detailGrid;

        protected override void OnSizeAllocated(double width, double height)
        {
            // Gives the label column half of the width left after the 10-unit column spacing and
            // both content margins; for example, a width of 400 with margins of 15 each gives (400
            // - 10 - 30) / 2 = 180. The value column takes the rest as Star.
            if (detailGrid != null && detailGrid.ColumnDefinitions.Count > 0)
                detailGrid.ColumnDefinitions[0].Width = (width - 10 - getLayoutWidth(LayoutWidth.ContentSpacingLeft) - getLayoutWidth(LayoutWidth.ContentSpacingRight)) / 2;

            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// Collects what the full map shows: a start pin, one clickable pin per POI and the route
        /// line. It needs itemData to be loaded.
        /// </summary>
        public override mapViewData getOnMapClickData()
        {
            mapViewData md = new mapViewData();
            md.Pins = new List<mapViewDataPin>();
            // The start pin is added only when both coordinates are real numbers, so a route
            // without a start position still yields POI pins and a line.
            if (!(double.IsNaN(itemData.Latitude) || double.IsNaN(itemData.Longitude)))
                md.Pins.Add(new mapViewDataPin { Latitude = itemData.Latitude, Longitude = itemData.Longitude, PinTitle = itemData.bez, PinFoto = itemData.foto, PinIcon = itemData.MapIcon, PinIconDesc = itemData.MapIconDesc });
            // POI pins are not filtered by coordinates; each one carries its text as click info
            // and a poiDetail request that opens that POI in the generic view.
            if (itemData.pois != null)
                foreach (gem2go.data.sql.poiItem p in itemData.pois)
                    md.Pins.Add(new mapViewDataPin
                    {
                        Latitude = p.Latitude,
                        Longitude = p.Longitude,
                        PinTitle = p.bez,
                        PinFoto = p.foto,
                        PinIcon = p.mapIcon,
                        PinIconDesc = p.mapIconDesc,
                        ClickInfo = p.text,
                        ClickActionData = new LoadContentEventArgs { TargetFunktion = gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.poiDetail, SourceItemData = p, Target = LoadContentEventArgs.SwitchTarget.GenericView }
                    });
            // Route line points keep only polygon entries with both coordinates set and a
            // non-empty Title, and each takes the route's map icon; with no polygon the route list
            // is empty, not null.
            md.Route = itemData.polygon == null ? new List<mapViewDataPin>() : itemData.polygon.Where(pi => !(double.IsNaN(pi.Latitude) || double.IsNaN(pi.Longitude) || string.IsNullOrEmpty(pi.Title))).Select(pi => new mapViewDataPin { PinTitle = pi.Title, Latitude = pi.Latitude, Longitude = pi.Longitude, PinIcon = itemData.MapIcon, PinIconDesc = itemData.MapIconDesc }).ToList();
            return md;
        }

        /// <summary>
        /// Opens the tapped list item with the given function in the generic view, passing the
        /// current tile position along; events that are not ItemTappedEventArgs are ignored, and
        /// the tapped item must be an itemBase or the cast throws.
        /// </summary>
        protected virtual void DoSwitchContent(object sender, EventArgs e, gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion fnkt)
        {
            if (e is ItemTappedEventArgs)
                OnSwitchContent(sender, new LoadContentEventArgs
                {
                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                    TargetFunktion = fnkt,
                    KachelPosition = _loaderData.KachelPosition,
                    SourceItemData = (gem2go.data.sql.itemBase)((ItemTappedEventArgs)e).Item
                });
        }

        /// <summary>
        /// Turns a difficulty type id into a display text; only the five ids 722 to 726 have
        /// resource labels.
        /// </summary>
        private string getDifficulty(int difficulty)
        {
            switch (difficulty)
            {
                case 722: return AppResourceTexts.lblRouteSchwierigkeitSehrLeicht;
                case 723: return AppResourceTexts.lblRouteSchwierigkeitLeicht;
                case 724: return AppResourceTexts.lblRouteSchwierigkeitMittel;
                case 725: return AppResourceTexts.lblRouteSchwierigkeitSchwer;
                case 726: return AppResourceTexts.lblRouteSchwierigkeitSehrSchwer;

                // Unknown ids are shown as the raw number in a marker, for example 730 becomes
                // "-(730)-"; callers pass only ids above zero.
                default: return "-(" + difficulty + ")-";
            }
        }

        protected override void loadDetailData(gem2go.data.Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // Location is read without asking for permission (false flag), so a missing grant
            // simply leaves gpsLocation null.
            if (App.KioskGnr == 0 && App.CheckPermission(new App.AppPermission[] { App.AppPermission.Location }, false))
                gpsLocation = App.GetGpsLocation(false);

            // Blocks on the request's Result; the function name, detail number and number-plus-Gnr
            // are sent as query values, and only the first returned route is used.
            List<gem2go.data.json.jsonRouteListItem> routelist = connection.getDataList<gem2go.data.json.jsonRouteListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
            if (routelist != null && routelist.Count > 0)
            {
                // All item processing and view building happen on the main thread because they
                // create and add Xamarin.Forms views; with an empty or null result, nothing is
                // built.
                Device.BeginInvokeOnMainThread(() =>
                {
                    itemData = new gem2go.data.sql.routeItem();
                    // Fills the item from the JSON of the first route, using the connection's Gnr.
                    itemData.loadFromJson(connection.Gnr, false, routelist[0]);

                    if (itemData.pois != null)
                    {
                        foreach (gem2go.data.sql.poiItem p in itemData.pois)
                        {
                            // POIs get a distance text only when a GPS fix exists and the POI has
                            // both coordinates; for example, 3.46 km becomes the distance label
                            // followed by " ~3.5km" through the F1 format.
                            if (gpsLocation != null && !(double.IsNaN(p.Latitude) || double.IsNaN(p.Longitude)))
                            {
                                p.Distance = string.Format(AppResourceTexts.lblDistance + " ~{0:F1}km",
                                    gem2go.data.gpsTools.Distance2Postition(gpsLocation.lat, gpsLocation.lng, p.Latitude, p.Longitude));
                            }
                        }
                    }

                    // Map icon and its description from the list entry that opened this page
                    // override the loaded ones, but only when the source is a routesListListItem
                    // with a non-empty value.
                    if (data.SourceItem != null && data.SourceItem is gem2go.data.sql.routesListListItem && !string.IsNullOrEmpty(((gem2go.data.sql.routesListListItem)data.SourceItem).MapIcon))
                        itemData.MapIcon = ((gem2go.data.sql.routesListListItem)data.SourceItem).MapIcon;
                    if (data.SourceItem != null && data.SourceItem is gem2go.data.sql.routesListListItem && !string.IsNullOrEmpty(((gem2go.data.sql.routesListListItem)data.SourceItem).MapIconDesc))
                        itemData.MapIconDesc = ((gem2go.data.sql.routesListListItem)data.SourceItem).MapIconDesc;
                    // The review action shows "rating|label" when ratings exist and only the label
                    // when the list is empty; it is added before LoadStartElements because that
                    // call is told whether any action bar items exist.
                    if (itemData.Ratings != null)
                        addActionBarItem(ActionType.Review, itemData, ((itemData.Ratings.Count > 0 ? itemData.RatingValue + "|" : "") + AppResourceTexts.lblBewerten), null, null, false);
                    LoadStartElements(itemData.Image, itemData.Title, null, !hasActionBarItems(), false, true, false);

                    addActionsGrid(false);

                    // Separator flag: each following block adds a line before itself when an
                    // earlier block was shown, so lines appear only between blocks.
                    bool lineRequired = false;

                    if (!string.IsNullOrEmpty(itemData.text))
                    {
                        if (lineRequired == true)
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        lineRequired = true;
                        {
                            // The web view starts hidden and shows the full HTML later; link taps
                            // inside it go through Wvr_OnNavigateTo.
                            WebViewRender wvr = new WebViewRender(false, false, true) { IsVisible = false, AllowLinkKlick = true };
                            wvr.OnNavigateTo += Wvr_OnNavigateTo;

                            TextLabel lblDescription = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                            lblDescription.LineBreakMode = LineBreakMode.WordWrap;
                            lblDescription.HorizontalTextAlignment = TextAlignment.Start;
                            // Second label shows the "more" text in the theme's action color and
                            // is added only when the description is cut short.
                            TextLabel lblDescriptionMore = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                            lblDescriptionMore.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
                            lblDescriptionMore.HorizontalTextAlignment = TextAlignment.Start;

                            StackLayout slText = new StackLayout();
                            StackLayout sl = new StackLayout { Padding = new Thickness(getLayoutWidth(LayoutWidth.ContentSpacingLeft), 0, getLayoutWidth(LayoutWidth.ContentSpacingRight), 0) };
                            sl.Children.Add(lblDescription);
                            slText.Children.Add(sl);
                            slText.Children.Add(wvr);

                            addContainer(ContainerType.FullWidth, slText, true, true, null, null, true);

                            // Builds a plain-text preview: tags are stripped, entities decoded and
                            // whitespace runs collapsed to single spaces, then it is cut to at
                            // most 500 characters.
                            string description = itemData.text;
                            bool added = false;
                            description = Regex.Replace(description, "<[^>]+>", "");
                            description = System.Net.WebUtility.HtmlDecode(description);
                            description = Regex.Replace(description, @"[\s]+", " ");
                            description = description.Substring(0, Math.Min(500, description.Length));
                            // A preview of exactly 500 characters counts as cut: it is trimmed
                            // after the last space, '!', '.', '?' or '-' and given "..."; for
                            // example, text ending "...the trail. It conti" becomes "...the trail.
                            // ...". If none of those characters occurs, LastIndexOfAny gives -1
                            // and the preview is just "...".
                            if (added = (description.Length == 500))
                                description = description.Substring(0, description.LastIndexOfAny(new char[] { ' ', '!', '.', '?', '-', }) + 1) + "...";
                            lblDescription.Text = description;
                            // When cut, tapping either label replaces the preview with the full
                            // HTML; otherwise the web view shows the HTML at once and the preview
                            // label stays hidden.
                            if (added)
                            {
                                sl.Children.Add(lblDescriptionMore);
                                lblDescriptionMore.CustomFont = TextLabel.FontStyle.OpenSansBold;
                                lblDescriptionMore.Text = AppResourceTexts.lblMehr;
                                TapGestureRecognizer tgr = new TapGestureRecognizer();
                                // The full HTML travels as the command parameter and is read back
                                // from TappedEventArgs.Parameter in the handler.
                                tgr.CommandParameter = itemData.text;
                                tgr.Tapped += (sender, e) =>
                                {
                                    lblDescription.IsVisible = false;
                                    lblDescriptionMore.IsVisible = false;
                                    wvr.IsVisible = true;
                                    wvr.HtmlBodyContent = (string)((TappedEventArgs)e).Parameter;
                                };
                                lblDescription.GestureRecognizers.Add(tgr);
                                lblDescriptionMore.GestureRecognizers.Add(tgr);
                            }
                            else
                            {
                                lblDescription.IsVisible = false;
                                wvr.IsVisible = true;
                                wvr.HtmlBodyContent = itemData.text;
                            }
                        }
                    }
                    
                    // Appends one auto-height row to the grid: right-aligned label in column 0 and
                    // bold value in column 1, both placed in the row just added.
                    Action<Grid, string, string> detailAdd = (g, label, value) =>
                    {
                        g.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                        TextLabel lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                        lbl.Text = label;
                        lbl.HorizontalTextAlignment = TextAlignment.End;
                        g.Children.Add(lbl, 0, g.RowDefinitions.Count - 1);

                        lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                        lbl.Text = value;
                        lbl.HorizontalTextAlignment = TextAlignment.Start;
                        g.Children.Add(lbl, 1, g.RowDefinitions.Count - 1);
                    };

                    detailGrid = new Grid
                    {
                        ColumnSpacing = 10,
                        RowSpacing = 0
                    };
                    // First width uses the app container width, because the page has no size yet;
                    // OnSizeAllocated replaces it with the same formula on the real width.
                    detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (LayoutSettings.appContainerWidth - 10 - getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) - getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight)) / 2 });
                    detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                    // Text fields appear only when non-empty, each with its unit appended, for
                    // example length "12.5" shows as "12.5km".
                    if (!string.IsNullOrEmpty(itemData.startort))
                        detailAdd(detailGrid, AppResourceTexts.lblRouteStart, itemData.startort);
                    if (!string.IsNullOrEmpty(itemData.destination))
                        detailAdd(detailGrid, AppResourceTexts.lblRouteEnde, itemData.destination);
                    if (!string.IsNullOrEmpty(itemData.length))
                        detailAdd(detailGrid, AppResourceTexts.lblRouteLaenge, itemData.length + "km");
                    if (!string.IsNullOrEmpty(itemData.time))
                        detailAdd(detailGrid, AppResourceTexts.lblRouteDauer, itemData.time + "h");
                    if (!string.IsNullOrEmpty(itemData.highest))
                        detailAdd(detailGrid, AppResourceTexts.lblRouteHoechsterPunkt, itemData.highest + "m");
                    if (!string.IsNullOrEmpty(itemData.lowest))
                        detailAdd(detailGrid, AppResourceTexts.lblRouteNiedrigsterPunkt, itemData.lowest + "m");
                    // Numeric fields appear only above zero, so a difficulty id of 0 or a 0%
                    // surface share adds no row.
                    if (itemData.difficulttypid > 0)
                        detailAdd(detailGrid, AppResourceTexts.lblRouteSchwierigkeitsgrad, getDifficulty(itemData.difficulttypid));
                    if (itemData.asphaltpahts > 0)
                        detailAdd(detailGrid, AppResourceTexts.lblRouteAsphalt, itemData.asphaltpahts.ToString() + "%");
                    if (itemData.garvalpaths > 0)
                        detailAdd(detailGrid, AppResourceTexts.lblRouteSchotter, itemData.garvalpaths.ToString() + "%");
                    if (itemData.wildpaths > 0)
                        detailAdd(detailGrid, AppResourceTexts.lblRouteWaldWiesenweg, itemData.wildpaths.ToString() + "%");
                    // These yes/no rows are added only when the flag is true.
                    if (itemData.beschilderung)
                        detailAdd(detailGrid, AppResourceTexts.lblRouteBeschildert, itemData.beschilderung ? AppResourceTexts.lblJa : AppResourceTexts.lblNein);
                    if (itemData.familyfriendly)
                        detailAdd(detailGrid, AppResourceTexts.lblRouteFamilientauglich, itemData.familyfriendly ? AppResourceTexts.lblJa : AppResourceTexts.lblNein);
                    if (itemData.kinderwagentauglich)
                        detailAdd(detailGrid, AppResourceTexts.lblRouteKinderwagentauglich, itemData.kinderwagentauglich ? AppResourceTexts.lblJa : AppResourceTexts.lblNein);

                    // The details block with its header is added only when at least one row was
                    // created.
                    if (detailGrid.Children.Count > 0)
                    {
                        if (lineRequired == true)
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        lineRequired = true;
                        TextLabel lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lbl.Text = AppResourceTexts.lblDetails;
                        addContainer(ContainerType.Content, detailGrid, lbl);
                    }

                    // An address block needs both postal code and place; street and house number
                    // may be empty.
                    if (!string.IsNullOrEmpty(itemData.plz) && !string.IsNullOrEmpty(itemData.ort))
                    {
                        StackLayout sl = addContactBlock(null, new ContactBlockData { Plz = itemData.plz, Ort = itemData.ort, Strasse = itemData.strasse, Hausnummer = itemData.hnr });
                        if (sl != null)
                            addContainer(ContainerType.Content, sl, true, true, null, null, true);
                    }

                    // The embedded map needs a start name and valid start coordinates; a route
                    // with only a polygon still gets the map bar button so the full map with its
                    // line can be opened.
                    if (!string.IsNullOrEmpty(itemData.startort) && (!(double.IsNaN(itemData.Latitude) || double.IsNaN(itemData.Longitude))))
                    {
                        if (lineRequired == true)
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        lineRequired = true;
                        addContainer(ContainerType.FullWidth, ViewContainer.GetMap(new mapViewDataPin { Latitude = itemData.Latitude, Longitude = itemData.Longitude, PinTitle = itemData.startort, PinFoto = itemData.foto, PinIcon = itemData.MapIcon, PinIconDesc = itemData.MapIconDesc }, connection, this, getOnMapClickData()), true, true, null, null, true);
                        OnBarButtons(MainPage.BarButtons.ButtonMap, true);
                    }
                    else if (itemData.polygon != null)
                    {
                        OnBarButtons(MainPage.BarButtons.ButtonMap, true);
                    }

                    if (itemData.pois != null && itemData.pois.Count > 0)
                    {
                        if (lineRequired == true)
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        lineRequired = true;
                        TextLabel lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lbl.Text = AppResourceTexts.lblPois;

                        // POI list: tapping opens the POI detail, and clearing SelectedItem
                        // afterwards lets the same row be tapped again.
                        TorreviaListView lvPois = new TorreviaListView { };
                        lvPois.ItemTapped += (sender, e) =>
                        {
                            DoSwitchContent(sender, e, gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.poiDetail);
                            lvPois.SelectedItem = null;
                        };
                        lvPois.RowHeight = (int)getLayoutHeight(LayoutSettings.LayoutHeight.ListItem);
                        // Rows alternate between even and odd templates, which differ only in
                        // their theme background colors.
                        AlternateColorDataTemplateSelector dtsp = new AlternateColorDataTemplateSelector();
                        dtsp.EvenTemplate = getListItemTemplate(true);
                        dtsp.OddTemplate = getListItemTemplate(false);
                        lvPois.ItemTemplate = dtsp;
                        lvPois.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<gem2go.data.sql.itemBase>(itemData.pois);
                        // The list is given the height of all its rows plus 5 so it does not
                        // scroll inside the page; for example, 4 POIs at row height 60 give 245.
                        lvPois.HeightRequest = lvPois.RowHeight * itemData.pois.Count + 5;
                        addContainer(ContainerType.ListOnDetail, lvPois, lbl);
                    }

                    // Any failure while building the elevation chart is logged, and the page is
                    // shown without it.
                    try
                    {
                        if (itemData.Elevations != null && itemData.Elevations.Count > 0)
                        {
                            // Sums the distances between consecutive polygon points in meters.
                            // Points with NaN coordinates are skipped.
                            double meters = 0;
                            int i = 1;
                            // Elevation points need a total route length, taken from the polygon
                            // points with both coordinates; polygon is read without a null check
                            // here.
                            var validPoints = itemData.polygon.Where(w => !(double.IsNaN(w.Latitude) || double.IsNaN(w.Longitude))).ToList();
                            foreach (gem2go.data.gpsLocation g in validPoints)
                            {
                                if (i < validPoints.Count)
                                {
                                    // Adds the distance from each valid point to the next one,
                                    // multiplied by 1000 to get meters; the last point has no
                                    // successor and adds nothing.
                                    double m = gem2go.data.gpsTools.Distance2Postition(g.Latitude, g.Longitude, validPoints[i].Latitude, validPoints[i].Longitude) * 1000;
                                    meters += m;
                                }
                                i++;
                            }
                            string unit = "m";
                            // Lengths above 2000 m switch to km, for example 12500 m becomes 12.5
                            // km, and the x-axis title takes that unit.
                            if (meters > 2000)
                            {
                                meters /= 1000;
                                unit = "km";
                            }

                            i = 0;
                            foreach (gem2go.data.sql.elevationItem d in itemData.Elevations)
                            {
                                // Places elevation point i at i hundredths of the total length,
                                // rounded to two decimals; for example, with 12.5 km, point 40
                                // sits at 5.0 and point 100 at 12.5.
                                d.Resolution = Math.Round(meters / 100 * i, 2);
                                i++;
                            }

                            // The y-axis range is widened by 2% on both sides and cut to int; for
                            // example, elevations 500 to 800 give 490 to 816.
                            int minElevation = (int)(itemData.Elevations.Min(m => m.Elevation) * 0.98);
                            int maxElevation = (int)(itemData.Elevations.Max(m => m.Elevation) * 1.02);

                            SfChart ChartControl = new SfChart();
                            ChartControl.VerticalOptions = LayoutOptions.FillAndExpand;
                            // Chart height is 40% of the app container height.
                            ChartControl.HeightRequest = LayoutSettings.appContainerHeight * 0.4;
                            // Elevation is bound to Y and the computed Resolution to X, drawn as a
                            // half-transparent spline area.
                            SplineAreaSeries series1 = new SplineAreaSeries()
                            {
                                ItemsSource = itemData.Elevations,
                                YBindingPath = "Elevation",
                                XBindingPath = "Resolution",
                                Opacity = 0.5,
                                Color = Color.FromHex("3366cc"),
                                StrokeColor = Color.FromHex("3366cc")
                            };

                            ChartControl.Series.Add(series1);

                            TextLabel lblChart = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);

                            NumericalAxis xAxis = new NumericalAxis();
                            xAxis.Title.SetBinding(ChartAxisTitle.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                            xAxis.Title.Text = AppResourceTexts.lblRouteLaenge + " (" + unit + ")";
                            // Axis titles take the theme text color and the font size of a normal
                            // detail text label.
                            xAxis.Title.FontSize = (float)lblChart.CustomFontSize;
                            ChartControl.PrimaryAxis = xAxis;
                            NumericalAxis yAxis = new NumericalAxis() { Minimum = minElevation, Maximum = maxElevation };
                            yAxis.Title.SetBinding(ChartAxisTitle.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                            yAxis.Title.Text = AppResourceTexts.lblHoehe + " (m)";
                            yAxis.Title.FontSize = (float)lblChart.CustomFontSize;
                            ChartControl.SecondaryAxis = yAxis;

                            // Trackball shows values on both axes when the user drags across the
                            // chart.
                            ChartTrackballBehavior trackballBehavior = new ChartTrackballBehavior();
                            ChartControl.PrimaryAxis.ShowTrackballInfo = true;
                            ChartControl.SecondaryAxis.ShowTrackballInfo = true;
                            trackballBehavior.ShowLabel = true;

                            ChartControl.ChartBehaviors.Add(trackballBehavior);
                            // On Android only, the chart gets right padding of 1.25 times the
                            // right content spacing.
                            ChartControl.ChartPadding = new Thickness(0, 0, (Device.RuntimePlatform == "Android" ? getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) * 1.25 : 0), 0);

                            addContainer(ContainerType.Content, ChartControl);
                        }
                    }
                    catch (Exception e)
                    {
                        gem2go.data.Logger.Log("Failed to Load Elevation: " + e.ToString());
                    }

                });
            }
        }
        /// <summary>
        /// Decides how a link tapped in the description web view is handled; app links and web,
        /// mail and phone links are passed to OnSwitchContent.
        /// </summary>
        private bool Wvr_OnNavigateTo(object s, Uri u)
        {
            string url = u.ToString();
            // Links with the app's own scheme are loaded as app content through their URL and
            // logged.
            if (url.StartsWith("gem2go://"))
            {
                OnSwitchContent(this, new LoadContentByUrlEventArgs { Url = url });
                gem2go.data.Logger.Log("intern Link: " + url);
                return true;
            }
            else if (url.StartsWith("http") || url.StartsWith("mailto:") || url.StartsWith("tel:"))
            {
                if (url.ToLower().Contains("getimage.ashx") || url.ToLower().Contains("getremoteimage.ashx"))
                {
                    OnSwitchContent(this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.FullscreenFotoView, SourceItemData = new gem2go.data.sql.fotogalerieItem { Foto = url } });
                }
                else
                    OnSwitchContent(this, new ActionLoadEventArgs { TypeOfAction = ActionType.Web, ActionValue = url });

                return true;
            }

            // For any other scheme, the result is true unless the URL is about:blank.
            return url != "about:blank";
        }

        /// <summary>
        /// Row template for the POI list; even picks the background color, and the distance column
        /// depends on itemData, so it must be built after loadDetailData has filled it.
        /// </summary>
        protected Xamarin.Forms.DataTemplate getListItemTemplate(bool even)
        {
            return new DataTemplate(() =>
            {
                // Column 0 holds the image, column 1 the texts; AddArrowToList and the color strip
                // add more columns later.
                Grid g = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition{Width=getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing) },
                        new ColumnDefinition(),
                    },
                    RowDefinitions =
                    {
                        new RowDefinition{Height=getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) },
                    }
                };
                g.SetBinding(View.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                g.Padding = new Thickness(0, 0, 0, 0);

                // Image height is one unit below the list image layout height, and the shimmer is
                // sized from this adjusted value.
                CachedImageFF img = new CachedImageFF(false, true);
                LayoutSettings.setLayoutImage(img, LayoutSettings.LayoutImage.ListImage);
                img.HeightRequest = img.HeightRequest - 1;

                // Shimmer placeholder in the row's background color sits under the image in the
                // same AbsoluteLayout while the image loads.
                SfShimmer shimmer = new SfShimmer();
                Grid shimmerGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition{Width=GridLength.Star },
                    },
                    RowDefinitions =
                    {
                        new RowDefinition{Height=GridLength.Star },
                    }
                };
                BoxView shimmerBox = new BoxView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                shimmerBox.SetBinding(View.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                shimmerGrid.Children.Add(shimmerBox, 0, 0);
                shimmer.CustomView = shimmerGrid;

                shimmer.SetBinding(SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                shimmer.SetBinding(SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                shimmer.WidthRequest = img.WidthRequest;
                shimmer.HeightRequest = img.HeightRequest;

                AbsoluteLayout al = new AbsoluteLayout
                {
                    Children =
                    {
                        shimmer,
                        img
                    }
                };

                // Once the image has loaded, the shimmer is stopped and hidden on the main thread.
                img.AfterLoading += (sender, ev) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        shimmer.IsActive = false;
                        shimmer.IsVisible = false;
                    });
                };

                // Both shimmer and image follow HasImage, so rows without an image show neither;
                // the image URL comes from the Image property through a converter.
                shimmer.SetBinding(SfShimmer.IsActiveProperty, "HasImage");
                img.SetBinding(CachedImageFF.IsVisibleProperty, "HasImage");
                img.SetBinding(CachedImageFF.CacheUrlSource, "Image", BindingMode.OneWay, converter: ezf);
                shimmer.SetBinding(CachedImageFF.IsVisibleProperty, "HasImage");

                // Centers the image block vertically in its cell: Y is proportional at 0.5 and the
                // size is automatic.
                AbsoluteLayout.SetLayoutBounds(al, new Rectangle(0, .5f, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                AbsoluteLayout.SetLayoutFlags(al, AbsoluteLayoutFlags.YProportional);
                g.Children.Add(new AbsoluteLayout { Children = { al } }, 0, 0);

                AddArrowToList(g);

                // A strip colored by the item's Farbe value is placed in column 3 with the width
                // of the right content spacing.
                BoxView bv = new BoxView();
                bv.SetBinding(View.BackgroundColorProperty, "Farbe");
                bv.WidthRequest = getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight);
                g.ColumnDefinitions.Add(new ColumnDefinition { Width = getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) });
                g.Children.Add(bv, 3, 0);

                StackLayout sk = new StackLayout();
                sk.VerticalOptions = LayoutOptions.CenterAndExpand;
                TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                // Keeps the image alt text in step with the bound title; outside iOS the alt text
                // starts with the image-for resource text.
                lblTitle.PropertyChanged += (sender, ev) =>
                {
                    if (ev.PropertyName == Label.TextProperty.PropertyName)
                        img.AltText = (Device.RuntimePlatform != Device.iOS ? AppResourceTexts.sprbildfor + " " : "") + " " + lblTitle.Text;
                };
                lblTitle.VerticalOptions = LayoutOptions.CenterAndExpand;
                lblTitle.SetBinding(Label.TextProperty, "Title");
                sk.Children.Add(lblTitle);

                Grid gd = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition{Width=GridLength.Star },
                        new ColumnDefinition{Width=GridLength.Auto },
                    }
                };
                gd.VerticalOptions = LayoutOptions.CenterAndExpand;

                // Rating value and star icon are both visible only when the item HasRatings.
                StackLayout skBewertung = new StackLayout { Orientation = StackOrientation.Horizontal };
                TextLabel lblBewertungText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                lblBewertungText.SetBinding(Label.TextProperty, "RatingValue");
                lblBewertungText.SetBinding(Label.IsVisibleProperty, "HasRatings");
                TextLabel lblBewertungSymbol = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFontAwesomeSolidSubList);
                lblBewertungSymbol.TextColor = Color.FromRgb(255, 195, 0);
                lblBewertungSymbol.Text = FontAwesome.FAStar;
                lblBewertungSymbol.SetBinding(Label.IsVisibleProperty, "HasRatings");

                skBewertung.Children.Add(lblBewertungText);
                skBewertung.Children.Add(lblBewertungSymbol);

                // The distance label is added to every row only when the first POI has a distance
                // text, which happens only when a GPS fix was available at load time.
                if (itemData.pois != null && itemData.pois.Any() && !string.IsNullOrEmpty(itemData.pois[0].Distance))
                {
                    TextLabel lblBewertungDistance = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                    lblBewertungDistance.SetBinding(Label.TextProperty, "Distance");
                    skBewertung.Children.Add(lblBewertungDistance);
                }
                gd.Children.Add(skBewertung, 0, 0);

                // Opening info text and color come from the item's Oeffnungstext and OpenColor,
                // right-aligned in the second column of the sub row.
                TextLabel lblOpenInfo = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                lblOpenInfo.SetBinding(Label.TextColorProperty, "OpenColor");
                lblOpenInfo.SetBinding(Label.TextProperty, "Oeffnungstext");
                lblOpenInfo.HorizontalTextAlignment = TextAlignment.End;
                // The whole sub row, with ratings, distance and opening info, follows SubVisible.
                gd.SetBinding(View.IsVisibleProperty, "SubVisible");
                gd.Children.Add(lblOpenInfo, 1, 0);

                sk.Children.Add(gd);
                g.Children.Add(sk, 1, 0);

                ViewCell vc = new ViewCell { View = g };
                return vc;
            });
        }
    }
}
