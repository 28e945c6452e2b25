/*
 * Fetches the notice-board list for the tile's guid and builds a category filter from each entry's
 * typolist, removing duplicates. It also keeps the first non-empty board text for an info action.
 * On the main thread it then does one of two things. With two or more distinct categories, it
 * shows a filter combo whose selection rebuilds Items. Otherwise it fills Items directly. In both
 * paths only entries whose end date is unset or not yet passed are listed. A tapped entry opens
 * either a generic view or a file action, depending on whether it carries a file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Forms;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class amtstafelListView : MasterListView
    {
        /// <summary>
        /// Created only when at least two distinct categories exist, so it stays null otherwise.
        /// </summary>
        private FilterCombo comboBoxAmtstafel;
        public amtstafelListView() : base(false, true)
        {
            
        }
        protected override bool ListHasSubtitle()
        {
            return true;
        }
        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.amtstafel;
        }
        /// <summary>
        /// Only item taps are handled. An entry without a file URL opens in the generic view for
        /// the amtstafel function. One with a file is passed on as a file action carrying its URL,
        /// size, label, extension and the item itself.
        /// </summary>
        protected override void DoSwitchContent(object sender, EventArgs e)
        {
            if (e is ItemTappedEventArgs)
            {
                var selAmtstafel = (amtstafelItem)((ItemTappedEventArgs)e).Item;
                if (string.IsNullOrEmpty(selAmtstafel.Datei))
                    OnSwitchContent(sender, new LoadContentEventArgs
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        SourceItemData = selAmtstafel,
                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.amtstafel
                    });
                else
                    OnSwitchContent(sender, new MasterDetailView.ActionLoadEventArgs
                    {
                        TypeOfAction = MasterDetailView.ActionType.File,
                        ActionValue = new MasterDetailView.FileData {
                            FileUrl = selAmtstafel.Datei,
                            FileSize = selAmtstafel.DateiSize,
                            FileBez = selAmtstafel.DateiBez,
                            FileExtension = selAmtstafel.DateiExtension,
                            Item = selAmtstafel }
                    });
            }
        }
        /// <summary>
        /// Blocks on .Result for the list requested with the function name and the tile's guid as
        /// kachelgid. A null result leaves the view unchanged.
        /// </summary>
        protected override void loadListData(Gem2GoHttpConnection connection, MasterListView.ListLoadingData data)
        {
            var amtstafellist = connection.getDataList<jsonAmtstafelListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString())).Result;
            if (amtstafellist != null)
            {
                string amtstafelText = "";
                var filterList = new List<ListBoxHelper.ListBoxEntry>();
                foreach (var amtstafel in amtstafellist)
                {
                    if (amtstafel.typolist != null)
                    {
                        foreach (var typo in amtstafel.typolist)
                        {
                            var entry = new ListBoxHelper.ListBoxEntry()
                            {
                                Text = typo.bez,
                                Value = typo.onrAsInt
                            };
                            // Duplicates are detected by onrAsInt, and the first label seen for a
                            // number wins. Two entries both tagged 4 give one filter entry.
                            if (!filterList.Any(a => a.Value.Equals(typo.onrAsInt)))
                                filterList.Add(entry);
                        }
                    }
                    // Only the first non-empty text across all entries is kept, for the info item.
                    if (!string.IsNullOrEmpty(amtstafel.amtstafelText) && string.IsNullOrEmpty(amtstafelText))
                    {
                        amtstafelText = amtstafel.amtstafelText;
                    }
                }
                // With two or more categories, an entry with value 0 meaning all is put first, so
                // the list then has at least three entries.
                if (filterList.Count > 1)
                {
                    filterList.Insert(0, new ListBoxHelper.ListBoxEntry
                    {
                        Value = 0,
                        Text = AppResourceTexts.lblAlle
                    });
                }
                // The list is fetched before this point, while Items and action bar changes are
                // posted to the main thread here.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A count above 2 is only reached after the value-0 entry was added, so the
                    // combo appears only for two or more distinct categories. For example, onr 3
                    // and 5 give [0, 3, 5] and a combo, while a single category 3 gives [3] and no
                    // combo.
                    if (filterList != null && filterList.Count > 2)
                    {
                        comboBoxAmtstafel = new FilterCombo(AppResourceTexts.lblKategorie);
                        comboBoxAmtstafel.ComboBoxSource = filterList;
                        addActionBarItem(ActionType.Filter,
                            null, AppResourceTexts.lblFilter,
                            new List<View>() { comboBoxAmtstafel });
                        if (!string.IsNullOrEmpty(amtstafelText))
                        {
                            addActionBarItem(ActionType.Info,
                            amtstafelText, null, null);
                        }
                        addActionsGrid(false);
                        comboBoxAmtstafel.SelectionChanged += (s,e) => {
                            // Value 0 matches every entry, including those without a typolist. Any
                            // other value keeps only entries whose typolist contains that number.
                            int selTypoOnr = (int)comboBoxAmtstafel.SelectedItem.Value;
                            // Items is cleared first so each selection replaces the previous
                            // result instead of appending to it.
                            Items.Clear();
                            foreach (var amtstafel in amtstafellist.Where(w => (w.typolist != null && w.typolist.Any(a => ((jsonDataItem)a).onrAsInt.Equals(selTypoOnr))) || selTypoOnr == 0))
                            {
                                // A datumbis of DateTime.MinValue counts as open-ended; otherwise
                                // the entry stays listed until its end passes the current UTC
                                // time.
                                if (amtstafel.datumbis == DateTime.MinValue || amtstafel.datumbis >= DateTime.UtcNow)
                                {
                                    var item = new amtstafelItem()
                                    {
                                        SubTitleFormat = AppResourceTexts.lblAmtstafelAushangVom
                                    };
                                    item.loadFromJson(connection.Gnr, true, amtstafel);
                                    Items.Add(item);
                                }
                            }
                        };
                        // The handler is attached before this initial selection of the all entry,
                        // so that selection can fill Items through it; this branch adds no items
                        // any other way.
                        comboBoxAmtstafel.SelectedIndex = 0;
                    }
                    else
                    {
                        // Without a filter, every current entry is listed at once in the fetched
                        // order.
                        foreach (var amtstafel in amtstafellist)
                        {
                            if (amtstafel.datumbis == DateTime.MinValue ||
                                amtstafel.datumbis >= DateTime.UtcNow)
                            {
                                var item = new amtstafelItem()
                                {
                                    SubTitleFormat = AppResourceTexts.lblAmtstafelAushangVom
                                };
                                item.loadFromJson(connection.Gnr, true, amtstafel);
                                Items.Add(item);
                            }
                        }
                        // In this branch the actions grid is added only when there is an info text
                        // to show.
                        if (!string.IsNullOrEmpty(amtstafelText))
                        {
                            addActionBarItem(ActionType.Info,
                            amtstafelText, null, null);
                            addActionsGrid(false);
                        }
                    }
                }); 
            }
        }
    }
}
