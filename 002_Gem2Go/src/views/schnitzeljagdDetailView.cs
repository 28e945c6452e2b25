/*
 * Builds the detail page for one route entry and the list of its points. loadDetailData can first
 * reset the user's progress on the server and in the local SQL store. It then fetches the route
 * and, on the main thread, fills itemData and nextPois and stacks content blocks: HTML text, a
 * two-column key/value grid, an address, a map and a point list. getOnMapClickData reads the same
 * two fields later, so it only works once loading has set itemData. OnSizeAllocated keeps the
 * grid's first column at half the content width, and getListItemTemplate builds the rows of the
 * point list.
 */
using FFImageLoading.Svg.Forms;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Syncfusion.XForms;
using Syncfusion.XForms.Shimmer;
using Xamarin.Forms;

using Syncfusion.XForms.BadgeView;
using MvvmHelpers;
using System.Threading.Tasks;

namespace Gem2Go.views
{
    public class schnitzeljagdDetailView : MasterDetailView
    {
        /// <summary>
        /// Kept as a field so OnSizeAllocated can resize its first column after loading; it stays
        /// null until loadDetailData has built the grid.
        /// </summary>
        Grid detailGrid;
        /// <summary>
        /// Assigned inside the main-thread callback of loadDetailData; getOnMapClickData
        /// dereferences it without a null check, so that method must not run before loading has
        /// finished.
        /// </summary>
        private schnitzeljagdItem itemData { get; set; }
        /// <summary>
        /// Filled by the point loop in loadDetailData and shared with the point list and the map
        /// pins; it is appended to and not cleared there.
        /// </summary>
        private List<poiItem> nextPois = new List<poiItem>();

        public schnitzeljagdDetailView() 
        {
        }

