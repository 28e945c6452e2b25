/*
 * Shows a list of poi entries with optional Gemeinde, Thema and distance filters, and supplies map
 * pins for them. loadListData takes one of two paths. In the first, a ready List<poiItem> arrives
 * in data.ListItems. In the second, a list of categories is fetched through getDataList and each
 * category is turned into a poiKat. In both paths the filter options are derived on the calling
 * thread, and the filter controls are then built and wired on the main thread. Each control's
 * handler stores its value in a shared field (selFilterVal, selFilterValThema, umkreis) and
 * rebuilds Items from scratch, so all active filters combine; getOnMapClickData reapplies those
 * same fields to the current Items to produce pins, and GetTemplate builds the row layout.
 */
using static Gem2Go.CachedImage;
using RedCorners.Forms;
using Syncfusion.XForms.Shimmer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static gem2go.data.Gem2GoHttpConnection;

namespace Gem2Go.views
{
    /// <summary>
    /// Filter state lives in the fields below. The filter queries read these fields lazily, so a
    /// changed field takes effect only when a handler runs the query again.
    /// </summary>
    public class poiListView : MasterListView
    {
        /// <summary>
        /// Device position for the distance filter. It is set only outside kiosk mode, when some
        /// item has a latitude, location permission is granted and GetGpsLocation returns a value.
        /// While it is null, every distance check is skipped.
        /// </summary>
        private App.GpsLocation gpsLocation = null;

        /// <summary>
        /// Gemeinde combo, created only when the items span more than one gnr that appears in
        /// FavoritenView.gemeinden.
        /// </summary>
        private FilterCombo comboPoisFilter;
        /// <summary>
        /// Thema combo, created only when data.ShowAdditionalFilter is set and at least one item
        /// carries themen.
        /// </summary>
        private FilterCombo comboThemaFilter;
        /// <summary>
        /// Selected gnr values from the Gemeinde combo. Null means no Gemeinde restriction, so
        /// every filter query lets all Gemeinden through.
        /// </summary>
        private List<int> selFilterVal;
        /// <summary>
        /// Selected katid from the Thema combo. The value 0 equals the leading combo entry and
        /// switches the Thema check off in all filter queries.
        /// </summary>
        private int selFilterValThema;
        /// <summary>
        /// Slider for the distance filter, created in the same step that sets gpsLocation to a
        /// non-null value.
        /// </summary>
        private FilterUmkreisSlider filterUmkreisSlider;
        /// <summary>
        /// Radius passed to gpsTools.InRange. It holds -1 until the slider raises its first
        /// SelectionChanged, and it is used whenever gpsLocation is set.
        /// </summary>
        private int umkreis = -1;

        public poiListView() : base(true)
        {
        }

        /// <summary>
        /// Chooses what a tap opens. Lists loaded for Gem2GoFunktion.Poi hold categories and open
        /// Poi_Kat_Item; any other function opens Poi_Item.
        /// </summary>
        protected override Gem2GoFunktion ItemTappedFunction()
        {
            return _loaderData.Funktion == Gem2GoFunktion.Poi ? Gem2GoFunktion.Poi_Kat_Item : Gem2GoFunktion.Poi_Item;
        }

        /// <summary>
        /// Rows show only a title, which matches GetTemplate: its template has no subtitle label.
        /// </summary>
        protected override bool ListHasSubtitle()
        {
            return false;
        }

        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Fills Items and the filter panel. Data preparation runs on the calling thread, including
        /// a blocking wait for the HTTP result in the JSON path. Control creation, event wiring and
        /// every change to Items are queued to the main thread. Both branches share the same shape
        /// and differ only in item type: poiItem uses onrGnrAsInt and Latitude, while json pois use
        /// gnr and latitude and are wrapped in poiKat when shown.
        /// </summary>
        protected override void loadListData(gem2go.data.Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // SQL path, where the caller already supplied the poi items. The type test also
            // rejects null, so missing ListItems or ListItems of another type fall through to the
            // HTTP request.
            if (data.ListItems != null && data.ListItems is List<gem2go.data.sql.poiItem>)
            {
                var poiItems = (List<gem2go.data.sql.poiItem>)data.ListItems;
                if (poiItems != null)
                {
                    // The list/map switch is added for any non-null list, including an empty one.
                    addActionBarItem(ActionType.ListAndMap);
                    var itm = poiItems;
                    // Both lists stay null when their filter does not apply. Later, null alone
                    // decides that the matching control is not created.
                    List<ListBoxHelper.ListBoxEntry> gmdFilter = null;
                    List<ListBoxHelper.ListBoxEntry> themenFilter = null;
                    // Gemeinde to preselect. The value -1 comes only from the innermost fallback
                    // of the settings reads below and triggers the nearest-Gemeinde lookup. The
                    // value 0 selects nothing.
                    int lastUsedGnr = 0;

                    if (itm != null && itm.Count() > 0)
                    {
                        // Flattens the themen of all items; an item whose themen is null
                        // contributes nothing.
                        var themenList = itm.Where(w => w.themen != null)
                            .SelectMany(s => s.themen);

                        if (data.ShowAdditionalFilter && themenList != null && themenList.Count() > 0)
                        {
                            // Builds one entry per distinct (katid, bez) pair, sorted by bez. Two
                            // themen with the same katid but a different bez therefore become two
                            // entries with the same Value.
                            var kat = themenList.GroupBy(x => new { x.katid, x.bez })?
                                .OrderBy(o => o.Key.bez);

                            if (kat != null && kat.Count() > 0)
                            {
                                themenFilter = new List<ListBoxHelper.ListBoxEntry>();
                                // The leading entry has Value 0. Choosing it sets
                                // selFilterValThema to 0, which the filter queries treat as no
                                // Thema restriction.
                                themenFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = 0, Text = AppResourceTexts.lblAlle });
                                foreach (var k in kat)
                                {
                                    // katid goes through Convert.ToInt32, the same conversion the
                                    // filter queries apply, so combo values and item values
                                    // compare equal.
                                    themenFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = Convert.ToInt32(k.Key.katid), Text = k.Key.bez });
                                }
                            }
                        }

