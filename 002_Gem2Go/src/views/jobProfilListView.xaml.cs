/*
 * Loads job profile records over a Gem2GoHttpConnection, builds up to three filter lists from them
 * (municipality, category, company), and then, on the main thread, fills the inherited Items list.
 * When any filter exists, the records are shown through filter combos whose selection handlers
 * rebuild Items. The handlers share selGnrs, selKat and selFirma, so each rebuild also applies the
 * current choice of the other two combos. When no filter list is built, every loaded record is
 * added unfiltered.
 */
using Gem2Go.ViewModels;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static gem2go.data.Gem2GoHttpConnection;

namespace Gem2Go.views
{
    /// <summary>
    /// List view for job profiles. The selection fields start as null and 0, and in that state the
    /// handlers let every record through.
    /// </summary>
    public class jobProfilListView : MasterListView
    {
        /// <summary>
        /// Each combo is created only when its filter list was built, and otherwise stays null; the
        /// main-thread code tests for null before wiring handlers.
        /// </summary>
        private FilterCombo comboGemeindeFilter;
        private FilterCombo comboKatFilter;
        private FilterCombo comboFirmaFilter;

        /// <summary>
        /// A null selGnrs means no municipality restriction. A selKat or selFirma of 0 matches the
        /// "all" entry, whose Value is 0, and also disables that test.
        /// </summary>
        private List<int> selGnrs;
        private int selKat;
        private int selFirma;

        public jobProfilListView() : base(true, false)
        {

        }

        protected override eListImageTyp ListPicturesTyp()
        {
            return eListImageTyp.Foto;
        }

        /// <summary>
        /// Tapping a list item opens the jobprofil function.
        /// </summary>
        protected override Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoFunktion.jobprofil;
        }

        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Waits on the asynchronous fetch with .Result, so the calling thread blocks until the
        /// data arrives; every control and Items change is then posted to the main thread.
        /// </summary>
        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            var jobs = connection.getDataList<jsonJobProfil>(data.Funktion.ToString()).Result;

            // If the fetch returns null, nothing is added and no filters are built.
            if (jobs != null)
            {
                List<ListBoxHelper.ListBoxEntry> gmdFilter = null;
                // Reads EventGemeindeNr first, falls back to the GemeindeNr setting, and then to
                // -1. A result of -1 later starts a nearest-municipality lookup; 0 means no
                // preselection.
                int lastUsedGnr = 0;
                if (App.IsShell(connection.Gnr) && jobs != null && jobs.Count > 0)
                {
                    // Groups jobs by municipality number, so only favourite municipalities with at
                    // least one job become filter entries.
                    var filterList = jobs.GroupBy(x => (int)x.onrGnrAsInt);
                    if (FavoritenView.gemeinden != null && filterList != null && filterList.Count() > 0)
                    {
                        // Keeps the favourites that appear among the job groups, sorted by name
                        // for display.
                        var gemeindeFilter = FavoritenView.gemeinden.Where(w => filterList != null && filterList.Any(a => a.Key.Equals(w.Gnr)))
                            .OrderBy(o => o.Name).ToList();

                        if (gemeindeFilter != null && gemeindeFilter.Any())
                        {
                            lastUsedGnr = SqlDatabase.getSetting(connection.Gnr, userSetting.SettingType.EventGemeindeNr, SqlDatabase.getSetting(connection.Gnr, userSetting.SettingType.GemeindeNr, -1));

                            gmdFilter = new List<ListBoxHelper.ListBoxEntry>();
                            foreach (var gemeinde in gemeindeFilter)
                            {
                                if (filterList.Any(a => a.Key.Equals(gemeinde.Gnr)))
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
                }

                List<ListBoxHelper.ListBoxEntry> katFilter = null;
                if (jobs != null && jobs.Count > 0)
                {
                    // Groups by the (typid, typbez) pair and sorts by name. The filter is offered
                    // only with at least two groups: jobs in categories A and B give "all" plus A
                    // and B, three entries; a single category gives no category filter.
                    var filterList = jobs.GroupBy(x => new { x.typid, x.typbez }).OrderBy(o => o.Key.typbez);
                    if (filterList != null && filterList.Count() > 1)
                    {
                        katFilter = new List<ListBoxHelper.ListBoxEntry>();
                        // The leading "all" entry has Value 0, which makes selKat 0 and so matches
                        // every category.
                        katFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = 0, Text = AppResourceTexts.lblAlle });
                        foreach (var filter in filterList)
                        {
                            if (filterList.Any(a => a.Key.typid.Equals(filter.Key.typid)))
                            {
                                katFilter.Add(new ListBoxHelper.ListBoxEntry()
                                {
                                    Value = filter.Key.typid,
                                    Text = filter.Key.typbez
                                });
                            }
                        }
                    }
                }

                List<ListBoxHelper.ListBoxEntry> firmaFilter = null;
                if (jobs != null && jobs.Count > 0)
                {
                    // Same construction as the category list, keyed on the company number gsonr
                    // and its name.
                    var filterList = jobs.GroupBy(x => new { x.gsonr, x.firma }).OrderBy(o => o.Key.firma);
                    if (filterList != null && filterList.Count() > 1)
                    {
                        firmaFilter = new List<ListBoxHelper.ListBoxEntry>();
                        firmaFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = 0, Text = AppResourceTexts.lblAlle });
                        foreach (var filter in filterList)
                        {
                            if (filterList.Any(a => a.Key.gsonr.Equals(filter.Key.gsonr)))
                            {
                                firmaFilter.Add(new ListBoxHelper.ListBoxEntry()
                                {
                                    Value = filter.Key.gsonr,
                                    Text = filter.Key.firma
                                });
                            }
                        }
                    }
                }

