/*
 * Fetches a tile's news list from the server and fills the list view with news items, with an
 * optional filter by municipality. The filter appears only when the connection's Gnr passes
 * App.IsShell and the news comes from more than one municipality listed in
 * FavoritenView.gemeinden. In that case a name-sorted filter is built and the last chosen
 * municipality is restored from the settings. Items is rebuilt on every selection change; without
 * a filter, every fetched item is added directly. The download blocks on .Result in the calling
 * thread, and all UI work is posted to the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class newsListView : MasterListView
    {
        FilterCombo comboNewsFilter;

        public newsListView() : base(true, false)
        {
        }

        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override bool ListHasSubtitle()
        {
            return true;
        }

        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.getNewsDetail;
        }

        /// <summary>
        /// Builds newsItem entries with the published-date subtitle format and the municipality
        /// name set through SetGemeindename.
        /// </summary>
        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // Blocks synchronously on .Result and sends the tile GUID as kachelgid and the type id
            // as typ.
            var newslist = connection.getDataList<jsonNewsListItem>(data.Funktion.ToString(),
                new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()),
                new KeyValuePair<string, string>("typ", data.TypoId.ToString())).Result;
            // A null result leaves Items untouched.
            if (newslist != null)
            {
                // Stays null unless every filter condition below holds; null later selects the
                // plain, unfiltered list branch.
                List<ListBoxHelper.ListBoxEntry> gmdFilter = null;
                // 0 means no restorable selection; -1 (set from the settings fallback) means no
                // setting exists and triggers the nearest-municipality lookup.
                var lastUsedGnr = 0;

                if (App.IsShell(connection.Gnr))
                    if (newslist != null && newslist.Count > 0)
                    {
                        // Each group key is one municipality number, so the group count is the
                        // number of distinct municipalities in the news.
                        var filterList = newslist.GroupBy(x => new { x.onrGnrAsInt });
                        // A filter is only offered for more than one group; news from a single
                        // municipality shows no filter.
                        if (FavoritenView.gemeinden != null)
                            if (filterList != null && filterList.Count() > 1)
                            {
                                // Keeps only known municipalities that own at least one news item.
                                var gmdList = FavoritenView.gemeinden
                                .Where(w => filterList != null && filterList.Any(a => a.Key.onrGnrAsInt.Equals(w.Gnr)));

                                var searchList = gmdList.OrderBy(o => o.Name).ToList();

                                if (searchList != null && searchList.Any())
                                {
                                    // Reads newsListOnrGnr, falling back to
                                    // iDashDashboardOnrGnrWeather and then to -1.
                                    lastUsedGnr = SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.newsListOnrGnr, SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.iDashDashboardOnrGnrWeather, -1));

                                    gmdFilter = new List<ListBoxHelper.ListBoxEntry>();
                                    // Each entry carries the municipality number as Value and its
                                    // name as Text, in alphabetical order.
                                    foreach (var gemeinde in searchList)
                                        if (filterList.Any(a => a.Key.onrGnrAsInt.Equals(gemeinde.Gnr)))
                                            gmdFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = gemeinde.Gnr, Text = gemeinde.Name });
                                }
                            }
                    }

                // The lambda captures newslist, gmdFilter and lastUsedGnr, so the filter handler
                // and the callback below work on this fetch's data.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (gmdFilter != null)
                    {
                        comboNewsFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false, true, AppResourceTexts.lblKeineAuswahl, null, true);
                        comboNewsFilter.ComboBoxSource = gmdFilter;
                        addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, new List<View> { comboNewsFilter });
                        addActionsGrid(false);
                        // Stores the first selected number (0 when nothing is selected) and
                        // refills Items with news whose onrGnrAsInt is in the selection; a null
                        // selection shows every item.
                        comboNewsFilter.SelectionChanged += (s, e) =>
                        {
                            var selGnrs = comboNewsFilter.SelectedItems;
                            // Only the first selected number is persisted, so a multiple selection
                            // restores just one municipality.
                            SqlDatabase.setSetting(connection.Gnr, userSetting.SettingType.newsListOnrGnr, selGnrs?.FirstOrDefault() ?? 0);
                            Items.Clear();
                            foreach (var item in newslist.Where(w => selGnrs == null || selGnrs.Any(a => a == w.onrGnrAsInt)))
                            {
                                var news = new newsItem();
                                news.SubTitleFormat = AppResourceTexts.lblNewsPublished;
                                news.loadFromJson(connection.Gnr, true, item);
                                SetGemeindename(gmdFilter, news, null);

                                Items.Add(news);
                            }
                        };

                        // A stored number is selected only if it still appears in the current
                        // filter entries.
                        ListBoxHelper.ListBoxEntry selGmd = null;
                        if (lastUsedGnr > 0)
                        {
                            if (gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
                                selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                        }

                        // Without a matching stored municipality, OnSelectionChange is invoked
                        // directly instead of setting SelectedIndices.
                        if (selGmd != null)
                            comboNewsFilter.SelectedIndices = new List<int>() { comboNewsFilter.ComboBoxSource.IndexOf(selGmd) };
                        else comboNewsFilter.OnSelectionChange(this, null);

                        // Runs only when neither setting was found, and searches among the
                        // filter's municipality numbers.
                        if (lastUsedGnr == -1)
                            GetNearestGemeindeForFilter(gmdFilter.Select(s => (int)s.Value), (s, foundGnr) =>
                            {
                                // A result of -1 becomes 0, so nothing is selected; otherwise the
                                // found number is selected when it is in the filter.
                                lastUsedGnr = foundGnr != -1 ? foundGnr : 0;
                                if(lastUsedGnr > 0)
                                {
                                    if (gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
                                        selGmd = gmdFilter.FirstOrDefault(a => (int)a.Value == lastUsedGnr);
                                }
                                if (selGmd != null)
                                    comboNewsFilter.SelectedIndices = new List<int>() { comboNewsFilter.ComboBoxSource.IndexOf(selGmd) };
                            }, true);
                    }
                    else foreach (var item in newslist)
                        {
                            // Plain branch: gmdFilter is null here and is passed on as such to
                            // SetGemeindename.
                            var news = new newsItem();
                            news.SubTitleFormat = AppResourceTexts.lblNewsPublished;
                            news.loadFromJson(connection.Gnr, true, item);
                            SetGemeindename(gmdFilter, news, null);

                            Items.Add(news);
                        }
                });
            }
        }
    }
}