                        // Groups the items by gnr to count distinct Gemeinden. A list from a
                        // single Gemeinde gets no Gemeinde filter, because the count must exceed
                        // 1.
                        var filterList = itm.GroupBy(x => new { x.onrGnrAsInt });
                        if (FavoritenView.gemeinden != null &&
                            filterList != null &&
                            filterList.Count() > 1)
                        {
                            // Keeps the Gemeinden from FavoritenView.gemeinden that own at least
                            // one item, ordered by Name. Items whose gnr is missing from that list
                            // cannot be picked in the combo.
                            var res = FavoritenView.gemeinden
                                .Where(w => filterList != null && filterList.Any(a => a.Key.onrGnrAsInt.Equals(w.Gnr)))
                                .OrderBy(o => o.Name).ToList();

                            if (res != null && res.Any())
                            {
                                // Reads the last chosen Gemeinde. The initialGemeinde setting,
                                // which itself defaults to -1, is passed as the fallback value.
                                lastUsedGnr = gem2go.data.SqlDatabase.getSetting<int>(connection.Gnr, gem2go.data.sql.userSetting.SettingType.selectedGemeinde,
                                        gem2go.data.SqlDatabase.getSetting<int>(connection.Gnr, gem2go.data.sql.userSetting.SettingType.initialGemeinde, -1)
                                        );
                                gmdFilter = new List<ListBoxHelper.ListBoxEntry>();
                                foreach (var gemeinde in res)
                                {
                                    // Repeats the membership test already applied when res was
                                    // built, so every Gemeinde in res gets an entry.
                                    if (filterList.Any(a => a.Key.onrGnrAsInt.Equals(gemeinde.Gnr)))
                                    {
                                        gmdFilter.Add(new ListBoxHelper.ListBoxEntry()
                                        {
                                            Value = gemeinde.Gnr,
                                            Text = gemeinde.Name
                                        });
                                    }
                                }
                            }
                        }

                        // The distance filter is offered only when KioskGnr is 0 and at least one
                        // item has a latitude other than NaN.
                        if (App.KioskGnr == 0)
                        {
                            if (itm.Any(a => !double.IsNaN(a.Latitude)))
                            {
                                if (App.CheckPermission(new[] { App.AppPermission.Location }))
                                {
                                    // The position is captured once, here; every later distance
                                    // check measures from this fix.
                                    this.gpsLocation = App.GetGpsLocation(false);
                                    if (this.gpsLocation != null)
                                    {
                                        this.filterUmkreisSlider = new FilterUmkreisSlider(AppResourceTexts.lblUmkreissuche);
                                    }
                                }
                            }
                        }
                    }

                    // The work from here on touches controls and Items, so it runs on the main
                    // thread. The closures capture poiItems, gmdFilter and lastUsedGnr from the
                    // code above.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Collects the filter controls. If the list stays empty, no filter button
                        // is added and the items are shown unfiltered.
                        List<View> res = new List<View>();

