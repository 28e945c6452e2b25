/*
 * Loads a list of bonus stamp passes from the server and displays it as a filterable list and map.
 * In the background load, each pass is linked to one yellow-pages business: the nearest by GPS, or
 * otherwise its first listed one. Each pass is also marked as a favourite or as the one with an
 * active stamp ticket. The same load then builds the filter choices for municipality and business.
 * The filter controls are built on the main thread, and their handlers write shared filter fields
 * and call ReloadItems. ReloadItems rebuilds the items from the cached list through FilteredList,
 * and getOnMapClickData turns the shown items into map pins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using gem2go.data;
using static gem2go.data.Gem2GoHttpConnection;
using gem2go.data.json;
using gem2go.data.sql;
using static gem2go.data.sql.userSetting;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class bonusweltStempelpassListView : MasterListView
    {

        /// <summary>
        /// Search radius taken from the slider; -1 means no radius has been chosen yet, which
        /// FilteredList treats specially for passes without a business list.
        /// </summary>
        int umkreis = -1;
        App.GpsLocation gpsLocation;
        FilterUmkreisSlider filterUmkreisSlider;
        FilterCheckbox filterEinloesbar;
        FilterCombo comboGmdFilter;
        /// <summary>
        /// Selected municipality numbers from the municipality combo; null means no municipality
        /// filter is applied.
        /// </summary>
        private List<int> selGnrs = null;
        List<ListBoxHelper.ListBoxEntry> gmdFilter = null;

        List<favoritObjektItem> favObj;

        FilterCombo comboGSFilter;
        /// <summary>
        /// Business number chosen in the business combo; 0 matches the "all" entry inserted at the
        /// top of that combo and disables the filter.
        /// </summary>
        private int selGsOnr = 0;

        /// <summary>
        /// Cached server result that every ReloadItems call filters again, so changing a filter
        /// never triggers a new request.
        /// </summary>
        private List<jsonBonusStempelpasslist> bonusStempelpassList;

        private bool onlyEinloesbar = false;
        private bool onlyFavoriten = false;

        public bonusweltStempelpassListView() : base(true, false)
        {
        }

        protected override bool ListHasSubtitle()
        {
            return false;
        }

        protected override Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoFunktion.bonusweltIPArtikelList;
        }

        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion funktion = data.Funktion;
            // Blocks on the task's Result, so the whole preparation below runs synchronously in
            // this method before any UI work is posted.
            bonusStempelpassList = connection.getDataList<jsonBonusStempelpasslist>(funktion.ToString()).Result;

            if (bonusStempelpassList != null)
            {
                addActionBarItem(MasterListView.ActionType.ListAndMap, null, null, null);

                // Favourites stored locally for this municipality, used below to set IsFavorit and
                // IsGelbeseiteFavorit.
                favObj = SqlDatabase.favoritObjektGetList(connection.Gnr);

                if (bonusStempelpassList.Count > 0)
                {
                    // A GPS position is read only outside kiosk mode and only when location
                    // permission is granted; the radius slider exists only when a position was
                    // obtained.
                    if (App.KioskGnr == 0
                        && App.CheckPermission(new App.AppPermission[] { App.AppPermission.Location }, false))
                    {
                        gpsLocation = App.GetGpsLocation(false);
                        if (gpsLocation != null)
                        {
                            filterUmkreisSlider = new FilterUmkreisSlider(AppResourceTexts.lblUmkreissuche);
                        }
                    }

                    foreach (jsonBonusStempelpasslist bonusStempelpass in bonusStempelpassList)
                    {
                        // For each pass with businesses, one business is picked: the closest one
                        // when GPS is known, otherwise the first in its list.
                        if (bonusStempelpass.gslist != null && bonusStempelpass.gslist.Any()) // Gelbeseite ermitteln die Ereich liegt
                        {
                            string GelbeseiteName = null;
                            // int.MinValue marks "not chosen yet", so the fallbacks below can tell
                            // whether the GPS search found a business.
                            int GelbeseiteOnr = int.MinValue;
                            int GelbeseiteOnrGnr = int.MinValue;

                            if (gpsLocation != null)
                            {
                                double dist = double.MinValue;
                                foreach (jsonGelbeSeiteListItem gsItem in bonusStempelpass.gslist)
                                {
                                    double dist2 = gpsTools.Distance2Postition(gpsLocation.lat, gpsLocation.lng, gsItem.latitude, gsItem.longitude);
                                    // A result of double.MaxValue is skipped as an unusable
                                    // distance; dist stays at double.MinValue until the first
                                    // usable business is seen, and it then keeps the smallest
                                    // value.
                                    if (dist2 != double.MaxValue)
                                    {
                                        if (dist == double.MinValue || dist > dist2)
                                        {
                                            dist = dist2;
                                            GelbeseiteName = gsItem.bez;
                                            GelbeseiteOnr = gsItem.onrAsInt;
                                            GelbeseiteOnrGnr = gsItem.onrGnrAsInt;
                                        }
                                    }
                                }

                                if (dist != double.MinValue)
                                {
                                    bonusStempelpass.GelbeseiteName = GelbeseiteName;
                                    bonusStempelpass.GelbeseiteOnr = GelbeseiteOnr;
                                    bonusStempelpass.GelbeseiteOnrGnr = GelbeseiteOnrGnr;
                                    // Formats the nearest distance with one decimal, e.g. a
                                    // distance of 2.36 becomes "~2.4km" after the distance label.
                                    bonusStempelpass.Distance = string.Format(AppResourceTexts.lblDistance + " ~{0:F1}km", dist);
                                }


                            }

                            // Each field falls back separately to the first business when GPS gave
                            // no result, so a pass without GPS still gets a name and numbers.
                            if (GelbeseiteName == null)
                            {
                                bonusStempelpass.GelbeseiteName = bonusStempelpass.gslist.FirstOrDefault().bez;
                            }

                            if (GelbeseiteOnr == int.MinValue)
                            {
                                bonusStempelpass.GelbeseiteOnr = bonusStempelpass.gslist.FirstOrDefault().onrAsInt;
                            }

                            if (GelbeseiteOnrGnr == int.MinValue)
                            {
                                bonusStempelpass.GelbeseiteOnrGnr = bonusStempelpass.gslist.FirstOrDefault().onrGnrAsInt;
                            }

                            // Reduces the business list to the chosen business, so later code that
                            // reads the first entry (FilteredList, the map pins) uses this
                            // business.
                            bonusStempelpass.gslist = bonusStempelpass.gslist.Where(w => w.onrAsInt == bonusStempelpass.GelbeseiteOnr).ToList();
                        }

                        bonusStempelpass.IsFavorit = favObj != null
                            && favObj.Any(f => f.onrAsInt == bonusStempelpass.onrAsInt && f.onrGnrAsInt == bonusStempelpass.onrGnrAsInt);

                        // When the chosen business has no positive municipality number, the pass's
                        // own municipality number is compared against the favourites instead.
                        bonusStempelpass.IsGelbeseiteFavorit = favObj != null
                                && favObj.Any(a => a.onrAsInt.Equals(bonusStempelpass.GelbeseiteOnr)
                                    && a.onrGnrAsInt.Equals(bonusStempelpass.GelbeseiteOnrGnr > 0 ? bonusStempelpass.GelbeseiteOnrGnr
                                                            : bonusStempelpass.onrGnrAsInt));



                        // Reads the redeemed ticket stored for this municipality; only the pass
                        // whose number and municipality number both match it is marked as the
                        // active stamp pass.
                        bonusTicketEingeloestItem ticket = SqlDatabase.ticketEingeloestGet(connection.Gnr);
                        bonusStempelpass.IsStempelAktiv = ticket != null
                                && ticket.onrAsInt == bonusStempelpass.onrAsInt
                                && ticket.onrGnrAsInt == bonusStempelpass.onrGnrAsInt;

                    }
                }



                // Kategoriefilter prüfen und für die Listenkombobox aufbereiten
                List<ListBoxHelper.ListBoxEntry> katFilter = null;
                if (bonusStempelpassList.Count > 0)
                {
                    // Builds the business filter from distinct business number and name pairs,
                    // sorted by name; passes whose business number is not positive are left out.
                    var gsList = bonusStempelpassList.Where(w => w.GelbeseiteOnr > 0)
                                                     .GroupBy(x => new { id = x.GelbeseiteOnr, bez = x.GelbeseiteName })
                                                     .OrderBy(o => o.Key.bez)
                                                     .ToList();

                    if (gsList != null && gsList.Count() > 0)
                    {
                        katFilter = new List<ListBoxHelper.ListBoxEntry>();
                        foreach (var katItem in gsList)
                        {
                            katFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = katItem.Key.id, Text = katItem.Key.bez });
                        }

                        if (katFilter.Count > 0)
                        {
                            // The "all" entry has value 0, which FilteredList reads as no business
                            // filter.
                            katFilter.Insert(0, new ListBoxHelper.ListBoxEntry() { Value = 0, Text = AppResourceTexts.lblAlle });
                        }
                    }
                }

                // Aufbereitung der Gemeindeliste für Combobox, prüfen ob Favoriten Gemeindenkombo eingebunden ist, ansonsten if überspringen
                int lastUsedGnr = 0;
                if (bonusStempelpassList.Count > 0)
                {
                    // Groups passes by their municipality number to see which municipalities occur
                    // in the list.
                    var filterList = bonusStempelpassList.GroupBy(x => new { gnr = x.onrGnrAsInt });

                    // The municipality combo is offered only when the passes come from more than
                    // one municipality and the favourite municipalities are loaded; it lists only
                    // favourite municipalities that have passes.
                    if (FavoritenView.gemeinden != null && filterList != null && filterList.Count() > 1)
                    {
                        var gmdList = FavoritenView.gemeinden
                            .Where(w => filterList != null && filterList.Any(a => a.Key.gnr.Equals(w.Gnr)))
                            .OrderBy(o => o.Name)
                            .ToList();

                        if (gmdList != null && gmdList.Any())
                        {                        
                            // The last municipality chosen in this overlay list is preferred; if
                            // none is stored, the general list setting is used, and -1 when
                            // neither exists.
                            lastUsedGnr = SqlDatabase.getSetting(connection.Gnr, SettingType.OverlayListGemeindeSelectedGnr, SqlDatabase.getSetting<int>(connection.Gnr, SettingType.ListGemeindeSelectedGnr, -1));
                            gmdFilter = new List<ListBoxHelper.ListBoxEntry>();

                            foreach (var gemeinde in gmdList)
                            {
                                if (filterList.Any(a => a.Key.gnr.Equals(gemeinde.Gnr)))
                                {
                                    gmdFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = gemeinde.Gnr, Text = gemeinde.Name });
                                }
                            }
                        }
                    }
                }



                // Filter controls are created on the main thread, and their handlers call
                // ReloadItems, which reads the fields filled above.
                Device.BeginInvokeOnMainThread(
                    delegate
                    {
                        List<View> filterContent = new List<View>();
                        List<TerminFilter.FilterButton> Buttons = new List<TerminFilter.FilterButton>();

                        // Button value 0 means "favourites only" and -1 means "all"; the
                        // FilterChanged handler compares the selected value with 0.
                        Buttons.Add(new TerminFilter.FilterButton(AppResourceTexts.lblBonusFilterFavoriten, 0, true,
                            Device.RuntimePlatform == Device.iOS ? (int)(30 * LayoutSettings.reduzeFaktor) : int.MinValue));

                        Buttons.Add(new TerminFilter.FilterButton(AppResourceTexts.lblAlleFilter, -1, true,
                            Device.RuntimePlatform == Device.iOS ? (int)(30 * LayoutSettings.reduzeFaktor) : int.MinValue));

                        TerminFilter TF = new TerminFilter();
                        TF.FilterChanged += delegate (object s, Xamarin.Forms.SelectedItemChangedEventArgs e)
                        {
                            onlyFavoriten = (int)((TerminFilter.FilterButton)e.SelectedItem).Value == 0;
                            ReloadItems(connection.Gnr);
                        };

                        // The initially selected button reflects onlyFavoriten, which is false on
                        // first load, so "all" starts selected.
                        TF.GetTerminFilterNew(Buttons, out var terminFilter,
                                              onlyFavoriten ? Buttons.FirstOrDefault().Value : Buttons.LastOrDefault().Value,
                                              false, true);

                        filterContent.Add(terminFilter);

                        filterEinloesbar = new FilterCheckbox("Einlösbar");
                        filterContent.Add(filterEinloesbar);

                        if (gmdFilter != null)
                        {
                            comboGmdFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false, true, AppResourceTexts.lblKeineAuswahl, null, true);
                            comboGmdFilter.ComboBoxSource = gmdFilter;
                            filterContent.Add(comboGmdFilter);
                        }

                        if (katFilter != null)
                        {
                            comboGSFilter = new FilterCombo(AppResourceTexts.lblBonusweltUnternehmen, false, false, null, null, true);
                            comboGSFilter.ComboBoxSource = katFilter;
                            filterContent.Add(comboGSFilter);
                        }

                        if (filterUmkreisSlider != null)
                        {
                            filterContent.Add(filterUmkreisSlider);
                        }

                        if (filterContent.Any())
                        {
                            addActionBarItem(MasterListView.ActionType.Filter, null, AppResourceTexts.lblFilter, filterContent);
                            addActionBarItem(MasterListView.ActionType.GutscheinScannen, null, null, null);
                            addActionBarItem(MasterListView.ActionType.BonusWeltInfo, null, null, null);
                            addActionsGrid();

                            if (filterUmkreisSlider != null)
                            {
                                // Each slider change stores the new radius and refilters the
                                // cached list.
                                filterUmkreisSlider.SelectionChanged += delegate (object s, TorreviaDragThumbEventArgs e)
                                {
                                    umkreis = e.Value;

                                    ReloadItems(connection.Gnr);
                                };
                            }

                            if (filterEinloesbar != null)
                            {
                                filterEinloesbar.OnSwitchStatusChanged += delegate (object s, PushSwitchSwitchedEventArgs e)
                                {
                                    // Reloads only when the switch state really changed, so
                                    // repeated events with the same state cause no extra reload.
                                    if (e.NewState != onlyEinloesbar)
                                    {
                                        onlyEinloesbar = e.NewState;

                                        ReloadItems(connection.Gnr);
                                    }
                                };
                            }

                            if (comboGSFilter != null)
                            {
                                // Starts on the "all" entry at index 0; the handler is attached
                                // after this line.
                                comboGSFilter.SelectedIndex = 0;
                                comboGSFilter.SelectionChanged += delegate
                                {
                                    selGsOnr = (int)comboGSFilter.SelectedItem.Value;
                                    ReloadItems(connection.Gnr);
                                };
                            }

                            if (comboGmdFilter != null)
                            {
                                comboGmdFilter.SelectionChanged += delegate
                                {
                                    // Stores the first selected municipality, or 0 when none is
                                    // selected, so the next load can restore the choice through
                                    // the setting read above.
                                    selGnrs = comboGmdFilter.SelectedItems;

                                    int gnr = selGnrs != null ? selGnrs.FirstOrDefault() : 0;
                                    SqlDatabase.setSetting(connection.Gnr, SettingType.OverlayListGemeindeSelectedGnr, gnr);

                                    ReloadItems(connection.Gnr);
                                };

                                // letzte Eingestellte Gemeinde selecten
                                ListBoxHelper.ListBoxEntry selEntry = null;
                                // The stored municipality is restored only if it is still among
                                // the combo entries; otherwise the list loads without a
                                // municipality filter.
                                if (lastUsedGnr > 0 && gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
                                {
                                    selEntry = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                                }

                                if (selEntry != null)
                                {
                                    comboGmdFilter.SelectedIndices = new List<int> { comboGmdFilter.ComboBoxSource.IndexOf(selEntry) };
                                    // Reload erfolgt durch Eventauslösung vom SelectedIndices
                                }
                                else
                                {
                                    comboGmdFilter.OnSelectionChange(this, null); // Load List Without filter
                                }

                            }

                        }
                        else
                        {
                            addActionBarItem(MasterListView.ActionType.GutscheinScannen, null, null, null);
                            addActionsGrid();
                        }


                        // When a municipality combo exists, the first load comes from its
                        // selection above; without it the list must be filled here.
                        if (gmdFilter == null)
                        {
                            ReloadItems(connection.Gnr);
                        }
                    });

            }
        }

        /// <summary>
        /// Füge Distanz für die Gelbe Seite hinzu
        /// </summary>
        /// <param name="sni"></param>
        private void AddDistanceForGelbeseite(bonusStempelpassItem sni)
        {
            if (sni.GelbeSeiteList != null && sni.GelbeSeiteList.Any())
            {
                gelbeseiteItem gelbeseite = sni.GelbeSeiteList.FirstOrDefault();

                if (gpsLocation != null
                        && !double.IsNaN(gelbeseite.Latitude) && !double.IsNaN(gelbeseite.Longitude))
                {
                    sni.Distance = string.Format(AppResourceTexts.lblDistance + " ~{0:F1}km", gpsTools.Distance2Postition(gpsLocation.lat, gpsLocation.lng, gelbeseite.Latitude, gelbeseite.Longitude));
                }
            }
        }

        /// <summary>
        /// Applies all active filters to the cached list; each condition passes when its filter is
        /// off.
        /// </summary>
        private IEnumerable<jsonBonusStempelpasslist> FilteredList(List<jsonBonusStempelpasslist> bonusList)
        {
            // The municipality, favourite, redeemable, business and radius filters must all hold,
            // and a pass counts as redeemable once its collected stamps reach the required count.
            return bonusList
                .Where(w => (selGnrs == null || selGnrs.Any(a => a == w.onrGnrAsInt))
                             && (!onlyFavoriten || onlyFavoriten && w.IsFavorit)
                             && (!onlyEinloesbar || onlyEinloesbar && w.anzahlgesammelt >= w.anzahlstempel)
                             && (selGsOnr == 0 || w.GelbeseiteOnr == selGsOnr)
                             && (gpsLocation == null || (gpsLocation != null
                                                         && ((umkreis == -1 && (w.gslist == null || !w.gslist.Any()))
                                                             || (w.gslist != null && w.gslist.Any())
                                                                && gpsTools.InRange(gpsLocation.lat, gpsLocation.lng,
                                                                                    w.gslist.FirstOrDefault().latitude, w.gslist.FirstOrDefault().longitude,
                                                                                    umkreis))))

                       )
                .OrderByDescending(o => o.IsStempelAktiv)
                .ThenByDescending(o => o.IsFavorit)
                .ThenByDescending(t => t.Progress == 1)
                .ThenByDescending(t => t.IsGelbeseiteFavorit)
                .ThenByDescending(t => t.gueltigAb)
                .ThenBy(t => t.bez);
        }

        // Reloads the ListView and Filters them
        private void ReloadItems(int gnr)
        {
            // Rebuilds the list from scratch on each filter change, using the fields set by the
            // filter handlers.
            this.Items.Clear();

            bool hasAnyPin = false;

            foreach (jsonBonusStempelpasslist bonusStempelpass in FilteredList(bonusStempelpassList))
            {
                bonusStempelpassItem sni = new bonusStempelpassItem();
                sni.loadFromJson(gnr, true, bonusStempelpass);

                this.Items.Add(sni);

                // A map is offered only if at least one shown item has a first business with
                // numeric coordinates; once one is found, the check is skipped for the remaining
                // items.
                if (!hasAnyPin && sni.GelbeSeiteList != null && sni.GelbeSeiteList.Any())
                {
                    if (!double.IsNaN(sni.GelbeSeiteList.FirstOrDefault().Latitude)
                        && !double.IsNaN(sni.GelbeSeiteList.FirstOrDefault().Longitude))
                    {
                        hasAnyPin = true;
                    }
                }
            }

            // The map button is added or removed to match, so it disappears when the filters leave
            // no item with a location.
            OnShowMap(hasAnyPin);

            if (hasAnyPin)
            {
                OnBarButtons(MainPage.BarButtons.ButtonMap, true);
            }
            else
            {
                OnBarButtonsRemove(MainPage.BarButtons.ButtonMap);
            }
        }

        /// <summary>
        /// Builds one pin per shown item whose first business has numeric coordinates; items
        /// without them are not on the map.
        /// </summary>
        public override mapViewData getOnMapClickData()
        {
            mapViewData data = new mapViewData();
            data.Pins = new List<mapViewDataPin>();

            foreach (bonusStempelpassItem item in this.Items)
            {
                if (item != null && item.GelbeSeiteList != null && item.GelbeSeiteList.Any())
                {
                    if (!double.IsNaN(item.GelbeSeiteList.FirstOrDefault().Latitude)
                        && !double.IsNaN(item.GelbeSeiteList.FirstOrDefault().Longitude))
                    {
                        data.Pins.Add(new mapViewDataPin()
                        {
                            Latitude = item.GelbeSeiteList.FirstOrDefault().Latitude,
                            Longitude = item.GelbeSeiteList.FirstOrDefault().Longitude,
                            PinTitle = item.Title,
                            PinFoto = item.Foto,
                            PinIcon = item.MapIcon,
                            PinIconDesc = item.MapIconDesc,
                            ClickInfo = item.Text,
                            ClickActionData = new LoadContentEventArgs()
                            {
                                TargetFunktion = Gem2GoFunktion.bonusweltIPArtikelList,
                                SourceItemData = item,
                                Target = LoadContentEventArgs.SwitchTarget.GenericView
                            }
                        });
                    }
                }
            }

            return data;
        }

    }
}
