/*
 * Shows the news published by one directory entry (a gelbeseiteItem) and lets the user narrow them
 * by municipality and by interest. loadListData fetches the news and the interest catalogue over
 * the connection, trims the interests and the locally stored push tags to this entry, and derives
 * filter choices from the news. On the main thread it builds up to two FilterCombo controls whose
 * SelectionChanged handlers rebuild Items from the fetched list. The two handlers share
 * selFilterVal and selFilterValObj, so each one filters by its own selection plus the last
 * selection of the other. The initial selection comes from stored settings, from push tags, or
 * from a nearest-municipality lookup.
 */
using Gem2Go.Contracts.Models;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gem2Go.views
{
    /// <summary>
    /// Constructed with base(true); the overrides below make the base list show subtitles and photo
    /// images, and use the newsdetail function for tapped items.
    /// </summary>
    public class newsFromGsListView : MasterListView
    {
        /// <summary>
        /// Both combos are created on the main thread only when their entry list exists; otherwise
        /// they stay null, and they are tested before use.
        /// </summary>
        private FilterCombo comboNewsFilter = null;
        private FilterCombo comboNewsInteresseFilter = null;
        /// <summary>
        /// Interest selection shared by both handlers. While loadListData prepares the combo, it
        /// holds positions in the interest entries. After an interest selection change, it holds
        /// the combo's SelectedItems, which the handlers compare with interest numbers and with 0
        /// for the standard entry.
        /// </summary>
        private List<int> selFilterValObj = new List<int>();
        /// <summary>
        /// Municipality selection; null means no municipality restriction in every filter
        /// expression below.
        /// </summary>
        private List<int> selFilterVal = null;
        /// <summary>
        /// Push tags of the configured municipality, kept only when they belong to this entry and
        /// have an empty HnrId; they decide which interests start selected.
        /// </summary>
        private List<pushTags> pushTags = null;

        public newsFromGsListView() : base(true)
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
        protected override eListImageTyp ListPicturesTyp()
        {
            return eListImageTyp.Foto;
        }
        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.newsdetail;
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // GetType equality matches exactly gelbeseiteItem and not derived types; for any other
            // input nothing is fetched and Items is not touched.
            if (data.ListItems != null && data.ListItems.GetType() == typeof(gelbeseiteItem))
            {
                // The request passes the entry's number, its municipality number and
                // isVerein=true; .Result blocks until the call finishes.
                var newslist = connection.getDataList<jsonNewsListItem>(Gem2GoHttpConnection.Gem2GoFunktion.newsfromgs.ToString(), new KeyValuePair<string, string>("detailonr", ((gelbeseiteItem)data.ListItems).onrAsInt.ToString()), new KeyValuePair<string, string>("onrgnr", ((gelbeseiteItem)data.ListItems).onrGnrAsInt.ToString()), new KeyValuePair<string, string>("isVerein", "true")).Result;

                if (newslist != null)
                {
                    // The complete interest catalogue is loaded, and only interests whose gsonr
                    // and municipality number equal this entry's are kept.
                    List<jsonInteressenItem> allInteressen = connection.getDataList<jsonInteressenItem>("interessenlistvereine", null).Result;
                    if(allInteressen != null && allInteressen.Any())
                    {
                        allInteressen = allInteressen.Where(w => w.gsonr == ((gelbeseiteItem)data.ListItems).onrAsInt && w.onrGnrAsInt ==((gelbeseiteItem)data.ListItems).onrGnrAsInt).ToList();
                    }

                    pushTags = SqlDatabase.gemeindePushList(Tools.instanceConfig.Gnr);
                    if(pushTags != null && pushTags.Any())
                    {
                        pushTags = pushTags.Where(w => w.Onr == ((gelbeseiteItem)data.ListItems).onrAsInt && w.OnrGnr == ((gelbeseiteItem)data.ListItems).onrGnrAsInt && string.IsNullOrEmpty(w.HnrId)).ToList();
                    }

                    List<ListBoxHelper.ListBoxEntry> gmdFilter = null;
                    int lastUsedGnr = 0;
                    // A municipality filter is offered only for a shell municipality, and only
                    // when the news come from more than one municipality that also appears in
                    // FavoritenView.gemeinden; entries are sorted by name with Value set to Gnr.
                    if (App.IsShell(connection.Gnr) && newslist != null && newslist.Count > 0)
                    {

                        var filterList = newslist.GroupBy(x => new { x.onrGnrAsInt });
                        if (FavoritenView.gemeinden != null && filterList != null && filterList.Count() > 1)
                        {
                            var filteredProps = FavoritenView.gemeinden.Where(w => filterList != null && filterList.Any(a => a.Key.onrGnrAsInt.Equals(w.Gnr))).OrderBy(o => o.Name).ToList();
                            if (filteredProps != null && filteredProps.Any())
                            {
                                // Falls back from the last news municipality to the
                                // ProperrtyChosen setting and then to -1. A value of -1 later
                                // triggers the nearest-municipality lookup, while 0 or a number
                                // not among the entries leaves nothing preselected.
                                lastUsedGnr = SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.lastSelecteedNewsGemeinde, SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.ProperrtyChosen, -1));
                                gmdFilter = new List<ListBoxHelper.ListBoxEntry>();
                                foreach (gemeindeListItem gemeinde in filteredProps)
                                {
                                    if (filterList.Any(a => a.Key.onrGnrAsInt.Equals(gemeinde.Gnr)))
                                    {
                                        gmdFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = gemeinde.Gnr, Text = gemeinde.Name });
                                    }
                                }
                            }
                        }
                    }

                    List<ListBoxHelper.ListBoxEntry> interessenFilter = null;
                    if (newslist != null && newslist.Count > 0)
                    {
                        // Groups every interest number attached to the news, so only interests
                        // that occur in at least one news item get an entry.
                        var filterList = newslist.SelectMany(s => s.interessen).GroupBy(x => new { onrAsInt = x });
                        if (allInteressen != null && filterList != null)
                        {
                            int counter = 0;
                            interessenFilter = new List<ListBoxHelper.ListBoxEntry>();
                            // A standard interest becomes the first entry with Value 0 and is
                            // preselected at position 0; the handlers read 0 as news without any
                            // interest.
                            if (allInteressen.Any(a => a.isStandard))
                            {
                                interessenFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = 0, Text = allInteressen.FirstOrDefault(f => f.isStandard).bez });
                                selFilterValObj.Add(counter);
                                counter++;
                            }
                            var filteredInteress = allInteressen.Where(w => filterList != null && filterList.Any(a => a.Key.onrAsInt.Equals(w.onrAsInt))).OrderBy(o => o.bez).ToList();
                            if(filteredInteress != null && filteredInteress.Any())
                            {
                                foreach (jsonInteressenItem interesse in filteredInteress)
                                {
                                    if (filterList.Any(a => a.Key.onrAsInt.Equals(interesse.onrAsInt)))
                                    {
                                        interessenFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = interesse.onrAsInt, Text = interesse.bez });
                                        // counter tracks each entry's position in
                                        // interessenFilter, and the positions of interests
                                        // matching a push tag's TypoOnr are preselected. Example:
                                        // a standard entry plus interests A, B and C gives
                                        // positions 0 to 3, and a push tag for B yields
                                        // selFilterValObj [0, 2].
                                        if(pushTags != null && pushTags.Any(a=>a.TypoOnr == interesse.onr))
                                        {
                                            selFilterValObj.Add(counter);
                                        }
                                    }
                                    counter++;
                                }
                            }
                        }
                    }


                    // All changes to Items and the filter views are posted to the main thread; the
                    // closures capture newslist, gmdFilter and lastUsedGnr from this call.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        List<Xamarin.Forms.View> filters = new List<View>();
                        if (gmdFilter != null)
                        {
                            comboNewsFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false, true, AppResourceTexts.lblKeineAuswahl);
                            comboNewsFilter.ComboBoxSource = gmdFilter;
                            filters.Add(comboNewsFilter);
                        }
                        if (interessenFilter != null)
                        {
                            comboNewsInteresseFilter = new FilterCombo(AppResourceTexts.lblInteresse, false, true);
                            comboNewsInteresseFilter.ComboBoxSource = interessenFilter;
                            filters.Add(comboNewsInteresseFilter);
                        }

                        // With at least one combo, the controls go into a Filter action bar item
                        // and the list is filled through the selection paths below; otherwise
                        // every news item is added unfiltered.
                        if (filters.Any())
                        {
                            addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, filters);
                            addActionsGrid();
                            if (comboNewsFilter != null)
                            {
                                // Attached before the initial municipality selection below is
                                // applied.
                                comboNewsFilter.SelectionChanged += delegate
                                {
                                    selFilterVal = comboNewsFilter.SelectedItems;

                                    // Stores the first selected municipality, or 0 without a
                                    // selection, as the preselection for the next load.
                                    SqlDatabase.setSetting<int>(connection.Gnr, userSetting.SettingType.lastSelecteedNewsGemeinde, selFilterVal != null ? selFilterVal.FirstOrDefault() : 0);
                                    Items.Clear();
                                    foreach (jsonNewsListItem w in newslist.Where(w => selFilterVal == null || selFilterVal.Any(a => a == w.onrGnrAsInt)))
                                    {
                                        // A news item passes when no interest selection exists,
                                        // when 0 (the standard entry) is selected and the item has
                                        // no interests, or when one of its interests is selected.
                                        // The same rule is repeated in the interest handler and in
                                        // the direct fill below, so all three must be changed
                                        // together.
                                        if (selFilterValObj == null || (selFilterValObj.Any(a => a == 0) && (w.interessen == null || !w.interessen.Any())) || (w.interessen != null && w.interessen.Any(a => selFilterValObj.Any(x => x == a))))
                                        {
                                            newsItem n = new newsItem();
                                            n.SubTitleFormat = AppResourceTexts.lblNewsPublished;
                                            n.loadFromJson(connection.Gnr, true, w);
                                            SetGemeindename(gmdFilter, n);
                                            Items.Add(n);
                                        }
                                    }
                                };
                                // The stored municipality is preselected only if it is still among
                                // the entries; its index in ComboBoxSource becomes the selection.
                                ListBoxHelper.ListBoxEntry selGmd = null;
                                if (lastUsedGnr > 0 && gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
                                {
                                    selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                                }
                                if (selGmd != null)
                                {
                                    comboNewsFilter.SelectedIndices = new List<int> { comboNewsFilter.ComboBoxSource.IndexOf(selGmd) };
                                }
                                else
                                {
                                    // Without a usable stored municipality, the selection-change
                                    // path is invoked directly so the list is still built once.
                                    comboNewsFilter.OnSelectionChange(this, null);
                                }

                                // A value of -1 means neither setting existed. The nearest
                                // municipality among the entry values is looked up and, if one is
                                // found and present in the entries, selected in the callback.
                                if (lastUsedGnr == -1) //wähle nähesten aus
                                {
                                    GetNearestGemeindeForFilter(gmdFilter.Select(s => (int)s.Value), (sender, foundGnr) =>
                                    {
                                        // selGmd is still null at this point, because the first
                                        // preselection only runs for lastUsedGnr greater than 0; a
                                        // result of -1 is turned into 0 and selects nothing.
                                        lastUsedGnr = foundGnr != -1 ? foundGnr : 0;
                                        if (lastUsedGnr > 0 && gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
                                        {
                                            selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                                        }
                                        if (selGmd != null)
                                        {
                                            comboNewsFilter.SelectedIndices = new List<int> { comboNewsFilter.ComboBoxSource.IndexOf(selGmd) };
                                        }
                                    }, true);
                                }
                            }

                            if (comboNewsInteresseFilter != null)
                            {
                                // Mirrors the municipality handler but replaces selFilterValObj
                                // and leaves the stored setting untouched; municipality filtering
                                // uses whatever selFilterVal holds at that moment.
                                comboNewsInteresseFilter.SelectionChanged += delegate
                                {
                                    selFilterValObj = comboNewsInteresseFilter.SelectedItems;

                                    Items.Clear();
                                    foreach (jsonNewsListItem w in newslist.Where(w => selFilterVal == null || selFilterVal.Any(a => a == w.onrGnrAsInt)))
                                    {
                                        if (selFilterValObj == null || (selFilterValObj.Any(a => a == 0) && (w.interessen == null || !w.interessen.Any())) || (w.interessen != null && w.interessen.Any(a => selFilterValObj.Any(x => x == a))))
                                        {
                                            newsItem n = new newsItem();
                                            n.SubTitleFormat = AppResourceTexts.lblNewsPublished;
                                            n.loadFromJson(connection.Gnr, true, w);
                                            SetGemeindename(gmdFilter, n);
                                            Items.Add(n);
                                        }
                                    }
                                };

                                // Applies the positions collected during preparation as the
                                // initial interest selection.
                                comboNewsInteresseFilter.SelectedIndices = selFilterValObj;
                                // Only when no interest was preselected and there is no
                                // municipality combo is the list filled here directly, with both
                                // conditions combined in one Where.
                                if (!selFilterValObj.Any() && comboNewsFilter == null)
                                {
                                    Items.Clear();
                                    foreach (jsonNewsListItem w in newslist.Where(w => (selFilterVal == null || selFilterVal.Any(a => a == w.onrGnrAsInt)) && (selFilterValObj == null || (selFilterValObj.Any(a => a == 0) && (w.interessen == null || !w.interessen.Any())) || (w.interessen != null && w.interessen.Any(a => selFilterValObj.Any(x => x == a))))))
                                    {
                                        newsItem n = new newsItem();
                                        n.SubTitleFormat = AppResourceTexts.lblNewsPublished;
                                        n.loadFromJson(connection.Gnr, true, w);
                                        SetGemeindename(gmdFilter, n);
                                        Items.Add(n);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // No filter controls exist: gmdFilter may be null here, and every
                            // fetched news item is shown.
                            foreach (jsonNewsListItem w in newslist)
                            {
                                newsItem n = new newsItem();
                                n.SubTitleFormat = AppResourceTexts.lblNewsPublished;
                                n.loadFromJson(connection.Gnr, true, w);
                                SetGemeindename(gmdFilter, n);
                                Items.Add(n);
                            }
                        }
                    });
                }
            }
        }
    }
}
