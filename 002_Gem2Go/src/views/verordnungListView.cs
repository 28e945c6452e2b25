/*
 * Shows a list of verordnung records with an optional category filter. loadListData fetches
 * records by kachelgid and typ and collects the distinct typo categories from every record. With
 * more than one category, an "all" entry with value 0 goes first and a FilterCombo is shown. Each
 * selection rebuilds Items from the records whose typolist holds the chosen onr, or from every
 * record when 0 is chosen. With one category or none, there is no combo and every record is added
 * directly in server order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Xamarin.Forms;

namespace Gem2Go.views
{
	public class verordnungListView : MasterListView
	{
		private FilterCombo comboBoxVerordnung;

		public verordnungListView() : base(true, true)
		{
		}

		protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
		{
			return Gem2GoHttpConnection.Gem2GoFunktion.VERORDNUN_SHOW_DETAIL;
		}

		protected override void loadListData(Gem2GoHttpConnection connection, MasterListView.ListLoadingData data)
		{
			var verordnunglist = connection.getDataList<jsonVerordnungListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()), new KeyValuePair<string, string>("typ", data.TypoId.ToString())).Result;
			if (verordnunglist != null)
			{
				// The filter entries are built off the UI thread from the typolist of every
				// record.
				var filterList = new List<ListBoxHelper.ListBoxEntry>();
				foreach (var verordnung in verordnunglist)
				{
					if (verordnung.typolist != null)
					{
						foreach (var typo in verordnung.typolist)
						{
							var newEntry = new ListBoxHelper.ListBoxEntry()
							{
								Text = typo.bez,
								Value = typo.onrAsInt
							};
							// Categories are deduplicated by onrAsInt, and the first bez seen for
							// an onr is kept. For example, records with typos {3,5} and {5} give
							// entries 3 and 5.
							if (!filterList.Any(a => a.Value.Equals(typo.onrAsInt)))
							{
								filterList.Add(newEntry);
							}
						}
					}
				}

				//Combobox für Filter wenn mehr als ein Eintrag in Dropdown-Liste
				if (filterList.Count > 1)
				{
					// Value 0 is reserved for "all", and the handler treats it as matching every
					// record. Continuing the example, the list becomes [all, 3, 5].
					filterList.Insert(0, new ListBoxHelper.ListBoxEntry() { Value = 0, Text = AppResourceTexts.lblAlle });
				}

				Device.BeginInvokeOnMainThread(() =>
				{
					
					Syncfusion.XForms.ComboBox.SfComboBox.SelectionChangedEventHandler comboBoxChanged = (s, e) =>
					{
						// Takes the selected entry's Value as an int onr and clears Items before
						// refilling it, so earlier results never build up.
						var selTypoOnr = (int)comboBoxVerordnung.SelectedItem.Value;
						Items.Clear();
						// Records with a null typolist match only when 0 is selected.
						foreach (var verordnung in verordnunglist.Where(w => (w.typolist != null && w.typolist.Any(a => a.onrAsInt.Equals(selTypoOnr))) || selTypoOnr == 0))
						{
							verordnungItem courseData = new verordnungItem();
							courseData.loadFromJson(connection.Gnr, true, verordnung);
							Items.Add(courseData);
						}
					};

					if (filterList != null && filterList.Count > 1)
					{
						comboBoxVerordnung = new FilterCombo(AppResourceTexts.lblKategorie, false, false);
						comboBoxVerordnung.ComboBoxSource = filterList;
						addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, new List<View>()
						{
							comboBoxVerordnung
						});
						// The filter action is registered before the actions grid is added.
						addActionsGrid();
						//combobox event zuweisen
						comboBoxVerordnung.SelectionChanged += comboBoxChanged;

						//Doing an action after updated
						comboBoxChanged(this, null);
					}
					else
					{
						// With one category or none, filtering would show everything anyway, so
						// every record becomes a list item.
						foreach (var verordnung in verordnunglist)
						{
								verordnungItem courseData = new verordnungItem();
								courseData.loadFromJson(connection.Gnr, true, verordnung);
								Items.Add(courseData);
						}
					}

				});
			}
		}
	}
}
