/*
 * Lists forms for a tile and, when they span more than one category, adds a category filter.
 * loadListData groups the fetched records by typoonr and typobez to build the filter entries, then
 * on the main thread converts them to formularItem objects. Without a filter they go straight into
 * Items. With one, they are kept in List, and the combo box selection handler copies the matching
 * ones into Items. A row tap opens the item's file if it has one, otherwise its external link.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using gem2go.data.json;
using gem2go.data.sql;
using Syncfusion.DataSource.Extensions;
using Syncfusion.XForms.ComboBox;
using static Gem2Go.ListBoxHelper;
using System.Linq;

namespace Gem2Go.views
{
    /// <summary>
    ///  Ansicht FORMULARE
    /// </summary>
    public class formularListView
        : MasterListView
    {
        /// <summary>
        /// Holds every loaded form when a filter exists. The selection handler rebuilds Items from
        /// it, so it must be filled before a selection is made.
        /// </summary>
        private List<formularItem> List;

        private FilterCombo comboBoxKat;

        public formularListView() : base(true, true)
        {

        }

        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// A file takes precedence over an external link; an item with neither does nothing on tap.
        /// </summary>
        protected override void DoSwitchContent(object sender, EventArgs e)
        {
            if (e is ItemTappedEventArgs data)
            {
                formularItem item = (formularItem)data.Item;
                if (!String.IsNullOrEmpty(item.Datei))
                {
                    OnSwitchContent(sender, new MasterDetailView.ActionLoadEventArgs() { TypeOfAction = MasterDetailView.ActionType.File, ActionValue = new MasterDetailView.FileData() { FileUrl = item.Datei, FileSize = item.Dateisize, FileBez = item.DateiBez, FileExtension = item.Dateiextension } });
                }
                else if (!string.IsNullOrEmpty(item.Externallink))
                {
                    OnSwitchContent(sender, new MasterDetailView.ActionLoadEventArgs() { TypeOfAction = MasterDetailView.ActionType.Web, ActionValue = item.Externallink });
                }              
            }
        }

        /// <summary>
        /// Click-Funktionsnummer des Listitems
        /// </summary>
        protected override gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.b208_formular_item;
        }

        protected override void loadListData(gem2go.data.Gem2GoHttpConnection connection, ListLoadingData data)
        {
            List<jsonFormularListItem> formularlist = connection.getDataList<jsonFormularListItem>(data.Funktion.ToString(),
                        new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString())
                        ).Result;

            if (formularlist != null)
            {
                List<ListBoxEntry> katFilter = null;
                int selval = 0;

                if (formularlist != null && formularlist.Count > 0)
                {
                    // Groups are ordered by category name. For example, records with (3, "B"), (1,
                    // "A") and (3, "B") give groups A and B, so the filter becomes the all entry
                    // with value 0, then 1 "A", then 3 "B".
                    var formularToDisplay = formularlist.GroupBy(x => new { x.typoonr, x.typobez }).OrderBy(o => o.Key.typobez);

                    // With a single category, no filter is built and katFilter stays null.
                    if (formularToDisplay != null && formularToDisplay.Count() > 1)
                    {
                        katFilter = new List<ListBoxEntry>();
                        katFilter.Add(new ListBoxEntry() { Value = 0, Text = AppResourceTexts.lblAlle });
                        foreach (var typ in formularToDisplay)
                        {
                            katFilter.Add(new ListBoxEntry() { Value = typ.Key.typoonr, Text = typ.Key.typobez });
                        }
                    }
                }

                Device.BeginInvokeOnMainThread(() =>
                {

                    void SelectionChangedCallbackAction(object s, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
                    {
                        // Value 0 is the all entry and lets every form through. Any other value
                        // keeps only forms whose TypoOnr matches; for example, 3 shows the two B
                        // forms.
                        int typ = (int)comboBoxKat.SelectedItem.Value;

                        Items.Clear();
                        foreach (formularItem frm in List.Where(x => typ == 0 || x.TypoOnr.Equals(typ)))
                        {
                            Items.Add(frm);
                        }
                    }

                    if (formularlist != null && formularlist.Count > 0)
                    {
                        // List is recreated on each load but filled only when a filter exists.
                        List = new List<formularItem>();

                        foreach (jsonFormularListItem jItem in formularlist)
                        {
                            formularItem itm = new formularItem();
                            itm.loadFromJson(connection.Gnr, true, jItem);

                            if (katFilter == null)
                            {
                                Items.Add(itm);
                            }
                            else
                            {
                                List.Add(itm);
                            }
                        }

                        if (katFilter != null)
                        {
                            comboBoxKat = new FilterCombo(AppResourceTexts.lblKategorie);
                            comboBoxKat.ComboBoxSource = katFilter;

                            addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, new List<View>() { comboBoxKat });
                            addActionsGrid();

                            // The handler is attached before the initial index is set, so a
                            // SelectionChanged raised by that assignment fills Items from List.
                            // Without it, Items would stay empty while the forms sit only in List.
                            comboBoxKat.SelectionChanged += SelectionChangedCallbackAction;

                            ListBoxEntry filterEntry = null;

                            if (selval > 0)
                            {
                                filterEntry = comboBoxKat.ComboBoxSource.FirstOrDefault(x => (int)x.Value == selval);
                            }

                            // Falls back to the first entry, the all entry, when no matching value
                            // is found.
                            if (filterEntry == null)
                            {
                                filterEntry = comboBoxKat.ComboBoxSource.FirstOrDefault();
                            }

                            comboBoxKat.SelectedIndex = comboBoxKat.ComboBoxSource.IndexOf(filterEntry);
                        }
                    }

                });
            }
        }
    }
}
