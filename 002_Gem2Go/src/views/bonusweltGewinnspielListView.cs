/*
 * Loads the bonus contest entries for the current municipality and shows them filtered and sorted.
 * loadListData fetches the entries on the calling thread and flags favourites from the local
 * database. When the entries come from more than one known municipality, it also builds a
 * municipality filter. The UI is then assembled on the main thread, where the favourites toggle
 * and the municipality combo both set filter fields and call ReloadItems, which rebuilds Items
 * from FilteredList over the cached list. The chosen municipality is stored as a setting and
 * restored on the next load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Gem2Go.Contracts;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class bonusweltGewinnspielListView : MasterListView
    {
        /// <summary>
        /// Municipality choices for the combo. It stays null when the entries span fewer than two
        /// municipalities or none of them is among FavoritenView.gemeinden, and that null decides
        /// whether the list is filled directly at the end of loadListData.
        /// </summary>
        private List<ListBoxHelper.ListBoxEntry> gmdFilter;
        private FilterCombo comboGmdFilter;
        /// <summary>
        /// Municipality numbers picked in the combo; null means FilteredList applies no
        /// municipality restriction.
        /// </summary>
        private List<int> selGnrs;
        private List<favoritObjektItem> favObj;
        private List<jsonBonusGewinnspiellist> bonusGewinnspielpassList;
        /// <summary>
        /// When true, FilteredList keeps only entries whose anzahlgesammelt has reached
        /// anzahlstempel.
        /// </summary>
        private bool onlyEinloesbar;
        /// <summary>
        /// Set from the favourites toggle: true when the button with value 0 is chosen, false for
        /// the button with value -1.
        /// </summary>
        private bool onlyFavoriten;

        public bonusweltGewinnspielListView() : base(true, false)
        {
        }

        protected override bool ListHasSubtitle()
        {
            return false;
        }

        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return default(Gem2GoHttpConnection.Gem2GoFunktion);
        }

        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // Blocks on the request's Result, and a null result skips the whole UI setup below.
            bonusGewinnspielpassList = connection.getDataList<jsonBonusGewinnspiellist>(data.Funktion.ToString()).Result;
            if (bonusGewinnspielpassList != null)
            {
                favObj = SqlDatabase.favoritObjektGetList(connection.Gnr);
                // An entry counts as a favourite only when a stored favourite matches both its onr
                // and its municipality number; a null favourite list leaves every entry unflagged.
                if (bonusGewinnspielpassList.Count > 0)
                    foreach (var bonusGewinnspielpass in bonusGewinnspielpassList)
                        bonusGewinnspielpass.IsFavorit = favObj != null && favObj.Any(f => f.onrAsInt == bonusGewinnspielpass.onrAsInt && f.onrGnrAsInt == bonusGewinnspielpass.onrGnrAsInt);

                int lastUsedGnr = 0;

                if (bonusGewinnspielpassList.Count > 0)
                {
                    // Grouping by municipality number decides whether a filter is offered: entries
                    // from municipalities 5, 5 and 9 give two groups, which is enough, while a
                    // single group gives none.
                    var filterList = bonusGewinnspielpassList.GroupBy(x => new {x.onrGnrAsInt});
                    if (FavoritenView.gemeinden != null && filterList != null && filterList.Count() > 1)
                    {
                        var gemeinden = FavoritenView.gemeinden.Where(w => filterList != null && filterList.Any(a => a.Key.onrGnrAsInt.Equals(w.Gnr))).OrderBy(o => o.Name).ToList();
                        if (gemeinden != null && gemeinden.Any())
                        {
                            // Restores the contest-specific municipality choice. If none is
                            // stored, it falls back to the general municipality filter setting and
                            // then to -1, which the restore step below ignores.
                            lastUsedGnr = SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.BonusGewinnspielFilterGemeinde, SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.FilterGemeinde, -1));

                            gmdFilter = new List<ListBoxHelper.ListBoxEntry>();
                            foreach (var gemeinde in gemeinden)
                            {
                                if (filterList.Any(a => a.Key.onrGnrAsInt.Equals(gemeinde.Gnr)))
                                    gmdFilter.Add(new ListBoxHelper.ListBoxEntry() {Value = gemeinde.Gnr, Text = gemeinde.Name});
                            }
                        }
                    }
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    List<View> filterViewList = new List<View>();

                    List<TerminFilter.FilterButton> filterBtns = new List<TerminFilter.FilterButton>();
                    // The favourites button carries value 0. On iOS its size is 30 scaled by the
                    // layout reduction factor; other platforms pass int.MinValue.
                    filterBtns.Add(new TerminFilter.FilterButton(AppResourceTexts.lblBonusFilterFavoriten, 0, true, Device.RuntimePlatform == Device.iOS ? (int) (30 * LayoutSettings.reduzeFaktor) : int.MinValue));
                    filterBtns.Add(new TerminFilter.FilterButton(AppResourceTexts.lblAlleFilter, -1, true, Device.RuntimePlatform == Device.iOS ? (int) (30 * LayoutSettings.reduzeFaktor) : int.MinValue));

                    TerminFilter filterTitel = new TerminFilter();
                    filterTitel.FilterChanged += (s, e) =>
                    {
                        onlyFavoriten = (int) ((TerminFilter.FilterButton) e.SelectedItem).Value == 0; 
                        ReloadItems(connection.Gnr);
                    };
                    // Preselects the button that matches the current onlyFavoriten, so a new load
                    // keeps the favourites choice.
                    filterTitel.GetTerminFilterNew(filterBtns, out View numFilterBtns, onlyFavoriten ? filterBtns.FirstOrDefault().Value : filterBtns.LastOrDefault().Value);
                    filterViewList.Add(numFilterBtns);

                    if (gmdFilter != null)
                    {
                        comboGmdFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false, true, AppResourceTexts.lblKeineAuswahl);
                        comboGmdFilter.ComboBoxSource = gmdFilter;
                        filterViewList.Add(comboGmdFilter);
                    }

                    if (filterViewList.Any())
                    {
                        addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, filterViewList);
                        addActionBarItem(ActionType.GutscheinScannen);
                        addActionBarItem(ActionType.BonusWeltInfo);

                        addActionsGrid(false);

                        if (comboGmdFilter != null)
                        {
                            // Attached before the saved selection is restored below. With a combo
                            // present, the initial fill is left to that selection handling rather
                            // than to the direct ReloadItems call at the end.
                            comboGmdFilter.SelectionChanged += (s, e) =>
                            {
                                selGnrs = comboGmdFilter.SelectedItems;

                                // Only the first selected municipality is stored. An empty or
                                // cleared selection stores 0, which the restore step treats as no
                                // saved choice.
                                SqlDatabase.setSetting<int>(connection.Gnr, userSetting.SettingType.BonusGewinnspielFilterGemeinde, selGnrs != null ? selGnrs.FirstOrDefault() : 0);

                                ReloadItems(connection.Gnr);
                            };

                            ListBoxHelper.ListBoxEntry selEntry = null;
                            // A value of 0 or -1 means nothing was saved, and a saved number that
                            // is no longer among the choices is ignored as well.
                            if (lastUsedGnr > 0)
                            {
                                if (gmdFilter.Any(a => (int) a.Value == lastUsedGnr))
                                {
                                    selEntry = gmdFilter.FirstOrDefault(x => (int) x.Value == lastUsedGnr);
                                }
                            }

                            if (selEntry != null)
                            {
                                comboGmdFilter.SelectedIndices = new List<int> {comboGmdFilter.ComboBoxSource.IndexOf(selEntry)};
                            }
                            else
                            {
                                // Without a choice to restore, the combo's selection change is
                                // invoked directly instead of setting an index.
                                comboGmdFilter.OnSelectionChange(this, null);
                            }
                        }
                    }
                    else
                    {
                        addActionBarItem(ActionType.GutscheinScannen);
                        addActionsGrid(false);
                    }

                    // With a combo, filling is left to the selection handling above; without one,
                    // the list is built here.
                    if (gmdFilter == null)
                        ReloadItems(connection.Gnr);

                });
            }
        }

        private IEnumerable<jsonBonusGewinnspiellist> FilteredList(List<jsonBonusGewinnspiellist> bonusList)
        {
            // All three conditions must hold. The result puts active contests first, then
            // favourites, then the newest gueltigAb, then bez alphabetically. For example, two
            // active favourites valid from March and January list the March one first.
            return bonusList.Where(w =>
                                 ((selGnrs == null || selGnrs.Any(a => a == w.onrGnrAsInt)) &&
                                  ((!this.onlyFavoriten) || (this.onlyFavoriten && w.IsFavorit)) && 
                                  ((!this.onlyEinloesbar) || (this.onlyEinloesbar && w.anzahlgesammelt >= w.anzahlstempel)))
                          ).OrderByDescending(o => o.IsGewinnspielAktiv).ThenByDescending(o => o.IsFavorit).ThenByDescending(t => t.gueltigAb).ThenBy(t => t.bez);
        }

        private void ReloadItems(int gnr)
        {
            // Every filter change rebuilds Items from the cached list without fetching again.
            Items.Clear();
            // showMap stays false, so each reload hides the map and removes the map bar button.
            bool showMap = false;

            foreach (var b in FilteredList(bonusGewinnspielpassList))
            {
                bonusGewinnspielItem item = new bonusGewinnspielItem();
                item.loadFromJson(gnr, true, b);
                Items.Add(item);
            }

            OnShowMap(showMap);

            if (showMap)
                OnBarButtons(MainPage.BarButtons.ButtonMap, true);
            else
                OnBarButtonsRemove(MainPage.BarButtons.ButtonMap);
        }
    }
}
