/*
 * Lists businesses fetched for a tile and lets the user narrow them by municipality, branch,
 * distance and favourites. loadListData requests the list once, caches it in gelbeseitelist,
 * builds filter controls from what the result contains, and wires each control's change event to
 * ReloadItems. Filter choices are kept in fields (selGnrs, selFilterValBranchen, onlyFavoriten,
 * umkreis, gpsLocation). ReloadItems runs FilteredList over the cached list with those fields and
 * rebuilds Items with distance and favourite flags. It then shows or removes the map button.
 * Tapping a list entry or a map pin opens the gutscheindetail4 detail in a generic view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using static gem2go.data.sql.userSetting;
using static Gem2Go.App;
using static gem2go.data.gpsTools;
using static gem2go.data.Gem2GoHttpConnection;
using static Gem2Go.ListBoxHelper;
using static Gem2Go.views.MasterListView;
using static Gem2Go.views.MainPage;
using Device = Xamarin.Forms.Device;
using static gem2go.data.SqlDatabase;

namespace Gem2Go.views
{
    using Xamarin.Forms;

    public class bonusweltUnternehmenListView : MasterListView
    {
        /// <summary>
        /// Radius passed to InRange in FilteredList; starts at -1 and is replaced by the slider's
        /// value on each slider SelectionChanged.
        /// </summary>
        int umkreis = -1;
        /// <summary>
        /// Device position read in loadListData; while null, FilteredList skips the distance test
        /// and ReloadItems sets no distance text.
        /// </summary>
        private GpsLocation gpsLocation;
        private FilterCombo comboGsFilter;
        /// <summary>
        /// Municipality numbers chosen in the municipality combo; null means FilteredList applies
        /// no municipality restriction.
        /// </summary>
        private List<int> selGnrs;
        private FilterUmkreisSlider filterUmkreisSlider;
        private bool onlyFavoriten;
        private FilterCombo comboGSBranchenFilter;
        /// <summary>
        /// Branch ids chosen in the branch combo; null disables the branch test, and an id of 0 in
        /// it matches items that carry no branch entries.
        /// </summary>
        private List<int> selFilterValBranchen;
        private PushSwitch swNurFavoriten;
        private Grid gridFavoriten;
        /// <summary>
        /// Full unfiltered server result, cached so every filter change re-filters it without
        /// another request.
        /// </summary>
        private List<jsonGelbeSeiteListItem> gelbeseitelist;
        private List<ListBoxEntry> gmdFilter;
        private List<favoritObjektItem> favObj;
        private View vFilterFavoriten;

        public bonusweltUnternehmenListView() : base(true)
        {
        }

        protected override bool ListHasSubtitle()
        {
            return false;
        }

        protected override Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoFunktion.gutscheindetail4;
        }

        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override void DoSwitchContent(object sender, EventArgs e)
        {
            // Both paths yield gutscheindetail4, so every tapped item opens that detail in a
            // generic view carrying the current tile id.
            var targetFunktion = ItemTappedFunction();
            if (((ItemTappedEventArgs) e).Item is gelbeseiteItem)
                targetFunktion = Gem2GoFunktion.gutscheindetail4;

            if (e is ItemTappedEventArgs args)
            {
                OnSwitchContent(sender, new LoadContentEventArgs()
                {
                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                    TargetFunktion = targetFunktion,
                    KachelId = _loaderData.KachelId,
                    SourceItemData = (itemBase)args.Item
                });
            }
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            var gsDataList = new List<KeyValuePair<string, string>>();
            gsDataList.Add(new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()));
            gsDataList.Add(new KeyValuePair<string, string>("kachelid", data.KachelId.ToString()));

            // The position is requested only when KioskGnr is 0 and location permission is
            // granted; otherwise gpsLocation is not assigned here.
            if (KioskGnr == 0 && CheckPermission(new[] { AppPermission.Location }))
                gpsLocation = GetGpsLocation(false);

            // .Result blocks until the request completes; a null result leaves the view without
            // filters, action items or list entries.
            gelbeseitelist =
                connection.getDataList<jsonGelbeSeiteListItem>(data.Funktion.ToString(), gsDataList.ToArray()).Result;

            if (gelbeseitelist != null)
            {
                // filter gmdn if there is more than one gmdn in glist
                addActionBarItem(ActionType.ListAndMap);
                // Favourites are read once per load for connection.Gnr and reused by every later
                // filter pass, sort and favourite flag.
                favObj = favoritObjektGetList(connection.Gnr);
                var lastUsedGnr = 0;
                if (gelbeseitelist != null && gelbeseitelist.Count > 0)
                {
                    // Grouping by municipality number gives one group per municipality present;
                    // the combo is built only for two or more, e.g. items from Gnr 1001 and 1002
                    // give two groups.
                    var filterList = gelbeseitelist.GroupBy(x =>
                        new {x.onrGnrAsInt});

                    if (FavoritenView.gemeinden != null && filterList != null && filterList.Count() > 1)
                    {
                        // Only municipalities from FavoritenView.gemeinden that occur in the
                        // result are offered, sorted by name.
                        var gmd = FavoritenView.gemeinden
                            .Where(w => filterList != null &&
                                        filterList.Any(a => a.Key.onrGnrAsInt.Equals(w.Gnr)))
                            .OrderBy(o => o.Name).ToList();

                        if (gmd != null && gmd.Any())
                        {
                            // Preselection falls back from the last used municipality to the
                            // configured default, then to -1, which the later check (value above
                            // 0) never preselects.
                            lastUsedGnr = getSetting(connection.Gnr, SettingType.LastGemeindeFilter,
                                getSetting(connection.Gnr, SettingType.DefaultGemeindeFilterCode, -1));

                            gmdFilter = new List<ListBoxEntry>();

                            foreach (var gemeinde in gmd)
                            {
                                if (filterList.Any(a => a.Key.onrGnrAsInt.Equals(gemeinde.Gnr)))
                                {
                                    gmdFilter.Add(new ListBoxEntry
                                    {
                                        Value = gemeinde.Gnr,
                                        Text = gemeinde.Name
                                    });
                                }
                            }
                        }
                    }
                }

                // branchenfilter

                List<ListBoxEntry> katFilter = null;
                if (gelbeseitelist != null && gelbeseitelist.Count > 0)
                {
                    // Branch entries of all items are flattened, deduplicated by id and name, then
                    // sorted by name; two items both tagged with id 5 yield one combo entry.
                    var categories = gelbeseitelist.Where(w => w.branchenfilter != null)
                    .SelectMany(s => s.branchenfilter).GroupBy(x => new {x.id, x.bez}).OrderBy(o => o.Key.bez)
                        .ToList();

                    if (categories != null && categories.Count() > 0)
                    {
                        katFilter = new List<ListBoxEntry>();

                        foreach (var category in categories)
                        {
                            katFilter.Add(new ListBoxEntry
                            {
                                Value = category.Key.id,
                                Text = category.Key.bez
                            });
                        }
                    }

                    if (gpsLocation != null)
                    {
                        // allow distance filter only with at least one gps position
                        if (gelbeseitelist.Any(a => !Double.IsNaN(a.latitude)))
                        {
                            filterUmkreisSlider = new FilterUmkreisSlider(AppResourceTexts.lblUmkreissuche);
                        }
                    }
                }

                // Views and event handlers are created inside BeginInvokeOnMainThread, since
                // Xamarin.Forms controls must be touched on the UI thread; gmdFilter, katFilter
                // and filterUmkreisSlider computed above are read there.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var list = new List<View>();
                    var terminFilterData = new List<TerminFilter.FilterButton>();
                    // The favourites button carries value 0 and the all button -1; on iOS both get
                    // 30 scaled by reduzeFaktor, elsewhere int.MinValue is passed.
                    terminFilterData.Add(new TerminFilter.FilterButton(AppResourceTexts.lblBonusFilterFavoriten, 0,
                        true,
                        Device.RuntimePlatform == Device.iOS ? (int)(30 * LayoutSettings.reduzeFaktor) : int.MinValue,
                        false));
                    terminFilterData.Add(new TerminFilter.FilterButton(AppResourceTexts.lblAlleFilter, -1, true,
                        Device.RuntimePlatform == Device.iOS ? (int)(30 * LayoutSettings.reduzeFaktor) : int.MinValue,
                        false));
                    onlyFavoriten = false;

                    var tf = new TerminFilter();
                    tf.FilterChanged += (s, e) =>
                    {
                        // Selecting the value-0 button limits the list to favourites; any other
                        // button shows all entries.
                        onlyFavoriten = (int)((TerminFilter.FilterButton) e.SelectedItem).Value == 0;

                        ReloadItems(connection.Gnr);
                    };
                    // The last button's value (-1, all) is the initial selection, matching
                    // onlyFavoriten being false.
                    tf.GetTerminFilterNew(terminFilterData, out vFilterFavoriten,
                        terminFilterData.LastOrDefault()?.Value);

                    // The favourites toggle view is always the first filter in the panel.
                    list.Add(vFilterFavoriten);

                    if (gmdFilter != null)
                    {
                        comboGsFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false, true,
                            AppResourceTexts.lblKeineAuswahl);
                        comboGsFilter.ComboBoxSource = gmdFilter;
                        list.Add(comboGsFilter);
                    }

                    if (katFilter != null)
                    {
                        comboGSBranchenFilter = new FilterCombo(AppResourceTexts.lblBranche, false, true,
                            AppResourceTexts.lblKeineAuswahl);
                        comboGSBranchenFilter.ComboBoxSource = katFilter;
                        list.Add(comboGSBranchenFilter);
                    }

                    if (filterUmkreisSlider != null)
                    {
                        list.Add(filterUmkreisSlider);
                    }

                    if (list.Any())
                    {
                        // All filter views go into one filter action, followed by the scan and
                        // info actions; addActionsGrid runs after every action is added.
                        addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, list);
                        addActionBarItem(ActionType.GutscheinScannen);
                        addActionBarItem(ActionType.BonusWeltInfo);

                        addActionsGrid(false);

                        if (comboGsFilter != null)
                        {
                            // Each selection change stores the first chosen municipality, or 0
                            // when none is chosen, as the last used filter and then rebuilds the
                            // list.
                            comboGsFilter.SelectionChanged += (s, e) =>
                            {
                                selGnrs = comboGsFilter.SelectedItems;

                                setSetting(connection.Gnr, SettingType.LastGemeindeFilter,
                                    selGnrs != null
                                        ? selGnrs.FirstOrDefault()
                                        : 0);

                                ReloadItems(connection.Gnr);
                            };

                            ListBoxEntry last = null;

                            // A stored municipality is preselected only if it is still offered;
                            // e.g. lastUsedGnr 1002 with entries 1001 and 1002 selects index 1.
                            if (lastUsedGnr > 0)
                            {
                                if (gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
                                {
                                    last = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                                }
                            }

                            if (last != null)
                            {
                                comboGsFilter.SelectedIndices = new List<int>()
                                    {comboGsFilter.ComboBoxSource.IndexOf(last)};
                            }
                            else
                            {
                                // With nothing to preselect, the combo's selection-change method
                                // is called directly with no selection.
                                comboGsFilter.OnSelectionChange(this, null);
                            }
                        }

                        if (comboGSBranchenFilter != null)
                        {
                            comboGSBranchenFilter.SelectionChanged += (s, e) =>
                            {
                                selFilterValBranchen = comboGSBranchenFilter.SelectedItems;

                                ReloadItems(connection.Gnr);
                            };
                            // Previously chosen branch ids are mapped back to positions in
                            // katFilter; ids no longer present give -1 from FindIndex and are
                            // dropped, and a null selection sets SelectedIndices to null.
                            comboGSBranchenFilter.SelectedIndices = selFilterValBranchen?
                                .Select(v => katFilter.FindIndex(k => (int)k.Value == v))
                                .Where(i => i >= 0).ToList();

                            //... wenn kein GS-Filter und kein Umkreisfilter, dann liste einmalig laden...
                            if (selFilterValBranchen == null && comboGsFilter == null && filterUmkreisSlider == null)
                            {
                                ReloadItems(connection.Gnr);
                            }
                        }

                        if (filterUmkreisSlider != null)
                        {
                            filterUmkreisSlider.SelectionChanged += (s, e) =>
                            {
                                // The slider value becomes the radius InRange receives in
                                // FilteredList.
                                umkreis = e.Value;

                                ReloadItems(connection.Gnr);
                            };
                        }

                        if (swNurFavoriten != null)
                        {
                            swNurFavoriten.OnSwitchStatusChanged += (sender, e) =>
                            {
                                onlyFavoriten = e.NewState;

                                ReloadItems(connection.Gnr);
                            };
                        }
                    }
                    else
                    {
                        addActionBarItem(ActionType.GutscheinScannen);
                        addActionBarItem(ActionType.BonusWeltInfo);
                        addActionsGrid(false);
                        ReloadItems(connection.Gnr);
                    }
                });
            }
        }

        /// <summary>
        /// Pins are built from the currently shown Items, so they follow the active filters; items
        /// missing either coordinate stay off the map, and tapping a pin opens the same detail as
        /// tapping the list entry.
        /// </summary>
        public override mapViewData getOnMapClickData()
        {
            mapViewData data = new mapViewData();
            data.Pins = new List<mapViewDataPin>();

            foreach (gelbeseiteItem item in Items)
            {
                if (!Double.IsNaN(item.Latitude) && !Double.IsNaN(item.Longitude))
                {
                    data.Pins.Add(new mapViewDataPin
                    {
                        Latitude = item.Latitude,
                        Longitude = item.Longitude,
                        PinTitle = item.Title,
                        PinFoto = item.Foto,
                        PinIcon = item.MapIcon,
                        PinIconDesc = item.MapIconDesc,
                        ClickInfo = item.Text,
                        ClickActionData = new LoadContentEventArgs()
                        {
                            TargetFunktion = Gem2GoFunktion.gutscheindetail4,
                            SourceItemData = item,
                            Target = LoadContentEventArgs.SwitchTarget.GenericView
                        }
                    });
                }
            }

            return data;
        }

        private IEnumerable<jsonGelbeSeiteListItem> FilteredList(List<jsonGelbeSeiteListItem> gsList)
        {
            // An item passes when all four tests hold: its municipality is selected or none is;
            // favourites mode is off or it matches a favourite by onr and municipality; no branch
            // is selected, or 0 is selected and it has no branches, or one of its branch ids is
            // selected; there is no position or InRange accepts it for umkreis. With branches {0,
            // 7} selected, an untagged item and one tagged 7 pass, one tagged only 3 fails.
            // Favourites sort first, then by bez.
            return gsList.Where(w =>
                    (selGnrs == null || selGnrs.Any(a => a == (int) w.onrGnrAsInt)) &&
                    (!onlyFavoriten || (onlyFavoriten && favObj != null && favObj.Any(a =>
                         a.onrAsInt == (int) w.onrAsInt && a.onrGnrAsInt == (int) w.onrGnrAsInt))) &&
                    (selFilterValBranchen == null || selFilterValBranchen != null &&
                        (selFilterValBranchen.Any(a => a == 0) && !(w.branchenfilter != null && w.branchenfilter.Any()) ||
                        (w.branchenfilter != null && w.branchenfilter.Any(a => selFilterValBranchen.Any(x => x == a.id))))) &&
                    (gpsLocation == null ||
                     (gpsLocation != null && InRange(
                         gpsLocation.lat,
                         gpsLocation.lng,
                         w.latitude,
                         w.longitude, umkreis)))).OrderByDescending(o =>
                    favObj != null && favObj.Any(a => a.onrAsInt == o.onrAsInt && a.onrGnrAsInt == o.onrGnrAsInt))
                .ThenBy(t => t.bez);
        }

        private void ReloadItems(int gnr)
        {
            // The list is rebuilt from scratch on every filter change, so Items mirrors the
            // current filter state.
            Items.Clear();

            bool mapPresent = false;

            if (gelbeseitelist != null)
            {
                   foreach (var item in FilteredList(gelbeseitelist))
                {
                var gsItem = new gelbeseiteItem();
                gsItem.loadFromJson(gnr, true, item);

                if (gpsLocation != null && !Double.IsNaN(gsItem.Latitude) && !Double.IsNaN(gsItem.Longitude))
                {
                    // The distance gets one decimal after the label, e.g. 2.34 from
                    // Distance2Postition shows as " ~2.3km".
                    gsItem.Distance = String.Format(AppResourceTexts.lblDistance + " ~{0:F1}km", gpsTools.Distance2Postition(gpsLocation.lat, gpsLocation.lng, gsItem.Latitude, gsItem.Longitude));
                }

                // The favourite flag uses the same onr and municipality match as FilteredList's
                // favourites test.
                gsItem.IsFavorit = favObj != null && favObj.Any(f =>
                                          (int)f.onrAsInt == (int)gsItem.onrAsInt &&
                                          (int)f.onrGnrAsInt == (int)gsItem.onrGnrAsInt);
                
                // Spacing is 0 when a subtitle or municipality name is visible and 3 otherwise.
                gsItem.SpacingValue = gsItem.SubVisible || gsItem.GemeindeNameVisible ? 0 : 3;

                Items.Add(gsItem);

                // One item with both coordinates is enough to enable the map.
                if (!Double.IsNaN(gsItem.Latitude) && !Double.IsNaN(gsItem.Longitude))
                {
                    mapPresent = true;
                    }
                }

                // Map visibility and the map bar button follow mapPresent, so filtering down to
                // items without coordinates removes the map button.
                OnShowMap(mapPresent);

                if (mapPresent)
                {
                    OnBarButtons(BarButtons.ButtonMap, true);
                }
                else
                {
                    OnBarButtonsRemove(BarButtons.ButtonMap);
                }
            }
        }
    }
}
