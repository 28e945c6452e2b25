/*
 * Shows route categories or single routes as a list with optional municipality and theme filters
 * and map pins. loadListData either fetches category records from the server or takes route items
 * that were already loaded. It builds the filter entries from that data, then on the main thread
 * creates the filter combos and fills Items. Both combo handlers read the shared fields
 * selFilterVal and selFilterValThema, so each one filters by both current choices, and
 * getOnMapClickData uses the same fields for its pins. ItemTappedFunction picks the server
 * function a tap opens, and GetTemplate builds the row layout from item property bindings.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using gem2go.data;
using gem2go.data.sql;
using System.Linq;
using gem2go.data.json;
using Syncfusion.XForms.Shimmer;
using Syncfusion.XForms.ComboBox;

namespace Gem2Go.views
{
	public class routeListView: MasterListView
	{
        #region Forms

        /// <summary>
        /// Municipality filter combo. It is created only when the routes span more than one
        /// municipality number listed in FavoritenView.gemeinden, and for route items only when
        /// there are more than two entries. Otherwise it stays null, and every later step checks
        /// for that.
        /// </summary>
        FilterCombo comboRoutesFilter;
        /// <summary>
        /// Theme filter combo. It is created only when data.ShowAdditionalFilter is set and at
        /// least one route carries themes.
        /// </summary>
        FilterCombo comboThemaFilter;
        /// <summary>
        /// Municipality numbers selected in comboRoutesFilter. Null means no municipality
        /// restriction, and the list filters and the map pins treat it that way.
        /// </summary>
        List<int> selFilterVal;
        /// <summary>
        /// Category id of the selected theme. 0 matches the leading "all" entry and turns the theme
        /// restriction off. It is a field so that changing the municipality keeps the theme choice,
        /// and the reverse.
        /// </summary>
        int selFilterValThema;

        #endregion

        public routeListView(): base(true, false)
        {
        }

        #region Overrides

        /// <summary>
        /// Should return true when the list shows a subtitle (like gemeindename)
        /// </summary>
        /// <returns></returns>
        protected override bool ListHasSubtitle()
        {
            return false;
        }

        /// <summary>
        /// Loads the data of the List
        /// </summary>
        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // Anything that is not a list of route items is treated as the category level. The
            // categories are fetched from the server here, and the list shows categories, not
            // single routes.
            if (!(data.ListItems is List<routesListListItem>))
            {
                // Blocks on .Result until the server answers. The request sends the function name
                // plus the tile guid, tile id and type id as parameters.
                List<jsonRoutesKatListItem> routelist = connection.getDataList<jsonRoutesKatListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()), new KeyValuePair<string, string>("kachelid", data.KachelId.ToString()), new KeyValuePair<string, string>("typ", data.TypId.ToString())).Result;

                // A null result leaves the list untouched, with no action bar items and no
                // filters.
                if (routelist != null)
                {
                    addActionBarItem(ActionType.ListAndMap);

                    // Flattens the routes of all categories and skips categories whose routes are
                    // null, so the filters reflect every route on the page.
                    IEnumerable<jsonRoutesListListItem> routesList = routelist.Where(w => w.routes != null).SelectMany(s => s.routes);

                    List<ListBoxHelper.ListBoxEntry> gmdFilter = null;
                    List<ListBoxHelper.ListBoxEntry> themenFilter = null;

                    // Stays 0 unless a municipality filter is built. So the nearest-municipality
                    // lookup below only runs in that case.
                    int lastUsedGnr = 0;

                    if (routesList != null && routesList.Count() > 0)
                    {
                        // Collects the themes of every route. Routes whose themes are null are
                        // skipped.
                        IEnumerable<jsonRoutesKatListItem> themen = routesList.Where(w => w.themen != null).SelectMany(s => s.themen);

                        if (data.ShowAdditionalFilter && themen != null && themen.Count() > 0)
                        {

                            // Groups by the pair of id and name so each theme appears once, sorted
                            // by name. Example: theme (3, "Wandern") on two routes and (5, "Rad")
                            // on one give the entries Rad, then Wandern.
                            var katfilterList = themen.GroupBy(x => new { x.katid, x.bez }).OrderBy(o => o.Key.bez);

                            if (katfilterList != null && katfilterList.Count() > 0)
                            {

                                themenFilter = new List<ListBoxHelper.ListBoxEntry>();

                                // Value 0 is the "all" entry, which the handlers read as no theme
                                // restriction. It sits at index 0, so SelectedIndex = 0 below
                                // selects it.
                                themenFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = 0, Text = AppResourceTexts.lblAlle });


                                foreach (var FilterItem in katfilterList)
                                {
                                    // katid is converted with Convert.ToInt32, the same conversion
                                    // the filters use when comparing, so a selected value matches
                                    // the route themes.
                                    themenFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = Convert.ToInt32(FilterItem.Key.katid), Text = FilterItem.Key.bez });
                                }
                            }
                        }

                        // One group per municipality number among the routes. A municipality
                        // filter is only offered when there are at least two groups.
                        var filterList = routesList.GroupBy(x => new { x.gnr });

                        if (FavoritenView.gemeinden != null && filterList != null && filterList.Count() > 1)
                        {
                            // Keeps only the municipalities from FavoritenView.gemeinden that own
                            // at least one route, ordered by name.
                            List<gemeindeListItem> gemList = FavoritenView.gemeinden.Where(w => filterList != null && filterList.Any(a => a.Key.gnr.Equals(w.Gnr))).OrderBy(o => o.Name).ToList();

                            if (gemList != null && gemList.Any())
                            {
                                // Reads the stored municipality setting. If it is missing, the
                                // NaechsteGemeinde setting is used instead, and if that is missing
                                // too the result is -1, which triggers the location lookup below.
                                lastUsedGnr = SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.GemeindeID, SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.NaechsteGemeinde, -1));

                                gmdFilter = new List<ListBoxHelper.ListBoxEntry>();


                                foreach (gemeindeListItem gemeinde in gemList)
                                {
                                    if (filterList.Any(a => a.Key.gnr.Equals(gemeinde.Gnr)))
                                    {
                                        gmdFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = gemeinde.Gnr, Text = gemeinde.Name });
                                    }
                                }
                            }
                        }
                    }

                    // Controls and Items are changed inside this main-thread callback. The lists
                    // captured here stay reachable by the combo handlers for as long as those
                    // handlers exist.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        List<View> actionbar = new List<View>();



                        if (gmdFilter != null)
                        {
                            // Municipality combo. Its selected values become selFilterVal in the
                            // handler attached below.
                            comboRoutesFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false, true, AppResourceTexts.lblKeineAuswahl, null, true);
                            comboRoutesFilter.ComboBoxSource = gmdFilter;

                            actionbar.Add(comboRoutesFilter);
                        }

                        if (themenFilter != null)
                        {
                            // Theme combo, filled with the "all" entry followed by the sorted
                            // themes.
                            comboThemaFilter = new FilterCombo(AppResourceTexts.lblThema, false);
                            comboThemaFilter.ComboBoxSource = themenFilter;

                            actionbar.Add(comboThemaFilter);
                        }

                        // Without any filter, the else branch lists every fetched category
                        // unfiltered.
                        if (actionbar.Any())
                        {
                            addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, actionbar);
                            addActionsGrid(false);

                            if (comboRoutesFilter != null)
                            {
                                // Rebuilds Items from the fetched categories for the chosen
                                // municipalities and keeps the current theme choice.
                                comboRoutesFilter.SelectionChanged += delegate {

                                    selFilterVal = comboRoutesFilter.SelectedItems;
                                    // Stores the first selected municipality number, or 0 when the
                                    // selection is cleared, as GemeindeID. The next load reads
                                    // this back as lastUsedGnr.
                                    SqlDatabase.setSetting<int>(connection.Gnr, userSetting.SettingType.GemeindeID, selFilterVal != null ? selFilterVal.FirstOrDefault() : 0);

                                    Items.Clear();

                                    // A category stays when at least one of its routes belongs to
                                    // a selected municipality and at least one of its routes has
                                    // the chosen theme. The two checks run separately, so
                                    // different routes can meet them. Example: selFilterVal {12}
                                    // and theme 3 keep a category holding a route in 12 without
                                    // themes and a route in 7 with theme 3.
                                    foreach (jsonRoutesKatListItem w in routelist.Where(w => w.routes != null && w.routes.Any(a => selFilterVal == null || selFilterVal.Any(x => x == a.gnr)) && w.routes.Any(a => selFilterValThema == 0 || (a.themen != null && a.themen.Any(b => Convert.ToInt32(b.katid) == selFilterValThema)))))
                                    {
                                        routesKatListItem routeKatItems = new routesKatListItem();
                                        // Kept categories become new list items. The json objects
                                        // stay in routelist, so later filter changes can rebuild
                                        // the list from them.
                                        routeKatItems.loadFromJson(connection.Gnr, true, w);


                                        Items.Add(routeKatItems);
                                    }
                                };

                                ListBoxHelper.ListBoxEntry selGmd = null;

                                // Preselects the stored municipality only when it is one of the
                                // offered entries. Otherwise the combo starts with no selection.
                                if (lastUsedGnr > 0 && gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
                                {
                                    selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                                }

                                // The index is looked up in ComboBoxSource, which holds gmdFilter,
                                // so it points at the matching row.
                                comboRoutesFilter.SelectedIndices = selGmd != null ? new List<int>() { comboRoutesFilter.ComboBoxSource.IndexOf(selGmd) } : null;


                                // -1 means neither setting was stored. In that case the nearest
                                // municipality among the offered numbers is requested and applied
                                // when the callback arrives.
                                if (lastUsedGnr == -1)
                                {
                                    GetNearestGemeindeForFilter(gmdFilter.Select(s => (int)s.Value), delegate (object sender, int foundGnr) {
                                        // A not-found result (-1) becomes 0, which skips the
                                        // preselection.
                                        lastUsedGnr = foundGnr != -1 ? foundGnr : 0;

                                        if (lastUsedGnr > 0 && gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
                                        {
                                            selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                                        }

                                        // selGmd can still be null here, and then the combo keeps
                                        // its current selection.
                                        if (selGmd != null)
                                        {
                                            comboRoutesFilter.SelectedIndices = new List<int>() { comboRoutesFilter.ComboBoxSource.IndexOf(selGmd) };
                                        }
                                    }, true);
                                }
                            }

                            if(comboThemaFilter != null)
                            {
                                comboThemaFilter.SelectionChanged += delegate {
                                    // SelectedItem.Value is cast to int. Every entry, including
                                    // the 0 "all" entry, was created with an int value.
                                    int selKatId = (int)comboThemaFilter.SelectedItem.Value;

                                    selFilterValThema = selKatId;

                                    Items.Clear();

                                    // Same rule as the municipality handler, but it uses the newly
                                    // chosen theme in selKatId.
                                    foreach (jsonRoutesKatListItem w in routelist.Where(w => w.routes != null && w.routes.Any(a => selFilterVal == null || selFilterVal.Any(x => x == a.gnr)) && w.routes.Any(a => selKatId == 0 || (a.themen != null && a.themen.Any(b => Convert.ToInt32(b.katid) == selKatId)))))
                                    {
                                        routesKatListItem routeKatItems = new routesKatListItem();
                                        routeKatItems.loadFromJson(connection.Gnr, true, w);


                                        Items.Add(routeKatItems);
                                    }
                                };

                                // Starts on the "all" entry, so the theme restriction is off.
                                comboThemaFilter.SelectedIndex = 0; //Alle
                            }

                        }
                        else
                        {
                            // No filter is offered, so every category is shown.
                            foreach (jsonRoutesKatListItem w in routelist)
                            {
                                routesKatListItem routeKatItems = new routesKatListItem();
                                routeKatItems.loadFromJson(connection.Gnr, true, w);


                                Items.Add(routeKatItems);
                            }
                        }
                    });
                }
            }
            else
            {
                // Route items handed over from the previous level. This branch makes no server
                // call.
                List<routesListListItem> routesList = (List<routesListListItem>)data.ListItems;

                List<ListBoxHelper.ListBoxEntry> gmdFilter = null;
                List<ListBoxHelper.ListBoxEntry> themenFilter = null;

                // Read unconditionally here, so -1 reaches the lookup below whenever a
                // municipality combo is shown and no setting is stored.
                int lastUsedGnr = SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.GemeindeID, SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.NaechsteGemeinde, -1));

                if (routesList != null && routesList.Count() > 0)
                {
                    // The list-and-map action is only added when there is at least one route.
                    addActionBarItem(ActionType.ListAndMap);

                    // Themes of every route item. Items with null Themes are skipped.
                    IEnumerable<routesKatListItem> themen = routesList.Where(w => w.Themen != null).SelectMany(s => s.Themen);

                    if (data.ShowAdditionalFilter && themen != null && themen.Count() > 0)
                    {
                        var katfilterList = themen.GroupBy(x => new { x.katid, x.bez }).OrderBy(o => o.Key.bez);

                        if (katfilterList != null && katfilterList.Count() > 0)
                        {
                            themenFilter = new List<ListBoxHelper.ListBoxEntry>();

                            themenFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = 0, Text = AppResourceTexts.lblAlle });


                            foreach (var FilterItem in katfilterList)
                            {
                                themenFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = Convert.ToInt32(FilterItem.Key.katid), Text = FilterItem.Key.bez });
                            }
                        }
                    }

                    // Groups by onrGnrAsInt, the municipality number on route items.
                    var filterList = routesList.GroupBy(x => new { x.onrGnrAsInt });

                    if (FavoritenView.gemeinden != null && filterList != null && filterList.Count() > 1)
                    {
                        List<gemeindeListItem> gemList = FavoritenView.gemeinden.Where(w => filterList != null && filterList.Any(a => a.Key.onrGnrAsInt.Equals(w.Gnr))).OrderBy(o => o.Name).ToList();

                        if (gemList != null && gemList.Any())
                        {
                            lastUsedGnr = SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.GemeindeID, SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.NaechsteGemeinde, -1));

                            gmdFilter = new List<ListBoxHelper.ListBoxEntry>();

                            foreach (gemeindeListItem gemeinde in gemList)
                            {
                                if (filterList.Any(a => a.Key.onrGnrAsInt.Equals(gemeinde.Gnr)))
                                {
                                    gmdFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = gemeinde.Gnr, Text = gemeinde.Name });
                                }
                            }
                        }

                    }
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    List<View> actionbar = new List<View>();

                    // This branch needs more than two municipality entries. With one or two
                    // entries no combo is shown, but gmdFilter is still passed to SetGemeindename.
                    if (gmdFilter != null && gmdFilter.Count > 2)
                    {
                        comboRoutesFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false, true, AppResourceTexts.lblKeineAuswahl, null, true);
                        comboRoutesFilter.ComboBoxSource = gmdFilter;

                        actionbar.Add(comboRoutesFilter);
                    }

                    if (themenFilter != null)
                    {
                        comboThemaFilter = new FilterCombo(AppResourceTexts.lblThema, false);
                        comboThemaFilter.ComboBoxSource = themenFilter;

                        actionbar.Add(comboThemaFilter);
                    }

                    if (actionbar.Any())
                    {
                        addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, actionbar);
                        addActionsGrid(false);

                        if (comboRoutesFilter != null)
                        {

                            // Rebuilds Items from routesList for the chosen municipalities and
                            // keeps the current theme choice.
                            comboRoutesFilter.SelectionChanged += delegate {

                                selFilterVal = comboRoutesFilter.SelectedItems;
                                // Same stored value as in the category branch, read back as
                                // lastUsedGnr on the next load.
                                SqlDatabase.setSetting<int>(connection.Gnr, userSetting.SettingType.GemeindeID, selFilterVal != null ? selFilterVal.FirstOrDefault() : 0);

                                Items.Clear();

                                // Filters the routes themselves. A route stays when its
                                // municipality number is selected (or none is selected) and,
                                // unless the theme is 0, one of its themes has the chosen id. Each
                                // kept route is passed to SetGemeindename together with gmdFilter.
                                foreach (routesListListItem w in routesList.Where(w => (selFilterVal == null || selFilterVal.Any(x => x == w.onrGnrAsInt)) && (selFilterValThema == 0 || (w.Themen != null && w.Themen.Any(b => Convert.ToInt32(b.katid) == selFilterValThema)))))
                                {
                                    SetGemeindename(gmdFilter, w);
                                    Items.Add(w);
                                }
                            };

                            ListBoxHelper.ListBoxEntry selGmd = null;

                            // Preselects the stored municipality only if it is among the offered
                            // entries.
                            if (lastUsedGnr > 0 && gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
                            {
                                selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                            }

                            comboRoutesFilter.SelectedIndices = selGmd != null ? new List<int>() { comboRoutesFilter.ComboBoxSource.IndexOf(selGmd) } : null;


                            if (lastUsedGnr == -1)
                            {
                                // Asks for the nearest of the offered municipalities and selects
                                // it if it is found. A not-found result becomes 0.
                                GetNearestGemeindeForFilter(gmdFilter.Select(s => (int)s.Value), delegate (object sender, int foundGnr) {
                                    lastUsedGnr = foundGnr != -1 ? foundGnr : 0;

                                    if (lastUsedGnr > 0 && gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
                                    {
                                        selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                                    }

                                    if (selGmd != null)
                                    {
                                        comboRoutesFilter.SelectedIndices = new List<int>() { comboRoutesFilter.ComboBoxSource.IndexOf(selGmd) };
                                    }
                                }, true);
                            }
                        }

                        if(comboThemaFilter != null)
                        {
                            comboThemaFilter.SelectionChanged += delegate {
                                // Reads the chosen theme id. The "all" entry gives 0.
                                int selKatId = (int)comboThemaFilter.SelectedItem.Value;

                                selFilterValThema = selKatId;

                                Items.Clear();

                                // Same route rule with the new theme. Unlike the municipality
                                // handler, this one does not call SetGemeindename.
                                foreach (routesListListItem w in routesList.Where(w => (selFilterVal == null || selFilterVal.Any(x => x == w.onrGnrAsInt)) && (selKatId == 0 || (w.Themen != null && w.Themen.Any(b => Convert.ToInt32(b.katid) == selKatId)))))
                                {
                                    Items.Add(w);
                                }
                            };

                            // Starts on the "all" entry, so the theme restriction is off.
                            comboThemaFilter.SelectedIndex = 0; //Alle
                        }
                    }
                    else
                    {

                        // The actions grid is still added when no filter exists.
                        addActionsGrid(false);

                        // Every route is shown, and SetGemeindename is called for each one with
                        // gmdFilter, which may be null.
                        foreach (routesListListItem w in routesList)
                        {
                            SetGemeindename(gmdFilter, w);
                            Items.Add(w);
                        }
                    }

                    // Enables the map button and shows the map. Only this branch does this; the
                    // category branch does not.
                    OnBarButtons(MainPage.BarButtons.ButtonMap, true);
                    OnShowMap(true);

                });
            }
        }

        /// <summary>
        /// Should return true if the back button has been handled
        /// </summary>
        /// <returns></returns>
        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Should return Function to be executed, when Item in the List is tapped
        /// </summary>
        /// <returns></returns>
        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            // Route items open the presentation of a single route unless the loader function is
            // getKategorieRoutenListeLayer0. Category items, or that function, open a route list.
            if (_loaderData.Funktion != Gem2GoHttpConnection.Gem2GoFunktion.getKategorieRoutenListeLayer0 && _loaderData.ListItems is List<routesListListItem>)
            {
                return Gem2GoHttpConnection.Gem2GoFunktion.neueRouteWithPraesentation;
            }
            else
            {
                return Gem2GoHttpConnection.Gem2GoFunktion.getRoutenList;
            }
        }

        /// <summary>
        /// Should return a MapViewData Object with map info,
        /// if the list command is eligible for a map popup
        /// Return null if no map data is available
        /// </summary>
        /// <returns></returns>
        public override mapViewData getOnMapClickData()
        {
            // The pin list starts empty, so the method returns an object in every path, never
            // null.
            mapViewData mapData = new mapViewData();
            mapData.Pins = new List<mapViewDataPin>();

            // When the first item is a routesKatListItem the list shows categories, and no pins
            // are produced.
            if (Items == null && Items.Any() == false || (Items != null && Items.Any() && Items.FirstOrDefault().GetType() == typeof(routesKatListItem)))
            {
                return mapData;
            }

            // Every item is cast to routesListListItem, so this path needs a list of routes. A
            // route becomes a pin when it has a polygon or two non-NaN coordinates, and when it
            // passes the same municipality and theme rule as the list handlers, so the map matches
            // the filtered list.
            foreach (routesListListItem ListItem in Items.Select(x => (routesListListItem)x).Where(w => (w.polygon != null || (double.IsNaN(w.Latitude) == false && double.IsNaN(w.Longitude) == false)) && (selFilterVal == null || selFilterVal.Any(a => a == w.onrGnrAsInt)) && (selFilterValThema == 0 || (w.Themen != null && w.Themen.Any(b => Convert.ToInt32(b.katid) == selFilterValThema)))).ToList())
            {
                // Each coordinate falls back on its own to the first polygon point when it is NaN.
                // Example: Latitude NaN, Longitude 14.3 and a first polygon point of (48.1, 14.0)
                // give a pin at (48.1, 14.3). Tapping the pin opens the route presentation in the
                // generic view.
                mapData.Pins.Add(new mapViewDataPin()
                {
                    Latitude = !double.IsNaN(ListItem.Latitude) ? ListItem.Latitude : ListItem.polygon.FirstOrDefault().Latitude,
                    Longitude = !double.IsNaN(ListItem.Longitude) ? ListItem.Longitude : ListItem.polygon.FirstOrDefault().Longitude,
                    PinTitle = ListItem.Title,
                    PinFoto = ListItem.foto,
                    PinIcon = ListItem.MapIcon,
                    PinIconDesc = ListItem.MapIconDesc,
                    ClickInfo = ListItem.Title,
                    ClickActionData = new LoadContentEventArgs()
                    {
                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.neueRouteWithPraesentation,
                        SourceItemData = ListItem,
                        Target = LoadContentEventArgs.SwitchTarget.GenericView
                    }
                });
            }

            return mapData;
        }

        /// <summary>
        /// Builds the row template. even selects the alternating background colour for the row and
        /// for the image placeholder.
        /// </summary>
        protected override DataTemplate GetTemplate(bool even)
        {
            return new DataTemplate(() =>
            {
                //+++Listengrid+++
                Grid listGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
                listGrid.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                listGrid.Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),0);
                // The first column reserves the image width plus spacing when list pictures are
                // shown, and only the left content spacing otherwise.
                listGrid.ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = ListPicturesTyp() != eListImageTyp.None ? LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing) : LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) },
                    new ColumnDefinition()
                };

                // With collectionvItems set, setRowHeight chooses between the fixed list item
                // height and automatic height.
                if (collectionvItems != null)
                {
                    listGrid.RowDefinitions = new RowDefinitionCollection
                    {new RowDefinition {Height = collectionvItems.setRowHeight ? (GridLength)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) : GridLength.Auto}
                    };
                }
                else
                {
                    listGrid.RowDefinitions = new RowDefinitionCollection
                    {new RowDefinition ()
                    };
                }

                // Created before the image so the AltText handler below can read its text.
                TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);

                if (ListPicturesTyp() != eListImageTyp.None)
                {
                    CachedImageFF img = new CachedImageFF();
                    LayoutSettings.setLayoutImage(img, LayoutSettings.LayoutImage.ListImage);
                    img.HeightRequest = img.HeightRequest - 1;

                    // Shimmer placeholder shown while the image loads. It gets the image size so
                    // both cover the same area.
                    SfShimmer shimmer = new SfShimmer();

                    Grid myGrid = new Grid();
                    myGrid.ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition {Width = GridLength.Star } };
                    myGrid.RowDefinitions = new RowDefinitionCollection { new RowDefinition() { Height = GridLength.Star } };

                    BoxView boxView = new BoxView() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                    boxView.SetBinding(BoxView.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));


                    myGrid.Children.Add(boxView, 0, 0);


                    shimmer.CustomView = myGrid;
                    shimmer.SetBinding(SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                    shimmer.SetBinding(SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                    shimmer.WidthRequest = img.WidthRequest;
                    shimmer.HeightRequest = img.HeightRequest;

                    // The image is added after the shimmer, so it is drawn on top of it.
                    AbsoluteLayout shimmerAndImg = new AbsoluteLayout() { Children = { shimmer, img } };

                    // After the image has loaded, the shimmer is stopped and hidden on the UI
                    // thread.
                    img.AfterLoading += (sender, ev) =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            shimmer.IsActive = false;
                            shimmer.IsVisible = false;
                        });
                    };

                    // Rows without an image hide both the image and the shimmer through HasImage.
                    shimmer.SetBinding(SfShimmer.IsActiveProperty, "HasImage");
                    img.SetBinding(IsVisibleProperty, "HasImage");

                    // The image url comes from the item's Image property through
                    // imageSrcConverter.
                    img.SetBinding(CachedImageFF.CacheUrlSource, new Binding("Image", BindingMode.OneWay, imageSrcConverter));

                    shimmer.SetBinding(IsVisibleProperty, "HasImage");

                    // A proportional Y of 0.5 centres the image block vertically in the row.
                    AbsoluteLayout.SetLayoutBounds(shimmerAndImg, new Rectangle(0, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                    AbsoluteLayout.SetLayoutFlags(shimmerAndImg, AbsoluteLayoutFlags.YProportional);

                    // Keeps the image alt text in step with the bound title. On platforms other
                    // than iOS the text is prefixed with the sprbildfor text.
                    lblTitle.PropertyChanged += (sender, ev) =>
                    {
                        if (ev.PropertyName == Label.TextProperty.PropertyName)
                        {
                            img.AltText = (Device.RuntimePlatform != Device.iOS ? $"{AppResourceTexts.sprbildfor} " : "") + $" {lblTitle.Text}";
                        }
                    };

                    listGrid.Children.Add(new AbsoluteLayout() { Children = { shimmerAndImg } }, 0, 0);

                }

                //Titel
                StackLayout customLayout = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand };
                lblTitle.SetBinding(Label.TextProperty, "Title");
                customLayout.Children.Add(lblTitle);

                // Grid that holds the rating. Only its first column is filled here.
                Grid ratingNGemName = new Grid() { ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition() { Width = GridLength.Star }, new ColumnDefinition() { Width = GridLength.Auto } }, VerticalOptions = LayoutOptions.CenterAndExpand };

                StackLayout ratingNumber = new StackLayout() { Orientation = StackOrientation.Horizontal };


                TextLabel lblSubtitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                // Rating value, shown next to a gold star only when HasRatings is true.
                lblSubtitle.SetBinding(Label.TextProperty, "RatingValue");
                lblSubtitle.SetBinding(IsVisibleProperty, "HasRatings");


                TextLabel lblStar = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFontAwesomeSolidSubList);
                lblStar.TextColor = Color.FromRgb(255, 195, 0);
                lblStar.Text = FontAwesome.FAStar;
                lblStar.SetBinding(IsVisibleProperty, "HasRatings");

                ratingNumber.Children.Add(lblSubtitle);
                ratingNumber.Children.Add(lblStar);

                ratingNGemName.Children.Add(ratingNumber, 0, 0);
                // The whole rating row is hidden when the item has no ratings.
                ratingNGemName.SetBinding(IsVisibleProperty, "HasRatings");

                customLayout.Children.Add(ratingNGemName);


                TextLabel lblGemeinde = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItemItalic);
                lblGemeinde.FontAttributes = FontAttributes.Italic;
                // Shows GemeindeName in italics when GemeindeNameVisible is true.
                lblGemeinde.SetBinding(Label.TextProperty, "GemeindeName");
                lblGemeinde.SetBinding(IsVisibleProperty, "GemeindeNameVisible");
                customLayout.Children.Add(lblGemeinde);


                listGrid.Children.Add(customLayout, 1, 0);

                AddArrowToList(listGrid);

                // With collectionvItems set, the grid itself is the template root. Otherwise it is
                // wrapped in a ViewCell, the cell type a Xamarin.Forms ListView template must
                // return.
                if (collectionvItems != null)
                {
                    return listGrid;
                }
                else
                {
                    return new ViewCell { View = listGrid };
                }
            });
        }
        #endregion
    }

}
