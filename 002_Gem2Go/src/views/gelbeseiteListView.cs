/*
 * Shows a server-loaded list of directory entries for one tile, with optional municipality, sector
 * and radius filters, and opens the matching detail view when an entry is tapped. loadListData
 * fetches the raw JSON list and derives the filter options from it. On the main thread it builds
 * the filter controls and wires each control's change handler to rebuild Items through
 * FilteredList. The current selections live in fields (selGnrs, selFilterValBranchen, umkreis,
 * gpsLocation) that FilteredList reads, so a handler must store its new value before it rebuilds.
 * getOnMapClickData turns the current Items into map pins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Gem2Go.Contracts;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;

namespace Gem2Go.views
{
	public class gelbeseiteListView : MasterListView
	{
		/// <summary>
		/// Set only outside kiosk mode and with location permission. While null, no distances are
		/// shown and FilteredList applies no radius check.
		/// </summary>
		App.GpsLocation gpsLocation;
		FilterCombo comboGsFilter;
		/// <summary>
		/// Selected municipality numbers from comboGsFilter. Null means FilteredList keeps entries
		/// from every municipality.
		/// </summary>
		List<int> selGnrs;

		FilterUmkreisSlider filterUmkreisSlider;
		/// <summary>
		/// Radius handed to gpsTools.InRange. It stays -1 until the slider reports its first value.
		/// </summary>
		int umkreis = -1;

		FilterCombo comboGSBranchenFilter;
		/// <summary>
		/// Selected sector ids. Null keeps all entries, and a selected 0 also admits entries that
		/// have no sector at all.
		/// </summary>
		List<int> selFilterValBranchen;


		/// <summary>
		/// Only ever set to true here, when at least one loaded entry has isverein set.
		/// </summary>
		public bool hasVerein = false;


		public gelbeseiteListView() :
		  base (true, false)
		{

		}


		protected override bool ListHasSubtitle()
		{
			return false;
		}

		/// <summary>
		/// Default detail function. DoSwitchContent starts from it and replaces it depending on the
		/// tapped item's flags.
		/// </summary>
		protected override gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
		{
			return gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.nsc_gelbe_seiten_detail;
		}

		public override bool OnBackButtonPressed()
		{
			return base.OnBackButtonPressed(); ;
		}

		/// <summary>
		/// The checks run in a fixed priority: bonus, then municipal business, then a nonzero
		/// sector id, then a numeric type. For example, an item that is not bonus or municipal,
		/// with BranchenId 0 and TypId "3", opens bethel_detailinfo, while TypId "2" keeps the
		/// default.
		/// </summary>
		protected override void DoSwitchContent(object sender, EventArgs e)
		{
			gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion withFunction = ItemTappedFunction();
			if (((ItemTappedEventArgs)e).Item is gelbeseiteItem)
			{
				if (((gelbeseiteItem)((ItemTappedEventArgs)e).Item).IsBonus)
				{
					withFunction = Gem2GoHttpConnection.Gem2GoFunktion.bonusshop_rabatt_detail;
				}
				else if (((gelbeseiteItem)((ItemTappedEventArgs)e).Item).IsGmdbetrieb)
				{
					withFunction = Gem2GoHttpConnection.Gem2GoFunktion.gemetz_details;
				}
				else if (((gelbeseiteItem)((ItemTappedEventArgs)e).Item).BranchenId != int.MinValue && ((gelbeseiteItem)((ItemTappedEventArgs)e).Item).BranchenId != 0)
				{
					withFunction = Gem2GoHttpConnection.Gem2GoFunktion.branchen_detail;   //Branchendetails
				}
				else if (((gelbeseiteItem)((ItemTappedEventArgs)e).Item).TypId != "" &&
						 int.TryParse(((gelbeseiteItem)((ItemTappedEventArgs)e).Item).TypId, out int typ) &&
						 typ > 2)
				{
					withFunction = Gem2GoHttpConnection.Gem2GoFunktion.bethel_detailinfo;   //Bethel
				}
			}
			if (e is ItemTappedEventArgs)
			{
				// The tile id comes from _loaderData, and the tapped item itself is passed on as
				// the source data.
				OnSwitchContent(sender, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = withFunction, KachelId = _loaderData.KachelId, SourceItemData = (itemBase)((ItemTappedEventArgs)e).Item });
			}
		}

		protected override void loadListData(gem2go.data.Gem2GoHttpConnection connection, ListLoadingData data)
		{
			// The typ parameter takes TypoId if positive, else TypId if positive, else
			// GelbeSeiteTypId. Only in that last case is detailonr added, when the sector id is
			// neither 0 nor int.MinValue.
			List<KeyValuePair<string, string>> paras = new List<KeyValuePair<string, string>>();
			paras.Add(new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()));
			paras.Add(new KeyValuePair<string, string>("kachelid", data.KachelId.ToString()));

			//Filterfelder für Mitgliedersuche bzw. Gemeindefiliale setzen
			if (data.TypoId > 0)
			{
				paras.Add(new KeyValuePair<string, string>("typ", data.TypoId.ToString())); //Typo-Gruppe
			}
			else if (data.TypId > 0)
			{
				paras.Add(new KeyValuePair<string, string>("typ", data.TypId.ToString())); //Typ Id
			}
			else
			{
				paras.Add(new KeyValuePair<string, string>("typ", data.GelbeSeiteTypId.ToString())); //Typ-int

				if (data.GelbeSeiteBranchenId != int.MinValue && data.GelbeSeiteBranchenId != 0)
				{
					//Detail-id braucht man für die onr der Branche, um die Details der Gemeindefiliale zu laden 
					paras.Add(new KeyValuePair<string, string>("detailonr", data.GelbeSeiteBranchenId.ToString()));
				}
			}



			// Reads the GPS position before the list is built, so that distances and the radius
			// slider can depend on it.
			if (App.KioskGnr == 0 && App.CheckPermission(new App.AppPermission[] { App.AppPermission.Location }))
				gpsLocation = App.GetGpsLocation(false);

			// .Result blocks this call until the server list arrives. If the list is null, nothing
			// further is added to the view.
			List<jsonGelbeSeiteListItem> gelbeseitelist = connection.getDataList<jsonGelbeSeiteListItem>(data.Funktion.ToString(), paras.ToArray()).Result;

			if (gelbeseitelist != null)
			{
				if (gelbeseitelist.Any(a => a.isverein))
				{
					hasVerein = true;
				}


				addActionBarItem(ActionType.ListAndMap);

				List<ListBoxHelper.ListBoxEntry> gmdFilter = null;
				int lastUsedGnr = 0;
				// The municipality filter is only considered when App.IsShell holds for this
				// connection's number and the list is not empty.
				if (App.IsShell(connection.Gnr) && gelbeseitelist != null && gelbeseitelist.Count > 0)
				{
					// Grouping by onrGnrAsInt yields one group per municipality. The filter is
					// only built when more than one distinct municipality occurs.
					var filterList = gelbeseitelist.GroupBy(x => new { x.onrGnrAsInt }); //Groupby ist besser: sonst gibt's häufig doppelte Gemeinden im Filter
					if (FavoritenView.gemeinden != null && filterList != null && filterList.Count() > 1)
					{
						// Only known municipalities that appear in the list are kept, sorted by
						// name, and that order becomes the combo order.
						List<gemeindeListItem> gmdList = FavoritenView.gemeinden.Where(w => filterList != null && filterList.Any(a => a.Key.onrGnrAsInt.Equals(w.Gnr))).OrderBy(o => o.Name).ToList();
						if (gmdList != null && gmdList.Any())
						{
							// The preselection comes from the stored lastUsedGnr setting, falling
							// back to the gem2go_gnr setting and then to -1.
							lastUsedGnr = SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.lastUsedGnr, SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.gem2go_gnr, -1));

							gmdFilter = new List<ListBoxHelper.ListBoxEntry>();
							foreach (var gemeinde in gmdList)
							{
								if (filterList.Any(a => a.Key.onrGnrAsInt.Equals(gemeinde.Gnr)))
								{
									gmdFilter.Add(new ListBoxHelper.ListBoxEntry { Value = gemeinde.Gnr, Text = gemeinde.Name });
								}
							}
						}
					}
				}

				List<ListBoxHelper.ListBoxEntry> katFilter = null;
				if (gelbeseitelist != null && gelbeseitelist.Count > 0)
				{
					// Flattens every entry's sector list and groups it by id and name, so each
					// sector appears once, sorted by name.
					var katlist = gelbeseitelist.Where(a => a.branchenfilter != null).SelectMany(s => s.branchenfilter).GroupBy(x => new { x.id, x.bez }).OrderBy(o => o.Key.bez).ToList();
					if (katlist != null && katlist.Count() > 0)
					{
						katFilter = new List<ListBoxHelper.ListBoxEntry>();
						foreach (var bran in katlist)
						{
							katFilter.Add(new ListBoxHelper.ListBoxEntry { Value = bran.Key.id, Text = bran.Key.bez });
						}
					}

					// The radius slider is offered only with a position and at least one entry
					// whose latitude is not NaN.
					if (gpsLocation != null && gelbeseitelist.Any(a => !double.IsNaN(a.latitude)))
					{
						filterUmkreisSlider = new FilterUmkreisSlider(AppResourceTexts.lblUmkreissuche);
					}
				}

				// All filter controls and Items changes are made on the main thread. The lists
				// computed above are captured by the closures.
				Device.BeginInvokeOnMainThread(() =>
				{
					List<View> filterViewSource = new List<View>();
					if (gmdFilter != null)
					{
						comboGsFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false, true, AppResourceTexts.lblKeineAuswahl, null, true);
						comboGsFilter.ComboBoxSource = gmdFilter;
						filterViewSource.Add(comboGsFilter);
					}
					if (katFilter != null)
					{
						comboGSBranchenFilter = new FilterCombo(AppResourceTexts.lblBranche, false, true, AppResourceTexts.lblKeineAuswahl, null, true);
						comboGSBranchenFilter.ComboBoxSource = katFilter;
						filterViewSource.Add(comboGSBranchenFilter);
					}
					if (filterUmkreisSlider != null)
					{
						filterViewSource.Add(filterUmkreisSlider);
					}

					if (filterViewSource.Any())
					{
						// The filter action gets every created control. The info sign is added
						// only when some entry is a club.
						addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, filterViewSource);
						if (gelbeseitelist.Any(a => a.isverein))
						{
							addActionBarItem(ActionType.InfoSign, new List<string> { AppResourceTexts.lblVereinsLogoInfo, "vmSign.png", null });
						}
						addActionsGrid(false);

						if (comboGsFilter != null)
						{
							// Stores the selection, persists the first selected number (or 0 when
							// none), then rebuilds Items with all three filters applied.
							comboGsFilter.SelectionChanged += delegate (object s, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs args)
							{
								selGnrs = comboGsFilter.SelectedItems;
								SqlDatabase.setSetting<int>(connection.Gnr, userSetting.SettingType.lastUsedGnr, selGnrs != null ? selGnrs.FirstOrDefault() : 0);

								Items.Clear();
								bool hasLatLong = false;
								foreach (jsonGelbeSeiteListItem json in FilteredList(gelbeseitelist))
								{
									gelbeseiteItem newItem = new gelbeseiteItem();
									((itemBase)newItem).loadFromJson(connection.Gnr, true, json);
									if (gpsLocation != null && !double.IsNaN(newItem.Latitude) && !double.IsNaN(newItem.Longitude))
									{
										// The distance is appended after the label with one
										// decimal. For example, 3.456 km becomes "~3.5km".
										newItem.Distance = string.Format(AppResourceTexts.lblDistance + " ~{0:F1}km", gpsTools.Distance2Postition(gpsLocation.lat, gpsLocation.lng, newItem.Latitude, newItem.Longitude));
									}

									// Receives gmdFilter, which may be null when no municipality
									// filter was built.
									SetGemeindename(gmdFilter, newItem);
									Items.Add(newItem);

									if (!double.IsNaN(newItem.Latitude) && !double.IsNaN(newItem.Longitude))
									{
										hasLatLong = true;
									}
								}

								OnShowMap(hasLatLong);

								//Leere Listen dürfen keine Map Button habe
								if (hasLatLong)
								{
									OnBarButtons(MainPage.BarButtons.ButtonMap, true); //Default in Desktop und Wide! ansonsten Liste anzeigen
								}
								else
								{
									OnBarButtonsRemove(MainPage.BarButtons.ButtonMap);
								}
							};

							// Preselects the remembered municipality if it is in the combo.
							// Setting SelectedIndices is what triggers the handler above.
							var selGmd = gmdFilter.Any(a => (int)a.Value == lastUsedGnr) ? gmdFilter.Where(x => (int)x.Value == lastUsedGnr).FirstOrDefault() : null;
							if (selGmd != null)
							{
								comboGsFilter.SelectedIndices = new List<int> { comboGsFilter.ComboBoxSource.IndexOf(selGmd) };
							}
							else
							{
								// Without a preselection, the handler is fired directly so the
								// list is still filled.
								comboGsFilter.OnSelectionChange(this, null);  //Die Filterfuntion wieder anstossen um den Add Button Zu Positionieren
							}

							// -1 means neither setting was stored. The nearest listed municipality
							// is then looked up, and the callback selects it if found.
							if (lastUsedGnr == -1)
							{
								GetNearestGemeindeForFilter(gmdFilter.Select(s => (int)s.Value), delegate (object sender, int foundGnr)
								{
									// A result of -1 becomes 0, which matches no combo entry, so
									// no selection is made.
									lastUsedGnr = foundGnr != -1 ? foundGnr : 0;
									if (lastUsedGnr > 0 && gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
										selGmd = gmdFilter.Where(x => (int)x.Value == lastUsedGnr).FirstOrDefault();

									if (selGmd != null)
									{
										comboGsFilter.SelectedIndices = new List<int> { comboGsFilter.ComboBoxSource.IndexOf(selGmd) };
									}
								}, true);
							}
						}

						if (comboGSBranchenFilter != null)
						{
							comboGSBranchenFilter.SelectionChanged += delegate (object s, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs args)
							{
								selFilterValBranchen = comboGSBranchenFilter.SelectedItems;

								Items.Clear();
								bool hasLatLong = false;
								foreach (jsonGelbeSeiteListItem json in FilteredList(gelbeseitelist))
								{
									gelbeseiteItem newItem = new gelbeseiteItem();
									((itemBase)newItem).loadFromJson(connection.Gnr, true, json);
									if (gpsLocation != null && !double.IsNaN(newItem.Latitude) && !double.IsNaN(newItem.Longitude))
									{
										newItem.Distance = string.Format(AppResourceTexts.lblDistance + " ~{0:F1}km", gpsTools.Distance2Postition(gpsLocation.lat, gpsLocation.lng, newItem.Latitude, newItem.Longitude));
									}

									SetGemeindename(gmdFilter, newItem);
									Items.Add(newItem);

									if (!double.IsNaN(newItem.Latitude) && !double.IsNaN(newItem.Longitude))
									{
										hasLatLong = true;
									}
								}

								OnShowMap(hasLatLong);

								//Leere Listen dürfen keine Map Button habe
								if (hasLatLong)
								{
									OnBarButtons(MainPage.BarButtons.ButtonMap, true); //Default in Desktop und Wide! ansonsten Liste anzeigen
								}
								else
								{
									OnBarButtonsRemove(MainPage.BarButtons.ButtonMap);
								}
							};

							// Applies any sector selection still held in the field.
							comboGSBranchenFilter.SelectedIndices = selFilterValBranchen;

							// When no sector selection exists and there is no other filter control
							// whose handler would fill the list, Items is filled here directly.
							if (selFilterValBranchen == null && comboGsFilter == null && filterUmkreisSlider == null)
							{
								Items.Clear();
								bool hasLatLong = false;
								foreach (jsonGelbeSeiteListItem json in FilteredList(gelbeseitelist))
								{
									gelbeseiteItem newItem = new gelbeseiteItem();
									((itemBase)newItem).loadFromJson(connection.Gnr, true, json);
									if (gpsLocation != null && !double.IsNaN(newItem.Latitude) && !double.IsNaN(newItem.Longitude))
									{
										newItem.Distance = string.Format(AppResourceTexts.lblDistance + " ~{0:F1}km", gpsTools.Distance2Postition(gpsLocation.lat, gpsLocation.lng, newItem.Latitude, newItem.Longitude));
									}

									SetGemeindename(gmdFilter, newItem);
									Items.Add(newItem);

									if (!double.IsNaN(newItem.Latitude) && !double.IsNaN(newItem.Longitude))
										hasLatLong = true;
								}


								OnShowMap(hasLatLong);

								//Leere Listen dürfen keine Map Button habe
								if (hasLatLong)
								{
									OnBarButtons(MainPage.BarButtons.ButtonMap, true); //Default in Desktop und Wide! ansonsten Liste anzeigen
								}
								else
								{
									OnBarButtonsRemove(MainPage.BarButtons.ButtonMap);
								}
							}
						}

						if (filterUmkreisSlider != null)
						{
							// Stores the slider value as the radius and rebuilds the list with all
							// current filters.
							filterUmkreisSlider.SelectionChanged += delegate (object sender, TorreviaDragThumbEventArgs e)
							{
								umkreis = e.Value;
								Items.Clear();
								bool hasLatLong = false;
								foreach (jsonGelbeSeiteListItem json in FilteredList(gelbeseitelist))
								{
									gelbeseiteItem newItem = new gelbeseiteItem();
									((itemBase)newItem).loadFromJson(connection.Gnr, true, json);
									if (gpsLocation != null && !double.IsNaN(newItem.Latitude) && !double.IsNaN(newItem.Longitude))
									{
										newItem.Distance = string.Format(AppResourceTexts.lblDistance + " ~{0:F1}km", gpsTools.Distance2Postition(gpsLocation.lat, gpsLocation.lng, newItem.Latitude, newItem.Longitude));
									}

									SetGemeindename(gmdFilter, newItem);
									Items.Add(newItem);

									if (!double.IsNaN(newItem.Latitude) && !double.IsNaN(newItem.Longitude))
									{
										hasLatLong = true;
									}
								}

								OnShowMap(hasLatLong);

								//Leere Listen dürfen keine Map Button habe
								if (hasLatLong)
								{
									OnBarButtons(MainPage.BarButtons.ButtonMap, true); //Default in Desktop und Wide! ansonsten Liste anzeigen
								}
								else
								{
									OnBarButtonsRemove(MainPage.BarButtons.ButtonMap);
								}
							};
						}
					}
					else
					{

						// No filter controls exist, so every loaded entry is shown unfiltered. The
						// map button is not added or removed on this path.
						if (gelbeseitelist.Any(a => a.isverein))
						{
							addActionBarItem(ActionType.InfoSign, new List<string> { AppResourceTexts.lblVereinsLogoInfo, "vmSign.png", null });
						}
						addActionsGrid(false);

						bool hasLatLong = false;
						foreach (jsonGelbeSeiteListItem json in gelbeseitelist)
						{
							gelbeseiteItem newItem = new gelbeseiteItem();
							((itemBase)newItem).loadFromJson(connection.Gnr, true, json);
							if (gpsLocation != null && !double.IsNaN(newItem.Latitude) && !double.IsNaN(newItem.Longitude))
							{
								newItem.Distance = string.Format(AppResourceTexts.lblDistance + " ~{0:F1}km", gpsTools.Distance2Postition(gpsLocation.lat, gpsLocation.lng, newItem.Latitude, newItem.Longitude));
							}

							SetGemeindename(gmdFilter, newItem);
							Items.Add(newItem);

							if (!double.IsNaN(newItem.Latitude) && !double.IsNaN(newItem.Longitude))
							{
								hasLatLong = true;
							}
						}
						OnShowMap(hasLatLong);
					}

				});
			}
		}


		/// <summary>
		/// Builds one pin per displayed item that has both coordinates. A bonus item's pin opens
		/// the bonus detail, and every other pin opens the default detail function.
		/// </summary>
		public override mapViewData getOnMapClickData()
		{
			mapViewData mapData = new mapViewData();
			mapData.Pins = new List<mapViewDataPin>();

			foreach (gelbeseiteItem loadItem in Items)
			{
				if (!double.IsNaN(loadItem.Latitude) && !double.IsNaN(loadItem.Longitude))
				{
					mapData.Pins.Add(new mapViewDataPin
					{
						Latitude = loadItem.Latitude,
						Longitude = loadItem.Longitude,
						PinTitle = ((itemBase)loadItem).Title,
						PinFoto = loadItem.Foto,
						PinIcon = loadItem.MapIcon,
						PinIconDesc = loadItem.MapIconDesc,
						ClickInfo = loadItem.Text,
						ClickActionData = new LoadContentEventArgs
						{
							TargetFunktion = loadItem.IsBonus ? Gem2GoHttpConnection.Gem2GoFunktion.bonusshop_rabatt_detail : Gem2GoHttpConnection.Gem2GoFunktion.nsc_gelbe_seiten_detail,
							SourceItemData = loadItem,
							Target = LoadContentEventArgs.SwitchTarget.GenericView
						}
					});
				}
			}

			return mapData;
		}

		/// <summary>
		/// All three conditions must hold. For example, with sectors [0, 5] selected, an entry
		/// without sectors passes, an entry with sector 5 passes, and an entry with only sector 7
		/// is dropped. The radius check applies only when a GPS position exists.
		/// </summary>
		IEnumerable<jsonGelbeSeiteListItem> FilteredList(List<jsonGelbeSeiteListItem> gsList)
		{
			return gsList.Where(w =>
				(selGnrs == null || selGnrs.Any(a => a == w.onrGnrAsInt))
				&&
				(
					selFilterValBranchen == null || (selFilterValBranchen.Any(a => a == 0) && (w.branchenfilter == null || !w.branchenfilter.Any())) || (w.branchenfilter != null && w.branchenfilter.Any(a => selFilterValBranchen.Any(x => x == a.id)))
				)
				&&
				(
				gpsLocation == null || (gpsLocation != null && gpsTools.InRange(gpsLocation.lat, gpsLocation.lng, w.latitude, w.longitude, umkreis))
				)
			);
		}
	}
}
