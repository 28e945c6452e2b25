/*
 * Loads a tile's newspaper entries and can offer a filter by municipality. loadListData fetches
 * the items and groups them by municipality number. When the app is a shell and more than one
 * group exists, it builds name-sorted filter entries for the known municipalities that occur. On
 * the main thread it either fills Items directly or installs a FilterCombo. That combo's selection
 * handler rebuilds Items and stores the choice as a setting. The first selection comes from the
 * stored newspaper filter, then the stored municipality filter, then a nearest-municipality
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Essentials;
using gem2go.data;
using Syncfusion.XForms.ComboBox;
using gem2go.data.json;
using gem2go.data.sql;

namespace Gem2Go.views
{
    public class zeitungListView : MasterListView
    {
		#region Constructor(s)

		public zeitungListView() : base(true, false)
		{
		}

		#endregion


		#region Overrides
		public override bool OnBackButtonPressed()
		{
			return base.OnBackButtonPressed();
		}

		protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
		{
			return Gem2GoHttpConnection.Gem2GoFunktion.GetPressDetails;
		}

		protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
		{
			var list = connection.getDataList<jsonZeitungListItem>(data.Funktion.ToString(),
				new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()),
				new KeyValuePair<string, string>("typ", data.TypoId.ToString()));

			if (list.Result != null)
			{
				List<ListBoxHelper.ListBoxEntry> gmdFilter = null;
				// Stays 0 when no filter is built. It becomes -1 when neither setting is stored,
				// and only that value later triggers the nearest-municipality lookup.
				int lastUsedGnr = 0;
				if (App.IsShell(connection.Gnr) && list.Result != null && list.Result.Count > 0)
				{
					var filterList = list.Result.GroupBy(x => new { x.onrGnrAsInt });
					// A filter needs at least two distinct municipality numbers among the items.
					// With a single group, the plain list is shown.
					if (FavoritenView.gemeinden != null && filterList != null && filterList.Count() > 1)
					{
						var gemeinden = FavoritenView.gemeinden.Where(w => filterList != null && filterList.Any(a => a.Key.onrGnrAsInt.Equals(w.Gnr))).OrderBy(o => o.Name).ToList();
						if (gemeinden != null && gemeinden.Any())
						{
							// The stored newspaper filter wins. It falls back to the stored
							// municipality filter, then to -1 when neither setting exists.
							lastUsedGnr = SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.LastUsedZeitungFilter,
								SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.LastUsedGemeindeFilter, -1));
							gmdFilter = new List<ListBoxHelper.ListBoxEntry>();
							foreach (var g in gemeinden)
							{
								if (filterList.Any(a => a.Key.onrGnrAsInt.Equals(g.Gnr)))
								{
									gmdFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = g.Gnr, Text = g.Name });
								}
							}
						}
					}
				}

				Device.BeginInvokeOnMainThread(() =>
				{
					if (gmdFilter != null)
					{
						comboZeitungFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false, true, AppResourceTexts.lblKeineAuswahl, null, true);
						comboZeitungFilter.ComboBoxSource = gmdFilter;
						addActionBarItem(MasterListView.ActionType.Filter, null, AppResourceTexts.lblFilter, new List<View>() { comboZeitungFilter });
						addActionsGrid(false);
						// Every change clears Items and re-adds only items whose municipality
						// number is selected. A null selection keeps all items and stores 0, so
						// the next load finds no stored match.
						comboZeitungFilter.SelectionChanged += (s, e) =>
						{
							List<int> selGnrs = comboZeitungFilter.SelectedItems;
							SqlDatabase.setSetting(connection.Gnr, userSetting.SettingType.LastUsedZeitungFilter, selGnrs != null ? selGnrs.FirstOrDefault() : 0);
							Items.Clear();
							foreach (var i in list.Result.Where(w => selGnrs == null || selGnrs.Any(a => a == w.onrGnrAsInt)))
							{
								var zeitung = new zeitungItem();
								zeitung.loadFromJson(connection.Gnr, true, i);
								SetGemeindename(gmdFilter, zeitung);
								Items.Add(zeitung);
							}
						};

						ListBoxHelper.ListBoxEntry selGmd = null;
						// A stored number that is missing from the current filter entries leaves
						// selGmd null.
						if (lastUsedGnr > 0)
						{
							if (gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
							{
								selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
							}
						}

						if (selGmd != null)
						{
							comboZeitungFilter.SelectedIndices = new List<int>() { comboZeitungFilter.ComboBoxSource.IndexOf(selGmd) };
						}
						else
						{
							comboZeitungFilter.OnSelectionChange(this, null);
						}

						if (lastUsedGnr == -1)
						{
							// Runs only when no setting was stored. A lookup result of -1 becomes
							// 0, so the current selection is kept.
							GetNearestGemeindeForFilter(gmdFilter.Select(s => (int)s.Value), (sender, foundGnr) =>
							{
								lastUsedGnr = foundGnr != -1 ? foundGnr : 0;
								if (lastUsedGnr > 0)
								{
									if (gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
									{
										selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);
									}
								}
								if (selGmd != null)
								{
									comboZeitungFilter.SelectedIndices = new List<int>() { comboZeitungFilter.ComboBoxSource.IndexOf(selGmd) };
								}
							}, true);
						}
					}
					else
					{
						// Without a filter every fetched item is shown, with gmdFilter passed as
						// null.
						foreach (var i in list.Result)
						{
							var zeitung = new zeitungItem();
							zeitung.loadFromJson(connection.Gnr, true, i);
							SetGemeindename(gmdFilter, zeitung);
							Items.Add(zeitung);
						}
					}
				});
			}
		}
		/// <summary>
		/// Created on the main thread only when filter entries exist; otherwise it stays null.
		/// </summary>
		private FilterCombo comboZeitungFilter;

		#endregion
	}
}
