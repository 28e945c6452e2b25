/*
 * Fetches the decision list together with its type and year filter options in one request and
 * keeps every converted item in `beschluesseListItems`. On the main thread it creates the two
 * filter combos and hooks both to `rebindBeschluesse`. That handler refills `Items` from the
 * stored list, filtered by the current selections. `rebindBeschluesse` depends on the list and
 * both combos that `loadListData` sets up, and a tapped item is forwarded to the
 * beschluesseSolnorenDetail function.
 */
using Gem2Go.Contracts;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using RedCorners.Forms;
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Gem2Go.views.MasterListView;

namespace Gem2Go.views
{
	public class beschluesseSolnorenListView : MasterListView
	{
		FilterCombo comboBoxBeschluesseArt;
		FilterCombo comboBoxBeschluesseYear;
		FilterCombo comboBoxBeschluesseAnzahl;
		/// <summary>
		/// Full unfiltered list; each rebind filters it again without another request.
		/// </summary>
		List<BeschluesseSolnorenItem> beschluesseListItems;
		List<ListBoxHelper.ListBoxEntry> beschluesseArt;
		List<ListBoxHelper.ListBoxEntry> beschluesseYear;
		List<ListBoxHelper.ListBoxEntry> beschluesseAnzahl;


		public beschluesseSolnorenListView() : base(true, true)
		{
		}

		protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
		{
			return Gem2GoHttpConnection.Gem2GoFunktion.beschluesseSolnorenDetail;
		}

		public override bool OnBackButtonPressed()
		{
			return base.OnBackButtonPressed();
		}



		protected override void DoSwitchContent(object sender, EventArgs e)
		{
			Gem2GoHttpConnection.Gem2GoFunktion tappedTarget = ItemTappedFunction();

			// Only item taps navigate, and the tapped item is passed along as the source item;
			// other event kinds are ignored.
			if (e is ItemTappedEventArgs)
				OnSwitchContent(sender, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = tappedTarget, KachelId = _loaderData.KachelId, SourceItemData = (itemBase)((ItemTappedEventArgs)e).Item });
		}

		protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
		{
			List<jsonBeschluesseSolnorenListItem> jsonResult = connection.getDataList<jsonBeschluesseSolnorenListItem>(data.Funktion.ToString()).Result;

			// Only the first JSON entry is used, and it must carry a `beschluesse` list.
			if ((jsonResult != null) && (jsonResult.Any()) && (jsonResult[0].beschluesse != null))
			{
				beschluesseListItems = new List<BeschluesseSolnorenItem>();
				foreach (jsonBeschluesseSolnorenItem item in jsonResult[0].beschluesse)
				{
					BeschluesseSolnorenItem loadItem = new BeschluesseSolnorenItem();
					loadItem.loadFromJson(connection.Gnr, true, item);

					beschluesseListItems.Add(loadItem);
				}

				int umkreisIndex = 0;
				bool gefunden = false;

				beschluesseArt = new List<ListBoxHelper.ListBoxEntry>();
				foreach (jsonFilter filter in jsonResult[0].filterart)
				{
					beschluesseArt.Add(new ListBoxHelper.ListBoxEntry { Value = filter.value, Text = filter.bez });

					// A synthetic "Top 25" entry is inserted right after each empty-value entry.
					// Values ["", "A", "B"] become ["", "25", "A", "B"].
					if (filter.value == "")
						beschluesseArt.Add(new ListBoxHelper.ListBoxEntry { Value = "25", Text = "Top 25" });
				}

				beschluesseYear = new List<ListBoxHelper.ListBoxEntry>();
				foreach (jsonFilter filter in jsonResult[0].filteryear)
				{
					beschluesseYear.Add(new ListBoxHelper.ListBoxEntry { Value = filter.value, Text = filter.bez });

					// Counts the leading empty-value entries before the first non-empty one. With
					// values ["", "X", "Y"] the index is 1, so the year combo starts on "X".
					if (!gefunden && string.IsNullOrEmpty(filter.value))
						umkreisIndex++;
					else
						gefunden = true;
				}

				Device.BeginInvokeOnMainThread(() =>
				{
					comboBoxBeschluesseArt = new FilterCombo(AppResourceTexts.lblImmobilienArt, false, false, null, null, true);
					comboBoxBeschluesseArt.ComboBoxSource = beschluesseArt;

					comboBoxBeschluesseYear = new FilterCombo(AppResourceTexts.lblYear, false, false, null, null, true);
					comboBoxBeschluesseYear.ComboBoxSource = beschluesseYear;

					addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, new List<View> { comboBoxBeschluesseArt, comboBoxBeschluesseYear });
					addActionsGrid(false);

					// Set before the handlers are attached, so this assignment does not trigger a
					// rebind.
					comboBoxBeschluesseYear.SelectedIndex = umkreisIndex;

					comboBoxBeschluesseYear.SelectionChanged += rebindBeschluesse;
					comboBoxBeschluesseArt.SelectionChanged += rebindBeschluesse;

					// Assigned after subscribing, so a selection change here runs
					// `rebindBeschluesse` for the first fill. When the empty-value entry is first,
					// index 1 is the inserted "Top 25" entry.
					comboBoxBeschluesseArt.SelectedIndex = 1;
				});
			}
		}

		private void rebindBeschluesse(object o, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
		{
			Items.Clear();

			string art = "";
			string year = "";

			// `int.MaxValue` means no limit. With 25 the counter reaches 1 as the 25th item is
			// added, and the loop breaks there.
			int StopSearchingAfterProcessedItems = int.MaxValue;

			// Reads the type combo's selected item before the index check below, so it expects a
			// selection to exist.
			if ((string)comboBoxBeschluesseArt.SelectedItem.Value == "25")
				StopSearchingAfterProcessedItems = 25;

			if ((comboBoxBeschluesseYear.SelectedIndex >= 0) && (comboBoxBeschluesseArt.SelectedIndex >= 0))
			{
				art = (string)comboBoxBeschluesseArt.SelectedItem.Value;
				year = (string)comboBoxBeschluesseYear.SelectedItem.Value;

				// A type matches on Abteilung, while "" and "25" let every type through. A year
				// matches when Datum contains it as a substring, and "" matches every year.
				foreach (BeschluesseSolnorenItem item in beschluesseListItems.Where(x => ((x.Abteilung == art) || (art == "") 
					|| (art == "25")) && (x.Datum.Contains(year) || (year == ""))))
				{
					Items.Add(item);
					if (StopSearchingAfterProcessedItems <= 1)
						break;
					StopSearchingAfterProcessedItems--;
				}
			}

			// The list source is rebound only while a search is active.
			if (IsSearchActive)
				RebindListSource(false);

			OnBarButtonsRemove(MainPage.BarButtons.ButtonMap);
		}
	}
}
