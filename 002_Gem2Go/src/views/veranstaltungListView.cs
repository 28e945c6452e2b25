/*
 * Loads the event list for a tile from the server, derives municipality, category and radius
 * filters from the returned items, and shows them next to a date filter in the action bar.
 * loadListData fetches the list and prepares the filter data on the calling thread, then builds
 * the controls on the main thread. Every filter handler stores its selection in a field or a
 * captured local and rebuilds Items through FilteredList, which combines all active selections.
 * getOnMapClickData turns the currently listed items that have coordinates into map pins.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using static gem2go.data.gpsTools;
using static gem2go.data.Gem2GoHttpConnection;

namespace Gem2Go.views
	{
	/// <summary>
	/// Event list page whose taps open veranstaltungDetail and whose map shows the same filtered
	/// Items.
	/// </summary>
	public class veranstaltungListView : MasterListView
		{
		/// <summary>
		/// Set only when a radius slider is created; while null, FilteredList applies no distance
		/// check.
		/// </summary>
		App.GpsLocation gpsLocation;

		private FilterCombo comboVaFilter;
		private FilterCombo comboVAKategorieFilter;
		private FilterUmkreisSlider filterUmkreisSlider;

		/// <summary>
		/// Selected category ids from the category combo; null means no category restriction, and
		/// the id 0 also matches events without any typids.
		/// </summary>
		private List<int> selFilterValObj;
		/// <summary>
		/// Selected municipality numbers; null means all. A non-null empty list matches no event in
		/// FilteredList.
		/// </summary>
		private List<int> selGnrs;
		/// <summary>
		/// Passed to InRange unchanged; it stays -1 until the slider reports a value.
		/// </summary>
		private int umkreis = -1;

		public veranstaltungListView() : base(true, false)
			{
			}

		protected override Gem2GoFunktion ItemTappedFunction()
			{
			return Gem2GoFunktion.veranstaltungDetail;
			}


		public override bool OnBackButtonPressed()
			{
			return base.OnBackButtonPressed();
			}

		protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
			{
			//Veranstaltungsliste abfragen
			List<jsonVeranstaltungListItem> veranstaltunglist = connection.getDataList<jsonVeranstaltungListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()), new KeyValuePair<string, string>("typ", data.TypoId.ToString())).Result;

			if(veranstaltunglist != null)
				{
				//Actionbarlayout setzen
				addActionBarItem(ActionType.ListAndMap, null, null, null);

				//Filter: Alle Gemeinden holen
				List<ListBoxHelper.ListBoxEntry> gmdFilter = null;
				int lastUsedGnr = 0;
				// The municipality filter is only offered for shell apps and only when the events
				// span more than one onrGnrAsInt or more than one vagnr value.
				if(App.IsShell(connection.Gnr) && veranstaltunglist != null && veranstaltunglist.Count > 0)
					{
					var filterList = veranstaltunglist.GroupBy(x => new { x.onrGnrAsInt });
					var filterListVaGnr = veranstaltunglist.GroupBy(x => new { x.vagnr });

					if(FavoritenView.gemeinden != null && ((filterList != null && filterList.Count() > 1) || (filterListVaGnr != null && filterListVaGnr.Count() > 1)))
						{
						// Keeps the known municipalities that occur as either key in the events,
						// sorted by name, so the combo lists only municipalities with events.
						List<gemeindeListItem> gList = FavoritenView.gemeinden.Where(w => (filterList != null && filterList.Any(a => a.Key.onrGnrAsInt.Equals(w.Gnr))) || (filterListVaGnr != null && filterListVaGnr.Any(a => a.Key.vagnr.Equals(w.Gnr)))).OrderBy(o => o.Name).ToList();
						if(gList != null && gList.Any())
							{
							//lastUsedGnr ermiiteln
							lastUsedGnr = (int)SqlDatabase.getSetting(connection.Gnr, userSetting.SettingType.lastVAFilter, SqlDatabase.getSetting(connection.Gnr, userSetting.SettingType.lastUsedGnr, -1));
							gmdFilter = new List<ListBoxHelper.ListBoxEntry>();
							foreach(gemeindeListItem gemeinde in gList)
								{
								if((filterList != null && filterList.Any(a => a.Key.onrGnrAsInt.Equals(gemeinde.Gnr))) || (filterListVaGnr != null && filterListVaGnr.Any(a => a.Key.vagnr.Equals(gemeinde.Gnr))))
									gmdFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = gemeinde.Gnr, Text = gemeinde.Name });
								}
							}
						}
					}

				//Filter: Alle Veranstaltungskategorien holen
				List<ListBoxHelper.ListBoxEntry> katFilter = null;
				if(veranstaltunglist != null && veranstaltunglist.Count > 0)
					{
					// Flattens all typids, groups them by the pair of id and label, and sorts by
					// label. The same id with two different labels therefore yields two entries.
					var filterTypList =
						veranstaltunglist.Where(a => a.typids != null).
							SelectMany(s => s.typids).
							GroupBy(x => new { onrAsInt = x.typid, x.bez }).
							OrderBy(o => o.Key.bez).ToList();
					if(filterTypList != null && filterTypList.Count() > 0)
						{
						katFilter = new List<ListBoxHelper.ListBoxEntry>();
						foreach(var kategorie in filterTypList)
							{
							katFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = kategorie.Key.onrAsInt, Text = kategorie.Key.bez });
							}
						}

					//Nur wenn ein Eintrag GPS Daten hat wird auch die Umkreissuche angezeigt
					if(App.KioskGnr == 0)
						{
						// The radius slider needs at least one event with a latitude, granted
						// location permission and an actual position. Kiosk mode never gets it.
						if(veranstaltunglist.Any(a => !Double.IsNaN(a.latitude)) && App.CheckPermission(new App.AppPermission[] { App.AppPermission.Location }, false, null))
							{
							gpsLocation = App.GetGpsLocation(false);

							if(gpsLocation != null)
								filterUmkreisSlider = new FilterUmkreisSlider(AppResourceTexts.lblUmkreissuche);
							}
						}
					}

				//UI async laden
				Device.BeginInvokeOnMainThread(() =>
					{
						//Terminfilter erstellen
						List<TerminFilter.FilterButton> terminButtons = new List<TerminFilter.FilterButton>();
						// Button values drive FilteredList: 0 is today, 1 is today plus two days,
						// 2 is the weekend, int.MinValue is from a picked date, and -1 is all.
						terminButtons.Add(new TerminFilter.FilterButton(AppResourceTexts.lblHeute, 0, true));
						terminButtons.Add(new TerminFilter.FilterButton(AppResourceTexts.lbl2Tage, 1, true));
						terminButtons.Add(new TerminFilter.FilterButton(AppResourceTexts.lblWochenende, 2, true));

						// On iOS the label is padded with four spaces on each side.
						terminButtons.Add(new TerminFilter.FilterButton((Device.RuntimePlatform == Device.iOS ? "    " : "") + AppResourceTexts.lblAb + " " + AppResourceTexts.lblDatum + (Device.RuntimePlatform == Device.iOS ? "    " : ""), int.MinValue, true, int.MinValue, true));

						terminButtons.Add(new TerminFilter.FilterButton(AppResourceTexts.lblAlleFilter, -1, true));
						// The last button is "all" (-1), so the list starts without a date
						// restriction.
						int terminfilterValue = (int)terminButtons.LastOrDefault().Value;
						// terminfilterValue and fromDate are captured by every handler below, so a
						// combo or slider change reuses the date filter that was last chosen.
						DateTime fromDate = DateTime.MinValue;

						TerminFilter ufg = new TerminFilter();
						ufg.FilterChanged += (s, e) =>
							{
								terminfilterValue = (int)((TerminFilter.FilterButton)e.SelectedItem).Value;
								// Only the date-picker button (int.MinValue) carries a start date;
								// every other button resets fromDate.
								if(terminfilterValue == int.MinValue)
									fromDate = ((TerminFilter.FilterButton)e.SelectedItem).selectedDate;
								else
									fromDate = DateTime.MinValue;

								// Items is rebuilt from the full server list each time, so filters
								// combine instead of narrowing the previous result.
								Items.Clear();
								bool containsGps = false;
								foreach(jsonVeranstaltungListItem dt in FilteredList(veranstaltunglist, terminfilterValue, fromDate))
									{
									veranstaltungItem vai = new veranstaltungItem();
									vai.loadFromJson(connection.Gnr, true, dt);
									SetGemeindename(gmdFilter, vai, null);
									Items.Add(vai);
									if(!Double.IsNaN(vai.Latitude) && !Double.IsNaN(vai.Longitude))
										containsGps = true;
									}

								// The map button is shown only while at least one listed event has
								// both coordinates.
								OnShowMap(containsGps);
								if(containsGps)
									OnBarButtons(MainPage.BarButtons.ButtonMap, true);
								else
									OnBarButtonsRemove(MainPage.BarButtons.ButtonMap);
							};
						View terminfilter;
						ufg.GetTerminFilterNew(terminButtons, out terminfilter, null, false, true);

						List<View> actionBarControls = new List<View>();
						if(gmdFilter != null)
							{
							comboVaFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false, true, AppResourceTexts.lblKeineAuswahl, null, true);
							comboVaFilter.ComboBoxSource = gmdFilter;
							actionBarControls.Add(comboVaFilter);
							}

						//Kategoriefilter setzen
						if(katFilter != null)
							{
							comboVAKategorieFilter = new FilterCombo(AppResourceTexts.lblKategorie, false, true, AppResourceTexts.lblKeineAuswahl, null, true);
							comboVAKategorieFilter.ComboBoxSource = katFilter;
							actionBarControls.Add(comboVAKategorieFilter);
							}

						//Umkreisfilter setzen
						if(filterUmkreisSlider != null)
							{
							actionBarControls.Add(filterUmkreisSlider);
							}

						// Extra filter controls share one filter panel with the date filter, which
						// is inserted first. Without extra filters the panel holds only the date
						// filter.
						if(actionBarControls.Any())
							{
							actionBarControls.Insert(0, terminfilter);
							addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, actionBarControls);
							addActionsGrid();

							if(comboVaFilter != null)
								{
								comboVaFilter.SelectionChanged += (s, e) =>
									{
										selGnrs = comboVaFilter.SelectedItems;
										// Persists the first selected municipality, or 0 when
										// nothing is selected. A stored 0 is neither above 0 nor
										// -1, so the next load neither preselects nor looks up the
										// nearest municipality.
										SqlDatabase.setSetting<int>(connection.Gnr, userSetting.SettingType.lastVAFilter, selGnrs != null ? selGnrs.FirstOrDefault() : 0);
										Items.Clear();
										bool containsGps = false;
										foreach(jsonVeranstaltungListItem dt in FilteredList(veranstaltunglist, terminfilterValue, fromDate))
											{
											veranstaltungItem vai = new veranstaltungItem();
											vai.loadFromJson(connection.Gnr, true, dt);
											SetGemeindename(gmdFilter, vai, null);
											Items.Add(vai);
											if(!Double.IsNaN(vai.Latitude) && !Double.IsNaN(vai.Longitude))
												containsGps = true;
											}

										OnShowMap(containsGps);
										if(containsGps)
											OnBarButtons(MainPage.BarButtons.ButtonMap, true);
										else
											OnBarButtonsRemove(MainPage.BarButtons.ButtonMap);
									};


								//Gemeinde im Filter anhand des Setzens der Briefmarke setzen, ansonsten Gemiende aus vorherigem Filter bzw. alle
								ListBoxHelper.ListBoxEntry selGmd = null;
								// A stored municipality is preselected only if it still appears in
								// the current filter entries.
								if(lastUsedGnr > 0)
									{
									if(gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
										selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
									}
								if(selGmd != null)
									comboVaFilter.SelectedIndices = new List<int>() { comboVaFilter.ComboBoxSource.IndexOf(selGmd) };
								else
									comboVaFilter.OnSelectionChange(this, null);
								// Only when no setting exists (-1) is the municipality nearest to
								// the device looked up. The callback maps "not found" (-1) to 0
								// and selects the found entry if it is present.
								if(lastUsedGnr == -1)
									GetNearestGemeindeForFilter(gmdFilter.Select(s => (int)s.Value), delegate(object sender, int foundGnr)
									{
										lastUsedGnr = foundGnr != -1 ? foundGnr : 0;
										if(lastUsedGnr > 0)
											{
											if(gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
												selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
											}
										if(selGmd != null)
											comboVaFilter.SelectedIndices = new List<int>() { comboVaFilter.ComboBoxSource.IndexOf(selGmd) };
									}, true);
								}

							if(comboVAKategorieFilter != null)
								{
								comboVAKategorieFilter.SelectionChanged += (s, e) =>
									{
										selFilterValObj = comboVAKategorieFilter.SelectedItems;
										Items.Clear();
										bool containsGps = false;
										foreach(jsonVeranstaltungListItem dt in FilteredList(veranstaltunglist, terminfilterValue, fromDate))
											{
											veranstaltungItem vai = new veranstaltungItem();
											vai.loadFromJson(connection.Gnr, true, dt);
											SetGemeindename(gmdFilter, vai, null);
											Items.Add(vai);
											if(!Double.IsNaN(vai.Latitude) && !Double.IsNaN(vai.Longitude))
												containsGps = true;
											}

										OnShowMap(containsGps);
										if(containsGps)
											OnBarButtons(MainPage.BarButtons.ButtonMap, true);
										else
											OnBarButtonsRemove(MainPage.BarButtons.ButtonMap);
									};
								// Restores an earlier category selection as indices into katFilter
								// and drops ids that no longer exist. On first load
								// selFilterValObj is null, so null is assigned.
								comboVAKategorieFilter.SelectedIndices = selFilterValObj?.Select(id => katFilter.FindIndex(k => (int)k.Value == id)).Where(i => i >= 0).ToList();
								}

							if(filterUmkreisSlider != null)
								{
								filterUmkreisSlider.SelectionChanged += (s, e) =>
									{
										// The new radius takes effect through the gpsLocation
										// check in FilteredList.
										umkreis = e.Value;
										Items.Clear();
										bool containsGps = false;
										foreach(jsonVeranstaltungListItem dt in FilteredList(veranstaltunglist, terminfilterValue, fromDate))
											{
											veranstaltungItem vai = new veranstaltungItem();
											vai.loadFromJson(connection.Gnr, true, dt);
											SetGemeindename(gmdFilter, vai, null);
											Items.Add(vai);
											if(!Double.IsNaN(vai.Latitude) && !Double.IsNaN(vai.Longitude))
												containsGps = true;
											}

										OnShowMap(containsGps);
										if(containsGps)
											OnBarButtons(MainPage.BarButtons.ButtonMap, true);
										else
											OnBarButtonsRemove(MainPage.BarButtons.ButtonMap);
									};
								}
							}
						else
							{
							addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, new List<View>() { terminfilter });
							addActionsGrid();
							}

						// Selects the "all" button (-1), the value that terminfilterValue still
						// holds at this point.
						ufg.SelectedValue = terminfilterValue;
					});
				}
			}

		IEnumerable<jsonVeranstaltungListItem> FilteredList(List<jsonVeranstaltungListItem> veranstaltunglist, int terminfilterValue, DateTime fromDate)
			{
			// All date checks compare calendar dates against the current day, so the time of day
			// only matters for the Friday evening rule.
			DateTime dtNow = DateTime.Now;
			return veranstaltunglist.Where(w =>
				(selGnrs == null || ((selGnrs.Any(a => a == w.onrGnrAsInt)) || (selGnrs.Any(a => a == w.vagnr))))
				&& (selFilterValObj == null || (((selFilterValObj.Any(a => a == 0)) && (w.typids == null || !w.typids.Any())) || (w.typids != null && w.typids.Any(a => selFilterValObj.Any(x => x == a.typid)))))
				&& (gpsLocation == null || (gpsLocation != null && InRange(gpsLocation.lat, gpsLocation.lng, w.latitude, w.longitude, umkreis)))
				&& (terminfilterValue == -1 || (w.dtBeginnDate != DateTime.MinValue && (w.dtBeginnDate.Date - dtNow.Date).Days >= 0)
				&& ((terminfilterValue == int.MinValue && w.dtBeginnDate.Date >= fromDate.Date)
				|| (terminfilterValue == 0 && ((w.dtBeginnDate.Date - dtNow.Date).Days == terminfilterValue))
				|| (terminfilterValue == 1 && ((w.dtBeginnDate.Date - dtNow.Date).Days <= 2))
				|| (terminfilterValue == 2 && ((w.dtBeginnDate.Date - dtNow.Date).Days <= (7 - (dtNow.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)dtNow.DayOfWeek)))
					&& ((w.dtBeginnDate.DayOfWeek == DayOfWeek.Friday && w.dtBeginnDate.Hour >= 18) || (w.dtBeginnDate.DayOfWeek == DayOfWeek.Saturday) || (w.dtBeginnDate.DayOfWeek == DayOfWeek.Sunday))))));
			}

		public override mapViewData getOnMapClickData()
			{
			// Builds pins from the currently filtered Items, not from the full server list.
			mapViewData mapData = new mapViewData();
			mapData.Pins = new List<mapViewDataPin>();

			foreach(veranstaltungItem va in Items)
				{
				// Items missing either coordinate get no pin.
				if(va != null && !Double.IsNaN(va.Latitude) && !Double.IsNaN(va.Longitude))
					mapData.Pins.Add(new mapViewDataPin()
						{
						Latitude = va.Latitude,
						Longitude = va.Longitude,
						PinTitle = va.Title,
						PinFoto = va.Foto,
						PinIcon = va.mapIcon,
						PinIconDesc = va.mapIconDesc,
						ClickInfo = va.Text,

						ClickActionData = new LoadContentEventArgs()
							{
							TargetFunktion = Gem2GoFunktion.veranstaltungDetail,
							SourceItemData = va,
							Target = LoadContentEventArgs.SwitchTarget.GenericView,
							}
						});
				}

			return mapData;
			}
		}
	}
