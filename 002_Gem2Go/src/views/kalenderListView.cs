/*
 * Loads the calendar entries for a tile and shows them as a flat list or as groups, and marks each
 * entry that has a stored push reminder. For every function except Muellkalender, loadListData
 * fetches the list synchronously and, in a shell with entries from more than one Gnr, builds a
 * municipality filter. It then fills Items or GroupItems on the main thread. For Muellkalender it
 * fetches the streets and links a street combo, a house-number combo and the rebindKalender
 * closure, which reloads the dates in the background for each house number. The last step of that
 * path selects a street, and that selection starts the chain. OnBackButtonPressed can offer to
 * save the selected street and house number as the push street.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.XForms.ComboBox;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Xamarin.Forms;
using static gem2go.data.Gem2GoHttpConnection;

namespace Gem2Go.views
{
/*  Abfuhrkalender, Flurreinigung, Lichtmessuntersuchungen, Winterdienst */
	public class kalenderListView : MasterListView
	{
		/// <summary>
		/// The street and house-number combos exist only on the Muellkalender path;
		/// OnBackButtonPressed checks them for null before reading them.
		/// </summary>
		private FilterCombo comboBoxStrassen;
		private FilterCombo comboBoxHnr;
		/// <summary>
		/// Only created when a municipality filter is built; its selected items hold Gnr values.
		/// </summary>
		private FilterCombo comboKalFilter;
		/// <summary>
		/// Set by loadListData; while it is null, OnBackButtonPressed skips the save prompt.
		/// </summary>
		private Gem2GoHttpConnection connection;
		/// <summary>
		/// The reminder settings view currently placed before the list, kept so it can be removed
		/// and replaced after each filter change or reload.
		/// </summary>
		AbsoluteLayout alReminder;
		private busyIndicatorView busyView;
		/// <summary>
		/// Streets with their house numbers and each house number's muellkalendertypoonrs; filled
		/// on the Muellkalender path and read by the combo handlers and by rebindKalender.
		/// </summary>
		List<jsonMuellkalenderStrassen> strassenListe;
		StackLayout slDescription;
		TextLabel lblDescription;
		/// <summary>
		/// Starts true and is set false whenever entries are shown in groups; ListHasSubtitle
		/// returns it.
		/// </summary>
		private bool hasSubtitle = true;
		/// <summary>
		/// Keeps the provider action bar item to at most one per view instance.
		/// </summary>
		bool umweltProfisAdded;


		/// <summary>
		/// busyView may be null, but the Muellkalender reload calls setLoading on it.
		/// </summary>
		public kalenderListView(busyIndicatorView busyView = null)
			: base(true, false)
		{
			this.busyView = busyView;
		}

		protected override Gem2GoFunktion ItemTappedFunction() { return Gem2GoFunktion.KalInformationHistorie;}

		protected override bool ListHasSubtitle()
		{
			return hasSubtitle;
		}

		/// <summary>
		/// An open push picker is closed by the base handler first, and the save prompt is skipped.
		/// </summary>
		public override bool OnBackButtonPressed()
		{
			//Save new focused User Setting
			if (pushPicker != null && pushPicker.picker.IsOpen)
				return base.OnBackButtonPressed();
			// The prompt appears only once: InitShowFilter is cleared below, and both combos need
			// a selection.
			if (connection != null && InitShowFilter && slFilter != null && slFilter.IsVisible && comboBoxStrassen?.SelectedItem != null && comboBoxHnr?.SelectedItem != null)
			{
				InitShowFilter = false;
				// Both combos have a selection here, as checked above.
				var selStrOnr = (int)comboBoxStrassen.SelectedItem.Value;
				var selHnrOnr = (int)comboBoxHnr.SelectedItem.Value;
				var SavedItem = new pushStrassenSaveItem
				{
					Gnr = connection.Gnr,
					onr = $"{selStrOnr}",
					StrBezeichnung = comboBoxStrassen.SelectedItem.Text,
					HnrOnr = $"{selHnrOnr}",
					HnrBezeichnung = comboBoxHnr.SelectedItem.Text,
				};
				// The dialog is queued on the main thread, so base.OnBackButtonPressed runs before
				// the user answers; the save happens later in the callback.
				Device.BeginInvokeOnMainThread(() =>
				{
					// OnPlatform picks Yes/No for the first two platforms and Ok/Cancel for the
					// third; the check below compares the click with the matching affirmative
					// button.
					App.GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, string.Format(AppResourceTexts.lblStreetPushMuell, SavedItem.StrBezeichnung, SavedItem.HnrBezeichnung), DeviceExtensions.OnPlatform(App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Ok | App.MessageBoxButtons.Cancel), (sender, e) =>
					{
						if (e.ButtonClicked == DeviceExtensions.OnPlatform(App.MessageBoxButtons.Yes, App.MessageBoxButtons.Yes, App.MessageBoxButtons.Ok))
						{
							// Stores the street item first, then asks the host through
							// OnSwitchContent to add a PushTagAdd tag for the same street and
							// house number.
							SqlDatabase.gemeindeStrassenItemSet(SavedItem);
							OnSwitchContent(this, new MasterDetailView.ActionLoadEventArgs { TypeOfAction = MasterDetailView.ActionType.PushTagAdd,
								ActionValue = new pushTags { Bez = AppResourceTexts.lblPushStrasseAllgemein, StrassenName = SavedItem != null ? SavedItem.StrBezeichnung : "",
									Hausnummer = SavedItem.HnrBezeichnung, HnrId = $"{SavedItem.HnrOnr}", Gnr = connection.Gnr } });
								
						}
					}
					);
				});
				return base.OnBackButtonPressed();
			}
			return base.OnBackButtonPressed();
		}

		/// <summary>
		/// Both paths do the network fetch on the calling thread and do all UI changes inside
		/// Device.BeginInvokeOnMainThread.
		/// </summary>
		protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
		{
			this.connection = connection;
			// Snapshot of stored push tags for this Gnr. An entry counts as reminded when a tag
			// matches its Onr and OnrGnr and has ObjektAktionsDatum equal to DateTime.MinValue.
			var pushTagsCurrent = SqlDatabase.gemeindePushList(connection.Gnr);
			// First matching push tag found while filling the list. Closures capture it and pass
			// it to getReminderPushSettings, and they reset it before each rebuild.
			pushTags pt = null;

			if (data.Funktion != Gem2GoFunktion.Muellkalender)
			{
				// .Result blocks until the download ends. The typ parameter uses TypoId when it is
				// positive and falls back to KatId otherwise, so TypoId 5 sends "5" and TypoId 0
				// sends KatId.
				var kalenderlist = connection.getDataList<jsonKalenderListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()), new KeyValuePair<string, string>("kachelid", data.KachelId.ToString()), new KeyValuePair<string, string>("typ", data.TypoId > 0 ? data.TypoId.ToString() : data.KatId)).Result;
				if (kalenderlist != null)
				{
					//filter gemeinde
					List<ListBoxHelper.ListBoxEntry> gmdFilter = null;
					var lastUsedGnr = 0;

					// A municipality filter is only considered in a shell and only for a non-empty
					// list.
					if (App.IsShell(connection.Gnr) && kalenderlist != null && kalenderlist.Count > 0)
					{
						List<int> gnrs = null;
						// Gnrs are taken from the nested kalenderitems when any group has items,
						// and from the top-level entries otherwise.
						if (kalenderlist.Any(a => a.kalenderitems != null && a.kalenderitems.Any()))
						{
							gnrs = kalenderlist.Where(x => x.kalenderitems != null).SelectMany(x => x.kalenderitems.Select(s => s.onrGnrAsInt)).Distinct().ToList();
						}
						else
						{
							gnrs = kalenderlist.Select(s => s.onrGnrAsInt).Distinct().ToList();
						}

						// With a single distinct Gnr, or without known gemeinden, gmdFilter stays
						// null and no filter is shown.
						if (FavoritenView.gemeinden != null && gnrs != null && gnrs.Count() > 1)
						{
							// Only Gnrs that also appear in FavoritenView.gemeinden become filter
							// entries, ordered by Name.
							var orderedList = FavoritenView.gemeinden.Where(w => gnrs != null && gnrs.Any(a => a.Equals(w.Gnr))).OrderBy(o => o.Name).ToList();

							if (orderedList != null && orderedList.Any())
							{
								//Last used
								lastUsedGnr = SqlDatabase.getSetting(connection.Gnr, gem2go.data.sql.userSetting.SettingType.KalenderFilter, SqlDatabase.getSetting(connection.Gnr, gem2go.data.sql.userSetting.SettingType.LastTypoID, -1));

								gmdFilter = new List<ListBoxHelper.ListBoxEntry>();
								foreach (var gemeinde in orderedList)
								{
									if (gnrs.Any(a => a.Equals(gemeinde.Gnr)))
									{
										gmdFilter.Add(new ListBoxHelper.ListBoxEntry { Value = gemeinde.Gnr, Text = gemeinde.Name });
									}
								}
							}
						}
					}

					Device.BeginInvokeOnMainThread(() =>
					{
						// Holds the first non-empty typtext met while filling; it becomes the Info
						// action bar item.
						string kalenderTypText = null;

						//Build Filter
						if (gmdFilter != null)
						{
							bool kalenderTypFilterAdded = false;
							this.comboKalFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false, true, AppResourceTexts.lblKeineAuswahl) { ComboBoxSource = gmdFilter };

							// Only outside kiosk mode (KioskGnr 0) is the reminder picker added
							// next to the filter and the reminder settings view placed before the
							// list.
							if (App.KioskGnr == 0)
							{
								// The picker gets three entries, the middle one being the current
								// hour.
								PushPicker pickerReminder = new PushPicker(new System.Collections.ObjectModel.ObservableCollection<object> { new ListBoxHelper.ListBoxEntry { Value = -1 }, new ListBoxHelper.ListBoxEntry { Value = DateTime.Now.Hour }, new ListBoxHelper.ListBoxEntry { Value = 0 } });
								addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, new List<View> { pickerReminder, this.comboKalFilter });

								addActionsGrid(false);
								// pt is still null here because no entries have been processed;
								// the selection handler replaces this view once pt is known.
								alReminder = getReminderPushSettings(true, 7106, (data.TypoId > 0 ? data.TypoId.ToString() : data.KatId), null, null, null, pt);
								addViewBeforeList(alReminder);
							}
							else
							{
								addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, new List<View> { this.comboKalFilter });
								addActionsGrid(false);
							}


							// Each selection change stores the first selected Gnr (0 when nothing
							// is selected) and rebuilds the list. A null selection means no
							// filtering, so every entry is shown.
							this.comboKalFilter.SelectionChanged += (o, e) =>
							{
								var selGnrs = this.comboKalFilter.SelectedItems;
								pt = null;

								SqlDatabase.setSetting(connection.Gnr, gem2go.data.sql.userSetting.SettingType.KalenderFilter, selGnrs != null ? (int)selGnrs.FirstOrDefault() : 0);

								// Grouped or flat layout is chosen from the whole unfiltered list,
								// so it does not change with the selection.
								if (kalenderlist.Any(a => a.kalenderitems != null && a.kalenderitems.Any()))
								{
									GroupItems.Clear();
									hasSubtitle = false;
									// A group is taken when any of its items matches a selected
									// Gnr. Its items are filtered again below, and a group left
									// with no items is not added.
									foreach (var klvs in kalenderlist.Where(w => w.kalenderitems != null && w.kalenderitems.Any(a => selGnrs == null || selGnrs.Any(x => x == a.onrGnrAsInt))))
									{
										if (kalenderTypText==null && !string.IsNullOrEmpty(klvs.typtext))
										{
											kalenderTypText = klvs.typtext;
										}
										if (kalenderTypText == null && klvs.kalenderitems!=null && klvs.kalenderitems.Count>0 && !string.IsNullOrEmpty(klvs.kalenderitems[0].typtext))
										{
											kalenderTypText = klvs.kalenderitems[0].typtext;
										}
										// kalenderTypFilterAdded lives in the main-thread closure,
										// so the Info item is added at most once even across
										// repeated selection changes.
										if (!string.IsNullOrEmpty(kalenderTypText) && !kalenderTypFilterAdded)
										{
											kalenderTypFilterAdded = true;
											addActionBarItem(ActionType.Info, kalenderTypText);
											addActionsGrid(true);
										}

										var kal = new kalenderItem();
										kal.loadFromJson(connection.Gnr, true, klvs);
										if (kal.kalenderitems != null)
										{
											var gi = new groupItem(kal.bez);

											foreach (var s in kal.kalenderitems)
											{
												//Filter Gemeindename entfernen 
												if (selGnrs == null || selGnrs.Any(a => a == s.onrGnrAsInt))
												{
													if (gmdFilter != null)
													{
														this.SetGemeindename(gmdFilter, s, null);
													}

													//// Check Reminder
													s.PushSwitchStatus = (pushTagsCurrent.Where(x => x.Onr == s.onrAsInt && x.OnrGnr == s.onrGnrAsInt && x.ObjektAktionsDatum == DateTime.MinValue).Any()) ? itemBase.SwitchStatus.on : itemBase.SwitchStatus.off;
													// Only the first reminded entry in list order sets
													// pt.
													if (s.PushSwitchStatus == itemBase.SwitchStatus.on && pt == null)
													{
														pt = pushTagsCurrent.Where(x => x.Onr == s.onrAsInt && x.OnrGnr == s.onrGnrAsInt && x.ObjektAktionsDatum == DateTime.MinValue).FirstOrDefault();
													}
													gi.Add(s);
												}
											}
											if (gi.Count > 0)
												GroupItems.Add(gi);
										}
									}
									// Only the grouped layout rebinds here; the flat branch fills
									// Items directly.
									RebindListSource(true);
								}
								else
								{
									Items.Clear();

									foreach (var klvs in kalenderlist.Where(w => selGnrs == null || selGnrs.Any(a => a == w.onrGnrAsInt)))
									{
										if (kalenderTypText == null && !string.IsNullOrEmpty(klvs.typtext))
										{
											kalenderTypText = klvs.typtext;
										}
										if (!string.IsNullOrEmpty(kalenderTypText) && !kalenderTypFilterAdded)
										{
											kalenderTypFilterAdded = true;
											addActionBarItem(ActionType.Info, kalenderTypText);
											addActionsGrid(true);
										}
										var sni = new kalenderItem();
										sni.loadFromJson(connection.Gnr, true, klvs);
										//Filter Gemeindename entfernen 
										if (gmdFilter != null)
										{
											this.SetGemeindename(gmdFilter, sni, null);
										}

										//// Check Reminder
										sni.PushSwitchStatus = (pushTagsCurrent.Where(x => x.Onr == sni.onrAsInt && x.OnrGnr == sni.onrGnrAsInt && x.ObjektAktionsDatum == DateTime.MinValue).Any()) ? itemBase.SwitchStatus.on : itemBase.SwitchStatus.off;
										if (sni.PushSwitchStatus == itemBase.SwitchStatus.on && pt == null)
										{
											pt = pushTagsCurrent.Where(x => x.Onr == sni.onrAsInt && x.OnrGnr == sni.onrGnrAsInt && x.ObjektAktionsDatum == DateTime.MinValue).FirstOrDefault();
										}
										Items.Add(sni);
									}
								}

								// The reminder view is rebuilt so it carries the pt found for the
								// new selection.
								if (App.KioskGnr == 0)
								{
									if (alReminder != null)
										RemoveViewBeforeList(alReminder);
									alReminder = getReminderPushSettings(true, 7106, (data.TypoId > 0 ? data.TypoId.ToString() : data.KatId), null, null, null, pt);
									addViewBeforeList(alReminder);
								}

							};

							// Restores the remembered Gnr only when it is still one of the filter
							// entries.
							ListBoxHelper.ListBoxEntry selGmd = null;
							if (lastUsedGnr > 0 && gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
							{
								selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
							}

							if (selGmd != null)
							{
								this.comboKalFilter.SelectedIndices = new List<int> { this.comboKalFilter.ComboBoxSource.IndexOf(selGmd) };
							}
							else
							{
								// Without a remembered Gnr, OnSelectionChange is called with null
								// arguments instead of a selection being set.
								this.comboKalFilter.OnSelectionChange(this, null);
							}

							// -1 means neither setting was stored. The lookup callback maps a
							// result of -1 to 0, which selects nothing; a found Gnr that is in the
							// filter gets selected.
							if (lastUsedGnr == -1)
							{
								GetNearestGemeindeForFilter(gmdFilter.Select(s => (int)s.Value), (sender, foundGnr) =>
								{
									lastUsedGnr = foundGnr != -1 ? foundGnr : 0;
									if (lastUsedGnr > 0 && gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
									{
										selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
									}
									if (selGmd != null)
									{
										this.comboKalFilter.SelectedIndices = new List<int> { this.comboKalFilter.ComboBoxSource.IndexOf(selGmd) };
									}
								}, true);
							}

						}
						else
						{
							// Without a municipality filter, the layout is grouped when any group
							// has items and flat otherwise.
							if (kalenderlist.Any(a => a.kalenderitems != null && a.kalenderitems.Any()))
							{
								//group
								this.hasSubtitle = false;
								foreach (var klvs in kalenderlist)
								{
									// Subtitle refactoring - holt den ersten "typtext" wert aus der Liste der Kalender 
									if (kalenderTypText==null && !string.IsNullOrEmpty(klvs.typtext))
										kalenderTypText = klvs.typtext;
									if (kalenderTypText == null && klvs.kalenderitems != null && klvs.kalenderitems.Count > 0 && !string.IsNullOrEmpty(klvs.kalenderitems[0].typtext))
										kalenderTypText = klvs.kalenderitems[0].typtext;
									var kal = new kalenderItem();
									kal.loadFromJson(connection.Gnr, true, klvs);
									if (kal.kalenderitems != null)
									{
										var gi = new groupItem(kal.bez);
										foreach (var s in kal.kalenderitems)
										{
											// Check Reminder
											s.PushSwitchStatus = (pushTagsCurrent.Where(x => x.Onr == s.onrAsInt && x.OnrGnr == s.onrGnrAsInt && x.ObjektAktionsDatum == DateTime.MinValue).Any()) ? itemBase.SwitchStatus.on : itemBase.SwitchStatus.off;
											if (s.PushSwitchStatus == itemBase.SwitchStatus.on && pt == null)
											{
												pt = pushTagsCurrent.Where(x => x.Onr == s.onrAsInt && x.OnrGnr == s.onrGnrAsInt && x.ObjektAktionsDatum == DateTime.MinValue).FirstOrDefault();
											}
											gi.Add(s);
										}
										GroupItems.Add(gi);
									}
								}
								// The rebind is scheduled on a background task and only then
								// returned to the main thread, so the action bar code below runs
								// before the list is rebound.
								Task.Factory.StartNew(async () =>
								{
									await Task.Delay(Device.RuntimePlatform == Device.iOS ? 500 : 0); //Wait for UI to be ready
									Device.BeginInvokeOnMainThread(() =>
									{
										RebindListSource(true);
									});
								});
							}
							else
							{
								//Items
								foreach (var klvs in kalenderlist)
								{
									// Subtitle refactoring - holt den ersten "typtext" wert aus der Liste der Kalender 
									if (kalenderTypText==null && !string.IsNullOrEmpty(klvs.typtext))
										kalenderTypText = klvs.typtext;
									var sni = new kalenderItem();
									sni.loadFromJson(connection.Gnr, true, klvs);
									// Check Reminder
									sni.PushSwitchStatus = (pushTagsCurrent.Where(x => x.Onr == sni.onrAsInt && x.OnrGnr == sni.onrGnrAsInt && x.ObjektAktionsDatum == DateTime.MinValue).Any()) ? itemBase.SwitchStatus.on : itemBase.SwitchStatus.off;
									if (sni.PushSwitchStatus == itemBase.SwitchStatus.on && pt == null)
									{
										pt = pushTagsCurrent.Where(x => x.Onr == sni.onrAsInt && x.OnrGnr == sni.onrGnrAsInt && x.ObjektAktionsDatum == DateTime.MinValue).FirstOrDefault();
									}
									this.Items.Add(sni);
								}
							}

							// Without a filter, the picker goes under ActionType.Reminder instead
							// of ActionType.Filter; in kiosk mode only the Info item is added, and
							// only when a typtext exists.
							if (gmdFilter == null)
							{
								if (App.KioskGnr == 0)
								{
									PushPicker pickerReminder = new PushPicker(new System.Collections.ObjectModel.ObservableCollection<object> { new ListBoxHelper.ListBoxEntry { Value = -1 }, new ListBoxHelper.ListBoxEntry { Value = DateTime.Now.Hour }, new ListBoxHelper.ListBoxEntry { Value = 0 } });
									addActionBarItem(ActionType.Reminder, null, AppResourceTexts.lblFilter, new List<View> { pickerReminder });
									if (!string.IsNullOrEmpty(kalenderTypText))
										addActionBarItem(ActionType.Info, kalenderTypText);

									addActionsGrid(false);
									alReminder = getReminderPushSettings(true, 7106, (data.TypoId > 0 ? data.TypoId.ToString() : data.KatId), null, null, null, pt);
									addViewBeforeList(alReminder);
								}
								else 
								{
									if (!string.IsNullOrEmpty(kalenderTypText))
									{
										addActionBarItem(ActionType.Info, kalenderTypText);
										addActionsGrid(false);
									}

								}

							}
						}

					});
				
				}
			}
			else
			{
				//Muellkalender
				var SetPushStreet = gem2go.data.SqlDatabase.gemeindeStrassenItemGet(connection.Gnr) == null;
				//Get data we need, as such!
				if (data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.Muellkalender)
				{
					// data.Funktion is switched to KalAbfuhrTermine after the street download, so
					// every later rebindKalender request uses that function name.
					strassenListe = connection.getDataList<jsonMuellkalenderStrassen>(Gem2GoHttpConnection.Gem2GoFunktion.Muellkalender.ToString()).Result;
					//Muellkalendertypen filter dort von holen wo wir sind
					data.Funktion = Gem2GoHttpConnection.Gem2GoFunktion.KalAbfuhrTermine;
				}
				// Set by the street handler; when no house number was restored (0 or less), a
				// reload opens the filter panel unless InitShowFilter is set.
				var lastUsedHnrOnr = 0;

				Device.BeginInvokeOnMainThread(() =>
				{
					//Add UI Filter! We have Street and House Number with actions!
					List<ListBoxHelper.ListBoxEntry> liststrom = strassenListe.Select(sl => new ListBoxHelper.ListBoxEntry { Text = sl.bezWithFraktion, Value = sl.onrAsInt }).ToList();
					this.comboBoxStrassen = new FilterCombo(AppResourceTexts.lblStrasse, false, false);
					this.comboBoxStrassen.ComboBoxSource = liststrom;
					this.comboBoxHnr = new FilterCombo(AppResourceTexts.lblHausnummer, false, false);
								
					PushPicker pickerReminder = new PushPicker(new System.Collections.ObjectModel.ObservableCollection<object> { new ListBoxHelper.ListBoxEntry { Value = -1 }, new ListBoxHelper.ListBoxEntry { Value = DateTime.Now.Hour }, new ListBoxHelper.ListBoxEntry { Value = 0 } });
					List<View> viewList = new List<View>();
					if (App.KioskGnr == 0)
					{
						viewList.Add(pickerReminder);
					}
					viewList.Add (this.comboBoxStrassen);
					viewList.Add(this.comboBoxHnr);
					// In kiosk mode the picker is left out and the item is typed as Filter instead
					// of Reminder.
					addActionBarItem(App.KioskGnr == 0 ? ActionType.Reminder : ActionType.Filter, null, AppResourceTexts.lblFilter, viewList);

					addActionsGrid(false);

					if (App.KioskGnr == 0)
					{
						alReminder = getReminderPushSettings(true, 7165, null, null, null, null, pt);
						addViewBeforeList(alReminder);
					}

					// Returns false without both selections. Otherwise it turns the busy indicator
					// on, starts the reload in the background and returns true at once; the
					// main-thread part at the end turns the indicator off.
					Func<bool> rebindKalender = () =>
					{
						if (this.comboBoxStrassen.SelectedItem == null || this.comboBoxHnr.SelectedItem == null)
							return false;
						busyView.setLoading(true);

						var strasseOnr = (int)this.comboBoxStrassen.SelectedItem.Value;
						var hnrOnr = (int)this.comboBoxHnr.SelectedItem.Value;

						//Load Kalender data....then:
						Task.Factory.StartNew(new Action(() =>
						{
							//Get new position and set it
							if (SetPushStreet)
							{
								// SetPushStreet was computed once, as true when no street item was
								// saved for this Gnr, so every reload then saves the current
								// street and house number.
								gem2go.data.SqlDatabase.gemeindeStrassenItemSet(new pushStrassenSaveItem { Gnr = connection.Gnr, onr = $"{strasseOnr}", StrBezeichnung = comboBoxStrassen.SelectedItem.Text,
									HnrOnr = $"{hnrOnr}", HnrBezeichnung = comboBoxHnr.SelectedItem.Text });
							}

							List<int> muellkalendertypoonrs = new List<int>();
							bool loaded = false;
							List<jsonKalenderListItem> kalenderlist = null;
							try
							{
								// First() throws when the street or house number is missing from
								// strassenListe, and the catch turns that into a failed load. The
								// type ids are sent comma-joined: [3, 7] gives "3,7".
								muellkalendertypoonrs = strassenListe.Where(x => x.onrAsInt == strasseOnr).First().hnrs.Where(x => x.onrAsInt == hnrOnr).First().muellkalendertypoonrs;
								kalenderlist = connection.getDataList<jsonKalenderListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()), new KeyValuePair<string, string>("typeids", muellkalendertypoonrs != null ? string.Join(",", muellkalendertypoonrs) : "")).Result;
								loaded = kalenderlist != null;

							}
							catch (Exception ex)
							{
								Logger.Log(ex.ToString());
								loaded = false;
							}

							// Both Items and GroupItems are cleared because the new result may use
							// the other layout.
							Device.BeginInvokeOnMainThread(() =>
							{
								kalenderItem newLoadedStreet = null;
								Items.Clear();
								GroupItems.Clear();
								pt = null;
								if (loaded)
								{
									//Reset Lists, load data and order new
									if (kalenderlist != null)
									{
										if (kalenderlist.Any(a => a.kalenderitems != null && a.kalenderitems.Any()))
										{
											// The push list is read again so reminders set since
											// the view opened are shown.
											pushTagsCurrent = gem2go.data.SqlDatabase.gemeindePushList(connection.Gnr);

											this.hasSubtitle = false;
											foreach (var klvs in kalenderlist)
											{
												//    Klvs ist eine Gruppe!, die klvs.kalenderitems enthällt! Anzeige gruppert
												var kal = new kalenderItem();
												kal.loadFromJson(connection.Gnr, true, klvs);
												if (kal.kalenderitems != null)
												{
													var gi = new groupItem(kal.bez);
													foreach (var s in kal.kalenderitems)
													{
														// Check Reminder
														s.PushSwitchStatus = (pushTagsCurrent.Where(x => x.Onr == s.onrAsInt && x.OnrGnr == s.onrGnrAsInt && x.ObjektAktionsDatum == DateTime.MinValue).Any()) ? itemBase.SwitchStatus.on : itemBase.SwitchStatus.off;
														if (s.PushSwitchStatus == itemBase.SwitchStatus.on && pt == null)
														{
															pt = pushTagsCurrent.Where(x => x.Onr == s.onrAsInt && x.OnrGnr == s.onrGnrAsInt && x.ObjektAktionsDatum == DateTime.MinValue).FirstOrDefault();
														}
														// The first entry with an umweltprofislogo supplies
														// the logo and providerurl for the provider item.
														if (newLoadedStreet==null && !string.IsNullOrEmpty(s.umweltprofislogo))
															{
															newLoadedStreet = s;
															}
														gi.Add(s);
													}
													GroupItems.Add(gi);
												}

											}
											RebindListSource(true);
										}
										else
										{
											//Items
											pushTagsCurrent = gem2go.data.SqlDatabase.gemeindePushList(connection.Gnr);
											foreach (var klvs in kalenderlist)
											{
												var sni = new kalenderItem();
												sni.loadFromJson(connection.Gnr, true, klvs);
												// Check Reminder
												sni.PushSwitchStatus = (pushTagsCurrent.Where(x => x.Onr == sni.onrAsInt && x.OnrGnr == sni.onrGnrAsInt && x.ObjektAktionsDatum == DateTime.MinValue).Any()) ? itemBase.SwitchStatus.on : itemBase.SwitchStatus.off;
												if (sni.PushSwitchStatus == itemBase.SwitchStatus.on && pt == null)
												{
													pt = pushTagsCurrent.Where(x => x.Onr == sni.onrAsInt && x.OnrGnr == sni.onrGnrAsInt && x.ObjektAktionsDatum == DateTime.MinValue).FirstOrDefault();
												}
												if (newLoadedStreet==null && !string.IsNullOrEmpty(sni.umweltprofislogo))
													{
													newLoadedStreet = sni;
													}
												Items.Add(sni);

											}
										}
									}
								}
								// The rebuilt reminder view carries the house number and the
								// street and house-number texts of this selection.
								if (App.KioskGnr == 0)
								{

									if (alReminder != null)
										RemoveViewBeforeList(alReminder);
									alReminder = getReminderPushSettings(true, 7165, null, hnrOnr.ToString(), this.comboBoxStrassen.SelectedItem.Text, this.comboBoxHnr.SelectedItem.Text, pt );
									addViewBeforeList(alReminder);
								}

								// The busy indicator is turned off before any error dialog
								// appears.
								busyView.setLoading(false);
								if (!loaded)
								{
									App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.dlgErrCouldNotLoadData, App.MessageBoxButtons.Ok);
								}
								// The provider item is added on the first successful load that has
								// a logo entry and never again for this view.
								if (!umweltProfisAdded & loaded && newLoadedStreet!=null)
								{
									if (!umweltProfisAdded)
										umweltProfisAdded = true;								
										addActionBarItem(ActionType.Provider, new List<string> { AppResourceTexts.lblServiceVon, newLoadedStreet.umweltprofislogo, newLoadedStreet.providerurl });
										addActionsGrid(true);
									}
								// lastUsedHnrOnr is the captured value the street handler last
								// set.
								if (lastUsedHnrOnr <= 0 && !InitShowFilter)
								{
									ShowFilter(true);
								}

							});
						}));
						return true;

					};

					// The previous StreetListOnr is read before the new value is stored, so the
					// check below can tell when the remembered street was selected again.
					this.comboBoxStrassen.SelectionChanged += (s, e) =>
					{
						//Strasse changed
						//Save new Street
						try
						{
							var strasseOnr = (int)this.comboBoxStrassen.SelectedItem.Value;
							int lastUsedStrasseOnr = SqlDatabase.getSetting(connection.Gnr, gem2go.data.sql.userSetting.SettingType.StreetListOnr, -1);
							SqlDatabase.setSetting(connection.Gnr, gem2go.data.sql.userSetting.SettingType.StreetListOnr, strasseOnr);
							List<jsonMuellkalenderStrassenHnr> newHnrs = null;
							// The index is cleared before the source is swapped; the house-number
							// handler ignores negative indexes, so this does not reload.
							this.comboBoxHnr.SelectedIndex = -1;

							if (strassenListe.Any(x => x.onrAsInt == strasseOnr && x.hnrs != null))
							{
								newHnrs = strassenListe.Where(x => x.onrAsInt == strasseOnr).FirstOrDefault().hnrs;
								this.comboBoxHnr.ComboBoxSource = newHnrs.Select(sl => new ListBoxHelper.ListBoxEntry { Text = sl.bez, Value = sl.onrAsInt }).ToList();
							}
							else
							{
								this.comboBoxHnr.ComboBoxSource = new List<ListBoxHelper.ListBoxEntry>();
							}

							//Select last Hausnr
							ListBoxHelper.ListBoxEntry findHnr = null;
							// The remembered house number is restored only for the remembered
							// street. It comes from StreetListHnrOnr, or from the saved push
							// street when that setting is missing.
							if (strasseOnr == lastUsedStrasseOnr)
							{
								lastUsedHnrOnr = SqlDatabase.getSetting(connection.Gnr, gem2go.data.sql.userSetting.SettingType.StreetListHnrOnr, -1);
								if (lastUsedHnrOnr < 0)
								{
									var strassenItem = gem2go.data.SqlDatabase.gemeindeStrassenItemGet(connection.Gnr);
									if (strassenItem != null)
									{
										int hnrOnr = int.MinValue;
										if (int.TryParse(strassenItem.HnrOnr, out hnrOnr))
										{
											lastUsedHnrOnr = hnrOnr;
										}
									}
								}

								if (lastUsedHnrOnr > 0)
								{
									findHnr = this.comboBoxHnr.ComboBoxSource.FirstOrDefault(x => (int)x.Value == lastUsedHnrOnr);
								}
							}

							// Any other street, or a number no longer listed, falls back to the
							// first house number.
							if (findHnr == null)
							{
								findHnr = this.comboBoxHnr.ComboBoxSource.FirstOrDefault();
							}

							// Setting the index fires the house-number handler and so the reload.
							// With an empty source findHnr is null, IndexOf gives -1, and nothing
							// reloads.
							this.comboBoxHnr.SelectedIndex = this.comboBoxHnr.ComboBoxSource.IndexOf(findHnr);
						}
						catch (Exception ex)
						{
							// Any failure in this handler is only logged; the house-number combo
							// may then keep the cleared index.
							Logger.Log("Cannot change Street: " + ex.Message);
						}
					};

					// A valid house number is stored as StreetListHnrOnr and triggers
					// rebindKalender.
					this.comboBoxHnr.SelectionChanged += (s, e) =>
					{
						//Hausnummer changed
						//Save Lasthnr with concrete Street
						if (this.comboBoxHnr.SelectedIndex >= 0)
						{
							SqlDatabase.setSetting(connection.Gnr, gem2go.data.sql.userSetting.SettingType.StreetListHnrOnr, (int)this.comboBoxHnr.SelectedItem.Value);
							rebindKalender(); //Reload
						}
					};

					ListBoxHelper.ListBoxEntry selStrom = null;
					try
					{
						// The start street comes from StreetListOnr. When that is unset, it comes
						// from the saved push street matched by onr, and the match is stored as
						// StreetListOnr.
						var lastUsedStrasseOnr = SqlDatabase.getSetting(connection.Gnr, gem2go.data.sql.userSetting.SettingType.StreetListOnr, -1);
						if (lastUsedStrasseOnr < 0)
						{
							var strassenItem = gem2go.data.SqlDatabase.gemeindeStrassenItemGet(connection.Gnr);
							if (strassenItem != null && strassenListe != null && strassenListe.Any(w => w.onr == strassenItem.onr))
							{
								lastUsedStrasseOnr = strassenListe.FirstOrDefault(w => w.onr == strassenItem.onr).onrAsInt;
								SqlDatabase.setSetting(connection.Gnr, gem2go.data.sql.userSetting.SettingType.StreetListOnr, lastUsedStrasseOnr);
							}
						}
						if (lastUsedStrasseOnr > 0)
						{
							selStrom = this.comboBoxStrassen.ComboBoxSource.FirstOrDefault(x => (int)x.Value == lastUsedStrasseOnr);
						}
					}
					catch (Exception ex)
					{
						Logger.Log($"Cannot get last used Street: {ex.Message}");
					}
					// With no remembered street, the first street is used.
					if (selStrom == null)
					{
						selStrom = this.comboBoxStrassen.ComboBoxSource.FirstOrDefault();
					}
					// Setting the index starts the chain: the street handler picks a house number,
					// and the house-number handler calls rebindKalender.
					this.comboBoxStrassen.SelectedIndex = this.comboBoxStrassen.ComboBoxSource.IndexOf(selStrom);
				});
			}
		}

	
}
}
