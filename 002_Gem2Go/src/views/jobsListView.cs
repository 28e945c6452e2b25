/*
 * Shows a list of job offers. loadListData reads the jobs and their type filter from the first
 * element of the JSON reply and keeps them in jobList. On the main thread it then builds a
 * job-type combo and, in some cases, a municipality combo. Their selection handlers share jobList,
 * selGnrs and typ, and they rebuild Items from them each time either selection changes. Tapping a
 * row opens the job detail function.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using gem2go.data;
using gem2go.data;
using gem2go.data.sql;
using gem2go.data.json;
using Xamarin.Forms;
using Syncfusion.XForms.ComboBox;

namespace Gem2Go.views
{
    public class jobsListView : MasterListView
    {
        /// <summary>
        /// Every job parsed by the last load. Both selection handlers filter this list again each
        /// time instead of filtering Items.
        /// </summary>
        private List<jobListItem> jobList;
        private FilterCombo comboJobTyp;
        private FilterCombo comboJobFilter;

        /// <summary>
        /// Municipality numbers picked in the municipality combo. Null means no restriction by
        /// municipality.
        /// </summary>
        private List<int> selGnrs;
        /// <summary>
        /// Selected job type id. 0 is the "all fields" entry and turns off type filtering.
        /// </summary>
        private int typ = 0;

        public jobsListView() : base(true, false)
        {
        }

        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            // Tapping a list item requests job details rather than another list.
            return Gem2GoHttpConnection.Gem2GoFunktion.JOB_DETAIL;
        }

        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // Blocks on the HTTP task until the job list arrives. A null result leaves the view
            // unchanged.
            var jsonData = connection.getDataList<jsonJobs>(data.Funktion.ToString()).Result;
            if (jsonData != null)
            {
                jobList = new List<jobListItem>();
                // Only the first element of the reply is read: it supplies both the jobs and,
                // below, the type filter.
                foreach (var jsonJobItem in jsonData[0].jobs)
                {
                    var job = new jobListItem();
                    job.loadFromJson(connection.Gnr, true, jsonJobItem);
                    job.loadTypen(jsonData[0]);
                    jobList.Add(job);
                }

                //Filter
                List<ListBoxHelper.ListBoxEntry> gmdFilter = null;
                // Stays 0 unless a municipality filter is built. Later it holds the municipality
                // to preselect, and -1 means none is stored.
                int lastUsedGnr = 0;
                // A municipality filter is only offered for shell connections whose jobs span more
                // than one distinct onrGnrAsInt, and only when favourite municipalities are
                // loaded.
                if (App.IsShell(connection.Gnr) && jobList != null && jobList.Count > 0)
                {
                    var filterList = jobList.GroupBy(x => new { x.onrGnrAsInt });
                    if (FavoritenView.gemeinden != null && filterList != null && filterList.Count() > 1)
                    {
                        // Keeps the favourite municipalities that have at least one job, sorted by
                        // name. These become the combo entries.
                        var modFilterResult = FavoritenView.gemeinden
                                    .Where(w => filterList != null && filterList.Any(a => a.Key.onrGnrAsInt.Equals(w.Gnr)))
                                      .OrderBy(o => o.Name).ToList();
                        if (modFilterResult != null && modFilterResult.Any())
                        {
                            // Uses the last filter the user picked. If there is none, it falls
                            // back to the default favourite, and then to -1, which triggers the
                            // nearest-municipality lookup below.
                            lastUsedGnr = SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.lastUsedGemeindeFilter, SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.DefaultFavoritenGemeinde, -1));
                            gmdFilter = new List<ListBoxHelper.ListBoxEntry>();
                            foreach(var gemeinde in modFilterResult)
                            {
                                if (filterList.Any(a => a.Key.onrGnrAsInt.Equals(gemeinde.Gnr)))
                                {
                                    gmdFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = gemeinde.Gnr, Text = gemeinde.Name });
                                }
                            }
                        }
                    }
                }
                
                //Filter Typen
                var jobTypen = new List<ListBoxHelper.ListBoxEntry>();
                // Value 0 marks "all fields". Both handlers treat typ 0 as no type filter.
                jobTypen.Add(new ListBoxHelper.ListBoxEntry() { Value = 0, Text = AppResourceTexts.lblAlleBerufsfelder });
                // This loop variable hides the typ field only inside the loop. The handlers
                // further down use the field.
                foreach (var typ in jsonData[0].filter)
                {
                    jobTypen.Add(new ListBoxHelper.ListBoxEntry() { Value = typ.typid, Text = typ.bez });
                }

                // The combos and action bar are UI objects, so they are created and wired on the
                // main thread after the data is parsed.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var filterViews = new List<View>();
                    comboJobTyp = new FilterCombo(AppResourceTexts.lblBerufsfeldFilter, false, false, null, null, true);
                    comboJobTyp.ComboBoxSource = jobTypen;
                     filterViews.Add(comboJobTyp);
                    if (gmdFilter != null)
                    {
                        comboJobFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false, true, AppResourceTexts.lblKeineAuswahl, null, true);
                        comboJobFilter.ComboBoxSource = gmdFilter;
                        filterViews.Add(comboJobFilter);
                    }
                    addActionBarItem(ActionType.Filter, null,  AppResourceTexts.lblFilter, filterViews);

                    addActionsGrid(false);

                    if (comboJobFilter != null)
                    {
                        comboJobFilter.SelectionChanged += ComboJobFilter_SelectionChanged;
                        ListBoxHelper.ListBoxEntry selGmd = null;
                        // Preselects the stored municipality only if it is still among the combo
                        // entries. A municipality with no current jobs is ignored.
                        if (lastUsedGnr > 0
                            && gmdFilter.Any(x => (int)x.Value == lastUsedGnr))
                        {   
                            selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                        }
                        if (selGmd != null)
                        {
                            comboJobFilter.SelectedIndices = new List<int>() { comboJobFilter.ComboBoxSource.IndexOf(selGmd) };
                        }
                        else
                        {
                            // With nothing to preselect, selection handling runs once with no
                            // municipality chosen.
                            comboJobFilter.OnSelectionChange(this, null);
                        }

                        // -1 means neither a last filter nor a default favourite is stored. The
                        // nearest municipality among the entries is looked up and selected. If
                        // found is -1 it becomes 0, so nothing is selected.
                        if (lastUsedGnr == -1)
                        {
                            GetNearestGemeindeForFilter(gmdFilter.Select(s => (int)s.Value), (_, foundGnr) =>
                            {
                                lastUsedGnr = foundGnr == -1 ? 0 : foundGnr;

                                if (lastUsedGnr > 0
                                    && gmdFilter.Any(x => (int)x.Value == lastUsedGnr))
                                {
                                    selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                                }
                                if (selGmd != null)
                                {
                                    comboJobFilter.SelectedIndices = new List<int>() { comboJobFilter.ComboBoxSource.IndexOf(selGmd) };
                                }

                            }, true);
                        }
                    }

                    comboJobTyp.SelectionChanged += ComboJobTyp_SelectionChanged;

                    // Set after the handler is attached, so the change that picks "all fields"
                    // reaches ComboJobTyp_SelectionChanged and fills the list.
                    comboJobTyp.SelectedIndex = 0;
                });

                void ComboJobFilter_SelectionChanged(object s, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
                {
                    // Stores the first chosen municipality, or 0 when nothing is chosen, as the
                    // filter to restore on the next load.
                    selGnrs = (List<int>)comboJobFilter.SelectedItems;
                    SqlDatabase.setSetting(connection.Gnr, userSetting.SettingType.lastUsedGemeindeFilter, selGnrs != null ? selGnrs.FirstOrDefault() : 0);
                    Items.Clear();
                    // With all types shown and at least one full-time Oekompass job present, those
                    // jobs are listed first, newest first. Since typ is 0 in this branch, at most
                    // 25 rows are shown.
                    if (typ == 0
                        && jobList.Any(a => a.DatenquelleId == (int)DatenQuellenTypen.OekompassVollzeit))
                    {
                        foreach (var job in jobList
                            .Where(x => (selGnrs == null || selGnrs.Any(a => a == x.onrGnrAsInt))
                                && (typ == 0 || x.TypIds.Contains(typ)))
                            .OrderByDescending(o => o.DatenquelleId == (int)DatenQuellenTypen.OekompassVollzeit)
                            .ThenByDescending(t => t.Datum)
                            .Take(typ == 0 ? 25 : int.MaxValue))
                        {
                            Items.Add(job);
                            SetGemeindename(gmdFilter, job);
                        }
                    }
                    else
                    {
                        // The same filter without reordering. The list is capped at 25 rows only
                        // when all types are shown. For example, typ 3 lists every matching job
                        // whose TypIds contains 3.
                        foreach (var job in jobList
                            .Where(w => (selGnrs == null || selGnrs.Any(a => a == w.onrGnrAsInt))
                                && (typ == 0 || w.TypIds.Contains(typ)))
                            .Take(typ == 0 ? 25 : int.MaxValue))
                        {
                            SetGemeindename(gmdFilter, job);
                            Items.Add(job);
                        }
                    }
                }

                void ComboJobTyp_SelectionChanged(object s, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
                {
                    // Reads the chosen type id, then rebuilds Items with the same rules as the
                    // municipality handler, using the current selGnrs.
                    typ = (int)comboJobTyp.SelectedItem.Value;
                    Items.Clear();
                    // Without a type filter, full-time Oekompass jobs lead and the list stops at
                    // 25 rows.
                    if (typ == 0 
                        && jobList.Any(a => a.DatenquelleId == (int)DatenQuellenTypen.OekompassVollzeit))
                    {
                        foreach (var job in jobList
                            .Where(x => (selGnrs == null || selGnrs.Any(a => a == x.onrGnrAsInt))
                                && (typ == 0 || x.TypIds.Contains(typ)))
                            .OrderByDescending(o => o.DatenquelleId == (int)DatenQuellenTypen.OekompassVollzeit)
                            .ThenByDescending(t => t.Datum)
                            .Take(typ == 0 ? 25 : int.MaxValue))
                        {
                            Items.Add(job);
                            SetGemeindename(gmdFilter, job);
                        }
                    }
                    else
                    {
                        // With a specific type, every job carrying that id is listed in its loaded
                        // order, with no cap.
                        foreach (var job in jobList
                            .Where(x => (selGnrs == null || selGnrs.Any(a => a == x.onrGnrAsInt))
                                && (typ == 0 || x.TypIds.Contains(typ)))
                            .Take(typ == 0 ? 25 : int.MaxValue))
                        {
                            SetGemeindename(gmdFilter, job);
                            Items.Add(job);
                        }
                    }
                }
            }
        }
    }
}
