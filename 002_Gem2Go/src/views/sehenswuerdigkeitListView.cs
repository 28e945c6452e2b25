/*
 * Loads the sights for one tile and shows them as list entries. When the app runs as a shell and
 * the sights span several municipalities, it also offers a municipality filter. loadListData
 * fetches the list and builds the filter entries on the calling thread, then does all UI work on
 * the main thread. Changing the filter rebuilds Items, stores the first chosen municipality per
 * Gnr and shows or hides the map button. getOnMapClickData turns the shown entries that have
 * coordinates into map pins, and each pin opens the sight view.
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
    public class sehenswuerdigkeitListView : MasterListView
    {
        private FilterCombo comboSehenswuerdigkeitFilter;

        public sehenswuerdigkeitListView() : base(true, false)
        {
        }

        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override bool ListHasSubtitle()
        {
            return false;
        }

        /// <summary>
        /// Tapping an entry opens the sight function for that item.
        /// </summary>
        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.sehenswuerdigkeit;
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // The tile guid is sent as the "kachelgid" parameter, and .Result blocks this thread
            // until the list arrives. A null result leaves the page with no action bar items and
            // no entries.
            List<jsonSehenswuerdigkeitListItem> sehenswuerdigkeitlist = connection.getDataList<jsonSehenswuerdigkeitListItem>(data.Funktion.ToString(),
            new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString())).Result;

            if (sehenswuerdigkeitlist != null)
            {
                // The list/map toggle is added even when the list is empty.
                addActionBarItem(ActionType.ListAndMap);

                List<ListBoxHelper.ListBoxEntry> gmdFilter = null;
                int lastUsedGnr = 0;
                if (App.IsShell(connection.Gnr))
                {
                    if (sehenswuerdigkeitlist != null && sehenswuerdigkeitlist.Count > 0)
                    {
                        // Each group is one municipality number, so the group count is the number
                        // of distinct municipalities among the sights.
                        var filterList = sehenswuerdigkeitlist.GroupBy(x => new { x.onrGnrAsInt });
                        // A filter is built only when the sights span more than one municipality.
                        // Sights from Gnr 101 and 102 give two groups and a filter; sights from
                        // 101 alone give none.
                        if (FavoritenView.gemeinden != null && filterList != null && filterList.Count() > 1)
                        {
                            // Only known municipalities that occur in the list become filter
                            // entries, ordered by name.
                            var filteredGmds = FavoritenView.gemeinden.Where(w => filterList != null && filterList.Any(a => a.Key.onrGnrAsInt.Equals(w.Gnr))).OrderBy(o => o.Name).ToList();
                            if (filteredGmds != null && filteredGmds.Any())
                            {
                                // The last filter choice falls back to the ShellGnr setting, which
                                // itself falls back to -1. A value of -1 later starts the
                                // nearest-municipality lookup, and 0 means no preselection.
                                lastUsedGnr = SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.LastUsedGemeindeInList,
                                    SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.ShellGnr, -1));

                                gmdFilter = new List<ListBoxHelper.ListBoxEntry>();
                                foreach (var gemeinde in filteredGmds)
                                {
                                    if (filterList.Any(a => a.Key.onrGnrAsInt.Equals(gemeinde.Gnr)))
                                        gmdFilter.Add(new ListBoxHelper.ListBoxEntry { Value = gemeinde.Gnr, Text = gemeinde.Name });
                                }
                            }
                        }
                    }
                }
                
                // The combo, the action bar and Items are changed only inside this main-thread
                // block.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (gmdFilter != null)
                    {
                        comboSehenswuerdigkeitFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false, true, AppResourceTexts.lblKeineAuswahl, null, true);
                        comboSehenswuerdigkeitFilter.ComboBoxSource = gmdFilter;
                        addActionBarItem(ActionType.Filter, sText: AppResourceTexts.lblFilter, filters: new List<Xamarin.Forms.View> { comboSehenswuerdigkeitFilter });

                        addActionsGrid(false);

                        // The handler replaces Items with the sights whose Gnr is selected. A null
                        // selection shows every sight.
                        comboSehenswuerdigkeitFilter.SelectionChanged += (object s, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e) =>
                        {
                            List<int> selGnrs = comboSehenswuerdigkeitFilter.SelectedItems;
                            // Stores the first selected Gnr, or 0 when nothing is selected, so the
                            // next load preselects nothing.
                            SqlDatabase.setSetting(connection.Gnr, userSetting.SettingType.LastUsedGemeindeInList, selGnrs?.FirstOrDefault() ?? 0);

                            Items.Clear();
                            bool hasGeoLocation = false;
                            foreach (var item in sehenswuerdigkeitlist.Where(w => selGnrs == null || selGnrs.Any(a => a == w.onrGnrAsInt)))
                            {
                                sehenswuerdigkeitItem sehenswuerdigkeit = new sehenswuerdigkeitItem();
                                sehenswuerdigkeit.loadFromJson(connection.Gnr, true, item);
                                SetGemeindename(gmdFilter, sehenswuerdigkeit);
                                Items.Add(sehenswuerdigkeit);
                                // NaN coordinates mark a sight without a location. One located
                                // sight is enough to enable the map.
                                if (!Double.IsNaN(sehenswuerdigkeit.Latitude) && !Double.IsNaN(sehenswuerdigkeit.Longitude))
                                {
                                    hasGeoLocation = true;
                                }
                            }

                            // The map button is added or removed on every filter change, so it
                            // always matches the current entries.
                            OnShowMap(hasGeoLocation);

                            if (hasGeoLocation)
                            { OnBarButtons(MainPage.BarButtons.ButtonMap, true); }
                            else
                            { OnBarButtonsRemove(MainPage.BarButtons.ButtonMap); }
                        };

                        // The stored Gnr is preselected only if it is still among the filter
                        // entries. Otherwise the handler is called directly, so the list is filled
                        // even without a stored choice.
                        ListBoxHelper.ListBoxEntry selGmd = null;
                        if (lastUsedGnr > 0)
                        {
                            if (gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
                                selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                        }
                        if (selGmd != null)
                            comboSehenswuerdigkeitFilter.SelectedIndices = new List<int>() { comboSehenswuerdigkeitFilter.ComboBoxSource.IndexOf(selGmd) };
                        else
                            comboSehenswuerdigkeitFilter.OnSelectionChange(this, null);

                        // The value is -1 when the settings lookup yields -1, for example when
                        // neither setting was stored.
                        if (lastUsedGnr == -1)   //last used = nearest gemeinde
                        {
                            // The callback gets the nearest Gnr, or -1 for none. The value -1
                            // becomes 0, so no entry is selected. A found Gnr that is in the
                            // filter is selected in the combo.
                            GetNearestGemeindeForFilter(gmdFilter.Select(s => (int)s.Value), (object sender, int foundGnr) =>
                            {
                                lastUsedGnr = (foundGnr != -1 ? foundGnr : 0);
                                if (lastUsedGnr > 0)
                                {
                                    if (gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
                                        selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                                }
                                if (selGmd != null)
                                    comboSehenswuerdigkeitFilter.SelectedIndices = new List<int>() { comboSehenswuerdigkeitFilter.ComboBoxSource.IndexOf(selGmd) };
                            }, true);
                        }
                    }
                    else
                    {
                        // Without a filter all sights are shown, and SetGemeindename gets a null
                        // filter list.
                        addActionsGrid(false);

                        bool hasGeoLocation = false;
                        foreach (var item in sehenswuerdigkeitlist)
                        {
                            sehenswuerdigkeitItem sehenswuerdigkeit = new sehenswuerdigkeitItem();
                            sehenswuerdigkeit.loadFromJson(connection.Gnr, true, item);
                            SetGemeindename(gmdFilter, sehenswuerdigkeit);
                            Items.Add(sehenswuerdigkeit);
                            if (!Double.IsNaN(sehenswuerdigkeit.Latitude) && !Double.IsNaN(sehenswuerdigkeit.Longitude))
                            {
                                hasGeoLocation = true;
                            }
                        }

                        OnShowMap(hasGeoLocation);
                    }
                });
            }
        }

        /// <summary>
        /// Pins come from the current Items, so after filtering only the shown sights appear on the
        /// map.
        /// </summary>
        public override mapViewData getOnMapClickData()
        {
            mapViewData data = new mapViewData();
            data.Pins = new List<mapViewDataPin>();
            foreach (var item in Items)
            {
                sehenswuerdigkeitItem objItem = item as sehenswuerdigkeitItem;
                // Entries that are not sight items, or that lack a latitude or longitude, get no
                // pin.
                if (objItem != null && !Double.IsNaN(objItem.Latitude) && !Double.IsNaN(objItem.Longitude))
                {
                    data.Pins.Add(new mapViewDataPin
                    {
                        Latitude = objItem.Latitude,
                        Longitude = objItem.Longitude,
                        PinTitle = objItem.Title,
                        PinFoto = objItem.foto,
                        PinIcon = objItem.MapIcon,
                        PinIconDesc = objItem.MapIconDesc,
                        ClickInfo = objItem.kurztext,
                        ClickActionData = new LoadContentEventArgs()
                        {
                            TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.sehenswuerdigkeit,
                            SourceItemData = objItem,
                            Target = LoadContentEventArgs.SwitchTarget.GenericView
                        }
                    });
                }
            }
            return data;
        }
    }
}
