/*
 * Loads the property listings and their two filter lists from the server, then shows them as a
 * list that can be filtered and shown on a map. loadListData turns the first element of the
 * response into list items and combo box entries, then builds the two filter combos on the main
 * thread. Every selection change in either combo calls rebindImmobilien, which refills Items and
 * shows or hides the map button. getOnMapClickData then turns the items currently listed into map
 * pins.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Syncfusion.XForms.ComboBox;
using gem2go.data;
using gem2go.data.sql;
using Gem2GoApiV3 = gem2go.data.json;

namespace Gem2Go.views
{
	public class immobilienListView : MasterListView
	{
		FilterCombo comboBoxArt;
		FilterCombo comboBoxTyp;
		/// <summary>
		/// Full unfiltered set from the last load; rebindImmobilien copies subsets of it into
		/// Items.
		/// </summary>
		List<immobilieListItem> immobilienList;
		List<ListBoxHelper.ListBoxEntry> immoArt, immoTyp;

		public immobilienListView() : base(true, false)
		{
		}

		protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
		{
			return Gem2GoHttpConnection.Gem2GoFunktion.funcImmobilieData;
		}

		/// <summary>
		/// An item is kept when its ArtTypId equals the selected Art value and its TypTypId equals
		/// the selected Typ value, or the Typ value is 0. If either combo has no selection, the
		/// list stays empty. The map is offered when at least one kept item has both coordinates
		/// set, that is, not NaN.
		/// </summary>
		private void rebindImmobilien(object o, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
		{
			bool showMap = false;
			Items.Clear();
			if (this.comboBoxTyp.SelectedIndex >= 0 && this.comboBoxArt.SelectedIndex >= 0)
			{
				foreach (var item in immobilienList.Where(x => x.ArtTypId == (int)comboBoxArt.SelectedItem.Value && (x.TypTypId == (int) comboBoxTyp.SelectedItem.Value || (int)comboBoxTyp.SelectedItem.Value == 0)))
				{
					Items.Add(item);
					showMap |= !double.IsNaN(item.Latitude) && !double.IsNaN(item.Longitude);
				}
			}

			if (IsSearchActive)
				this.RebindListSource(false);
			OnShowMap(showMap);
			if (showMap)
				OnBarButtons(MainPage.BarButtons.ButtonMap, true);
			else
				OnBarButtonsRemove(MainPage.BarButtons.ButtonMap);
		}

		protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
		{
			// Blocks on the request, and only the first element of the returned list is read.
			var itemList = connection.getDataList<Gem2GoApiV3.jsonImmobilien>(data.Funktion.ToString()).Result;
			if (itemList != null && itemList.Count > 0)
			{
				addActionBarItem(            ActionType.ListAndMap, null, null, null);

				this.immobilienList = new List<immobilieListItem>();
				foreach (var item in itemList[0].immobilien)
				{
					var immoItem = new immobilieListItem();
					immoItem.loadFromJson(connection.Gnr, true, item);
					immoItem.loadTypen(itemList[0]);
					this.immobilienList.Add(immoItem);
				}

				this.immoArt = new List<ListBoxHelper.ListBoxEntry>();
				int artTypId = 0, selArtIndex = 0;
				foreach (var item in itemList[0].filterart)
				{
					this.immoArt.Add(new ListBoxHelper.ListBoxEntry() { Value = item.typid, Text = item.bez });
					// Picks the first Art that some item uses and counts its index. Example:
					// filterart values 1, 2 and 3, with items only of Art 2: value 1 has no match,
					// so selArtIndex becomes 1; value 2 matches, so artTypId becomes 2; value 3 is
					// skipped, so index 1 is selected.
					if (artTypId <= 0 && this.immobilienList.Any(c => c.ArtTypId.Equals(item.typid)))
						artTypId = item.typid;
					else if (artTypId <= 0)
						selArtIndex++;
				}

				this.immoTyp = new List<ListBoxHelper.ListBoxEntry>();
				// Value 0 is the "all" entry that rebindImmobilien treats as matching every Typ.
				this.immoTyp.Add(new ListBoxHelper.ListBoxEntry() { Value = 0, Text = AppResourceTexts.lblAlle });
				foreach (var item in itemList[0].filtertyp)
					this.immoTyp.Add(new ListBoxHelper.ListBoxEntry() { Value = item.typid, Text = item.bez });

				Device.BeginInvokeOnMainThread(delegate
				{
					comboBoxArt = new FilterCombo(AppResourceTexts.lblImmobilienArt, false, false, null, null, true);
					comboBoxArt.ComboBoxSource = this.immoArt;
					comboBoxArt.SelectionChanged += (s, e) =>
					{
						this.rebindImmobilien(s, e);
					};
					comboBoxTyp = new FilterCombo(AppResourceTexts.lblImmobilienTyp, false, false, null, null, true);
					comboBoxTyp.ComboBoxSource = this.immoTyp;
					comboBoxTyp.SelectionChanged += (s, e) =>
					{
						this.rebindImmobilien(s, e);
					};
					List<View> filter = new List<View>(2);
					filter.Add(comboBoxArt);
					filter.Add(comboBoxTyp);

					addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, filter);
					addActionsGrid(false);

					// The selections are set only after both handlers are attached, so a resulting
					// SelectionChanged reaches rebindImmobilien.
					comboBoxArt.SelectedIndex = selArtIndex;
					comboBoxTyp.SelectedIndex = 0;
				});
			}
		}

		/// <summary>
		/// Only listed items with both coordinates get a pin, and tapping a pin opens that item's
		/// detail in the generic view.
		/// </summary>
		public override mapViewData getOnMapClickData()
		{
			var mapData = new mapViewData();

			mapData.Pins = new List<mapViewDataPin>();
			foreach (immobilieListItem item in this.CurrentListItems)
			{
				if (!double.IsNaN(item.Latitude) && !double.IsNaN(item.Longitude))
				{
					var pin = new mapViewDataPin()
					{
						Latitude = item.Latitude,
						Longitude = item.Longitude,
						PinTitle = item.Title,
						ClickActionData = new LoadContentEventArgs()
						{
							TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.funcImmobilieData,
							SourceItemData = item,
							Target = LoadContentEventArgs.SwitchTarget.GenericView
						}
					};
					mapData.Pins.Add(pin);
				}
			}
			return mapData;
		}
	}
}
