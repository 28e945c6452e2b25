/*
 * Shows a list of POIs from a category, or the details of a single POI, and supplies the map pins
 * for whichever is loaded. loadDetailData runs on the loading thread and reads server data, GPS
 * and the SqlDatabase settings, then builds all controls inside Device.BeginInvokeOnMainThread.
 * The category branch fills poiKat and optional Gemeinde and Thema filter combos. Those combos
 * write selFilterVal and selFilterValThema, which both the list and getOnMapClickData filter on.
 * The single-POI branch fills poiItem and may award Schnitzeljagd points, then shows a popup that
 * OnBackButtonPressed can close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Syncfusion.XForms.ComboBox;
using gem2go.data;
using gem2go.data.sql;
using gem2go.data.json;

namespace Gem2Go.views
{
    public class poiDetailView : MasterDetailView 
    {
        /// <summary>
        /// Set only when a poiKat is loaded. It feeds the list, both filters, the map pins and the
        /// template's choice to show a distance label.
        /// </summary>
        poiKat poiKat { get; set; }
        /// <summary>
        /// Set only when a single poiItem is loaded. While it is non-null, getOnMapClickData shows
        /// this one pin instead of the category's pins.
        /// </summary>
        poiItem poiItem { get; set; }
        /// <summary>
        /// Stays null in kiosk mode (App.KioskGnr != 0) or without location permission. POI
        /// distances are then not computed.
        /// </summary>
        private App.GpsLocation gpsLocation;
        /// <summary>
        /// Gnr values picked in the Gemeinde combo. Null means no Gemeinde filter, so every
        /// onrGnrAsInt passes.
        /// </summary>
        private List<int> selFilterVal;
        /// <summary>
        /// katid picked in the Thema combo. The default 0 matches the "Alle" entry and turns the
        /// Thema filter off.
        /// </summary>
        private int selFilterValThema;
        /// <summary>
        /// Created by CreatePopupPanel. While it is visible, the back button hides it instead of
        /// leaving the view.
        /// </summary>
        private AbsoluteLayout overlayPopUp;
        private FilterCombo comboPoisFilter;
        private FilterCombo comboThemaFilter;
        public poiDetailView()
        {

        }

        
        
        /// <summary>
        /// Sharing is offered for both the category list and the single POI.
        /// </summary>
        public override bool CanShare()
        {
            return true;
        }

        /// <summary>
        /// Returning true marks the back press as handled, so an open popup is closed first and a
        /// second press then goes to the base navigation.
        /// </summary>
        public override bool OnBackButtonPressed()
        {
            if (overlayPopUp != null && overlayPopUp.IsVisible)
            {
                overlayPopUp.IsVisible = false;
                return true;
            }
            return base.OnBackButtonPressed();
        }
        
        /// <summary>
        /// Builds the pins for the map view from the same state the list uses, so the map matches
        /// what the user has filtered.
        /// </summary>
        public override mapViewData getOnMapClickData()
        {
            mapViewData ret = new mapViewData();
            if (poiItem != null)
            {
                ret.Pins = new List<mapViewDataPin>();
                ret.Pins.Add(new mapViewDataPin()
                {
                    PinTitle = poiItem.Title,
                    Latitude = poiItem.Latitude,
                    Longitude = poiItem.Longitude,
                    PinFoto = poiItem.foto,
                    PinIcon = poiItem.mapIcon,
                    PinIconDesc = poiItem.mapIconDesc,
                });
            } else {
                // POIs without coordinates (NaN) or without bez are dropped, then the Gemeinde and
                // Thema filters apply, and at most the first 25 matches become pins. With 40 POIs
                // of which 30 pass the filters, pins are made for the first 25 in list order. Each
                // pin carries a ViewPoi request, so tapping it opens that POI in a generic view.
                ret.Pins = (poiKat.pois ?? new List<poiItem>()).Where<poiItem>(pi => (!double.IsNaN(pi.Latitude) 
                                                             && !double.IsNaN(pi.Longitude) 
                                                             && !string.IsNullOrEmpty(pi.bez)
                                                             && (selFilterVal == null || selFilterVal.Any(a => a == pi.onrGnrAsInt)) 
                                                             && (selFilterValThema == 0 || (pi.themen != null && pi.themen.Any(b => Convert.ToInt32(b.katid) == selFilterValThema))))
                ).Select<poiItem, mapViewDataPin>(pi => new mapViewDataPin() {
                    PinTitle = pi.bez,
                    Latitude = pi.Latitude,
                    Longitude = pi.Longitude,
                    PinFoto = pi.foto,
                    PinDescription = pi.text,
                    PinIcon = pi.mapIcon,
                    PinIconDesc = pi.mapIconDesc,
                    ClickInfo = pi.text,
                    ClickActionData = new LoadContentEventArgs()
                    {
                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.ViewPoi,
                        SourceItemData = pi,
                        Target = LoadContentEventArgs.SwitchTarget.GenericView
                    }
                }).Take<mapViewDataPin>(25)
                         .ToList<mapViewDataPin>();
            }
            // A null poiKat.pois gives an empty pin list rather than null.
            return ret;
        }

        /// <summary>
        /// Only ItemTappedEventArgs are acted on. The tapped item must be a poiItem, or the cast
        /// throws InvalidCastException.
        /// </summary>
        protected override void DoSwitchContent(object sender, EventArgs e)
        {
            if (e is ItemTappedEventArgs)
            {
                poiItem w = (poiItem)((ItemTappedEventArgs)(e)).Item;
                LoadContentEventArgs ev = new LoadContentEventArgs()
                {
                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                    TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.ViewPoi, 
                    SourceItemData = w, 
                };
                // POIs whose querverweisobjekttyp is exactly "GELBESEITE" open the YellowPages
                // function instead of ViewPoi. The item data is the same in both cases.
                if (w.querverweisobjekttyp == "GELBESEITE") {
                    ev.TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.YellowPages;
                }
                OnSwitchContent(sender, ev);
            }
        }

        /// <summary>
        /// data.SourceItem decides the mode. A poiKat builds the filterable list, and a poiItem
        /// builds the detail page. Any other type adds nothing.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            if (data.SourceItem is poiKat)
            {
                // GPS is only asked for outside kiosk mode. The permission check's second argument
                // is passed as false.
                if (App.KioskGnr == 0)
                {
                    if (App.CheckPermission(new App.AppPermission[] { App.AppPermission.Location },false) == true)
                    {
                        gpsLocation = App.GetGpsLocation(false);
                    }
                }
                // The field is set before the UI lambda runs, because the list template, the
                // filters and getOnMapClickData read it later.
                poiKat = data.SourceItem as poiKat;
                List<ListBoxHelper.ListBoxEntry> gmdFilter = null;
                List<ListBoxHelper.ListBoxEntry> themenFilter = null;
                if (poiKat.pois != null && poiKat.pois.Count > 0)
                {
                    
                    // Flattens the themen of all POIs into one sequence. POIs with null themen are
                    // skipped, so they add no Thema entries.
                    var tmpThemen = poiKat.pois.Where<poiItem>(w => w.themen != null).SelectMany<poiItem, poiKat>(s => s.themen);
                    
                    // The Thema combo is built only when the caller asks for additional filters
                    // and at least one Thema exists.
                    if (data.ShowAdditionalFilter && tmpThemen != null && tmpThemen.Count() > 0)
                    {
                        // Groups on katid and bez together, so an entry is unique only if both
                        // match. Two themen with katid "5" and bez "Sport" yield one entry. The
                        // same katid with bez "Sport" and "Sports" yields two entries with the
                        // same Value. Entries are sorted by bez.
                        var gp = tmpThemen.GroupBy(x => new { x.katid, x.bez })
                            .OrderBy(o => o.Key.bez);
                        
                        if (gp != null && gp.Count() > 0)
                        {
                            themenFilter = new List<ListBoxHelper.ListBoxEntry>();
                            // The leading entry has Value 0, which the selection handler stores in
                            // selFilterValThema to clear the Thema filter.
                            themenFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = 0, Text = AppResourceTexts.lblAlle });
                            foreach (var g in gp)
                            {
                                themenFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = Convert.ToInt32(g.Key.katid), Text = g.Key.bez });
                            }
                        }
                    }

                    
                    // Groups the POIs by their onrGnrAsInt. The Gemeinde list is considered only
                    // when the POIs span more than one Gnr.
                    var filterList = poiKat.pois.GroupBy(x => new { x.onrGnrAsInt });
                    if(FavoritenView.gemeinden != null && filterList != null && filterList.Count() > 1)
                    {
                        // Keeps only the FavoritenView.gemeinden whose Gnr occurs among the POIs,
                        // sorted by Name. These become the Gemeinde combo entries, and unlike the
                        // Thema list there is no "Alle" entry.
                        var gp = FavoritenView.gemeinden.Where<gemeindeListItem>(w => (filterList != null && filterList.Any(a => a.Key.onrGnrAsInt.Equals(w.Gnr)))).OrderBy<gemeindeListItem, String>(o => o.Name).ToList<gemeindeListItem>();

                        if (gp != null && gp.Any())
                        {
                            gmdFilter = new List<ListBoxHelper.ListBoxEntry>();
                            foreach (var gemeinde in gp)
                            {
                                if (filterList.Any(a => a.Key.onrGnrAsInt.Equals(gemeinde.Gnr))) {
                                    gmdFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = gemeinde.Gnr, Text = gemeinde.Name });
                                }
                            }
                        }
                    }

                }

                
                if (poiKat.pois != null)
                {
                    // Distance texts are set only for POIs with valid coordinates and only when a
                    // GPS fix exists. POIs that miss either keep whatever Distance they already
                    // had.
                    foreach (var t in poiKat.pois)
                    {
                        if (gpsLocation != null && !Double.IsNaN(t.Latitude) && !Double.IsNaN(t.Longitude))
                        {
                            SetGemeindename(gmdFilter, t);
                            // The result is formatted with one decimal after lblDistance. If
                            // gpsTools returns 3.456, the text ends in " ~3.5km".
                            t.Distance = string.Format(AppResourceTexts.lblDistance + " ~{0:F1}km", gpsTools.Distance2Postition(gpsLocation.lat, gpsLocation.lng, t.Latitude, t.Longitude));
                        }
                    }
                }
                // Everything up to here runs on the loading thread. Controls are created and
                // attached only on the UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    AbsoluteLayout ret = new AbsoluteLayout();
                    TextLabel lbl;
                    lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListHeader);
                    AbsoluteLayout.SetLayoutBounds(lbl, new Rectangle(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft)
                                                                      , 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                    AbsoluteLayout.SetLayoutFlags(lbl, AbsoluteLayoutFlags.YProportional);
                    ret.Children.Add(lbl);
                    lbl.Text = poiKat.Title;
                    TorreviaListView lvPois = new TorreviaListView();
                    // After forwarding the tap, the selection is cleared so the row does not stay
                    // highlighted.
                    lvPois.ItemTapped += (object sender, ItemTappedEventArgs e) =>
                    {
                        DoSwitchContent(sender, e);
                        lvPois.SelectedItem = null;
                    };
                    lvPois.RowHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem);
                    // Rows alternate between the two templates, which differ only in their bound
                    // background colour.
                    AlternateColorDataTemplateSelector dts = new AlternateColorDataTemplateSelector();
                    dts.EvenTemplate = getPoiItemTemplateItem(true);
                    dts.OddTemplate = getPoiItemTemplateItem(false);
                    lvPois.ItemTemplate = dts;
                    // A null pois list becomes an empty sequence, so the list is created with no
                    // rows instead of failing.
                    var pois = poiKat.pois != null ? poiKat.pois.AsEnumerable<poiItem>() : Enumerable.Empty<poiItem>();
                    lvPois.ItemsSource = new ObservableCollection<itemBase>(pois);
                    // On iOS the list's height is requested as RowHeight times the row count. For
                    // example, 12 POIs at a row height of 80 give 960.
                    if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                    {
                        
                        lvPois.HeightRequest = lvPois.RowHeight * pois.Count<poiItem>();
                    }
                    List<View> filter = new List<View>();
                    // The combo appears only with at least three Gemeinde entries. With two, the
                    // filter is built but not shown.
                    if (gmdFilter != null && gmdFilter.Count > 2) {
                        comboPoisFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false, true, AppResourceTexts.lblKeineAuswahl);
                        comboPoisFilter.ComboBoxSource = gmdFilter;
                        filter.Add(comboPoisFilter);
                        comboPoisFilter.SelectionChanged += (object s, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e) =>
                        {
                            // Stores the selection, saves its first Gnr (or 0 when nothing is
                            // selected) under FilterGemeindeGnr for connection.Gnr, and then
                            // re-filters the list. The filter combines the current Gemeinde
                            // selection with the current Thema.
                            selFilterVal = comboPoisFilter.SelectedItems;
                            SqlDatabase.setSetting<int>(connection.Gnr, userSetting.SettingType.FilterGemeindeGnr, selFilterVal != null ? selFilterVal.FirstOrDefault() : 0);
                            var tmpPois = poiKat.pois.Where<poiItem>(w => (selFilterVal == null || selFilterVal.Any(a => a == w.onrGnrAsInt)) 
                                                                         && (selFilterValThema == 0 || (w.themen != null && w.themen.Any(b => Convert.ToInt32(b.katid) == selFilterValThema))));
                            lvPois.ItemsSource = new ObservableCollection<itemBase>(tmpPois);
                            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                            {
                                
                                lvPois.HeightRequest = lvPois.RowHeight * tmpPois.Count<poiItem>();
                            }
                        };
                    }
                    // themenFilter is non-null only when at least one Thema group exists, so this
                    // combo has "Alle" plus one or more entries.
                    if (themenFilter != null)
                    {
                        comboThemaFilter = new FilterCombo(AppResourceTexts.lblThema);
                        comboThemaFilter.ComboBoxSource = themenFilter;
                        filter.Add(comboThemaFilter);
                        comboThemaFilter.SelectionChanged += (object s, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e) =>
                        {
                            // The picked entry's Value becomes the Thema filter, and 0 ("Alle")
                            // removes it. The current Gemeinde selection is applied as well.
                            int kid = (int)comboThemaFilter.SelectedItem.Value;
                            selFilterValThema = kid;
                            lvPois.ItemsSource = poiKat.pois.Where<poiItem>(w => (selFilterVal == null || selFilterVal.Any(a => a == w.onrGnrAsInt))
                                                                         && (selFilterValThema == 0 || (w.themen != null && w.themen.Any(b => Convert.ToInt32(b.katid) == selFilterValThema))));
                        };
                    }
                    // The filter action and actions grid are added only when at least one combo
                    // was created.
                    if (filter.Any<View>()) {
                        
                        addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, filter);
                        addActionsGrid(false);
                        if (gmdFilter != null && gmdFilter.Count > 2)
                        {
                            // Reads the saved FilterGemeindeGnr for this Gnr. The
                            // LastUsedGnrForFav setting is passed as its third argument.
                            int lastUsedGnr = SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.FilterGemeindeGnr, SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.LastUsedGnrForFav, 0));
                            ListBoxHelper.ListBoxEntry t = null;
                            
                            // A saved Gnr is restored only if it is positive and still among the
                            // combo entries.
                            if (lastUsedGnr > 0 && gmdFilter.Any(a => (int)a.Value == lastUsedGnr)) {
                                t = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                            }

                            if (t != null)
                            {
                                // Preselects the saved Gemeinde by its index in the combo source.
                                comboPoisFilter.SelectedIndices = new List<int>() {
                                    comboPoisFilter.ComboBoxSource.IndexOf(t)
                                };
                            }
                            else
                            {
                                // With no saved Gemeinde to restore, OnSelectionChange is called
                                // directly with this view and a null argument.
                                comboPoisFilter.OnSelectionChange(this, null);
                            }
                        }
                    }

                    
                    // The list is wrapped in a filling StackLayout and added at full width, and
                    // the map bar button is enabled for the category.
                    StackLayout sl = new StackLayout();
                    sl.VerticalOptions = LayoutOptions.FillAndExpand;
                    lvPois.VerticalOptions = LayoutOptions.FillAndExpand;
                    sl.Children.Add(lvPois);
                    addContainer(ContainerType.FullWidth, sl, false, false);
                    OnBarButtons(MainPage.BarButtons.ButtonMap, true);
                });
            }
            else if (data.SourceItem is poiItem)
            {
                List<schnitzeljagdUserPunkteItem> sqlSchnitzelList;
                // Link handler for the VorHtml web view, attached in kiosk mode only. An http URL
                // containing "wegfinder" opens the WegfinderList view with that URL and returns
                // true.
                WebViewRender.NavigateTo navigateTo = new WebViewRender.NavigateTo((object s, Uri u) => {
                    string datauri = u.ToString();
                    if (datauri.StartsWith("http") && datauri.Contains("wegfinder")) {
                        OnSwitchContent(this, new LoadContentEventArgs()
                        {
                            SourceItemData = new htmlLinkItem() { Url = datauri },
                            TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.WegfinderList,
                            Target = LoadContentEventArgs.SwitchTarget.GenericView
                        });
                        return true;
                    }
                    // Any other URL returns true unless it is "about:blank".
                    return datauri != "about:blank";
                });
                // Fetches the POI again from the server using its onr and onrGnr. .Result blocks
                // this loading thread until the task finishes.
                List<jsonPoiListItem> poisFrmServ = connection.getDataList<jsonPoiListItem>(data.Funktion.ToString(), new KeyValuePair<string,string>("detailonr", ((poiItem)data.SourceItem).onrAsInt.ToString()),
                                                                            new KeyValuePair<string,string>("onrgnr", ((poiItem)data.SourceItem).onrGnrAsInt.ToString())).Result;
                if (poisFrmServ != null && poisFrmServ.Count > 0)
                {

                    
                    // The first server entry replaces the tapped item. The tapped item's non-empty
                    // mapIcon is kept, so the pin icon stays the same as in the list.
                    poiItem = new poiItem();
                    poiItem.loadFromJson(connection.Gnr, false, (jsonDataItem)poisFrmServ[0]);
                    if (((poiItem)data.SourceItem) != null && !string.IsNullOrEmpty(((poiItem)data.SourceItem).mapIcon))
                    {
                        poiItem.mapIcon = ((poiItem)data.SourceItem).mapIcon;
                    }
                }
                else
                {
                    // Without server data, the tapped item itself is shown.
                    poiItem = (poiItem)data.SourceItem;
                }
                schnitzeljagdUserPunkteItem sqlSchnitzelAlertItem = null;
                menuItem sqlMenuItem = null;
                // Points are processed only when the request is flagged as Schnitzeljagd. The
                // stored user and password settings select the user's list for this POI's Gnr.
                if (data.Schnitzeljagd)
                {
                    sqlSchnitzelList = SqlDatabase.SchnitzelJagdList(poiItem.Gnr, SqlDatabase.getSetting<string>(0, userSetting.SettingType.LastSchnitzelJagdMuser, ""),
                        SqlDatabase.getSetting<string>(0, userSetting.SettingType.LastSchnitzelJagdMpass, ""));
                    // Continues only if an active, not yet sent entry exists for this POI's onr.
                    if (sqlSchnitzelList != null && sqlSchnitzelList.Any<schnitzeljagdUserPunkteItem>(delegate (schnitzeljagdUserPunkteItem a)
                    {
                        if (a.aktiv && !a.sent)
                        {
                            return a.poiOnr == poiItem.onrAsInt;
                        }
                        return false;
                    }))
                    {
                        // Iterates active, unsent entries for this POI that are not quizzes or are
                        // unsolved quizzes.
                        foreach (schnitzeljagdUserPunkteItem w in sqlSchnitzelList.Where<schnitzeljagdUserPunkteItem>((schnitzeljagdUserPunkteItem w) => { if(w.aktiv && !w.sent)
                            { if(!w.isQuiz || (w.isQuiz && !w.quizSolved)) {
                                    return w.poiOnr == poiItem.onrAsInt;
                                }
                            }
                            return false;
                            }))
                        {
                            
                            // Non-quiz entries are always credited. Quiz entries are credited only
                            // when data.SenderOnr > 0.
                            if (!w.isQuiz || w.isQuiz && data.SenderOnr > 0)
                            {
                                // Crediting sets userpunkte to the full punkte, and marks the
                                // entry solved and sent so the filters above skip it on later
                                // visits. The last credited entry becomes the popup's item.
                                w.userpunkte = w.punkte;
                                w.quizSolved = true;
                                w.sent = true;
                                sqlSchnitzelAlertItem = w;
                                // Reports the POI to the server with the stored credentials. A
                                // beacon is also reported when the entry carries an instanceId.
                                connection.setSchnitzelJagdGeraetePoi(sqlSchnitzelAlertItem.poiOnr, SqlDatabase.getSetting<string>(0, userSetting.SettingType.LastSchnitzelJagdMuser, ""), SqlDatabase.getSetting<string>(0, userSetting.SettingType.LastSchnitzelJagdMpass, ""));
                                if (!string.IsNullOrEmpty(w.instanceId))
                                {
                                    connection.setBeaconDiscovered(w.instanceId, float.MinValue, true);
                                }
                                // Persists the changed flags and points locally.
                                SqlDatabase.SchnitzelJagdUpdate(w);
                            }
                        }
                        // With a sender, the user's list for connection.Gnr is reloaded and
                        // reduced to that sender's unsolved entries, sorted by reihung.
                        if (data.SenderOnr > 0)
                        {
                            sqlSchnitzelList = SqlDatabase.SchnitzelJagdList(connection.Gnr, SqlDatabase.getSetting<string>(0, userSetting.SettingType.LastSchnitzelJagdMuser, ""),
                                SqlDatabase.getSetting<string>(0, userSetting.SettingType.LastSchnitzelJagdMpass, ""));
                            sqlSchnitzelList = sqlSchnitzelList.Where<schnitzeljagdUserPunkteItem>((schnitzeljagdUserPunkteItem w) => { return w.onrAsInt == data.SenderOnr && !w.quizSolved; })
                                .OrderBy<schnitzeljagdUserPunkteItem, int>((schnitzeljagdUserPunkteItem o) => o.reihung)
                                .ToList<schnitzeljagdUserPunkteItem>();
                            if (sqlSchnitzelList != null && sqlSchnitzelList.Any<schnitzeljagdUserPunkteItem>())
                            {
                                // The first of them becomes App.nextPoi. If three unsolved entries
                                // have reihung 3, 1 and 2, the one with reihung 1 is chosen.
                                App.nextPoi = sqlSchnitzelList.FirstOrDefault<schnitzeljagdUserPunkteItem>().poiOnr;
                            }
                            else
                            {
                                // If nothing is left, the task stops and nextPoi is set to
                                // int.MinValue, which the popup later reads as a finished quiz.
                                App.StopSchnitzelJagdTask();
                                App.nextPoi = int.MinValue;
                            }
                        }
                        // Looks up the tile with the SchnitzelJagdMenu function. The popup's
                        // button opens it for non-quiz entries, and it stays null if no tile
                        // matches.
                        List<menuItem> sqlMenuList = SqlDatabase.gemeindeKachelGetList(connection.Gnr);
                        if (sqlMenuList != null)
                        {
                            if (sqlMenuList.Any<menuItem>((menuItem a) => a.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.SchnitzelJagdMenu))
                            {
                                sqlMenuItem = sqlMenuList.FirstOrDefault<menuItem>((menuItem f) => f.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.SchnitzelJagdMenu);
                            }
                        }
                    }
                }
                Device.BeginInvokeOnMainThread(() => {
                    // Despite its name, the flag turns true once a section has been added. Each
                    // later section checks it and puts a separator line above itself.
                    bool isFirstInContainer = false;
                    if (sqlSchnitzelAlertItem != null && sqlSchnitzelAlertItem.isQuiz)
                    {
                        // Credited quiz entries get an action that leads to the quiz.
                        addActionBarItem(ActionType.NextSnPoi, sqlSchnitzelAlertItem, AppResourceTexts.lblZumQuiz);
                    }
                    if (poiItem.ratings != null)
                    {
                        // Non-null ratings enable the review action. When ratings exist,
                        // RatingValue and "|" are prepended, for example "4.2|" followed by
                        // lblBewerten.
                        addActionBarItem(ActionType.Review, poiItem, (poiItem.ratings.Count > 0 ? poiItem.RatingValue + "|" : "") + AppResourceTexts.lblBewerten);
                    }
                    if (!string.IsNullOrEmpty(poiItem.tel))
                    {
                        // Telephone, mail and web actions each appear only when their field is
                        // non-empty.
                        addActionBarItem(ActionType.Telefon, new ContactData() { Telefon1 = poiItem.tel, Nachname = poiItem.bez });
                    }
                    if (!string.IsNullOrEmpty(poiItem.mail))
                    {
                        addActionBarItem(ActionType.Mail, new ContactData() { EMail = poiItem.mail, Nachname = poiItem.bez });
                    }
                    if (!string.IsNullOrEmpty(poiItem.web))
                    {
                        addActionBarItem(ActionType.Web, poiItem.web);
                    }
                    if (!string.IsNullOrEmpty(poiItem.bez))
                    {
                        // The contact action needs only bez, and every other field is passed as it
                        // is.
                        addActionBarItem(ActionType.Contact, new ContactData() { Nachname = poiItem.bez, Telefon1 = poiItem.tel, Strasse = poiItem.strasse, Hausnummer = poiItem.hnr, Plz = poiItem.plz, Ort = poiItem.ort, EMail = poiItem.mail, Web = poiItem.web });
                    }

                    // Must run after all addActionBarItem calls, because its last argument is true
                    // only when none were added.
                    LoadStartElements(poiItem.Image, poiItem.Title, null, !hasActionBarItems());
                    addActionsGrid(false);
                    // The HTML description becomes the first full-width section.
                    if (!string.IsNullOrEmpty(poiItem.text))
                    {
                        if (isFirstInContainer)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        isFirstInContainer = true;
                        WebViewRender web = new WebViewRender(false, false, true);

                        web.HtmlBodyContent = poiItem.text;
                        addContainer(ContainerType.FullWidth, web, null);
                    }
                    // The opening-hours block appears when text exists or the status is known.
                    if (!string.IsNullOrEmpty(poiItem.Oeffnungszeiten) || poiItem.Oeffnungsstatus != Oeffnungsstatus.Unknown)
                    {
                        if (isFirstInContainer)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        isFirstInContainer = true;
                        TextLabel lbl;
                        lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lbl.Text = poiItem.Oeffnungszeitenue;
                        // Only OPEN and CLOSED add a coloured status line, with the
                        // Oeffnungszeitenue header label passed along in the same call. Any other
                        // status shows no header or status here.
                        switch (poiItem.Oeffnungsstatus)
                        {
                            case Oeffnungsstatus.OPEN:
                                TextLabel lblStat = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                                lblStat.Text = AppResourceTexts.lblNowOpen;
                                lblStat.TextColor = Color.Green;
                                addContainer(ContainerType.Content, lblStat, lbl);
                                break;
                            case Oeffnungsstatus.CLOSED:
                                lblStat = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                                lblStat.Text = AppResourceTexts.lblNowClosed;
                                lblStat.TextColor = Color.Red;
                                addContainer(ContainerType.Content, lblStat, lbl);
                                break;
                            default:
                                break;
                        }
                        if (!string.IsNullOrEmpty(poiItem.Oeffnungszeiten))
                        {

                            WebViewRender web = new WebViewRender(true, false, true);
                            web.HtmlBodyContent = poiItem.Oeffnungszeiten;
                            addContainer(ContainerType.FullWidth, web, null);
                        }
                    }
                    // The contact block is added with its own separator line whenever
                    // addContactBlock returns a layout. It does not set isFirstInContainer.
                    StackLayout contsl = addContactBlock(AppResourceTexts.contactContact, new ContactBlockData()
                    {
                        Bezeichnung = poiItem.bez,
                        Plz = poiItem.plz,
                        Ort = poiItem.ort,
                        Strasse = poiItem.strasse,
                        Hausnummer = poiItem.hnr,
                        Telefon1 = poiItem.tel,
                        EMail = poiItem.mail,
                        Web = poiItem.web
                    });
                    if (contsl != null)
                    {
                        addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        addContainer(ContainerType.Content, contsl, true, true);
                    }
                    // The map section needs a Title and valid coordinates. It also enables the map
                    // bar button.
                    if (!string.IsNullOrEmpty(poiItem.Title) && !Double.IsNaN(poiItem.Latitude) && !Double.IsNaN(poiItem.Longitude))
                    {
                        if (isFirstInContainer)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        isFirstInContainer = true;
                        if (!string.IsNullOrEmpty(poiItem.VorHtml))
                        {
                            WebViewRender web = new WebViewRender(true, false, true);
                            // Links in VorHtml are clickable and routed through navigateTo only in
                            // kiosk mode.
                            if (App.KioskGnr > 0)
                            {
                                web.AllowLinkKlick = true;
                                web.OnNavigateTo += navigateTo;
                            }
                            web.HtmlBodyContent = poiItem.VorHtml;
                            addContainer(ContainerType.FullWidth, web);
                        }
                        addContainer(ContainerType.FullWidth, ViewContainer.GetMap(new mapViewDataPin()
                        {
                            Latitude = poiItem.Latitude,
                            Longitude = poiItem.Longitude,
                            PinTitle = poiItem.Title,
                            PinFoto = poiItem.foto,
                            PinIcon = poiItem.mapIcon,
                            PinIconDesc = poiItem.mapIconDesc,
                        }, connection, this, null), true, true, null, null, true);
                        OnBarButtons(MainPage.BarButtons.ButtonMap,true);
                    }
                    // A credited entry shows the congratulation popup. Quiz entries get
                    // lblFinishedQuiz when no next POI remains, otherwise lblNextPoint, and
                    // non-quiz entries get no award text.
                    if (sqlSchnitzelAlertItem != null)
                    {
                        string tmpS = "";
                        if (sqlSchnitzelAlertItem.isQuiz)
                        {
                            if (App.nextPoi == int.MinValue)
                            {
                                tmpS = AppResourceTexts.lblFinishedQuiz;
                            }
                            else
                            {
                                tmpS = AppResourceTexts.lblNextPoint;
                            }
                        }
                        CreatePopupPanel(AppResourceTexts.lblGratulation, sqlSchnitzelAlertItem, tmpS, sqlMenuItem);
                    }
                });
            }
            
        }
        /// <summary>
        /// Returns a row template. The factory runs per created cell, and even selects the
        /// background used by the alternating selector.
        /// </summary>
        protected DataTemplate getPoiItemTemplateItem(bool even)
        {
            return new DataTemplate(() => {
                Grid ret = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = (GridLength)LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing)},
                        new ColumnDefinition()
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = (GridLength)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem)}
                    }
                };
                // Binds the row background to the theme colour so it follows theme changes.
                ret.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                ret.Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0);
                CachedImageFF img = new CachedImageFF();
                LayoutSettings.setLayoutImage(img, LayoutSettings.LayoutImage.ListImage);
                // The image is requested one unit smaller than the layout image size. The shimmer
                // below copies this reduced size.
                img.HeightRequest = img.HeightRequest - 1;
                // A shimmer sized like the image sits under it in the same AbsoluteLayout as a
                // loading placeholder.
                Syncfusion.XForms.Shimmer.SfShimmer shimmer = new Syncfusion.XForms.Shimmer.SfShimmer();

                BoxView shimmerBox = new BoxView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                shimmerBox.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                shimmer.CustomView = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star}
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Star}
                    },
                    Children =
                    {
                        shimmerBox
                    }
                };
                shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.ColorProperty,  even ? ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven") : ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd")); 
                shimmer.WidthRequest = img.WidthRequest;
                shimmer.HeightRequest = img.HeightRequest;
                AbsoluteLayout al = new AbsoluteLayout();
                al.Children.Add(shimmer);
                al.Children.Add(img);
                // Once the image has loaded, the shimmer is stopped and hidden on the UI thread.
                img.AfterLoading += delegate (object sender, EventArgs ev)
                {
                    Device.BeginInvokeOnMainThread(delegate
                    {
                        shimmer.IsActive = false;
                        shimmer.IsVisible = false;
                    });
                };
                // Both the shimmer and the image appear only for items whose HasImage is true.
                shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.IsActiveProperty, "HasImage");
                img.SetBinding(VisualElement.IsVisibleProperty, "HasImage");
                img.SetBinding(CachedImageFF.CacheUrlSource, "Image", BindingMode.TwoWay, ezf); 
                shimmer.SetBinding(VisualElement.IsVisibleProperty, "HasImage");
                AbsoluteLayout.SetLayoutBounds(al, new Rectangle(0, .5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                AbsoluteLayout.SetLayoutFlags(al, AbsoluteLayoutFlags.YProportional);
                ret.Children.Add(new AbsoluteLayout()
                {
                    Children =
                    {
                        al
                    }
                }, 0, 0);
                StackLayout sl = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                // Keeps the image's AltText in step with the bound title. On platforms other than
                // iOS, sprbildfor is put in front of the title.
                lblTitle.PropertyChanged += delegate (object sender, System.ComponentModel.PropertyChangedEventArgs ev) {
                    if (ev.PropertyName == Label.TextProperty.PropertyName)
                    {
                        img.AltText = (Xamarin.Forms.Device.RuntimePlatform != Xamarin.Forms.Device.iOS ? AppResourceTexts.sprbildfor + " " : "") + " " + lblTitle.Text;
                    }
                };
                lblTitle.SetBinding(Label.TextProperty, "Title");
                lblTitle.VerticalOptions = LayoutOptions.Center;
                sl.Children.Add(lblTitle);

                Grid sgl = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star},
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                StackLayout subSl = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal
                };
                TextLabel lblSlSubTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                // The rating value and star appear only when HasRatings is true.
                lblSlSubTitle.SetBinding(Label.TextProperty, "RatingValue");
                lblSlSubTitle.SetBinding(VisualElement.IsVisibleProperty, "HasRatings");
                TextLabel lblRatinStar = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFontAwesomeSolidSubList);
                lblRatinStar.TextColor = Color.FromRgb(255, 195, 0);
                lblRatinStar.Text = FontAwesome.FAStar;
                lblRatinStar.SetBinding(VisualElement.IsVisibleProperty, "HasRatings");
                subSl.Children.Add(lblSlSubTitle);
                subSl.Children.Add(lblRatinStar);
                // The Distance label is added only if the first POI has a Distance. Without a GPS
                // fix no row gets one.
                if (poiKat != null && poiKat.pois != null && poiKat.pois.Any() && !string.IsNullOrEmpty(poiKat.pois[0].Distance))
                {
                    TextLabel lblSubDistanceL = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                    lblSubDistanceL.SetBinding(Label.TextProperty, "Distance");
                    subSl.Children.Add(lblSubDistanceL);
                }
                sgl.Children.Add(subSl, 0, 0);

                // The opening text is in the auto-width right column, aligned to the end, with its
                // colour bound to OpenColor.
                TextLabel lblOeffnungsstatus = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                lblOeffnungsstatus.SetBinding(Label.TextColorProperty, "OpenColor");
                lblOeffnungsstatus.SetBinding(Label.TextProperty, "Oeffnungstext");
                lblOeffnungsstatus.HorizontalTextAlignment = TextAlignment.End;

                // The whole rating, distance and opening line hides when SubVisible is false.
                sgl.SetBinding(VisualElement.IsVisibleProperty, "SubVisible");
                sgl.Children.Add(lblOeffnungsstatus, 1, 0);
                
                sl.Children.Add(sgl);

                // The italic line shows the item's GemeindeName, with its visibility bound to
                // GemeindeNameVisible.
                TextLabel lblSlSubTitleDistance = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItemItalic);
                lblSlSubTitleDistance.FontAttributes = FontAttributes.Italic;
                lblSlSubTitleDistance.SetBinding(Label.TextProperty, "GemeindeName");
                lblSlSubTitleDistance.SetBinding(VisualElement.IsVisibleProperty, "GemeindeNameVisible");

                sl.Children.Add(lblSlSubTitleDistance);

                ret.Children.Add(sl, 1, 0);
                AddArrowToList(ret);
                return new ViewCell { View = ret };
            });
        }

        /// <summary>
        /// Builds a modal-looking overlay over alRootLayout and stores it in overlayPopUp, so the
        /// back button can hide it.
        /// </summary>
        private void CreatePopupPanel(string HeaderText, schnitzeljagdUserPunkteItem alertItem, string AwardText, menuItem sqlMenuItem)
        {
            overlayPopUp = new AbsoluteLayout();
            // Proportional bounds of 0, 0, 1, 1 stretch the overlay and its background over the
            // whole root layout.
            AbsoluteLayout.SetLayoutBounds(overlayPopUp, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(overlayPopUp, AbsoluteLayoutFlags.All);

            TapGestureRecognizer closeWindowRecognizer = new TapGestureRecognizer();
            // The close icon only hides the overlay, and the view stays as it is.
            closeWindowRecognizer.Tapped += delegate (object s, EventArgs e) {
                overlayPopUp.IsVisible = false;
            };

            AbsoluteLayout overlayPopUpBkg = new AbsoluteLayout();
            overlayPopUpBkg.BackgroundColor = Color.Black;

            AbsoluteLayout.SetLayoutBounds(overlayPopUpBkg, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(overlayPopUpBkg, AbsoluteLayoutFlags.All);
            // A black layer at 0.5 opacity dims the page behind the popup.
            overlayPopUpBkg.Opacity = .5;
            StackLayout popUpContainer = new StackLayout();
            popUpContainer.VerticalOptions = LayoutOptions.Center;
            popUpContainer.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
            // Centred on both axes, 80 percent of the container width, with its height from its
            // content.
            AbsoluteLayout.SetLayoutBounds(popUpContainer, new Rectangle(.5, .5, LayoutSettings.appContainerWidth * .8, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(popUpContainer, AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.XProportional);
            Grid popUpHeaderContainer = new Grid() {
                HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailHeader),
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft)
                                        ,LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop)
                                        ,LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight)
                                        ,LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)),
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                }
            };
            popUpHeaderContainer.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
            TextLabel lblHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderTitle);
            lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
            lblHeader.VerticalOptions = LayoutOptions.Center;
            lblHeader.HorizontalOptions = LayoutOptions.Start;
            lblHeader.Text = HeaderText;
            popUpHeaderContainer.Children.Add(lblHeader, 0, 0);
            FontAwesomeIconTextLabel lblCloseIcon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightActionClose, null);
            lblCloseIcon.Text = FontAwesome.FATimes;
            lblCloseIcon.AltText = AppResourceTexts.sprclosewindow;
            // The icon's font size is 4.1 percent of the container height. With a height of 800
            // that is 32.8.
            lblCloseIcon.CustomFontSize = LayoutSettings.appContainerHeight * .041;
            lblCloseIcon.GestureRecognizers.Add(closeWindowRecognizer);
            lblCloseIcon.AltText = AppResourceTexts.sprclosewindow;
            AbsoluteLayout.SetLayoutBounds(lblCloseIcon, new Rectangle(1, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(lblCloseIcon, AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.XProportional);

            lblCloseIcon.VerticalOptions = LayoutOptions.Center;
            lblCloseIcon.HorizontalOptions = LayoutOptions.End;
            popUpHeaderContainer.Children.Add(lblCloseIcon, 1, 0);

            StackLayout content = new StackLayout
            {
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft)
                                        , LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop)
                                        , LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight)
                                        , LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)),
                Orientation = StackOrientation.Horizontal,
                WidthRequest = LayoutSettings.appContainerWidth * .8
            };
            StackLayout gifImageLayout = new StackLayout {
                WidthRequest = LayoutSettings.appContainerWidth * .35,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            TaggedImage gifImage = new TaggedImage();
            gifImage.Source = ImageSource.FromFile(DeviceExtensions.OnPlatform<string>("hotButtonsAward.png", "hotButtonsAward.png", "Assets/hotButtonsAward.png"));
            gifImage.VerticalOptions = LayoutOptions.Center;
            gifImage.HorizontalOptions = LayoutOptions.Center;
            gifImage.Aspect = Aspect.AspectFit;
            
            gifImageLayout.Children.Add(gifImage);
            content.Children.Add(gifImageLayout);
            TextLabel lblText1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
            // Shows points with singular or plural text, for example "1 " plus lblPunkt or "3 "
            // plus lblPunkte. Zero or negative points leave the line empty.
            lblText1.Text = alertItem.userpunkte > 0 ? (alertItem.userpunkte.ToString() + " " + (alertItem.userpunkte != 1 ? AppResourceTexts.lblPunkte : AppResourceTexts.lblPunkt)) : "";
            lblText1.HorizontalOptions = LayoutOptions.Center;
            TextLabel lblText2 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
            lblText2.Text = AwardText;
            lblText2.HorizontalOptions = LayoutOptions.Center;
            ActionImage img = new ActionImage(LayoutSettings.LayoutImage.ActionHotButton, FontAwesome.FAAngleRight, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularActionRight);
            img.CircleSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailHeader);
            img.AltText = AppResourceTexts.sprbtnmehr;
            img.HorizontalOptions = LayoutOptions.End;
            TapGestureRecognizer tgr = new TapGestureRecognizer();
            // The arrow hides the popup, then opens the quiz solver for quiz entries or the
            // SchnitzelJagdMenu tile for others.
            tgr.Tapped += delegate (object s, EventArgs e) {
                overlayPopUp.IsVisible = false;
                if (alertItem.isQuiz)
                {
                    OnSwitchContent(s, new LoadContentEventArgs()
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.SchnitzelJagdSolveApp,
                        SourceItemData = alertItem
                    });
                }
                else
                {
                    OnSwitchContent(s, new LoadContentEventArgs()
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.SchnitzelJagdMenu,
                        SourceItemData = sqlMenuItem
                    });
                }
            };
            img.GestureRecognizers.Add(tgr);
            StackLayout StackConItem = new StackLayout() {
                WidthRequest = LayoutSettings.appContainerWidth * .65,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.End,
                Children = {
                        lblText1, lblText2, img
                    }
            };

            content.Children.Add(StackConItem);

            overlayPopUp.Children.Add(overlayPopUpBkg);
            popUpContainer.Children.Add(popUpHeaderContainer);
            ScrollView scrollViewer = new ScrollView();
            scrollViewer.Content = content;
            popUpContainer.Children.Add(scrollViewer);
            overlayPopUp.Children.Add(popUpContainer);
            // The overlay is added last, so it sits above everything already in the root layout.
            alRootLayout.Children.Add(overlayPopUp);
        }
    }
}
