/*
 * Loads a list of entries (inserate) from the server and lets the user narrow it with up to four
 * filter combos: municipality, category, rubric and type. loadListData fetches the data and turns
 * each entry into an inseratItem kept in a full list. It then builds the option list of each
 * filter and preselects the value last stored in the settings database. On the main thread it
 * creates the combos, attaches their selection handlers and fills Items. Each handler stores its
 * choice in a field and in the settings, then rebuilds Items from the full list through
 * FilterList, which checks all four field values together.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Gem2Go.views
{
    /// <summary>
    /// List view for entries, with its filter state kept in fields shared by loadListData, the
    /// combo handlers and FilterList.
    /// </summary>
    public class inseratListView : MasterListView
    {
        /// <summary>
        /// Full unfiltered list built by loadListData; every handler rebuilds Items from it, so
        /// Items only ever shows a subset of these entries.
        /// </summary>
        private List<inseratItem> inserate;
        /// <summary>
        /// Each combo stays null when its option list was not built, and the wiring code checks for
        /// null before using it.
        /// </summary>
        private FilterCombo comboInseratTypoFilterList;
        private FilterCombo comboInseratRubrikFilterList;
        private FilterCombo comboInseratInseratTypFilterList;
        private FilterCombo comboInserateFilter;
        /// <summary>
        /// Selected municipality numbers: null puts no municipality restriction in FilterList,
        /// while an empty list lets no item through.
        /// </summary>
        private List<int> selFilterValGnr;
        /// <summary>
        /// These three fields hold the selected option value: 0, the Alle entry, accepts every item
        /// in FilterList, and a positive value must match the item's value.
        /// </summary>
        private int selFilterValTypoOnr;
        private int selFilterValRubrikTypId;
        private int selFilterValInseratTyp;

        public inseratListView() 
            : base(true, false)
        {
        }

        /// <summary>
        /// Returns the server function the base view uses for a tapped item, here the detail
        /// request.
        /// </summary>
        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.GetInseratDetail;
        }

        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Does nothing visible when the response is null or empty, so no filters and no items are
        /// added in that case.
        /// </summary>
        protected override void loadListData(Gem2GoHttpConnection connection, MasterListView.ListLoadingData data)
        {
            // Blocks on Result until the server answers; the request names the function from data
            // and passes the tile's guid and id as kachelgid and kachelid.
            List<jsonInserat> jsonObj = connection.getDataList<jsonInserat>(data.Funktion.ToString(), new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()), new KeyValuePair<string, string>("kachelid", data.KachelId.ToString())).Result;
            // Only the first element of the response is read, both for the entries and for the
            // category list.
            if (jsonObj != null && jsonObj.Count > 0)
            {
                this.inserate = new List<inseratItem>();
                foreach (jsonInseratListItem jsonItem in jsonObj[0].inserate)
                {
                    inseratItem item = new inseratItem();
                    // Each entry is loaded with the connection's Gnr and the flag true.
                    item.loadFromJson(connection.Gnr, true, jsonItem);
                    this.inserate.Add(item);
                }
                // The same found flag is reused for all four filters and reset before each one, so
                // one filter's match does not stop the search in the next.
                bool filterLastUsedValueFound = false;
                int lastIdx = 0;
                List<ListBoxHelper.ListBoxEntry> gmdFilter = null;
                int lastUsedGnr = 0;
                // The municipality filter is built only when App.IsShell holds for this Gnr, the
                // favorites list is loaded and the entries come from more than one municipality.
                if (App.IsShell(connection.Gnr))
                {
                    if (jsonObj[0].inserate != null && jsonObj[0].inserate.Count > 0)
                    {
                        var filterList = jsonObj[0].inserate.GroupBy(x => new { onrGnrAsInt = x.onrGnrAsInt });
                        if (FavoritenView.gemeinden != null && filterList != null && filterList.Count() > 1)
                        {
                            // Keeps only favorite municipalities that have at least one entry,
                            // sorted by name for display.
                            var parentGmdFilterList = FavoritenView.gemeinden.Where(w => filterList != null && filterList.Any(a => a.Key.onrGnrAsInt.Equals(w.Gnr))).OrderBy(o => o.Name).ToList();
                            if (parentGmdFilterList != null && parentGmdFilterList.Any())
                            {
                                // Reads the last parent filter, falling back to the last active
                                // filter and then to -1; -1 later starts the nearest-municipality
                                // lookup.
                                lastUsedGnr = gem2go.data.SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.LastUsedParentGemeindeFilter, gem2go.data.SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.LastUsedActiveGemeindeFilter, -1));
                                gmdFilter = new List<ListBoxHelper.ListBoxEntry>();
                                foreach (gemeindeListItem gemeinde in parentGmdFilterList)
                                {
                                    if (filterList.Any(a => a.Key.onrGnrAsInt.Equals(gemeinde.Gnr)))
                                    {
                                        gmdFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = gemeinde.Gnr, Text = gemeinde.Name });
                                    }

                                    // When the stored number matches a municipality,
                                    // selFilterValGnr becomes just that number, so the initial
                                    // fill is restricted to it. For example, with A(10), B(20),
                                    // C(30) and 20 stored, selFilterValGnr = [20].
                                    if (!filterLastUsedValueFound && gemeinde.Gnr != lastUsedGnr)
                                    {
                                        lastIdx++;
                                    }
                                    else if (!filterLastUsedValueFound)
                                    {
                                        lastIdx++;
                                        filterLastUsedValueFound = true;
                                        this.selFilterValGnr = new List<int> { gemeinde.Gnr };
                                    }
                                }
                            }
                        }
                    }
                }

                filterLastUsedValueFound = false;
                int inseratTypoLastIdx = 0;
                List<ListBoxHelper.ListBoxEntry> InseratTypos = null;
                // The category combo is built only when the response carries a non-empty category
                // list.
                if (jsonObj[0].filterkat != null && jsonObj[0].filterkat.Count > 0)
                {
                    int lastUsedOnr = gem2go.data.SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.LastUsedKategorieFilter, -1);
                    InseratTypos = new List<ListBoxHelper.ListBoxEntry>();
                    // Alle with value 0 sits at index 0, so the counter ends on the index of the
                    // stored category. For example, with sorted X(5), Y(7) and 7 stored, X makes
                    // it 1 and Y makes it 2, and Y is at index 2 of [Alle, X, Y].
                    InseratTypos.Add(new ListBoxHelper.ListBoxEntry() { Value = 0, Text = AppResourceTexts.lblAlle });
                    foreach (jsonTypoListItem typo in jsonObj[0].filterkat.OrderBy(o => o.bez))
                    {
                        InseratTypos.Add(new ListBoxHelper.ListBoxEntry() { Value = typo.onrAsInt, Text = typo.bez });
                        if (!filterLastUsedValueFound && typo.onrAsInt != lastUsedOnr)
                        {
                            inseratTypoLastIdx++;
                        }
                        else if (!filterLastUsedValueFound)
                        {
                            inseratTypoLastIdx++;
                            filterLastUsedValueFound = true;
                            // The field is set only when a category matches the stored value.
                            this.selFilterValTypoOnr = typo.onrAsInt;
                        }
                    }
                }

                filterLastUsedValueFound = false;
                int inseratRubrikTypLastIdx = 0;
                List<ListBoxHelper.ListBoxEntry> InseratRubrik = null;
                // Rubrics come from the entries themselves, one option per distinct name and id
                // pair; the combo appears only with at least two rubrics.
                var RubrikSortList = jsonObj[0].inserate.GroupBy(x => new { rubriktypbez = x.rubriktypbez, rubriktypid = x.rubriktypid });
                if (RubrikSortList != null && RubrikSortList.Count() > 1)
                {
                    int lastUsedOnr = gem2go.data.SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.LastUsedRubrikFilter, -1);
                    InseratRubrik = new List<ListBoxHelper.ListBoxEntry>();
                    InseratRubrik.Add(new ListBoxHelper.ListBoxEntry() { Value = 0, Text = AppResourceTexts.lblAlle });
                    // Options are ordered by name, and the counting works as for categories, with
                    // Alle at index 0.
                    foreach (var item in RubrikSortList.OrderBy(o => o.Key.rubriktypbez))
                    {
                        InseratRubrik.Add(new ListBoxHelper.ListBoxEntry() { Value = item.Key.rubriktypid, Text = item.Key.rubriktypbez });
                        if (!filterLastUsedValueFound && item.Key.rubriktypid != lastUsedOnr)
                        {
                            inseratRubrikTypLastIdx++;
                        }
                        else if (!filterLastUsedValueFound)
                        {
                            inseratRubrikTypLastIdx++;
                            filterLastUsedValueFound = true;
                            this.selFilterValRubrikTypId = item.Key.rubriktypid;
                        }
                    }
                }

                filterLastUsedValueFound = false;
                int inseratInseratTypLastIdx = 0;
                List<ListBoxHelper.ListBoxEntry> InseratInseratTyp = null;
                // Types also come from the entries, but a single type is enough to build the
                // combo.
                var typSortList = jsonObj[0].inserate.GroupBy(x => new { inserattypbez = x.inserattypbez, inserattypid = x.inserattypid });
                if (typSortList != null && typSortList.Count() > 0)
                {
                    int lastUsedOnr = gem2go.data.SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.LastUsedAnzeigeTypFilter, -1);
                    InseratInseratTyp = new List<ListBoxHelper.ListBoxEntry>();
                    InseratInseratTyp.Add(new ListBoxHelper.ListBoxEntry() { Value = 0, Text = AppResourceTexts.lblAlle });
                    // Unlike the other lists, options are ordered by type id rather than by name.
                    foreach (var item in typSortList.OrderBy(o => o.Key.inserattypid))
                    {
                        InseratInseratTyp.Add(new ListBoxHelper.ListBoxEntry() { Value = item.Key.inserattypid, Text = item.Key.inserattypbez });
                        if (!filterLastUsedValueFound && item.Key.inserattypid != lastUsedOnr)
                        {
                            inseratInseratTypLastIdx++;
                        }
                        else if (!filterLastUsedValueFound)
                        {
                            inseratInseratTypLastIdx++;
                            filterLastUsedValueFound = true;
                            this.selFilterValInseratTyp = item.Key.inserattypid;
                        }
                    }
                }

                filterLastUsedValueFound = false;

                // Padded two-column grid whose background is bound to the theme color, so it
                // changes with the theme.
                Grid gridActionButtons = new Grid
                {
                    Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                    }
                };

                gridActionButtons.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));

                StackLayout foot = new StackLayout
                {
                    Padding = new Thickness(0, 0, 0, LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = { gridActionButtons }
                };

                // Combos, action bar and Items are changed on the main thread, as Xamarin.Forms
                // requires for views. The option lists and counters built above are captured by
                // this lambda.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Combos are created only for filters that have options, and they are added in
                    // the order municipality, category, rubric, type.
                    List<View> filterViewsList = new List<View>();
                    if (gmdFilter != null)
                    {
                        this.comboInserateFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false, true, AppResourceTexts.lblKeineAuswahl, null, true);
                        this.comboInserateFilter.ComboBoxSource = gmdFilter;
                        filterViewsList.Add(this.comboInserateFilter);
                    }
                    if (InseratTypos != null)
                    {
                        this.comboInseratTypoFilterList = new FilterCombo(AppResourceTexts.lblKategorie, false, false, null, null, true);
                        this.comboInseratTypoFilterList.ComboBoxSource = InseratTypos;
                        filterViewsList.Add(this.comboInseratTypoFilterList);
                    }
                    if (InseratRubrik != null)
                    {
                        this.comboInseratRubrikFilterList = new FilterCombo(AppResourceTexts.lblRubrik, false, false, null, null, true);
                        this.comboInseratRubrikFilterList.ComboBoxSource = InseratRubrik;
                        filterViewsList.Add(this.comboInseratRubrikFilterList);
                    }
                    if (InseratInseratTyp != null)
                    {
                        this.comboInseratInseratTypFilterList = new FilterCombo(AppResourceTexts.lblTyp, false, false, null, null, true);
                        this.comboInseratInseratTypFilterList.ComboBoxSource = InseratInseratTyp;
                        filterViewsList.Add(this.comboInseratInseratTypFilterList);
                    }

                    // With at least one combo the filters go into the action bar; with none, the
                    // else branch shows every entry unfiltered.
                    if (filterViewsList.Any())
                    {
                        this.addActionBarItem(MasterListView.ActionType.Filter, null, AppResourceTexts.lblFilter, filterViewsList);
                        this.addActionsGrid(false);

                        if (this.comboInserateFilter != null)
                        {
                            // SelectedItems becomes the municipality list used by FilterList. Its
                            // first value, or 0 when it is null, is stored as the last used parent
                            // filter.
                            this.comboInserateFilter.SelectionChanged += delegate (object s, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
                            {
                                this.selFilterValGnr = this.comboInserateFilter.SelectedItems;
                                gem2go.data.SqlDatabase.setSetting(connection.Gnr, userSetting.SettingType.LastUsedParentGemeindeFilter, (this.selFilterValGnr != null ? this.selFilterValGnr.FirstOrDefault() : 0));
                                this.Items.Clear();
                                foreach (inseratItem item in this.inserate.Where(w => this.FilterList(w) ) )
                                {
                                    // Each shown item is passed to SetGemeindename together with
                                    // the municipality options.
                                    this.SetGemeindename(gmdFilter, item, null);
                                    this.Items.Add(item);
                                }
                            };
                            ListBoxHelper.ListBoxEntry selGmd = null;
                            // Preselects the stored municipality only when it is still an option
                            // and greater than 0. Otherwise OnSelectionChange is called with no
                            // event args.
                            if (lastUsedGnr > 0 && gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
                            {
                                selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                            }
                            if (selGmd != null)
                            {
                                this.comboInserateFilter.SelectedIndices = new List<int> { this.comboInserateFilter.ComboBoxSource.IndexOf(selGmd) };
                            }
                            else
                            {
                                this.comboInserateFilter.OnSelectionChange(this, null);
                            }

                            // -1 means neither setting was stored. The lookup receives all option
                            // numbers, and its callback selects the found municipality when it is
                            // an option; a result of -1 becomes 0, which selects nothing.
                            if (lastUsedGnr == -1)
                            {
                                this.GetNearestGemeindeForFilter(gmdFilter.Select(s => (int)s.Value), (sender, foundGnr) =>
                                {
                                    lastUsedGnr = foundGnr != -1 ? foundGnr : 0;
                                    if (lastUsedGnr > 0 && gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
                                    {
                                        selGmd = this.comboInserateFilter.ComboBoxSource.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                                    }
                                    if (selGmd != null)
                                    {
                                        this.comboInserateFilter.SelectedIndices = new List<int> { this.comboInserateFilter.ComboBoxSource.IndexOf(selGmd) };
                                    }
                                }, true);
                            }
                        }

                        if (this.comboInseratTypoFilterList != null)
                        {
                            // The start index is set before the handler is attached. A stored
                            // value above 0 uses the index counted earlier; otherwise the combo
                            // starts on Alle.
                            this.comboInseratTypoFilterList.SelectedIndex = (this.selFilterValTypoOnr > 0 ? inseratTypoLastIdx : 0);
                            this.comboInseratTypoFilterList.SelectionChanged += delegate (object s, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
                            {
                                // Casts the chosen option's value to int, stores it as the current
                                // and last used category, and rebuilds the list with all current
                                // filter fields.
                                int val = (int)this.comboInseratTypoFilterList.SelectedItem.Value;
                                this.selFilterValTypoOnr = val;
                                gem2go.data.SqlDatabase.setSetting(connection.Gnr, userSetting.SettingType.LastUsedKategorieFilter, val);
                                this.Items.Clear();
                                foreach (inseratItem item in this.inserate.Where(w => this.FilterList(w) ))
                                {
                                    // gmdFilter is null when no municipality filter was built, so
                                    // the name step is skipped.
                                    if (gmdFilter != null)
                                    {
                                        this.SetGemeindename(gmdFilter, item, null);
                                    }
                                    this.Items.Add(item);
                                }
                            };
                        }

                        if (this.comboInseratRubrikFilterList != null)
                        {
                            // Same pattern as the category combo, with the rubric id stored under
                            // the rubric setting.
                            this.comboInseratRubrikFilterList.SelectedIndex = (this.selFilterValRubrikTypId > 0 ? inseratRubrikTypLastIdx : 0);
                            this.comboInseratRubrikFilterList.SelectionChanged += delegate (object s, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
                            {
                                int val = (int)this.comboInseratRubrikFilterList.SelectedItem.Value;
                                this.selFilterValRubrikTypId = val;
                                gem2go.data.SqlDatabase.setSetting(connection.Gnr, userSetting.SettingType.LastUsedRubrikFilter, val);
                                this.Items.Clear();
                                foreach (inseratItem item in this.inserate.Where(w => this.FilterList(w) ))
                                {
                                    if (gmdFilter != null)
                                    {
                                        this.SetGemeindename(gmdFilter, item, null);
                                    }
                                    this.Items.Add(item);
                                }
                            };
                        }

                        if (this.comboInseratInseratTypFilterList != null)
                        {
                            // Same pattern again, with the type id stored under the type setting.
                            this.comboInseratInseratTypFilterList.SelectedIndex = (this.selFilterValInseratTyp > 0 ? inseratInseratTypLastIdx : 0);
                            this.comboInseratInseratTypFilterList.SelectionChanged += delegate (object s, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
                            {
                                int val = (int)this.comboInseratInseratTypFilterList.SelectedItem.Value;
                                this.selFilterValInseratTyp = val;
                                gem2go.data.SqlDatabase.setSetting(connection.Gnr, userSetting.SettingType.LastUsedAnzeigeTypFilter, val);
                                this.Items.Clear();
                                foreach (inseratItem item in this.inserate.Where(w => this.FilterList(w) ))
                                {
                                    if (gmdFilter != null)
                                    {
                                        this.SetGemeindename(gmdFilter, item, null);
                                    }
                                    this.Items.Add(item);
                                }
                            };
                        }

                        // Initial fill for the combos that have no attached handler run. If the
                        // municipality handler already filled Items, they are cleared first so
                        // each item appears once.
                        this.Items.Clear();
                        // Uses every preselected field value at once.
                        foreach (inseratItem item in this.inserate.Where(i => FilterList(i)))
                        {
                            this.Items.Add(item);
                        }
                    }
                    else
                    {
                        // No filters exist, so the full list is shown as loaded.
                        foreach (inseratItem item in this.inserate)
                        {
                            this.Items.Add(item);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Shows an item only when all four conditions hold.
        /// </summary>
        private bool FilterList(inseratItem w)
        {
            // Municipality passes when no list is set or the item's Gnr is in it. Type and rubric
            // need an equal id when the selected value is above 0; 0 passes all, and a value below
            // 0 passes none. A category matches when any entry in the item's TypoOnrList has that
            // number, so one item can belong to several categories.
            return (selFilterValGnr == null || selFilterValGnr.Any(a => a == w.Gnr)) &&
                   ((selFilterValInseratTyp > 0) ? w.InseratTypId == selFilterValInseratTyp : (selFilterValInseratTyp == 0)) &&
                   (selFilterValRubrikTypId > 0 ? w.RubrikTypId == selFilterValRubrikTypId : selFilterValRubrikTypId == 0) &&
                   (selFilterValTypoOnr > 0 ? w.TypoOnrList.Any(a => a.onrAsInt == selFilterValTypoOnr) : selFilterValTypoOnr == 0);
        }
    }
}
