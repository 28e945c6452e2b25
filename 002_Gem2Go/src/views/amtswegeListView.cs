/*
 * Fetches a tile's list of entries from the server, turns each into a display item and shows them
 * through the inherited Items collection. When the entries span more than one category, grouped by
 * typoonr and typobez, the items are kept in a private list instead. A category combo box in the
 * action bar then copies the matching ones into Items, where value 0 means all. UI work is done on
 * the main thread, and tapped items route to the amtsweg function.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Gem2Go.views
{
	public class amtswegeListView : MasterListView
	{

		private List<amtswegeItem> List;
		private FilterCombo comboBoxKat;
		public amtswegeListView() : base(false,true)
		{
		}

		public override bool OnBackButtonPressed()
		{
			return base.OnBackButtonPressed();
		}

		protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
		{
			return Gem2GoHttpConnection.Gem2GoFunktion.amtsweg;
		}

		protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
		{
			// Waiting on Result makes the request complete before any categories or UI are built;
			// the tile guid is sent as "kachelgid".
			List<jsonAmtswegeListItem> amtswegelist = connection.getDataList<jsonAmtswegeListItem>(data.Funktion.ToString(),
																new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString())).Result;
			if (amtswegelist != null)
			{
				int selval = 0;
				List<ListBoxHelper.ListBoxEntry> katFilter = null;
				if (amtswegelist != null && amtswegelist.Count > 0)
				{
					//Kategorien ermitteln falls vorhanden, bei mehr als einer die entsprechende Auswahl am Anfang einrichten 
					var kats = amtswegelist.GroupBy(x => new { x.typoonr, x.typobez }).OrderBy(o => o.Key.typobez);
					// A filter is built only for two or more groups; e.g. five entries sharing one
					// typoonr and typobez form one group, so no combo box appears.
					if (kats != null && kats.Count() > 1)
					{
						katFilter = new List<ListBoxHelper.ListBoxEntry>();
						// Value 0 is what the selection handler reads as showing every item.
						katFilter.Add(new ListBoxHelper.ListBoxEntry { Value = 0, Text = AppResourceTexts.lblAlle });
						foreach (var kat in kats)
						{
							katFilter.Add(new ListBoxHelper.ListBoxEntry { Value = kat.Key.typoonr, Text = kat.Key.typobez });
						}
					}
				}
				// Items and the action bar are bound to the UI, so they are changed on the main
				// thread.
				Device.BeginInvokeOnMainThread(() =>
				{
					bool listloaded = false;
					if (amtswegelist != null && amtswegelist.Count > 0)
					{
						List = new List<amtswegeItem>();
						foreach (var item in amtswegelist)
						{
							amtswegeItem newItem = new amtswegeItem();
							newItem.loadFromJson(connection.Gnr, true, item);
							// With a filter, items reach Items only through the selection handler
							// below.
							if (katFilter == null)
							{
								Items.Add(newItem);
							}
							else
							{
								List.Add(newItem);
							}
						}
						if (katFilter != null)
						{
							comboBoxKat = new FilterCombo(AppResourceTexts.lblKategorie, false, false, null, null, true);
							comboBoxKat.ComboBoxSource = katFilter;
							addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, new List<View> { comboBoxKat });
							addActionsGrid(false);
							comboBoxKat.SelectionChanged += delegate (System.Object s, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
							{
								// Rebuilds Items from List on each selection, keeping items whose
								// TypoOnr equals typ, or all when typ is 0.
								int typ = (int)comboBoxKat.SelectedItem.Value;
								Items.Clear();
								foreach (var item in List.Where(x => typ == 0 || x.TypoOnr.Equals(typ)))
								{
									Items.Add(item);
								}
							};
							ListBoxHelper.ListBoxEntry selitem = null;
							if (selval > 0)
							{
								selitem = comboBoxKat.ComboBoxSource.FirstOrDefault(x => (int)x.Value == selval);
							}
							if (selitem == null)
							{
								// Falls back to the first entry, which is the "all" entry.
								selitem = comboBoxKat.ComboBoxSource.FirstOrDefault();
							}
							comboBoxKat.SelectedIndex = comboBoxKat.ComboBoxSource.IndexOf(selitem);
						}
						listloaded = true;
					}
					bool providerset = false;
					// The provider logo and link come from the first entry only.
					if (!providerset && listloaded && amtswegelist[0].providerlogo != null)
					{
						if (!providerset)
						{
							providerset = true;
						}
						addActionBarItem(ActionType.Provider, new List<string> { AppResourceTexts.lblServiceVon, amtswegelist[0].providerlogo, amtswegelist[0].providerurl });
						addActionsGrid(true);
					}
				});
			}
		}
	}
}
