/*
 * Loads the glossary list and its source filters, converts each JSON entry to a glossarItem, and
 * fills Items on the main thread. When the response carries more than one filter type, a
 * FilterCombo in the action bar controls which entries are shown. Its handler rebuilds Items from
 * the cached glossarItems. glossarItems and glossarFilterList are the state shared between the
 * load and that handler.
 */
using Gem2Go.views;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class glossarListView : MasterListView
    {
        busyIndicatorView busyView;
        /// <summary>
        /// Holds the full, unfiltered set so a filter change can rebuild Items without another
        /// request.
        /// </summary>
        List<glossarItem> glossarItems;
        List<jsonTyp> glossarFilterList;
        FilterCombo comboGlossarTyp;

        public glossarListView(busyIndicatorView busyView = null)
            : base(true, true)
        {
            this.busyView = busyView;
        }

        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.listGlossar;
        }

        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // Only glossar[0] is read: its glossar list holds the entries and its filter list
            // holds the source types.
            List<jsonGlossarList> glossar = connection.getDataList<jsonGlossarList>(data.Funktion.ToString()).Result;
            if ((glossar != null) && (glossar.Count > 0) && (glossar[0].glossar != null))
            {
                glossarItems = new List<glossarItem>();
                foreach (jsonGlossar jsonglossar in glossar[0].glossar)
                {
                    glossarItem item = new glossarItem();
                    item.loadFromJson(connection.Gnr, true, jsonglossar);
                    glossarItems.Add(item);
                }
                // The filter and Items are set up only if at least one entry was converted.
                if (glossarItems.Any())
                {
                    glossarFilterList = glossar[0].filter;
                    List<ListBoxHelper.ListBoxEntry> GlossarTypen = null;
                    // A filter is offered only with two or more types; with one type or none,
                    // every item is added directly in the else branch.
                    if ((glossarFilterList != null) && (glossarFilterList.Count() > 1))
                    {
                        GlossarTypen = new List<ListBoxHelper.ListBoxEntry>();
                        // The first entry uses -1 as the "all" value; the types follow sorted by
                        // bez. Example: filters {bez B, typid 7} and {bez A, typid 3} give
                        // All(-1), A(3), B(7).
                        GlossarTypen.Add(new ListBoxHelper.ListBoxEntry() { Value = -1, Text = AppResourceTexts.lblAlle });
                        foreach (jsonTyp typ in glossarFilterList.OrderBy(o => o.bez))
                        {
                            GlossarTypen.Add(new ListBoxHelper.ListBoxEntry() { Value = typ.typid, Text = typ.bez });
                        }
                    }
                    // The combo list is prepared off the UI thread; only view changes are posted
                    // to the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (GlossarTypen != null)
                        {
                            comboGlossarTyp = new FilterCombo(AppResourceTexts.lblQuelle);
                            comboGlossarTyp.ComboBoxSource = GlossarTypen;

                            addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, new List<View> { comboGlossarTyp });
                            addActionsGrid();
                            comboGlossarTyp.SelectionChanged += (s, e) =>
                            {
                                // The selected Value is cast to int. Items is then refilled with
                                // the entries whose DatenquelleId equals it, or with all entries
                                // when it is -1.
                                int typ = (int)comboGlossarTyp.SelectedItem.Value;
                                Items.Clear();
                                foreach (glossarItem item in glossarItems.Where(x => (x.DatenquelleId.Equals(typ)) || (typ == -1)))
                                {
                                    Items.Add(item);
                                }
                            };
                            // In the filter branch, Items is filled only by the handler. The
                            // handler is attached before this selection of the "all" entry so that
                            // a SelectionChanged raised here populates the list.
                            comboGlossarTyp.SelectedIndex = 0;
                        }
                        else
                        {
                            foreach (glossarItem item in glossarItems)
                            {
                                Items.Add(item);
                            }
                        }
                    });
                }
            }
        }
    }
}
