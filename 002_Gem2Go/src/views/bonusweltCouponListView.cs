/*
 * Loads the bonus coupon list once from the server and adds local data to each coupon: its nearest
 * or first branch, favourite flags, user points and a status colour. It then builds the filter
 * controls on the main thread. Each filter control only writes one of the selection fields
 * (onlyFavoriten, onlyEinloesbar, selGsOnr, selGnrs, umkreis) and calls ReloadItems. ReloadItems
 * runs FilteredList over the stored list and rebuilds Items, so a filter change never triggers a
 * new request. The map action reads whatever Items the last reload left.
 */
using gem2go.data;
using gem2go.data.sql;
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.XForms.ComboBox;
using static Gem2Go.FilterCheckbox;
using Xamarin.Essentials;
using Xamarin.Forms;
using gem2go.data.json;
using static Gem2Go.App;

namespace Gem2Go.views
{
  /// <summary>
  /// List page for bonus coupons; passes true to the MasterListView constructor and overrides its
  /// hooks for subtitle, tap target and data loading.
  /// </summary>
  public class bonusweltCouponListView : MasterListView
  {
    public bonusweltCouponListView() : base(true)
    {
    }

    /// <summary>
    /// Coupon rows are shown without a subtitle line.
    /// </summary>
    protected override bool ListHasSubtitle()
    {
      return false;
    }

    /// <summary>
    /// Tapping a row opens the single-coupon function bonusWeltCoupon.
    /// </summary>
    protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
    {
      return Gem2GoHttpConnection.Gem2GoFunktion.bonusWeltCoupon;
    }

    public override bool OnBackButtonPressed()
    {
      return base.OnBackButtonPressed();
    }

    /// <summary>
    /// Device position read once during loading; it stays null in kiosk mode (App.KioskGnr not 0),
    /// without location permission, or when no fix is returned, and then all distance work and the
    /// radius filter are skipped.
    /// </summary>
    private GpsLocation gpsLocation = null;
    /// <summary>
    /// Created only when a position is available, so its absence also hides the radius filter.
    /// </summary>
    private FilterUmkreisSlider filterUmkreisSlider = null;
    private FilterCheckbox filterEinloesbar = null;
    private FilterCombo comboGmdFilter = null;
    /// <summary>
    /// Municipality numbers picked in the municipality combo; null means FilteredList applies no
    /// municipality restriction.
    /// </summary>
    private List<int> selGnrs = null;
    private List<ListBoxHelper.ListBoxEntry> gmdFilter = null;
    private List<favoritObjektItem> favObj = null;
    private bool onlyFavoriten = false;
    private FilterCombo comboGSFilter = null;
    /// <summary>
    /// Branch ONR picked in the company combo; 0 is the value of the "all" entry and switches this
    /// filter off.
    /// </summary>
    private int selGsOnr = 0;
    /// <summary>
    /// Radius from the slider; -1 is the value before the slider has ever changed.
    /// </summary>
    private int umkreis = -1;
    /// <summary>
    /// Bonus points of the current user, copied onto every coupon; stays 0 when no user record
    /// exists.
    /// </summary>
    private int userPunkte = 0;
    private bool onlyEinloesbar = false;
    /// <summary>
    /// Full server result, kept so that every ReloadItems call can refilter it without fetching
    /// again.
    /// </summary>
    private List<jsonBonusCouponlist> bonusCouponList = null;

    protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
    {
      // The favourites entry point reuses the normal bonusWelt request and only presets the
      // favourites filter, so both entry points fetch the same list.
      if (data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.bonusWeltFavoriten)
      {
        onlyFavoriten = true;
        data.Funktion = Gem2GoHttpConnection.Gem2GoFunktion.bonusWelt;
      }
      // Waits synchronously for the request; a null result leaves the page with no action bar
      // items, filters or list.
      bonusCouponList = connection.getDataList<gem2go.data.json.jsonBonusCouponlist>(data.Funktion.ToString(),null).Result;

      if (bonusCouponList != null)
      {
        addActionBarItem(ActionType.ListAndMap);

        var user = SqlDatabase.userBonusGet(connection.Gnr, connection.UserOnr);
        if (user != null)
          userPunkte = (int)user.Punkte;

        favObj = SqlDatabase.favoritObjektGetList(connection.Gnr);
        if (bonusCouponList.Count > 0)
        {
          // Location is only used outside kiosk mode and with granted permission, and
          // GetGpsLocation(false) may still return null.
          if (App.KioskGnr == 0 && App.CheckPermission(new[] { AppPermission.Location }))
          {
            gpsLocation = App.GetGpsLocation(false);
            if (gpsLocation != null)
            {
              filterUmkreisSlider = new FilterUmkreisSlider(AppResourceTexts.lblUmkreissuche);
            }
          }

          //Bonus-Punkte und Gelbeseite(ID, Enferung usw) lokal zu den BonusCoupons zuordnen
          foreach (var bonusCoupon in bonusCouponList)
          {
            // Coupons without any branch keep their own Gelbeseite values and skip the branch
            // selection.
            if (bonusCoupon.gslist != null && bonusCoupon.gslist.Any())
            {
              string GelbeseiteName = null;
              int GelbeseiteOnr = int.MinValue;
              int GelbeseiteOnrGnr = int.MinValue;
              if (gpsLocation != null)
              {
                // double.MinValue marks "no distance yet" and double.MaxValue from
                // Distance2Postition marks a branch that could not be measured; for branches at
                // 3.2 km, unmeasurable and 1.5 km, the 1.5 km branch ends up selected.
                double distance = double.MinValue;
                foreach (var gs in bonusCoupon.gslist)
                {
                  var d = gpsTools.Distance2Postition(gpsLocation.lat, gpsLocation.lng, gs.latitude, gs.longitude);
                  if (d != double.MaxValue)
                  {
                    if (distance == double.MinValue || distance > d)
                    {
                      distance = d;
                      GelbeseiteName = gs.bez;
                      GelbeseiteOnr = gs.onrAsInt;
                      GelbeseiteOnrGnr = gs.onrGnrAsInt;
                    }
                  }
                }
                // The branch and distance are only written when at least one branch was
                // measurable.
                if (distance != double.MinValue)
                {
                  bonusCoupon.GelbeseiteName = GelbeseiteName;
                  bonusCoupon.GelbeseiteOnr = GelbeseiteOnr;
                  bonusCoupon.GelbeseiteOnrGnr = GelbeseiteOnrGnr;
                  bonusCoupon.Distance = String.Format(AppResourceTexts.lblDistance + " ~{0:F1}km", distance);
                }
              }
              // Without a position or a measurable branch, each value falls back to the first
              // branch in list order.
              if (GelbeseiteName == null)
              {
                bonusCoupon.GelbeseiteName = bonusCoupon.gslist.FirstOrDefault().bez;
              }
              if (GelbeseiteOnr == int.MinValue)
              {
                bonusCoupon.GelbeseiteOnr = bonusCoupon.gslist.FirstOrDefault().onrAsInt;
              }
              if (GelbeseiteOnrGnr == int.MinValue)
              {
                bonusCoupon.GelbeseiteOnrGnr = bonusCoupon.gslist.FirstOrDefault().onrGnrAsInt;
              }
              // Cuts gslist down to entries with the chosen branch ONR, so later reads of the
              // first entry (radius filter) refer to the chosen branch.
              bonusCoupon.gslist = bonusCoupon.gslist.Where(w => w.onrAsInt == bonusCoupon.GelbeseiteOnr).ToList();
            }

            //Status, ob Bonus-Seite als Favorit markiert ist
            bonusCoupon.IsFavorit = favObj != null && favObj.Any(f => f.onrAsInt == bonusCoupon.onrAsInt && f.onrGnrAsInt == bonusCoupon.onrGnrAsInt);
            bonusCoupon.UserPunkte = userPunkte;
            //Status, ob Gelbeseite als Favorit markiert ist
            bonusCoupon.IsGelbeseiteFavorit = favObj != null && favObj.Any(a => { var n = a.onrAsInt; if (n.Equals(bonusCoupon.GelbeseiteOnr)) { n = a.onrGnrAsInt; return n.Equals(bonusCoupon.GelbeseiteOnrGnr > 0 ? bonusCoupon.GelbeseiteOnrGnr : bonusCoupon.onrGnrAsInt); } return false; });

            var ticketEingeloest = SqlDatabase.ticketEingeloestGet(connection.Gnr);
            // A coupon is active only when the redeemed ticket stored for this municipality has
            // the same ONR and municipality number as the coupon.
            bonusCoupon.IsCouponAktiv = (ticketEingeloest != null && (ticketEingeloest.onrAsInt == bonusCoupon.onrAsInt) && (ticketEingeloest.onrGnrAsInt == bonusCoupon.onrGnrAsInt));
            // Colour precedence: active, then used up (redemptions reached anzahlprobenutzer) or
            // past gueltigBis (DateTime.MinValue means no end), then Progress equal to 1 for
            // redeemable, otherwise inactive; FilteredList reads this colour back to find
            // redeemable coupons.
            if (bonusCoupon.IsCouponAktiv)
              bonusCoupon.BonusAreaColor = ThemeColor.Instance.ColorBonusWeltCouponAktiv;
            else if (bonusCoupon.anzahleingeloest >= bonusCoupon.anzahlprobenutzer || (bonusCoupon.gueltigBis != DateTime.MinValue && bonusCoupon.gueltigBis.ToLocalTime() < DateTime.Now))
              bonusCoupon.BonusAreaColor = ThemeColor.Instance.ColorBonusWeltCouponEingeloest;
            else if (bonusCoupon.Progress == 1)
              bonusCoupon.BonusAreaColor = ThemeColor.Instance.ColorBonusWeltCouponEinloesbar;
            else
              bonusCoupon.BonusAreaColor = ThemeColor.Instance.ColorBonusWeltCouponInaktiv;

          }
        }

        //Filterung nach Kategorien
        List<ListBoxHelper.ListBoxEntry> katFilter = null;
        if (bonusCouponList.Count > 0)
        {
          // Company filter source: coupons without a positive branch ONR are dropped, coupons
          // sharing the same ONR and name collapse into one group, and groups are sorted by name.
          var filterList = bonusCouponList.Where(w => (w.GelbeseiteOnr > 0)).GroupBy(x => new { id = x.GelbeseiteOnr, bez = x.GelbeseiteName }).OrderBy(o => o.Key.bez).ToList();

          if (filterList != null && filterList.Count() > 0)
          {
            katFilter = new List<ListBoxHelper.ListBoxEntry>();
            foreach (var fl in filterList)
              katFilter.Add(new ListBoxHelper.ListBoxEntry { Value = fl.Key.id, Text = fl.Key.bez });

            // The "all" entry gets value 0, which matches the neutral value of selGsOnr.
            if (katFilter.Count > 0)
              katFilter.Insert(0, new ListBoxHelper.ListBoxEntry { Value = 0, Text = AppResourceTexts.lblAlle });
          }
        }


        //Filterung nach Gemeinde
        int lastUsedGnr = 0;
        if (bonusCouponList.Count > 0)
        {
          var filterList = bonusCouponList.GroupBy(x => new { onrGnr = x.onrGnrAsInt });
          // The municipality filter is offered only when the coupons span more than one
          // municipality number and FavoritenView.gemeinden is loaded.
          if (FavoritenView.gemeinden != null && filterList != null && filterList.Count() > 1)
          {
            var gemeinden = FavoritenView.gemeinden.Where(w => (filterList != null && filterList.Any(a => (a.Key.onrGnr.Equals(w.Gnr))))).OrderBy(o => o.Name);
            if (gemeinden != null && gemeinden.Any())
            {
              // The saved choice falls back from the bonus-world setting to the favourites
              // setting, then to -1.
              lastUsedGnr = SqlDatabase.getSetting(connection.Gnr, userSetting.SettingType.BonsWeltFilterGemeinde, SqlDatabase.getSetting(connection.Gnr, userSetting.SettingType.FavoritenFilterGemeinde, -1));
              //Checkbox-Combobox mit Gemeinden
              gmdFilter = new List<ListBoxHelper.ListBoxEntry>();
              foreach (var gemeinde in gemeinden)
              {
                if (filterList.Any(a => (a.Key.onrGnr.Equals(gemeinde.Gnr))))
                {
                  gmdFilter.Add(new ListBoxHelper.ListBoxEntry { Value = gemeinde.Gnr, Text = gemeinde.Name });
                }
              }
            }
          }
        }

        // The controls are built on the UI thread; the lists and fields computed above are
        // captured by the closures below.
        Device.BeginInvokeOnMainThread(() =>
          {
            List<Xamarin.Forms.View> filterList = new List<Xamarin.Forms.View>();

            var ownFilterButtons = new List<TerminFilter.FilterButton>();
            // The favourites button carries value 0 and "all" carries -1, and the FilterChanged
            // handler tests for 0; on iOS a size scaled by reduzeFaktor is passed, elsewhere
            // int.MinValue.
            ownFilterButtons.Add(new TerminFilter.FilterButton(AppResourceTexts.lblBonusFilterFavoriten, 0, true, (Device.RuntimePlatform == Device.iOS) ? (int)(30 * LayoutSettings.reduzeFaktor) : int.MinValue));
            ownFilterButtons.Add(new TerminFilter.FilterButton(AppResourceTexts.lblAlleFilter, -1, true, (Device.RuntimePlatform == Device.iOS) ? (int)(30 * LayoutSettings.reduzeFaktor) : int.MinValue));
            var tmFilter = new TerminFilter();
            tmFilter.FilterChanged += (s, e) =>
            {
              this.onlyFavoriten = (int)((TerminFilter.FilterButton)e.SelectedItem).Value == 0;
              this.ReloadItems(connection.Gnr);
            };

            Xamarin.Forms.View filterTMView = null;
            // Preselects the button matching onlyFavoriten, so opening through the favourites
            // entry starts with favourites selected.
            tmFilter.GetTerminFilterNew(ownFilterButtons, out filterTMView, onlyFavoriten ? ownFilterButtons.FirstOrDefault().Value : ownFilterButtons.LastOrDefault().Value);
            filterList.Add(filterTMView);

            filterEinloesbar = new FilterCheckbox("Einlösbar");
            filterList.Add(filterEinloesbar);

            if (gmdFilter != null)
            {
              comboGmdFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false, true, AppResourceTexts.lblKeineAuswahl, null, true);
              comboGmdFilter.ComboBoxSource = gmdFilter;
              filterList.Add(comboGmdFilter);
            }

            if (katFilter != null)
            {
              comboGSFilter = new FilterCombo(AppResourceTexts.lblBonusweltUnternehmen, IsMutliselect: false);
              comboGSFilter.ComboBoxSource = katFilter;
              filterList.Add(comboGSFilter);
            }

            if (filterUmkreisSlider != null)
            {
              filterList.Add(filterUmkreisSlider);
            }

            if (filterList.Any())
            {
              addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, filterList);
              addActionBarItem(ActionType.GutscheinScannen);
              addActionBarItem(ActionType.BonusWeltInfo);

              addActionsGrid();

              if (filterUmkreisSlider != null)
              {
                filterUmkreisSlider.SelectionChanged += (s, e) =>
                {
                  umkreis = e.Value;
                  ReloadItems(connection.Gnr);
                };
              }
              if (filterEinloesbar != null)
              {
                filterEinloesbar.OnSwitchStatusChanged +=
                  (s, SwitchPage) =>
                  {
                    // Reloads only on a real state change, not on repeated events with the same
                    // state.
                    if (SwitchPage.NewState != onlyEinloesbar)
                    {
                      onlyEinloesbar = SwitchPage.NewState;
                      ReloadItems(connection.Gnr);
                    }
                  };
              }

              if (comboGSFilter != null)
              {
                // The "all" entry is selected before the handler is attached, so this assignment
                // does not go through the handler.
                comboGSFilter.SelectedIndex = 0;

                comboGSFilter.SelectionChanged += (s, e) =>
                {
                  selGsOnr = (int)comboGSFilter.SelectedItem.Value;

                  ReloadItems(connection.Gnr);
                };
              }

              //Filterung nach Gemeinde
              if (comboGmdFilter != null)
              {
                comboGmdFilter.SelectionChanged += (s, e) =>
                {
                  selGnrs = comboGmdFilter.SelectedItems;
                  // Only the first selected municipality is persisted, and 0 is stored when
                  // nothing is selected.
                  SqlDatabase.setSetting(connection.Gnr, userSetting.SettingType.BonsWeltFilterGemeinde, selGnrs != null ? selGnrs.FirstOrDefault() : 0);
                  ReloadItems(connection.Gnr);
                };

                ListBoxHelper.ListBoxEntry lastUsed = null;
                // The saved municipality is restored only if it is still among the offered
                // entries.
                if (lastUsedGnr > 0)
                {
                  if (gmdFilter.Any(a => ((int)a.Value == lastUsedGnr)))
                  {
                    lastUsed = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
                  }
                }
                if (lastUsed != null)
                {
                  comboGmdFilter.SelectedIndices = new List<int> { (comboGmdFilter.ComboBoxSource.IndexOf(lastUsed)) };
                }
                else
                {
                  comboGmdFilter.OnSelectionChange(this, null);
                }
              }
            }
            else
            {
              addActionBarItem(ActionType.GutscheinScannen);
              addActionsGrid();
            }

            //Wenn kein Filter vorhanden ist, dann die Liste direkt anzeigen
            if (gmdFilter == null)
            {
              // With a municipality combo present this direct load is skipped, and the first list
              // is left to the combo's selection handling set up above.
              ReloadItems(connection.Gnr);
            }
          });
      }
    }

    private void AddDistanceForGelbeseite(bonusCouponItem sni)
    {
      if (sni.GelbeSeiteList != null && sni.GelbeSeiteList.Any())
      {
        var gs = sni.GelbeSeiteList.FirstOrDefault();
        if (gpsLocation != null && !Double.IsNaN(gs.Latitude) && !Double.IsNaN(gs.Longitude))
        {
          sni.Distance = String.Format(AppResourceTexts.lblDistance + " ~{0:F1}km", gpsTools.Distance2Postition(gpsLocation.lat, gpsLocation.lng, gs.Latitude, gs.Longitude));
        }
      }
    }

    /// <summary>
    /// Each condition passes at its default value. With a position, a coupon without branches
    /// passes only while umkreis is -1. A coupon with branches passes when its first remaining
    /// branch lies within umkreis according to gpsTools.InRange. The redeemable check compares
    /// colours through hex so it matches the colour assigned in loadListData. Sorting puts active
    /// coupons first, then favourites, redeemable ones, branch favourites, newest gueltigAb, then
    /// name.
    /// </summary>
    private IEnumerable<jsonBonusCouponlist> FilteredList(List<jsonBonusCouponlist> bonusList)
    {
      return bonusList.Where(w =>
        ((selGnrs == null) || selGnrs.Any(a => a == w.onrGnrAsInt)) &&               //Nach Gemeinde filtern
        (!(onlyFavoriten) || (onlyFavoriten && w.IsFavorit)) &&                      //Favoriten filtern
        (!(onlyEinloesbar) || (onlyEinloesbar && w.BonusAreaColor == ColorConverters.FromHex(ThemeColor.Instance.ColorBonusWeltCouponEinloesbar.ToHex()))) && //Einlösbar
        ((selGsOnr == 0) || (w.GelbeseiteOnr == selGsOnr)) &&                        //Nach Kategorien filtern
        (gpsLocation == null || (gpsLocation != null && ((umkreis == -1 && (w.gslist == null || !w.gslist.Any()))
          || (w.gslist != null && w.gslist.Any() && gpsTools.InRange(gpsLocation.lat, gpsLocation.lng, w.gslist.FirstOrDefault().latitude, w.gslist.FirstOrDefault().longitude, umkreis)))))
      ).OrderByDescending(o => o.IsCouponAktiv).ThenByDescending(o => o.IsFavorit).ThenByDescending(t => t.Progress == 1).ThenByDescending(t => t.IsGelbeseiteFavorit).ThenByDescending(t => t.gueltigAb).ThenBy(t => t.bez);
    }

    /// <summary>
    /// Rebuilds Items from scratch from the filtered stored list; the map button is shown only when
    /// at least one shown coupon has a branch whose first entry has both coordinates set (not NaN).
    /// </summary>
    private void ReloadItems(int gnr)
    {
      Items.Clear();
      bool lastHasMapFlag = false;
      foreach (var sn in FilteredList(bonusCouponList))
      {
        var sni = new bonusCouponItem();
        sni.loadFromJson(gnr, true, sn);
        Items.Add(sni);
        if (lastHasMapFlag == false && sni.GelbeSeiteList != null && sni.GelbeSeiteList.Any() && !Double.IsNaN(sni.GelbeSeiteList.FirstOrDefault().Latitude) && !Double.IsNaN(sni.GelbeSeiteList.FirstOrDefault().Longitude))
        {
          lastHasMapFlag = true;
        }
      }

      OnShowMap(lastHasMapFlag);
      if (lastHasMapFlag)
      {
        OnBarButtons(MainPage.BarButtons.ButtonMap, true);
      }
      else
      {
        OnBarButtonsRemove(MainPage.BarButtons.ButtonMap);
      }
    }

    /// <summary>
    /// Builds one pin per shown item whose first branch has coordinates; clicking a pin opens that
    /// coupon in the generic view with the item as source data.
    /// </summary>
    public override mapViewData getOnMapClickData()
    {
      mapViewData md = new mapViewData();

      md.Pins = new List<mapViewDataPin>();
      foreach (bonusCouponItem sni in Items)
      {
        if (sni != null && sni.GelbeSeiteList != null && sni.GelbeSeiteList.Any() && !Double.IsNaN(sni.GelbeSeiteList.FirstOrDefault().Latitude) && !Double.IsNaN(sni.GelbeSeiteList.FirstOrDefault().Longitude))
        {
          md.Pins.Add(new mapViewDataPin() { Latitude = sni.GelbeSeiteList.FirstOrDefault().Latitude,
                                             Longitude = sni.GelbeSeiteList.FirstOrDefault().Longitude,
                                             PinTitle = sni.Title,
                                             PinFoto = sni.Foto,
                                             PinIcon = sni.MapIcon,
                                             PinIconDesc = sni.MapIconDesc,
                                             ClickInfo = sni.Text,
                                             ClickActionData = new LoadContentEventArgs() { TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.bonusWeltCoupon, SourceItemData = sni, Target = LoadContentEventArgs.SwitchTarget.GenericView } });
        }
      }

      return md;
    }
  }
}