                // The handlers below capture jobs, gmdFilter and connection, so each later filter
                // change works on this load's data without fetching again.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var showFilters = new List<View>();
                    if (gmdFilter != null)
                    {
                        // Unlike the other two combos, this one is read through SelectedItems (a
                        // list of numbers) rather than a single SelectedItem.
                        comboGemeindeFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false, true, AppResourceTexts.lblKeineAuswahl);
                        comboGemeindeFilter.ComboBoxSource = gmdFilter;
                        showFilters.Add(comboGemeindeFilter);
                    }

                    if (katFilter != null)
                    {
                        comboKatFilter = new FilterCombo(AppResourceTexts.lblKategorie, false, false);
                        comboKatFilter.ComboBoxSource = katFilter;
                        showFilters.Add(comboKatFilter);
                    }

                    if (firmaFilter != null)
                    {
                        comboFirmaFilter = new FilterCombo(AppResourceTexts.lblFirma, false, false);
                        comboFirmaFilter.ComboBoxSource = firmaFilter;
                        showFilters.Add(comboFirmaFilter);
                    }

                    if (showFilters.Any())
                    {
                        // All created combos go into one filter action bar item before the actions
                        // grid is added.
                        addActionBarItem(MasterListView.ActionType.Filter, null, AppResourceTexts.lblFilter, showFilters);
                        addActionsGrid(false);
                        if (comboGemeindeFilter != null)
                        {
                            // Stores the selection and saves its first number (0 when nothing is
                            // selected) as EventGemeindeNr, so the next load preselects it. It
                            // then rebuilds Items.
                            comboGemeindeFilter.SelectionChanged += (s, e) =>
                            {
                                selGnrs = comboGemeindeFilter.SelectedItems;
                                SqlDatabase.setSetting(connection.Gnr, userSetting.SettingType.EventGemeindeNr, selGnrs != null ? selGnrs.FirstOrDefault() : 0);
                                Items.Clear();
                                // Keeps a record only if it passes all three filters. For example,
                                // with selGnrs {5}, selKat 0 and selFirma 12, only jobs in
                                // municipality 5 from company 12 remain.
                                foreach (var w in jobs.Where(w => (selGnrs == null || selGnrs.Any(a => a == (int)w.onrGnrAsInt)) && ((w.gsonr == selFirma) || (selFirma == 0)) && (w.typid == selKat || selKat == 0)))
                                {
                                    jobprofilItem item = new jobprofilItem();
                                    item.SubTitleFormat = AppResourceTexts.lblListBisDatum;
                                    item.loadFromJson(connection.Gnr, true, w);
                                    SetGemeindename(gmdFilter, item, item.Firma);
                                    Items.Add(item);
                                }
                            };

                            // Tries to preselect the stored municipality, but only if it is one of
                            // the filter entries.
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
                                // Selects the stored municipality's entry by its position in the
                                // combo source.
                                comboGemeindeFilter.SelectedIndices = new List<int>() { comboGemeindeFilter.ComboBoxSource.IndexOf(selGmd) };
                            }
                            else
                            {
                                // With no usable stored municipality, runs the combo's
                                // selection-change path directly with null arguments.
                                comboGemeindeFilter.OnSelectionChange(this, null);
                            }

                            // -1 means neither setting held a value. It looks up the nearest
                            // municipality among the filter's numbers and selects it only if it is
                            // in the list; a result of -1 becomes 0, and the selection is left
                            // unchanged.
                            if (lastUsedGnr == -1)
                            {
                                GetNearestGemeindeForFilter(gmdFilter.Select(s => (int)s.Value), (s, foundGnr) =>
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
                                        comboGemeindeFilter.SelectedIndices = new List<int>() { comboGemeindeFilter.ComboBoxSource.IndexOf(selGmd) };
                                    }
                                }, true);
                            }
                        }
                        if (comboKatFilter != null)
                        {
                            // Same rebuild as the municipality handler, with selKat taken from the
                            // single selected entry.
                            comboKatFilter.SelectionChanged += (s, e) =>
                            {
                                // Casts the entry's Value to int, so the selection's Value must
                                // hold an int.
                                selKat = (int)comboKatFilter.SelectedItem.Value;
                                Items.Clear();
                                foreach (var w in jobs.Where(w => (selGnrs == null || selGnrs.Any(a => a == (int)w.onrGnrAsInt)) && ((w.gsonr == selFirma) || (selFirma == 0)) && (w.typid == selKat || selKat == 0)))
                                {
                                    jobprofilItem item = new jobprofilItem();
                                    item.SubTitleFormat = AppResourceTexts.lblListBisDatum;
                                    item.loadFromJson(connection.Gnr, true, w);
                                    SetGemeindename(gmdFilter, item, item.Firma);
                                    Items.Add(item);
                                }
                            };
                            // Selects the leading "all" entry (Value 0) as the starting category.
                            comboKatFilter.SelectedIndex = 0;
                        }
                        if (comboFirmaFilter != null)
                        {
                            comboFirmaFilter.SelectionChanged += (s, e) =>
                            {
                                // Stores the chosen company number; 0 (the "all" entry) disables
                                // the company test in the shared predicate.
                                selFirma = (int)comboFirmaFilter.SelectedItem.Value;
                                Items.Clear();

                                foreach (var w in jobs.Where(w => (selGnrs == null || selGnrs.Any(a => a == (int)w.onrGnrAsInt)) && ((w.gsonr == selFirma) || (selFirma == 0)) && (w.typid == selKat || selKat == 0)))
                                {
                                    jobprofilItem item = new jobprofilItem();
                                    item.SubTitleFormat = AppResourceTexts.lblListBisDatum;
                                    item.loadFromJson(connection.Gnr, true, w);
                                    SetGemeindename(gmdFilter, item, item.Firma);
                                    Items.Add(item);
                                }
                            };
                            // Starts on the "all" company entry, like the category combo.
                            comboFirmaFilter.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        // No filter combos exist, so every loaded job is added in fetch order.
                        // gmdFilter may be null when passed to SetGemeindename here.
                        foreach (var job in jobs)
                        {
                            jobprofilItem item = new jobprofilItem();
                            item.SubTitleFormat = AppResourceTexts.lblListBisDatum;
                            item.loadFromJson(connection.Gnr, true, job);
                            SetGemeindename(gmdFilter, item, item.Firma);
                            Items.Add(item);
                        }
                    }
                });
            }
        }

    }
}