        /// <summary>
        /// Recomputes the label column from the new page width, using the same formula as the
        /// grid's construction; e.g. width 400 with left and right spacing of 15 each gives (400 -
        /// 10 - 15 - 15) / 2 = 180, the 10 matching the grid's ColumnSpacing.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            // OnSizeAllocated can fire before any data is loaded, so the grid may still be null or
            // have no columns.
            if( detailGrid != null && detailGrid.ColumnDefinitions.Count > 0 )
            {
                detailGrid.ColumnDefinitions[0].Width = (width - 10 - LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) - LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight)) / 2;
            }
            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// Collects pins for the map: the route start first, then one clickable pin per entry in
        /// nextPois, plus an optional route line built from the polygon.
        /// </summary>
        public override mapViewData getOnMapClickData()
        {
            var mapData = new mapViewData();
            mapData.Pins = new List<mapViewDataPin>();
            // Coordinates that are NaN mark a missing position, so no start pin is added in that
            // case.
            if (!double.IsNaN(itemData.Latitude) && !double.IsNaN(itemData.Longitude))
            {
                mapData.Pins.Add(new mapViewDataPin()
                {
                    Latitude = itemData.Latitude,
                    Longitude = itemData.Longitude,
                    PinTitle = itemData.bez,
                    PinFoto = itemData.foto,
                    PinIcon = itemData.MapIcon,
                    PinIconDesc = itemData.MapIconDesc
                });
            }
            if (nextPois != null)
            {
                foreach (poiItem poi in nextPois)
                {
                    // Point pins carry a LoadContentEventArgs, so tapping one on the map opens
                    // that point through GetPoiData in the generic view.
                    mapData.Pins.Add(new mapViewDataPin()
                    {
                        Latitude = poi.Latitude,
                        Longitude = poi.Longitude,
                        PinTitle = poi.bez,
                        PinFoto = poi.foto,
                        PinIcon = poi.mapIcon,
                        PinIconDesc = poi.mapIconDesc,
                        ClickInfo = poi.text,
                        ClickActionData = new LoadContentEventArgs()
                        {
                            TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.GetPoiData,
                            SourceItemData = poi,
                            Target = LoadContentEventArgs.SwitchTarget.GenericView
                        }
                    });
                }
            }
            if (itemData.polygon != null)
            {
                // Only polygon points that have both coordinates and a non-empty title become
                // route pins; e.g. a point with NaN latitude or an empty title is dropped.
                mapData.Route = itemData.polygon.Where(pi => !double.IsNaN(pi.Latitude) && !double.IsNaN(pi.Longitude) && !string.IsNullOrEmpty(pi.Title)).Select(pi => new mapViewDataPin()
                {
                    PinTitle = pi.Title,
                    Latitude = pi.Latitude,
                    Longitude = pi.Longitude,
                    PinIcon = itemData.MapIcon,
                    PinIconDesc = itemData.MapIconDesc
                }).ToList();
            }
            return mapData;
        }

        /// <summary>
        /// Forwards a list tap as a content switch that opens the tapped item with the given
        /// function and keeps the current KachelPosition; any other EventArgs type is ignored, and
        /// the tapped item must be an itemBase because of the direct cast.
        /// </summary>
        protected virtual void DoSwitchContent(object sender, EventArgs e, Gem2GoHttpConnection.Gem2GoFunktion fnkt)
        {
            if (e is ItemTappedEventArgs ev)
            {
                OnSwitchContent(sender, new LoadContentEventArgs()
                {
                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                    TargetFunktion = fnkt,
                    KachelPosition = _loaderData.KachelPosition,
                    SourceItemData = (itemBase)ev.Item
                });
            }
        }


        /// <summary>
        /// Turns a difficulty code into its label: codes 722 to 726 each map to one resource text,
        /// and any other value is shown raw, e.g. 730 yields "-(730)-".
        /// </summary>
        private string getDifficulty(int difficulty)
        {
            switch (difficulty)
            {
                case 722:
                    return AppResourceTexts.lblRouteSchwierigkeitSehrLeicht;
                case 723:
                    return AppResourceTexts.lblRouteSchwierigkeitLeicht;
                case 724:
                    return AppResourceTexts.lblRouteSchwierigkeitMittel;
                case 725:
                    return AppResourceTexts.lblRouteSchwierigkeitSchwer;
                case 726:
                    return AppResourceTexts.lblRouteSchwierigkeitSehrSchwer;
            }
            return "-(" + difficulty.ToString() + ")-";
        }


        /// <summary>
        /// Runs the network and database work on the calling thread and blocks on each task through
        /// .Result. It then hands all view building to the main thread, so the method can return
        /// before itemData is set.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {

            // A reset request first clears progress and then falls through to a normal route load.
            if( data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.SchnitzeljagdReset )
            {
                // setze letzten versuch auf server und lösche alle von user/zu detail auf
                string username = SqlDatabase.getSetting<string>(0, userSetting.SettingType.GemCloudTeilnehmerName);
                string userid = SqlDatabase.getSetting<string>(0, userSetting.SettingType.GemCloudTeilnehmerId);
                // Local records are deleted only when the server reports the reset as successful;
                // a failed reset leaves them in place and still reloads the route.
                if( connection.resetSchnitzeJagd(data.DetailOnr.ToString(), username, userid).Result )
                {
                    // if reset was done, than clear all details of this route
                    var list = SqlDatabase.SchnitzelJagdList(connection.Gnr, username, userid);
                    // Keeps only the stored point records that belong to this route; a null list
                    // from the database results in no deletions.
                    List <schnitzeljagdUserPunkteItem> delList = list != null ? list.Where(w => w.onrAsInt.Equals(data.DetailOnr)).ToList() : null;
                    if (delList != null)
                    {
                        foreach (var item in delList)
                        {
                            SqlDatabase.SchnitzelJagdDel(item);
                        }
                    }
                }
                // Switching the function turns the rest of the call into a plain GetRouteData
                // load, which also means the StartSchnitzeljagdDetail auto-forward further down
                // cannot fire after a reset.
                data.Funktion = Gem2GoHttpConnection.Gem2GoFunktion.GetRouteData;
            }

            // Only the first element of the returned list is used; an empty or null result leaves
            // the page without content.
            var sjlist = connection.getDataList<jsonRouteListItem>(Gem2GoHttpConnection.Gem2GoFunktion.GetRouteData.ToString(), new KeyValuePair<string,string>("detailonr", data.DetailOnr.ToString()), new KeyValuePair<string,string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
            if (sjlist != null && sjlist.Count > 0)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    itemData = new schnitzeljagdItem();
                    itemData.loadFromJson(connection.Gnr, false, sjlist[0]);
                    // A map icon from the list entry that opened this page takes precedence over
                    // the one loaded from JSON, but only when it is non-empty.
                    if (data.SourceItem != null && data.SourceItem is routesListListItem && !string.IsNullOrEmpty(((routesListListItem)data.SourceItem).MapIcon))
                    {
                        itemData.MapIcon = ((routesListListItem)data.SourceItem).MapIcon;
                    }
                    bool hasImage = false;
                    // The type codes 6991, 6992 and 6993 are the ones treated as having points to
                    // work through; they also decide which action buttons appear below.
                    bool hasPois = itemData.schnitzeljagdtyp == 6991 || itemData.schnitzeljagdtyp == 6992 || itemData.schnitzeljagdtyp == 6993;
                    // alreadyDone starts true and is cleared only by a stored record that is
                    // unsent, or unsolved when hasPois is set. A point with no record clears
                    // allDone but not alreadyDone, so with no stored records at all alreadyDone
                    // stays true.
                    bool alreadyDone = true;
                    if (itemData.pois != null && itemData.pois.Count > 0)
                    {
                        // Loads the stored progress for the current participant name and id once,
                        // before the loop, and reuses it for every point.
                        List<schnitzeljagdUserPunkteItem> schnitzeljagdUserPunkte = SqlDatabase.SchnitzelJagdList(itemData.Gnr, SqlDatabase.getSetting<string>(0, userSetting.SettingType.GemCloudTeilnehmerName), SqlDatabase.getSetting<string>(0, userSetting.SettingType.GemCloudTeilnehmerId));
                        bool allDone = true;
                        foreach (var poi in itemData.pois)
                        {
                            // The loop stops at the first point after allDone turned false, so
                            // nextPois holds points only up to the first one not done. E.g. points
                            // A, B, C where A is sent and solved and B has no record: A and B are
                            // added, C is skipped, and alreadyDone stays true.
                            if (!allDone) break;
                            if (schnitzeljagdUserPunkte != null && schnitzeljagdUserPunkte.Any(a=>a.onrAsInt == itemData.onrAsInt && a.poiOnr == poi.onrAsInt))
                            {
                                var sendOrSolved = schnitzeljagdUserPunkte.FirstOrDefault(a => a.onrAsInt == itemData.onrAsInt && a.poiOnr == poi.onrAsInt);
                                // A point counts as not done if its record was not sent, or, for
                                // the three typed hunts, if the quiz was not solved.
                                if (!sendOrSolved.sent || (hasPois && !sendOrSolved.quizSolved))
                                {
                                    allDone = false;
                                    alreadyDone = false;
                                }
                                poi.userpunkte = schnitzeljagdUserPunkte.FirstOrDefault(a => a.onrAsInt == itemData.onrAsInt && a.poiOnr == poi.onrAsInt).userpunkte;
                            }
                            else if (hasPois)
                            {
                                allDone = false;
                            }
                            // The subtitle format is the singular label for exactly 1 point, the
                            // plural label above 1, and null for 0 or negative values.
                            poi.SubTitleFormat = poi.punkte > 0 ? (poi.punkte == 1 ? AppResourceTexts.lblPunkt : AppResourceTexts.lblPunkte ) : null;
                            // Each of the codes 6901 to 6906 picks its own label; every other
                            // value, including 0, falls through to lblHasGpsQr.
                            if (poi.sicherheitsstufe == 6901)
                            {
                                poi.QrGpsString = AppResourceTexts.lblHasGps;
                            }
                            else if (poi.sicherheitsstufe == 6902)
                            {
                                poi.QrGpsString = AppResourceTexts.lblHasQr;
                            }
                            else if (poi.sicherheitsstufe == 6903)
                            {
                                poi.QrGpsString = AppResourceTexts.lblHasBeacon;
                            }
                            else if (poi.sicherheitsstufe == 6904)
                            {
                                poi.QrGpsString = AppResourceTexts.lblHasGpsBeacon;
                            }
                            else if (poi.sicherheitsstufe == 6905)
                            {
                                poi.QrGpsString = AppResourceTexts.lblHasQrBeacon;
                            }
                            else if (poi.sicherheitsstufe == 6906)
                            {
                                poi.QrGpsString = AppResourceTexts.lblHasGpsQrBeacon;
                            }
                            else
                            {
                                poi.QrGpsString = AppResourceTexts.lblHasGpsQr;
                            }

                            nextPois.Add(poi);
                        }
                    }
                    // For typed hunts, unfinished progress offers the start action, and finished
                    // progress offers a reset only when the item allows a restart.
                    if (hasPois)
                    {
                        if (!alreadyDone) {
                            addActionBarItem(ActionType.StartSchnitzeljagd, itemData);
                        }
                        else if (itemData.schnitzeljagdNeustartErlaubt)
                        {
                            addActionBarItem(ActionType.ResetSchnitzeljagd, itemData);
                        }
                        // Types 6992 and 6993 also get the login and leaderboard actions.
                        if (itemData.schnitzeljagdtyp == 6992 || itemData.schnitzeljagdtyp == 6993)
                        {
                            addActionBarItem(ActionType.SNLogin, itemData);
                            addActionBarItem(ActionType.Bestenliste, itemData);
                        }
                    }

                    // The last argument is true only when none of the action bar items above were
                    // added.
                    LoadStartElements(itemData.Image, itemData.Title, null, !hasActionBarItems());
                    addActionsGrid();

                    // hasImage acts as a "block already above" flag: it starts false, so the first
                    // block gets no separator, and each later block inserts a line before itself.
                    if (!string.IsNullOrEmpty(itemData.text))
                    {
                        if( hasImage )
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        hasImage = true;

                        WebViewRender web = new WebViewRender();
                        web.HtmlBodyContent = itemData.text;
                        addContainer(ContainerType.FullWidth, web);
                    }

                    // Appends one auto-height row, with the caption right-aligned in column 0 and
                    // the value left-aligned in column 1 of the new row.
                    Action<Grid, string, string> setGridRow = (g, label, value) =>
                    {
                        g.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                        TextLabel lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                        lbl.Text = label;
                        lbl.HorizontalTextAlignment = TextAlignment.End;
                        g.Children.Add(lbl, 0, g.RowDefinitions.Count - 1);

                        lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                        lbl.Text = value;
                        lbl.HorizontalTextAlignment = TextAlignment.Start;
                        g.Children.Add(lbl, 1, g.RowDefinitions.Count - 1);
                    };

                    detailGrid = new Grid() { ColumnSpacing = 10, RowSpacing = 0 };
                    // The initial label column width uses appContainerWidth because the page width
                    // is not known yet; OnSizeAllocated later applies the same formula to the real
                    // width.
                    detailGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = (LayoutSettings.appContainerWidth - 10 - LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) - LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight)) / 2 });
                    detailGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });

                    if (!string.IsNullOrEmpty(itemData.startort))
                    {
                        setGridRow( detailGrid, AppResourceTexts.lblRouteStart, itemData.startort);
                    }
                    if (!string.IsNullOrEmpty(itemData.destination))
                    {
                        setGridRow(detailGrid, AppResourceTexts.lblRouteEnde, itemData.destination);
                    }
                    if (!string.IsNullOrEmpty(itemData.length))
                    {
                        // Length, duration and heights are stored as strings, and the unit is
                        // appended only when the value is present.
                        setGridRow(detailGrid, AppResourceTexts.lblRouteLaenge, itemData.length + "km");
                    }
                    if (!string.IsNullOrEmpty(itemData.time))
                    {
                        setGridRow(detailGrid, AppResourceTexts.lblRouteDauer, itemData.time + "h");
                    }
                    if (!string.IsNullOrEmpty(itemData.highest))
                    {
                        setGridRow(detailGrid, AppResourceTexts.lblRouteHoechsterPunkt, itemData.highest + "m");
                    }
                    if (!string.IsNullOrEmpty(itemData.lowest))
                    {
                        setGridRow(detailGrid, AppResourceTexts.lblRouteNiedrigsterPunkt, itemData.lowest + "m");
                    }
                    // Surface shares are shown only when greater than 0 and get a "%" suffix.
                    if (itemData.asphaltpahts > 0 )
                    {
                        setGridRow(detailGrid, AppResourceTexts.lblRouteAsphalt, itemData.asphaltpahts.ToString() + "%");
                    }
                    if (itemData.garvalpaths > 0)
                    {
                        setGridRow(detailGrid, AppResourceTexts.lblRouteSchotter, itemData.garvalpaths.ToString() + "%");
                    }
                    if (itemData.wildpaths > 0)
                    {
                        setGridRow(detailGrid, AppResourceTexts.lblRouteWaldWiesenweg, itemData.wildpaths.ToString() + "%");
                    }
                    // These flag rows are added only when the flag is true, so the value shown in
                    // each of them is always lblJa.
                    if (itemData.beschilderung)
                    {
                        setGridRow(detailGrid, AppResourceTexts.lblRouteBeschildert, itemData.beschilderung ? AppResourceTexts.lblJa : AppResourceTexts.lblNein);
                    }
                    if (itemData.familyfriendly)
                    {
                        setGridRow(detailGrid, AppResourceTexts.lblRouteFamilientauglich, itemData.familyfriendly ? AppResourceTexts.lblJa : AppResourceTexts.lblNein);
                    }
                    if (itemData.kinderwagentauglich)
                    {
                        setGridRow(detailGrid, AppResourceTexts.lblRouteKinderwagentauglich, itemData.kinderwagentauglich ? AppResourceTexts.lblJa : AppResourceTexts.lblNein);
                    }
                    // Each row adds two labels, so any row at all makes the count positive; with
                    // no rows the details block and its header are skipped.
                    if (detailGrid.Children.Count > 0)
                    {
                        if (hasImage)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        hasImage = true;

                        TextLabel lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lbl.Text = AppResourceTexts.lblDetails;
                        addContainer(ContainerType.Content, detailGrid, lbl);
                    }

                    // An address block is added only when both postal code and town are present;
                    // street and house number may be empty.
                    if (!string.IsNullOrEmpty( itemData.plz) && !string.IsNullOrEmpty( itemData.ort ) )
                    {
                        StackLayout cb = addContactBlock( null, new ContactBlockData() { Plz = itemData.plz, Ort = itemData.ort, Strasse = itemData.strasse, Hausnummer = itemData.hnr } );
                        if (cb != null) addContainer(ContainerType.Content, cb, true, true);
                    }
                    

                    // add map
                    bool hasMap = false;
                    // The embedded map needs a start location name and valid coordinates; when
                    // shown, it also enables the map bar button and sets hasMap.
                    if (!string.IsNullOrEmpty(itemData.startort) && !double.IsNaN(itemData.Latitude) && !double.IsNaN(itemData.Longitude))
                    {
                        if (hasImage)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        hasImage = true;

                        addContainer(ContainerType.FullWidth, ViewContainer.GetMap(new mapViewDataPin()
                        {
                            Latitude = itemData.Latitude,
                            Longitude = itemData.Longitude,
                            PinTitle = itemData.startort,
                            PinFoto = itemData.foto,
                            PinIcon = itemData.MapIcon,
                            PinIconDesc = itemData.MapIconDesc,
                        }, connection, this), true, true);
                        // Enables the map button so getOnMapClickData can be reached from the bar.
                        OnBarButtons(MainPage.BarButtons.ButtonMap, true);
                        hasMap = true;
                    }

                    if (itemData.pois != null && itemData.pois.Count > 0)
                    {
                        if (hasImage)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        hasImage = true;

                        TextLabel lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lbl.Text = AppResourceTexts.lblPois;

                        TorreviaListView lvPois = new TorreviaListView();
                        // Taps open the point with GetPoiData; the selection is cleared afterwards
                        // so the same row can be tapped again.
                        lvPois.ItemTapped += (object sender, ItemTappedEventArgs e) =>
                        {
                            DoSwitchContent(sender, e, Gem2GoHttpConnection.Gem2GoFunktion.GetPoiData);
                            lvPois.SelectedItem = null;
                        };

                        lvPois.RowHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem);

                        // Alternates even and odd row templates so neighbouring rows get different
                        // theme backgrounds.
                        var dt = new AlternateColorDataTemplateSelector();
                        dt.EvenTemplate = getListItemTemplate(true);
                        dt.OddTemplate = getListItemTemplate(false);

                        lvPois.ItemTemplate = dt;
                        // The collection is built from nextPois at this moment, so later changes
                        // to the list do not reach the view.
                        lvPois.ItemsSource = new ObservableCollection<itemBase>(nextPois);
                        addContainer(ContainerType.ListOnDetail, lvPois, lbl);
                    }
                    // Without the start map, the map button is still enabled when there is a route
                    // polygon or at least one point, since getOnMapClickData can show those.
                    if (!hasMap)
                    {
                        if ((itemData.polygon != null || (nextPois != null && nextPois.Count > 0)))
                        {
                            OnBarButtons(MainPage.BarButtons.ButtonMap, true);
                        }
                    }
                    // When progress is finished for a 6992 or 6993 hunt and the page was opened
                    // with StartSchnitzeljagdDetail, the page forwards itself to
                    // GetSchnitzeljagdStart.
                    if (alreadyDone)
                    {
                        if (itemData.schnitzeljagdtyp == 6992 || itemData.schnitzeljagdtyp == 6993)
                        {
                            if (data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.StartSchnitzeljagdDetail)
                            {
                                // The wait of 250 ms runs on a background task, and the switch is
                                // marshalled back to the main thread because it changes the UI.
                                Task.Factory.StartNew(async () =>
                                {
                                    await Task.Delay(250);
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        OnSwitchContent(this, new LoadContentEventArgs()
                                        {
                                            Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                            TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.GetSchnitzeljagdStart,
                                            SourceItemData = itemData
                                        });
                                    });
                                });

                            }
                        }
                    }

                });

            }

        }

        /// <summary>
        /// Builds one point row. The grid has an image column, a text column, then whatever
        /// AddArrowToList adds, and a colour strip in column 3. The template binds HasImage, Image,
        /// Farbe, Title and SubTitle on the item.
        /// </summary>
        protected Xamarin.Forms.DataTemplate getListItemTemplate(bool even)
        {
            return new DataTemplate(() =>
            {
                Grid grid = new Grid();
                grid.ColumnDefinitions = new ColumnDefinitionCollection();
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing) });
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
                grid.RowDefinitions = new RowDefinitionCollection();
                grid.RowDefinitions.Add(new RowDefinition() { Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) });
                // The row background follows the theme colour for even or odd rows and updates
                // when the theme changes.
                grid.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));
                grid.Padding = new Thickness(0, 0, 0, 0);

                var img = new CachedImageFF();
                LayoutSettings.setLayoutImage(img, LayoutSettings.LayoutImage.ListImage);
                // The image is made one unit smaller than the list image layout.
                img.HeightRequest -= 1;

                // The shimmer is a placeholder for the image while it loads; its custom view is a
                // box in the same background colour as the row.
                var shimmer = new SfShimmer();

                Grid customGrid = new Grid();
                customGrid.ColumnDefinitions = new ColumnDefinitionCollection();
                customGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
                customGrid.RowDefinitions = new RowDefinitionCollection();
                customGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
                BoxView bv = new BoxView() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                bv.SetBinding(BoxView.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));
                customGrid.Children.Add(bv, 0, 0);
                shimmer.CustomView = customGrid;
                shimmer.SetBinding(SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorWhite)));
                shimmer.SetBinding(SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));
                // The shimmer takes the image's size so the placeholder covers exactly the area
                // the image will fill.
                shimmer.WidthRequest = img.WidthRequest;
                shimmer.HeightRequest = img.HeightRequest;


                var shimmerGrid = new AbsoluteLayout();
                shimmerGrid.Children.Add(shimmer);
                // AbsoluteLayout draws later children on top, so the image is added after the
                // shimmer and covers it once loaded.
                shimmerGrid.Children.Add(img);

                // Once the image has loaded, the shimmer is stopped and hidden on the main thread,
                // since the event may arrive on another thread.
                img.AfterLoading += (object sender, EventArgs ev) =>
                {
                    Device.BeginInvokeOnMainThread(()=> { 
                        shimmer.IsActive = false;
                        shimmer.IsVisible = false;
                    });
                };
                // Rows without an image hide both the shimmer and the image through the HasImage
                // binding; the image URL passes through the ezf converter.
                shimmer.SetBinding(SfShimmer.IsActiveProperty, "HasImage");
                img.SetBinding(Grid.IsVisibleProperty, "HasImage");
                img.SetBinding(CachedImageFF.CacheUrlSource, "Image", BindingMode.OneWay, ezf);
                shimmer.SetBinding(Grid.IsVisibleProperty, "HasImage");

                // A proportional Y of 0.5 centres the image block vertically in its host, and -1
                // width and height let it size itself.
                AbsoluteLayout.SetLayoutBounds(shimmerGrid, new Rectangle(0, 0.5, -1, -1));
                AbsoluteLayout.SetLayoutFlags(shimmerGrid, AbsoluteLayoutFlags.YProportional);

                var imageHost = new AbsoluteLayout();
                imageHost.Children.Add(shimmerGrid);
                grid.Children.Add(imageHost,0,0);

                AddArrowToList(grid);

                // A narrow strip bound to the item's "Farbe" colour, as wide as the right content
                // spacing, sits in its own extra column at index 3.
                BoxView bvc = new BoxView();
                bvc.SetBinding(BoxView.BackgroundColorProperty, "Farbe");
                bvc.WidthRequest = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight);
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) });
                grid.Children.Add(bvc, 3, 0);

                StackLayout lblStack = new StackLayout();
                lblStack.VerticalOptions = LayoutOptions.CenterAndExpand;
                TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                // Keeps the image's alternative text in step with the bound title; on iOS the
                // sprbildfor prefix is left out.
                lblTitle.PropertyChanged += (sender, ev) =>
                {
                    if (ev.PropertyName == TextLabel.TextProperty.PropertyName)
                    {
                        img.AltText = (Device.RuntimePlatform != Device.iOS ? AppResourceTexts.sprbildfor + " " : "") + " " + lblTitle.Text;
                    }
                };
                lblTitle.SetBinding(Label.TextProperty, "Title");
                lblStack.Children.Add(lblTitle);

                TextLabel lblSub = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                lblSub.SetBinding(Label.TextProperty, "SubTitle");
                lblStack.Children.Add(lblSub);

                grid.Children.Add(lblStack, 1, 0);

                return new ViewCell() { View = grid };
            });
        }
    }
}
