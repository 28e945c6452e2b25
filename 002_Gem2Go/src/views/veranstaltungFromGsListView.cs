/*
 * Loads the entries linked to one gelbeseiteItem from a REST call and shows them with up to three
 * filters: date buttons, a community combo and an interest combo. loadListData blocks on the
 * remote and local lookups and builds the combo sources off the UI thread. It then moves to the
 * main thread to create the filter views and wire their handlers. The fields selFilterVal and
 * selFilterValObj hold the current combo selections, which FilteredList reads. Each handler
 * rebuilds Items from the full fetched list and shows or removes the map button. getOnMapClickData
 * turns the current Items into map pins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gem2Go.views;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Syncfusion.XForms.ComboBox;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class veranstaltungFromGsListView : MasterListView
    {
        /// <summary>
        /// Created only when a community filter list was built; its SelectedItems are copied into
        /// selFilterVal by its SelectionChanged handler.
        /// </summary>
        private FilterCombo comboVaFilter;
        /// <summary>
        /// Created only when an interest filter list was built; its SelectedItems are copied into
        /// selFilterValObj by its SelectionChanged handler.
        /// </summary>
        private FilterCombo comboVAInteresseFilter;
        /// <summary>
        /// Stays null until the community combo fires, and null means FilteredList does not filter
        /// by community. A non-null but empty list matches no entry at all.
        /// </summary>
        private List<int> selFilterVal;
        private List<int> selFilterValObj = new List<int>();
        /// <summary>
        /// Local push tag rows, narrowed to the current item's Onr and OnrGnr with an empty HnrId;
        /// an interest whose onr equals a tag's TypoOnr is preselected.
        /// </summary>
        private List<pushTags> pushTags;

        public veranstaltungFromGsListView() : base(true)
        {
        }

        /// <summary>
        /// Tapping a row opens it with restViewVeranstaltung, the same function the map pins use in
        /// getOnMapClickData.
        /// </summary>
        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.restViewVeranstaltung;
        }

        /// <summary>
        /// Only delegates to the base class.
        /// </summary>
        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Rows use the date image type, matching entries that carry a begin date.
        /// </summary>
        protected override eListImageTyp ListPicturesTyp()
        {
            return eListImageTyp.Datum;
        }

        /// <summary>
        /// Does nothing unless data.ListItems is a gelbeseiteItem, and nothing visible if the fetch
        /// returns null. All remote calls block on .Result before any UI work is queued.
        /// </summary>
        protected override void loadListData(Gem2GoHttpConnection connection, MasterListView.ListLoadingData data)
        {
            // The is check alone would also accept subclasses; the GetType comparison restricts
            // this path to exactly gelbeseiteItem.
            if (data.ListItems is gelbeseiteItem && data.ListItems.GetType()==typeof(gelbeseiteItem))
            {
                // The request passes the item's onr and onrGnr as detailonr and onrgnr plus
                // isVerein=true.
                var veranstaltunglist = connection.getDataList<jsonVeranstaltungListItem>(Gem2GoHttpConnection.Gem2GoFunktion.restGetVeranstaltungsListeFromGS.ToString(), 
                    new[]{new KeyValuePair<string, string>("detailonr", ((gelbeseiteItem) data.ListItems).onrAsInt.ToString()), 
                        new KeyValuePair<string, string>("onrgnr", ((gelbeseiteItem) data.ListItems).onrGnrAsInt.ToString()),
                        new KeyValuePair<string, string>("isVerein", "true"), 
                    }).Result;
                if (veranstaltunglist != null)
                {
                    // Fetches the whole interest list, then keeps only rows whose gsonr and
                    // onrGnrAsInt match the current item. If the fetch yields null, no interest
                    // filter is built at all.
                    var interessen = connection.getDataList<jsonInteressenItem>("interessenlistvereine").Result;
                    if (interessen != null && interessen.Any())
                    {
                        interessen = interessen.Where(w => w.gsonr == ((gelbeseiteItem) data.ListItems).onrAsInt && w.onrGnrAsInt == ((gelbeseiteItem) data.ListItems).onrGnrAsInt).ToList();
                    }
                    // Reads the push tags stored for the configured Gnr; they decide which
                    // interests start out selected.
                    pushTags = SqlDatabase.gemeindePushList(Tools.instanceConfig.Gnr);
                    if (pushTags != null && pushTags.Any())
                    {
                        pushTags = pushTags.Where(w => w.Onr == ((gelbeseiteItem) data.ListItems).onrAsInt && w.OnrGnr == ((gelbeseiteItem) data.ListItems).onrGnrAsInt && string.IsNullOrEmpty(w.HnrId)).ToList();
                    }

                    // The list/map action is added before any filter action, so it is present even
                    // when no filter combos are built.
                    addActionBarItem(MasterListView.ActionType.ListAndMap);

                    // Stays null unless shell mode is active and the entries span more than one
                    // community; null means no community combo and no community names set.
                    List<ListBoxHelper.ListBoxEntry> gmdFilter = null; //? Gemeindefilter
                    // 0 means no preselection. -1 is the fallback when neither
                    // letzteGemeindeIdFilter nor meineGemeindeNr is stored, and later triggers the
                    // nearest-community lookup.
                    int lastUsedGnr = 0;
                    if (App.IsShell(connection.Gnr))
                    {
                        // aufbau Gemeindefilter
                        if (veranstaltunglist != null   && veranstaltunglist.Count > 0)
                        {
                            // Groups entries by onrGnrAsInt and by vagnr. The filter is built if
                            // either grouping has more than one key. Example: three entries all
                            // with onrGnrAsInt 5 but vagnr 5 and 7 give two vagnr groups, so the
                            // filter is built.
                            var filterList = veranstaltunglist.GroupBy(x => new{x.onrGnrAsInt});
                            var filterListVaGnr = veranstaltunglist.GroupBy(x => new { x.vagnr });
                            if (FavoritenView.gemeinden != null && ((filterList != null && filterList.Count() > 1) || (filterListVaGnr != null && filterListVaGnr.Count() > 1)))
                            {
                                // Keeps only known communities whose Gnr appears as either key,
                                // sorted by Name, so the combo lists them alphabetically.
                                var gemeinden = FavoritenView.gemeinden.Where(w => filterList != null && filterList.Any(a=>a.Key.onrGnrAsInt.Equals(w.Gnr)) || (filterListVaGnr != null && filterListVaGnr.Any(a=>a.Key.vagnr.Equals(w.Gnr)))).OrderBy(o => o.Name).ToList();
                                if (gemeinden != null && gemeinden.Any())
                                {
                                    // Reads the last chosen filter community, falling back to the
                                    // stored own community and then to -1.
                                    lastUsedGnr = SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.letzteGemeindeIdFilter, SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.meineGemeindeNr, -1)); //zuletzt benutzte Gemeinde zum Filterstandardwert laden
                                    gmdFilter = new List<ListBoxHelper.ListBoxEntry>();
                                    foreach (gemeindeListItem gemeinde in gemeinden)
                                    {
                                        if (filterList != null && filterList.Any(a=>a.Key.onrGnrAsInt.Equals(gemeinde.Gnr))
                                            || (filterListVaGnr != null && filterListVaGnr.Any(a=>a.Key.vagnr.Equals(gemeinde.Gnr))))
                                        {
                                            // Value is the community Gnr, which the community
                                            // handler persists and FilteredList compares to
                                            // onrGnrAsInt and vagnr.
                                            gmdFilter.Add(new ListBoxHelper.ListBoxEntry(){ Value = gemeinde.Gnr, Text = gemeinde.Name});
                                        }
                                    }
                                }
                            }
                        }
                    }
                    
                    List<ListBoxHelper.ListBoxEntry> interessenFilter = null;//? Interessenfilter
                    
                    // aufbau Interessenfilter
                    if (veranstaltunglist != null  && veranstaltunglist.Count > 0)
                    {
                        // Flattens every entry's interest values and groups them, so each distinct
                        // value appears once as the key onrAsInt.
                        var filterList = veranstaltunglist.SelectMany(s=>s.interessen).GroupBy(x => new{onrAsInt = x});
                        if (interessen != null && filterList != null)
                        {
                            // i tracks the position each interest will take in interessenFilter,
                            // so the indices gathered in selFilterValObj line up with the combo's
                            // SelectedIndices.
                            int i = 0;
                            interessenFilter = new List<ListBoxHelper.ListBoxEntry>();
                            // A standard interest goes first with Value 0 and is always
                            // preselected; FilteredList treats a selected 0 as matching entries
                            // without any interests.
                            if (interessen.Any(a=>a.isStandard) )
                            {
                                interessenFilter.Add(new ListBoxHelper.ListBoxEntry(){ Value = 0, Text = interessen.FirstOrDefault(f=>f.isStandard).bez});
                                selFilterValObj.Add(i);
                                i++;
                            }
                            // Only interests that occur in at least one fetched entry are offered,
                            // ordered by bez.
                            var orderedInteressen = interessen.Where(w => filterList != null && filterList.Any(a=>a.Key.onrAsInt.Equals(w.onrAsInt)))
                                .OrderBy(s => s.bez)
                                .ToList();
                            if (orderedInteressen != null && orderedInteressen.Any())
                            {
                                foreach (var interesse in  orderedInteressen)
                                {
                                    if (filterList.Any(a=>a.Key.onrAsInt.Equals(interesse.onrAsInt)))
                                    {
                                        interessenFilter.Add(new ListBoxHelper.ListBoxEntry(){ Value = interesse.onrAsInt, Text = interesse.bez});
                                        // An interest is preselected when the user has a push tag
                                        // for it, comparing TypoOnr with the interest's onr.
                                        if (pushTags != null && pushTags.Any(a=>a.TypoOnr==interesse.onr))
                                        {
                                            selFilterValObj.Add(i);
                                        }
                                    }
                                    i++;
                                }
                            }
                        }
                    }

                    
                    // Control creation and handler wiring run on the main thread. The lambdas
                    // capture veranstaltunglist, gmdFilter, lastUsedGnr and terminfilterValue from
                    // this call.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        
                        // Shared by all three handlers, so a combo change reapplies whichever date
                        // button was picked last.
                        object terminfilterValue = null;
                        
                        #region termin- und Gemeindefilter (Picker oben rechts in der ActionBar - Picker unten links sind oben auch wieder im onsealect-Event)
                        // vorhandene Filterwerte und Vorbelegung
                        List<TerminFilter.FilterButton> terminfilterList = new List<TerminFilter.FilterButton>();
                        // Button values map to FilteredList: 0 today, 1 the next days, 2 the
                        // weekend, -1 everything.
                        terminfilterList.Add(new TerminFilter.FilterButton(AppResourceTexts.lblHeute, 0));
                        terminfilterList.Add(new TerminFilter.FilterButton(AppResourceTexts.lbl2Tage, 1));
                        terminfilterList.Add(new TerminFilter.FilterButton(AppResourceTexts.lblWochenende, 2));
                        terminfilterList.Add(new TerminFilter.FilterButton(AppResourceTexts.lblAlleFilter, -1));
                        // The last button, value -1, is the default, so the first display applies
                        // no date restriction.
                        terminfilterValue = terminfilterList.LastOrDefault().Value;
                        
                        // Terminfilter aufbereiten
                        TerminFilter terminFilter = new TerminFilter();
                        // Stores the chosen date value, then rebuilds Items from the full fetched
                        // list through FilteredList with the current combo selections.
                        terminFilter.FilterChanged += (object s, SelectedItemChangedEventArgs e) =>
                        {
                            terminfilterValue = (int) ((TerminFilter.FilterButton) e.SelectedItem).Value;
                            Items.Clear();
                            bool onShowMap = false;
                            foreach (jsonVeranstaltungListItem item in FilteredList(veranstaltunglist,(int)terminfilterValue))
                            {
                                veranstaltungItem newItem = new veranstaltungItem();
                                newItem.loadFromJson(connection.Gnr, true, item);
                                SetGemeindename(gmdFilter, newItem);
                                Items.Add(newItem);
                                // NaN coordinates mean an entry has no location; the map button is
                                // shown only if at least one rebuilt item has both coordinates.
                                if (!double.IsNaN(newItem.Latitude) && !double.IsNaN(newItem.Longitude))
                                {
                                    onShowMap = true;
                                }
                            }
                            OnShowMap(onShowMap);
                            if (onShowMap)
                            {
                                OnBarButtons(MainPage.BarButtons.ButtonMap,true);
                            }
                            else
                            {
                                OnBarButtonsRemove(MainPage.BarButtons.ButtonMap);
                            }
                        };
                        View cellTermineFilter;
                        // The date filter view is returned through the out parameter and placed
                        // into the filter grid below.
                        terminFilter.GetTerminFilterNew(terminfilterList,out cellTermineFilter);

                        // Gemeindefilter ?
                        List<View> actionGridViews = new List<View>();
                        if (gmdFilter != null)
                        {
                            comboVaFilter = new FilterCombo(AppResourceTexts.lblGemeinde);
                            comboVaFilter.ComboBoxSource = gmdFilter;
                            actionGridViews.Add(comboVaFilter);
                        }
                        
                        // Interessenfilter
                        if (interessenFilter != null)
                        {
                            comboVAInteresseFilter = new FilterCombo(AppResourceTexts.lblInteresse);
                            comboVAInteresseFilter.ComboBoxSource = interessenFilter;
                            actionGridViews.Add(comboVAInteresseFilter);
                        }

                        // With at least one combo, the date filter goes first in the filter grid;
                        // otherwise it is added alone in the else branch.
                        if (actionGridViews.Any())
                        {
                            actionGridViews.Insert(0,cellTermineFilter);
                            addActionBarItem(MasterListView.ActionType.Filter, null, AppResourceTexts.lblFilter, actionGridViews);
                            addActionsGrid(false);

                            if (comboVaFilter != null)
                            {
                                // Persists the first selected Gnr as letzteGemeindeIdFilter, or 0
                                // when nothing is selected, so the next load preselects it, then
                                // rebuilds Items.
                                comboVaFilter.SelectionChanged += (object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e) =>
                                {
                                    selFilterVal = comboVaFilter.SelectedItems;
                                    SqlDatabase.setSetting(connection.Gnr,userSetting.SettingType.letzteGemeindeIdFilter, selFilterVal?.FirstOrDefault()??0);
                                    Items.Clear();
                                    bool onShowMap = false;
                                    foreach (jsonVeranstaltungListItem item in FilteredList(veranstaltunglist,(int)terminfilterValue))
                                    {
                                        veranstaltungItem newItem = new veranstaltungItem();
                                        newItem.loadFromJson(connection.Gnr, true, item);
                                        SetGemeindename(gmdFilter, newItem);
                                        Items.Add(newItem);
                                        if (!double.IsNaN(newItem.Latitude) && !double.IsNaN(newItem.Longitude))
                                        {
                                            onShowMap = true;
                                        }
                                    }
                                    OnShowMap(onShowMap);
                                    if (onShowMap)
                                    {
                                        OnBarButtons(MainPage.BarButtons.ButtonMap,true);
                                    }
                                    else
                                    {
                                        OnBarButtonsRemove(MainPage.BarButtons.ButtonMap);
                                    }
                                };
                                //vorselektion Gemeinde ?
                                ListBoxHelper.ListBoxEntry selGmd = null;
                                // Preselects only when the stored Gnr is still among the offered
                                // communities; a stored Gnr no longer present leaves selGmd null.
                                if (lastUsedGnr > 0)
                                {
                                    if (gmdFilter.Any(a=>(int)a.Value==lastUsedGnr))
                                    {
                                        selGmd = gmdFilter.FirstOrDefault(x => (int) x.Value == lastUsedGnr);
                                    }
                                }
                                if (selGmd != null)
                                {
                                    comboVaFilter.SelectedIndices = new List<int>() { comboVaFilter.ComboBoxSource.IndexOf(selGmd) };
                                }
                                else
                                {
                                    // Without a match no index is set; OnSelectionChange is called
                                    // on the combo directly instead.
                                    comboVaFilter.OnSelectionChange(this,null);
                                }
                                // Only when no setting was stored: asks for the nearest community
                                // among the offered Gnr values. A result of -1 becomes 0 and
                                // selects nothing. Example: a result of 7, with 7 in the list,
                                // selects that entry.
                                if (lastUsedGnr == -1)
                                {
                                    GetNearestGemeindeForFilter(gmdFilter.Select(s=>(int)s.Value),(sender, foundGnr) =>
                                    {
                                        lastUsedGnr = foundGnr != -1 ? foundGnr : 0;
                                        if (lastUsedGnr > 0)
                                        {
                                            if (gmdFilter.Any(a=>(int)a.Value==lastUsedGnr))
                                            {
                                                selGmd = gmdFilter.FirstOrDefault(x => (int) x.Value == lastUsedGnr);
                                            }
                                        }
                                        if (selGmd != null)
                                        {
                                            comboVaFilter.SelectedIndices = new List<int>() { comboVaFilter.ComboBoxSource.IndexOf(selGmd) };
                                        }
                                    });
                                }
                            }

                            if (comboVAInteresseFilter != null)
                            {
                                // Replaces the preselected indices with the combo's SelectedItems,
                                // then rebuilds Items the same way as the other handlers.
                                comboVAInteresseFilter.SelectionChanged += (object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e) =>
                                {
                                    selFilterValObj = comboVAInteresseFilter.SelectedItems;
                                    Items.Clear();
                                    bool onShowMap = false;
                                    foreach (jsonVeranstaltungListItem item in FilteredList(veranstaltunglist,(int)terminfilterValue))
                                    {
                                        veranstaltungItem newItem = new veranstaltungItem();
                                        newItem.loadFromJson(connection.Gnr, true, item);
                                        SetGemeindename(gmdFilter, newItem);
                                        Items.Add(newItem);
                                        if (!double.IsNaN(newItem.Latitude) && !double.IsNaN(newItem.Longitude))
                                        {
                                            onShowMap = true;
                                        }
                                    }
                                    OnShowMap(onShowMap);
                                    if (onShowMap)
                                    {
                                        OnBarButtons(MainPage.BarButtons.ButtonMap,true);
                                    }
                                    else
                                    {
                                        OnBarButtonsRemove(MainPage.BarButtons.ButtonMap);
                                    }
                                   
                                };
                                // Applies the positions collected while building interessenFilter:
                                // the standard entry plus any interest with a matching push tag.
                                comboVAInteresseFilter.SelectedIndices = selFilterValObj;
                            }
                        }
                        else
                        {
                            addActionBarItem(MasterListView.ActionType.Filter, null, AppResourceTexts.lblFilter, new List<View>(){cellTermineFilter});
                            addActionsGrid(false);
                        }
                        // Applies the current date value, -1 on first display, to the date filter
                        // view after all combos are wired.
                        terminFilter.SelectedValue = terminfilterValue;
                        #endregion
                    });
                }
            }
        }
        
        /// <summary>
        /// An entry passes when the community, interest and date conditions all hold. Each
        /// condition is skipped when its selection is null or its date value is negative.
        /// </summary>
        private IEnumerable<jsonVeranstaltungListItem> FilteredList(List<jsonVeranstaltungListItem> veranstaltunglist, int terminfilterValue)
        {
            // Read once so every entry is compared against the same calendar day.
            DateTime dtNow = DateTime.Now;
            // Interests: an empty selection passes everything, a selected 0 passes entries without
            // interests, otherwise any overlap passes. Dates: entries with MinValue or a past day
            // drop out. 0 keeps today only, and 1 keeps days 0 to 2. 2 keeps Friday from 18:00,
            // Saturday and Sunday up to the coming Sunday. Sunday counts as 7, so the bound is 7
            // minus that. On Wednesday (3) the bound is 4, which reaches Sunday; on Sunday it is
            // 0, which keeps only that day.
            return veranstaltunglist.Where(w => 
                                                    (selFilterVal == null || selFilterVal.Any(a=>a==w.onrGnrAsInt) || selFilterVal.Any(a=>a==w.vagnr)) 
                                                    && (selFilterValObj == null || !selFilterValObj.Any() ||
                                                        (selFilterValObj.Any(a=>a==0) && ((w.interessen == null || !w.interessen.Any()))) ||
                                                        w.interessen != null && w.interessen.Any(a=>selFilterValObj.Any(x=>x==a))
                                                       )
                                                     && ((terminfilterValue < 0) || (
                                                       (w.dtBeginnDate != DateTime.MinValue) &&
                                                       ((w.dtBeginnDate.Date - dtNow.Date).Days >= 0) &&
                                                       ((terminfilterValue == 0 && (w.dtBeginnDate.Date - dtNow.Date).Days == terminfilterValue) ||
                                                        (terminfilterValue == 1 && (w.dtBeginnDate.Date - dtNow.Date).Days <= 2) ||
                                                        (terminfilterValue == 2 && (w.dtBeginnDate.Date - dtNow.Date).Days <= (7 - (int)(dtNow.DayOfWeek == 0 ? 7 : (int)dtNow.DayOfWeek)) &&
                                                         (w.dtBeginnDate.DayOfWeek == DayOfWeek.Friday && w.dtBeginnDate.Hour >= 18 || w.dtBeginnDate.DayOfWeek == DayOfWeek.Saturday || w.dtBeginnDate.DayOfWeek == DayOfWeek.Sunday))))));
        }
        
        /// <summary>
        /// Builds pins only from the current Items with both coordinates, so the map shows the list
        /// as last filtered. Each pin opens its item in the generic view with
        /// restViewVeranstaltung.
        /// </summary>
        public override mapViewData getOnMapClickData()
        {
            mapViewData mapViewData = new mapViewData();
            mapViewData.Pins = new List<mapViewDataPin>();
            foreach (veranstaltungItem t in Items)
            {
                if (t != null && !double.IsNaN(t.Latitude) && !double.IsNaN(t.Longitude))
                {
                    mapViewData.Pins.Add(new mapViewDataPin()
                    {
                        Latitude = t.Latitude,
                        Longitude = t.Longitude,
                        PinTitle = t.Title,
                        PinFoto = t.Foto,
                        PinIcon = t.mapIcon,
                        PinIconDesc = t.mapIconDesc,
                        ClickInfo = t.Text,
                        ClickActionData = new LoadContentEventArgs()
                        {
                            TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.restViewVeranstaltung,
                            SourceItemData = t,
                            Target = LoadContentEventArgs.SwitchTarget.GenericView
                        }
                    });
                }
            }
            return mapViewData;
        }
        
    }
}