                        if (gmdFilter != null)
                        {
                            // The Gemeinde combo is given a no-selection caption, and its options
                            // are the gmdFilter entries.
                            comboPoisFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false, true, AppResourceTexts.lblKeineAuswahl);
                            comboPoisFilter.ComboBoxSource = gmdFilter;
                            res.Add(comboPoisFilter);
                        }

                        if (themenFilter != null)
                        {
                            comboThemaFilter = new FilterCombo(AppResourceTexts.lblThema);
                            comboThemaFilter.ComboBoxSource = themenFilter;
                            res.Add(comboThemaFilter);
                        }

                        if (this.filterUmkreisSlider != null)
                        {
                            res.Add(this.filterUmkreisSlider);
                        }

                        // When any filter exists, the filter panel is registered before the
                        // actions grid is built. Each handler below then clears Items and refills
                        // them using every current filter field.
                        if (res.Any())
                        {
                            addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, res);
                            addActionsGrid();

                            if (comboPoisFilter != null)
                            {
                                // Saves the first selected gnr as selectedGemeinde, or 0 when the
                                // selection is null, so the next load can preselect it. Then
                                // rebuilds Items from poiItems.
                                comboPoisFilter.SelectionChanged += (s, e) =>
                                {
                                    this.selFilterVal = comboPoisFilter.SelectedItems;
                                    gem2go.data.SqlDatabase.setSetting<int>(connection.Gnr, gem2go.data.sql.userSetting.SettingType.selectedGemeinde,
                                        this.selFilterVal != null ? this.selFilterVal.FirstOrDefault() : 0);

                                    this.Items.Clear();
                                    // FilteredListSql is lazy, so the fields are read during the
                                    // loop, after selFilterVal has already been updated.
                                    var filtered = FilteredListSql(poiItems);
                                    var ShowMap = false;

                                    // ShowMap turns true as soon as one shown item has both
                                    // coordinates. For example, three items where only one has a
                                    // Latitude and a Longitude still enable the map.
                                    foreach (var poi in filtered)
                                    {
                                        this.SetGemeindename(gmdFilter, poi);
                                        this.Items.Add(poi);
                                        if (!Double.IsNaN(poi.Latitude) && !Double.IsNaN(poi.Longitude))
                                        {
                                            ShowMap = true;
                                        }
                                    }

                                    OnShowMap(ShowMap);
                                };

                                // Preselection needs a positive lastUsedGnr that is also one of
                                // the combo values. For example, a stored gnr of a Gemeinde that
                                // now has no items leaves selGmd null.
                                ListBoxHelper.ListBoxEntry selGmd = null;
                                if (lastUsedGnr > 0)
                                {
                                    if (gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
                                    {
                                        selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                                    }
                                }
                                if (selGmd != null)
                                {
                                    // Selects the stored Gemeinde by its index in ComboBoxSource.
                                    // The handler above is already attached, so it receives any
                                    // SelectionChanged this raises.
                                    comboPoisFilter.SelectedIndices = new List<int>() { comboPoisFilter.ComboBoxSource.IndexOf(selGmd) };
                                }
                                else
                                {
                                    // Without a stored match, OnSelectionChange is called
                                    // directly. This runs the selection path with no Gemeinde
                                    // chosen, which fills Items.
                                    comboPoisFilter.OnSelectionChange(this, null);
                                }

                                // A value of -1 means both settings reads fell through to the
                                // default. In that case the Gemeinde nearest to the device is
                                // looked up among the combo values.
                                if (lastUsedGnr == -1)
                                {
                                    GetNearestGemeindeForFilter(
                                        gmdFilter.Select(s => (int)s.Value), 
                                     (sender, foundGnr) =>
                                      {
                                          // A lookup result of -1 becomes 0 and selects nothing. A
                                          // found gnr is selected only when it is one of the combo
                                          // values.
                                          lastUsedGnr = foundGnr != -1 ? foundGnr : 0;
                                          if (lastUsedGnr > 0)
                                          {
                                              if (gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
                                              {
                                                  selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                                              }
                                          }
                                          // selGmd is the captured variable from the enclosing
                                          // code. On this path it is still null, so only the
                                          // lookup result can set it.
                                          if (selGmd != null)
                                          {
                                              comboPoisFilter.SelectedIndices = new List<int>() { comboPoisFilter.ComboBoxSource.IndexOf(selGmd) };
                                          }
                                      },
                                      true
                                    );
                                }
                            }


                            if (comboThemaFilter != null)
                            {
                                comboThemaFilter.SelectionChanged += (s, e) =>
                                {
                                    // Reads the chosen katid from the selected entry. The Gemeinde
                                    // and distance fields keep their values, so the rebuilt list
                                    // still honours them.
                                    int val = (int)comboThemaFilter.SelectedItem.Value;
                                    this.selFilterValThema = val;
                                    this.Items.Clear();
                                    var filtered = this.FilteredListSql(poiItems);
                                    var ShowMap = false;

                                    foreach (var poi in filtered)
                                    {
                                        this.SetGemeindename(gmdFilter, poi);
                                        this.Items.Add(poi);
                                        if (!Double.IsNaN(poi.Latitude) && !Double.IsNaN(poi.Longitude))
                                        {
                                            ShowMap = true;
                                        }
                                    }

                                    OnShowMap(ShowMap);
                                };
                                // Selecting index 0, the entry with Value 0, after the handler is
                                // attached gives the list its initial state of no Thema
                                // restriction.
                                comboThemaFilter.SelectedIndex = 0;
                            }

                            if (this.filterUmkreisSlider != null)
                            {
                                this.filterUmkreisSlider.SelectionChanged += (s, e) =>
                                {
                                    // The slider value becomes the radius for every later filter
                                    // query, including those run by the other two handlers.
                                    this.umkreis = e.Value;
                                    this.Items.Clear();
                                    var filtered = this.FilteredListSql(poiItems);
                                    var ShowMap = false;

                                    foreach (var poi in filtered)
                                    {
                                        this.SetGemeindename(gmdFilter, poi);
                                        this.Items.Add(poi);
                                        if (!Double.IsNaN(poi.Latitude) && !Double.IsNaN(poi.Longitude))
                                        {
                                            ShowMap = true;
                                        }
                                    }

                                    OnShowMap(ShowMap);
                                };
                            }
                        }
                        else
                        {
                            // No filter applies here. The actions grid is still built, and every
                            // item is shown in the order given.
                            addActionsGrid();
                            bool ShowMap = false;
                            foreach (var poi in poiItems)
                            {
                                this.SetGemeindename(gmdFilter, poi);
                                this.Items.Add(poi);
                                if (!Double.IsNaN(poi.Latitude) && !Double.IsNaN(poi.Longitude))
                                {
                                    ShowMap = true;
                                }
                            }
                            OnShowMap(ShowMap);
                        }
                    });
                }

            }
            else
            {
                // JSON path. Requests the categories for this tile by function name, kachelgid,
                // kachelid and typ, where typ is TypoId when positive and TypId otherwise. Reading
                // .Result blocks until the request completes.
                var poilist = connection.getDataList<gem2go.data.json.jsonPoiKatListItem>(data.Funktion.ToString(),
                    new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()),
                    new KeyValuePair<string, string>("kachelid", data.KachelId.ToString()),
                    new KeyValuePair<string, string>("typ", data.TypoId > 0 ? data.TypoId.ToString() : data.TypId.ToString())
                    ).Result;

                if (poilist != null)
                {
                    addActionBarItem(ActionType.ListAndMap);
                    // Flattens the pois of all categories, so the filter options reflect every
                    // poi. Categories whose pois is null are skipped.
                    var itm = poilist.Where(w => w.pois != null)
                        .SelectMany(s => s.pois);

                    List<ListBoxHelper.ListBoxEntry> gmdFilter = null;
                    List<ListBoxHelper.ListBoxEntry> themenFilter = null;
                    int lastUsedGnr = 0;

                    if (itm != null && itm.Count() > 0)
                    {
                        var themenList = itm.Where(w => w.themen != null)
                            .SelectMany(s => s.themen);

                        // Same Thema list as in the SQL path, built from the themen of the
                        // flattened json pois.
                        if (data.ShowAdditionalFilter && themenList != null && themenList.Count() > 0)
                        {
                            var kat = themenList.GroupBy(x => new { x.katid, x.bez })?
                                .OrderBy(o => o.Key.bez);

                            if (kat != null && kat.Count() > 0)
                            {
                                themenFilter = new List<ListBoxHelper.ListBoxEntry>();
                                themenFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = 0, Text = AppResourceTexts.lblAlle });
                                foreach (var k in kat)
                                {
                                    themenFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = Convert.ToInt32(k.Key.katid), Text = k.Key.bez });
                                }
                            }
                        }

                        // Same grouping as in the SQL path, but keyed on the json poi field gnr
                        // instead of onrGnrAsInt.
                        var filterList = itm.GroupBy(x => new { x.gnr });
                        if (FavoritenView.gemeinden != null &&
                            filterList != null &&
                            filterList.Count() > 1)
                        {
                            var res = FavoritenView.gemeinden
                                .Where(w => filterList != null && filterList.Any(a => a.Key.gnr.Equals(w.Gnr)))
                                .OrderBy(o => o.Name).ToList();

                            if (res != null && res.Any())
                            {
                                // Same settings fallback chain as in the SQL path, ending in -1.
                                lastUsedGnr = gem2go.data.SqlDatabase.getSetting<int>(connection.Gnr, gem2go.data.sql.userSetting.SettingType.selectedGemeinde,
                                        gem2go.data.SqlDatabase.getSetting<int>(connection.Gnr, gem2go.data.sql.userSetting.SettingType.initialGemeinde, -1)
                                        );
                                gmdFilter = new List<ListBoxHelper.ListBoxEntry>();
                                foreach (var gemeinde in res)
                                {
                                    if (filterList.Any(a => a.Key.gnr.Equals(gemeinde.Gnr)))
                                    {
                                        gmdFilter.Add(new ListBoxHelper.ListBoxEntry()
                                        {
                                            Value = gemeinde.Gnr,
                                            Text = gemeinde.Name
                                        });
                                    }
                                }
                            }
                        }

                        if (App.KioskGnr == 0)
                        {
                            // The json pois name the field latitude in lowercase; the kiosk,
                            // coordinate and permission checks match the SQL path.
                            if (itm.Any(a => !Double.IsNaN(a.latitude)))
                            {
                                if (App.CheckPermission(new[] { App.AppPermission.Location }))
                                {
                                    this.gpsLocation = App.GetGpsLocation(false);
                                    if (this.gpsLocation != null)
                                    {
                                        this.filterUmkreisSlider = new FilterUmkreisSlider(AppResourceTexts.lblUmkreissuche);
                                    }
                                }
                            }
                        }
                    }

                    // Same UI assembly as in the SQL path, except that Items receive poiKat
                    // objects built from each kept json category.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        List<View> res = new List<View>();

                        if (gmdFilter != null)
                        {
                            comboPoisFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false, true, AppResourceTexts.lblKeineAuswahl);
                            comboPoisFilter.ComboBoxSource = gmdFilter;
                            res.Add(comboPoisFilter);
                        }

                        if (themenFilter != null)
                        {
                            comboThemaFilter = new FilterCombo(AppResourceTexts.lblThema);
                            comboThemaFilter.ComboBoxSource = themenFilter;
                            res.Add(comboThemaFilter);
                        }

                        if (this.filterUmkreisSlider != null)
                        {
                            res.Add(this.filterUmkreisSlider);
                        }

                        if (res.Any())
                        {
                            addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, res);
                            addActionsGrid();

                            if (comboPoisFilter != null)
                            {
                                comboPoisFilter.SelectionChanged += (s, e) =>
                                {
                                    // Persists the selected Gemeinde exactly as the SQL handler
                                    // does.
                                    this.selFilterVal = comboPoisFilter.SelectedItems;
                                    gem2go.data.SqlDatabase.setSetting<int>(connection.Gnr, gem2go.data.sql.userSetting.SettingType.selectedGemeinde,
                                                this.selFilterVal != null ? this.selFilterVal.FirstOrDefault() : 0);

                                    this.Items.Clear();
                                    // FilteredListJson keeps whole categories. Each kept category
                                    // is converted with loadFromJson using connection.Gnr, so it
                                    // carries all of its pois, not only the matching ones.
                                    var filtered = this.FilteredListJson(poilist);
                                    var ShowMap = false;

                                    foreach (var poi in filtered)
                                    {
                                        var newPoi = new gem2go.data.sql.poiKat();
                                        newPoi.loadFromJson(connection.Gnr, true, poi);
                                        this.SetGemeindename(gmdFilter, newPoi);
                                        this.Items.Add(newPoi);
                                        // A category enables the map when any of its converted
                                        // pois has both coordinates.
                                        if (newPoi.pois != null)
                                        {
                                            if (newPoi.pois.Any(x => !Double.IsNaN(x.Latitude) && !Double.IsNaN(x.Longitude)))
                                            {
                                                ShowMap = true;
                                            }
                                        }

                                    }

                                    OnShowMap(ShowMap);
                                };

                                // Same preselection rules as in the SQL path: a positive stored
                                // gnr that is also a combo value, or else a direct
                                // OnSelectionChange.
                                ListBoxHelper.ListBoxEntry selGmd = null;
                                if (lastUsedGnr > 0)
                                {
                                    if (gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
                                    {
                                        selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                                    }
                                }
                                if (selGmd != null)
                                {
                                    comboPoisFilter.SelectedIndices = new List<int>() { comboPoisFilter.ComboBoxSource.IndexOf(selGmd) };
                                }
                                else
                                {
                                    comboPoisFilter.OnSelectionChange(this, null);
                                }

                                if (lastUsedGnr == -1)
                                {
                                    // Nearest-Gemeinde lookup, run only when both settings reads
                                    // fell through to -1.
                                    GetNearestGemeindeForFilter(
                                        gmdFilter.Select(s => (int)s.Value),
                                     (sender, foundGnr) =>
                                     {
                                         lastUsedGnr = foundGnr != -1 ? foundGnr : 0;
                                         if (lastUsedGnr > 0)
                                         {
                                             if (gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
                                             {
                                                 selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                                             }
                                         }
                                         if (selGmd != null)
                                         {
                                             comboPoisFilter.SelectedIndices = new List<int>() { comboPoisFilter.ComboBoxSource.IndexOf(selGmd) };
                                         }
                                     },
                                     true
                                    );
                                }
                            }


                            if (comboThemaFilter != null)
                            {
                                comboThemaFilter.SelectionChanged += (s, e) =>
                                {
                                    // Thema change in the JSON path. Each kept category is
                                    // converted with loadFromJson, as in the Gemeinde handler.
                                    int val = (int)comboThemaFilter.SelectedItem.Value;
                                    this.selFilterValThema = val;
                                    this.Items.Clear();
                                    var filtered = this.FilteredListJson(poilist);
                                    var ShowMap = false;

                                    foreach (var poi in filtered)
                                    {
                                        var newPoi = new gem2go.data.sql.poiKat();
                                        newPoi.loadFromJson(connection.Gnr, true, poi);
                                        this.Items.Add(newPoi);
                                        if (newPoi.pois != null)
                                        {
                                            if (newPoi.pois.Any(x => !Double.IsNaN(x.Latitude) && !Double.IsNaN(x.Longitude)))
                                            {
                                                ShowMap = true;
                                            }
                                        }

                                    }

                                    OnShowMap(ShowMap);
                                };
                                // Index 0 is the entry with Value 0; setting it after the handler
                                // is attached starts the list with no Thema restriction.
                                comboThemaFilter.SelectedIndex = 0;
                            }

                            if (this.filterUmkreisSlider != null)
                            {
                                this.filterUmkreisSlider.SelectionChanged += (s, e) =>
                                {
                                    // Stores the radius and rebuilds Items from poilist with all
                                    // current filter fields.
                                    this.umkreis = e.Value;
                                    this.Items.Clear();
                                    var filtered = this.FilteredListJson(poilist);
                                    var ShowMap = false;

                                    foreach (var poi in filtered)
                                    {
                                        var newPoi = new gem2go.data.sql.poiKat();
                                        newPoi.loadFromJson(connection.Gnr, true, poi);
                                        this.Items.Add(newPoi);
                                        if (newPoi.pois != null)
                                        {
                                            if (newPoi.pois.Any(x => !Double.IsNaN(x.Latitude) && !Double.IsNaN(x.Longitude)))
                                            {
                                                ShowMap = true;
                                            }
                                        }

                                    }

                                    OnShowMap(ShowMap);
                                };
                            }
                        }
                        else
                        {
                            addActionsGrid();
                            bool ShowMap = false;
                            // No filters apply here, so every category is converted and shown.
                            foreach (var poi in poilist)
                            {
                                var newPoi = new gem2go.data.sql.poiKat();
                                newPoi.loadFromJson(connection.Gnr, true, poi);
                                this.SetGemeindename(gmdFilter, newPoi);
                                this.Items.Add(newPoi);
                                if (newPoi.pois != null)
                                {
                                    if (newPoi.pois.Any(x => !Double.IsNaN(x.Latitude) && !Double.IsNaN(x.Longitude)))
                                    {
                                        ShowMap = true;
                                    }
                                }

                            }
                            OnShowMap(ShowMap);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Filter query for the SQL path. An item passes when three checks hold: its onrGnrAsInt is
        /// among the selected gnr, or nothing is selected; it lies within umkreis of gpsLocation,
        /// or there is no position; and one of its themen has katid equal to selFilterValThema, or
        /// that value is 0. Example with selFilterVal {5}, selFilterValThema 3 and no position: an
        /// item in gnr 5 with themen katid 2 and 3 passes, while an item in gnr 7 fails.
        /// </summary>
        private IEnumerable<gem2go.data.sql.poiItem> FilteredListSql(List<gem2go.data.sql.poiItem> poiList)
        {
            return poiList.Where(w =>
            {
                if (this.selFilterVal == null || this.selFilterVal.Any(a => a == w.onrGnrAsInt))
                {
                    if (this.gpsLocation == null ||
                    (this.gpsLocation != null &&
                    gem2go.data.gpsTools.InRange(this.gpsLocation.lat, this.gpsLocation.lng, w.Latitude, w.Longitude, umkreis))
                    )
                    {
                        return this.selFilterValThema == 0 || (w.themen != null &&
                        w.themen.Any(b => Convert.ToInt32(b.katid) == this.selFilterValThema));
                    }

                }
                return false;
            });
        }
        /// <summary>
        /// Filter query for the JSON path, working on categories. Each of the three checks runs its
        /// own Any over the category's pois. A category therefore passes when some poi matches the
        /// Gemeinde, some poi is in range and some poi matches the Thema, even if these are
        /// different pois. Categories whose pois is null always fail.
        /// </summary>
        private IEnumerable<gem2go.data.json.jsonPoiKatListItem> FilteredListJson(List<gem2go.data.json.jsonPoiKatListItem> poiList)
        {
            return poiList.Where(w =>
            {
                // Example: selFilterVal {5}, with poi A in gnr 5 far away and poi B in gnr 7 in
                // range. A satisfies this check and B satisfies the distance check, so the
                // category is kept.
                if (w.pois != null && w.pois.Any(a => this.selFilterVal == null || this.selFilterVal.Any(x => x == a.gnr)))
                {
                    if (this.gpsLocation == null ||
                    (this.gpsLocation != null &&
                    w.pois.Any(a => gem2go.data.gpsTools.InRange(this.gpsLocation.lat, this.gpsLocation.lng, a.latitude, a.longitude, umkreis))
                    ))
                    {
                        return w.pois.Any(a => this.selFilterValThema == 0 || (a.themen != null &&
                        a.themen.Any(b => Convert.ToInt32(b.katid) == this.selFilterValThema)));
                    }

                }
                return false;
            });
        }

        /// <summary>
        /// Builds map pins from the current Items. The type of Items[0] decides how every entry is
        /// cast, so the list is handled as all poiItem or all poiKat. An empty Items yields an
        /// empty pin list.
        /// </summary>
        public override mapViewData getOnMapClickData()
        {
            var res = new mapViewData();
            res.Pins = new List<mapViewDataPin>();

            if (Items.Count > 0 && Items[0].GetType() == typeof(gem2go.data.sql.poiItem))
            {
                // Reapplies the Gemeinde, Thema and distance checks, combined as in
                // FilteredListSql, to the items currently shown.
                foreach (var i in Items.Select(x => (gem2go.data.sql.poiItem)x)
                    .Where(w =>
                    {
                        if (this.selFilterVal == null || this.selFilterVal.Any(a => a == w.onrGnrAsInt))
                        {
                            if (this.selFilterValThema == 0 || (w.themen != null &&
                        w.themen.Any(b => Convert.ToInt32(b.katid) == this.selFilterValThema)))
                            {
                                return this.gpsLocation == null ||
                                (this.gpsLocation != null &&
                                gem2go.data.gpsTools.InRange(this.gpsLocation.lat, this.gpsLocation.lng, w.Latitude, w.Longitude, umkreis));
                            }

                        }
                        return false;
                    })
                    )
                {
                    // Items lacking either coordinate stay in the list but get no pin.
                    if (!Double.IsNaN(i.Latitude) && !Double.IsNaN(i.Longitude))
                    {
                        // Tapping a pin opens that item as Poi_Item in the generic view, with the
                        // item itself as source data.
                        res.Pins.Add(new mapViewDataPin()
                        {
                            Latitude = i.Latitude,
                            Longitude = i.Longitude,
                            PinTitle = i.Title,
                            PinFoto = i.foto,
                            PinIcon = i.mapIcon,
                            PinIconDesc = i.mapIconDesc,
                            ClickInfo = i.text,
                            ClickActionData = new LoadContentEventArgs()
                            {
                                TargetFunktion = Gem2GoFunktion.Poi_Item,
                                SourceItemData = i,
                                Target = LoadContentEventArgs.SwitchTarget.GenericView
                            }
                        });
                    }

                }
            }
            else if (Items.Count > 0 && Items[0].GetType() == typeof(gem2go.data.sql.poiKat))
            {
                // Filters each category's pois one by one with all three checks. A kept category
                // therefore contributes pins only for pois that match every filter themselves,
                // unlike the category-level Any tests in FilteredListJson.
                foreach (var k in Items.Select(x => ((gem2go.data.sql.poiKat)x).pois.Where(w =>
                    {
                        if (this.selFilterVal == null || this.selFilterVal.Any(a => a == w.onrGnrAsInt))
                        {
                            if (this.gpsLocation == null ||
                            (this.gpsLocation != null &&
                            gem2go.data.gpsTools.InRange(this.gpsLocation.lat, this.gpsLocation.lng, w.Latitude, w.Longitude, umkreis))
                            )
                            {
                                return this.selFilterValThema == 0 || (w.themen != null &&
                                w.themen.Any(b => Convert.ToInt32(b.katid) == this.selFilterValThema));
                            }

                        }
                        return false;
                    })
                    ))
                {
                    // k holds the matching pois of one category; each of them still needs both
                    // coordinates to get a pin.
                    foreach (var i in k)
                    {


                        if (!Double.IsNaN(i.Latitude) && !Double.IsNaN(i.Longitude))
                        {
                            res.Pins.Add(new mapViewDataPin()
                            {
                                Latitude = i.Latitude,
                                Longitude = i.Longitude,
                                PinTitle = i.Title,
                                PinFoto = i.foto,
                                PinIcon = i.mapIcon,
                                PinIconDesc = i.mapIconDesc,
                                ClickInfo = i.text,
                                ClickActionData = new LoadContentEventArgs()
                                {
                                    TargetFunktion = Gem2GoFunktion.Poi_Item,
                                    SourceItemData = i,
                                    Target = LoadContentEventArgs.SwitchTarget.GenericView
                                }
                            });
                        }

                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Builds the row template. The flag even picks the background key, so rows alternate
        /// between ColorBackgroundEven and ColorBackgroundOdd.
        /// </summary>
        protected override DataTemplate GetTemplate(bool even)
        {
            return new DataTemplate(() =>
            {
                // Two columns in one row of ListItem height: a fixed image column sized by
                // ListImageWithSpaceing, and a star column for the title.
                Grid contentGrid = new Grid()
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing) },
                    new ColumnDefinition(),
                },
                    RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition{ Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) }
                }
                };
                contentGrid.SetBinding(Grid.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                // Only the right edge gets padding, taken from ContentSpacingRight.
                contentGrid.Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0);

                CachedImageFF img = new CachedImageFF();
                LayoutSettings.setLayoutImage(img, LayoutSettings.LayoutImage.ListImage);
                // The image is made one unit shorter than its layout setting, and the shimmer
                // below copies this reduced height.
                img.HeightRequest = img.HeightRequest - 1;

                // Placeholder animation shown while the image loads. Its custom view is a single
                // BoxView in the row's background colour.
                SfShimmer shimmer = new SfShimmer();
                Grid shimmerCustomViewGrid = new Grid()
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition{Height = GridLength.Star}
                    },
                };
                shimmerCustomViewGrid.Children.Add(new BoxView()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                }
                , 0, 0);
                shimmerCustomViewGrid.Children[0].SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));

                shimmer.CustomView = shimmerCustomViewGrid;
                shimmer.SetBinding(SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                shimmer.SetBinding(SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                // The shimmer copies the image size, so the two overlap exactly inside the
                // AbsoluteLayout.
                shimmer.WidthRequest = img.WidthRequest;
                shimmer.HeightRequest = img.HeightRequest;

                AbsoluteLayout shimmerContentAbs = new AbsoluteLayout();
                // Children added later are drawn on top, so the image covers the shimmer once it
                // is visible.
                shimmerContentAbs.Children.Add(shimmer);
                shimmerContentAbs.Children.Add(img);

                // When loading finishes, the shimmer is stopped and hidden. Both property changes
                // are queued to the main thread.
                img.AfterLoading += (object sender, EventArgs ev) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        shimmer.IsActive = false;
                        shimmer.IsVisible = false;
                    });
                };

                // HasImage drives both views. A row without an image shows neither shimmer nor
                // image, leaving its first column empty.
                shimmer.SetBinding(SfShimmer.IsActiveProperty, new Binding("HasImage"));
                img.SetBinding(IsVisibleProperty, new Binding("HasImage"));
                // The Image property passes through imageSrcConverter before it reaches
                // CacheUrlSource, using a one-way binding.
                img.SetBinding(CachedImageFF.CacheUrlSource, new Binding("Image", Xamarin.Forms.BindingMode.OneWay, imageSrcConverter));
                shimmer.SetBinding(IsVisibleProperty, new Binding("HasImage"));

                // X of 0 and a proportional Y of 0.5, both with automatic size, centre the image
                // block vertically in its cell.
                AbsoluteLayout.SetLayoutBounds(
                        shimmerContentAbs,
                        new Rectangle(0, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize)
                        );
                AbsoluteLayout.SetLayoutFlags(
                        shimmerContentAbs,
                        AbsoluteLayoutFlags.YProportional
                        );

                contentGrid.Children.Add(new AbsoluteLayout()
                {
                    Children =
                    {
                        shimmerContentAbs
                    }
                }, 0, 0);

                TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                // Keeps the image's AltText in step with the bound title. On platforms other than
                // iOS, the sprbildfor resource text is put in front.
                lblTitle.PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs ev) =>
                {
                    if (ev.PropertyName == Label.TextProperty.PropertyName)
                    {
                        img.AltText = (Device.RuntimePlatform != Device.iOS ? AppResourceTexts.sprbildfor + " " : "") + " " + lblTitle.Text;
                    }
                };

                lblTitle.VerticalOptions = LayoutOptions.CenterAndExpand;
                lblTitle.SetBinding(Label.TextProperty, new Binding("Title"));
                contentGrid.Children.Add(lblTitle, 1, 0);

                // Adds the trailing arrow to the row grid before the template returns it.
                AddArrowToList(contentGrid);
                // When collectionvItems is null, the grid is wrapped in a ViewCell, which
                // cell-based lists require. Otherwise the grid itself is returned as the template
                // content.
                return collectionvItems == null ? new ViewCell() { View = contentGrid } : (object)contentGrid;
            });
        }

    }
}
