/*
 * Lists the fundamtItem entries for a chosen radius and filters them through three combo boxes:
 * radius, top-level category and subcategory. loadListData fetches the list for the last saved
 * radius and keeps the items, the category tree and the radius options in fields. It then builds
 * the filter UI on the main thread. The category handler refills the subcategory combo, whose
 * handler in turn refills Items from fundamtList. The radius handler saves the choice, refetches
 * on a background task and rebuilds fundamtList, reapplying the current category filter. The order
 * in which handlers are attached and indexes are set decides which of these run during setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Xamarin.Forms;
using System.Threading.Tasks;
using Syncfusion.XForms.ComboBox;
using gem2go;
using Gem2Go.views;

namespace Gem2Go.views
{
    public class fundamtListView : MasterListView
    {
        // Ladeanzeige
        private busyIndicatorView busyView = null;
        /// <summary>
        /// All items of the current radius; Items shows a filtered subset of it, and the radius
        /// handler replaces it on reload.
        /// </summary>
        private List<fundamtItem> fundamtList;
        /// <summary>
        /// Category tree: entries with vorgaengertypid == int.MinValue are top-level, and the
        /// others point to their parent's typid.
        /// </summary>
        private List<jsonFundamtTyp> fundamtFilterList;
        /// <summary>
        /// Radius options in server order, shown in the radius combo.
        /// </summary>
        private List<jsonFundamtUmkreis> fundamtUmkreisList;

        private FilterCombo comboFundamtTyp = null;
        private FilterCombo comboFundamtTypSub = null;
        private FilterCombo comboFundamtUmkreis = null;

        public fundamtListView(busyIndicatorView busyView = null) : base(true, true)
        {
            this.busyView = busyView;
        }

        /// <summary>
        /// Identifies the detail function used for tapped list rows.
        /// </summary>
        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.fundamt_detail;
        }

        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // The last radius chosen for connection.Gnr is sent as the "typ" parameter, so the
            // first fetch matches the saved choice.
            var lastUmkreisTyp = SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.lastFundamtUmkreis, 4081);

            var fundamt = connection.getDataList<jsonFundamt>(data.Funktion.ToString(), new KeyValuePair<string, string>("typ", lastUmkreisTyp.ToString())).Result;

            if (fundamt != null)
            {
                fundamtList = new List<fundamtItem>();
                // Builds one fundamtItem per JSON entry of the first response element, in the same
                // way as the detail view.
                foreach (jsonFundamtListItem json in fundamt[0].fundamt)
                {
                    fundamtItem ili = new fundamtItem();
                    ili.loadFromJson(connection.Gnr, true, json);
                    ili.loadTypen(fundamt[0]);
                    ili.Meldungstext = fundamt[0].meldungstext;
                    fundamtList.Add(ili);
                }

                fundamtFilterList = fundamt[0].filter;
                fundamtUmkreisList = fundamt[0].umkreis;

                List<ListBoxHelper.ListBoxEntry> FundamtTypen = new List<ListBoxHelper.ListBoxEntry>();
                List<ListBoxHelper.ListBoxEntry> FundamtUmkreis = new List<ListBoxHelper.ListBoxEntry>();


                // Only top-level categories go into the first combo, sorted by name; subcategories
                // are filled later for each selection.
                foreach (jsonFundamtTyp typ in fundamtFilterList.Where(w => w.vorgaengertypid == int.MinValue).OrderBy(o => o.bez))
                {                   
                    FundamtTypen.Add(new ListBoxHelper.ListBoxEntry { Value = typ.typid, Text = typ.bez });
                }

                // umkreisIndex becomes the position of the first radius whose typid equals the
                // saved one. For example, typids 10, 20 and 30 with a saved value of 20 give 1.
                // Without a match it ends equal to the entry count.
                int umkreisIndex = 0;
                FundamtUmkreis = new List<ListBoxHelper.ListBoxEntry>();
                var found = false;
                foreach (var umkreis in fundamtUmkreisList)
                {
                    FundamtUmkreis.Add(new ListBoxHelper.ListBoxEntry { Value = umkreis.typid, Text = umkreis.bez });

                    if (!found && umkreis.typid != lastUmkreisTyp)
                    {
                        umkreisIndex++;
                    }
                    else
                    {
                        found = true;
                    }
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    comboFundamtUmkreis = new FilterCombo(AppResourceTexts.lblFundamtUmkreis, false, false, null, null, true);
                    comboFundamtUmkreis.ComboBoxSource = FundamtUmkreis;

                    comboFundamtTyp = new FilterCombo(AppResourceTexts.lblKategorie, false, false, null, null, true);
                    comboFundamtTyp.ComboBoxSource = FundamtTypen;

                    comboFundamtTypSub = new FilterCombo(AppResourceTexts.lblUnterkategorie, false, false, null, null, true);

                    addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, new List<View> { comboFundamtUmkreis, comboFundamtTyp, comboFundamtTypSub});
                    addActionsGrid();
                    // Set before the radius handler is attached, so this selection does not start
                    // a reload.
                    comboFundamtUmkreis.SelectedIndex = umkreisIndex;

                     comboFundamtTyp.SelectionChanged += (object s,Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e) =>
                    {
                        // Selecting a category clears the list and gives the subcategory combo an
                        // "all" entry with value 0, followed by that category's children sorted by
                        // name.
                        var typ = (int)comboFundamtTyp.SelectedItem.Value;

                        Items.Clear();

                        List< ListBoxHelper.ListBoxEntry > typSubList = new List<ListBoxHelper.ListBoxEntry>();

                        typSubList.Add(new ListBoxHelper.ListBoxEntry { Value = 0, Text = AppResourceTexts.lblAlle });

                        foreach (jsonFundamtTyp subTyp in fundamtFilterList.Where(w => w.vorgaengertypid.Equals(typ)).OrderBy(o => o.bez))
                        {
                            typSubList.Add(new ListBoxHelper.ListBoxEntry { Value = subTyp.typid, Text = subTyp.bez });
                        }

                        comboFundamtTypSub.ComboBoxSource = typSubList;
                        // Index 0 selects the "all" entry, so the subcategory handler then refills
                        // Items for the whole category.
                        comboFundamtTypSub.SelectedIndex = 0;
                    };

                    comboFundamtTypSub.SelectionChanged += (object s, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e) =>
                    {
                        Items.Clear();

                        var vorgaengerId = (int)comboFundamtTyp.SelectedItem.Value;
                        // A missing subcategory selection is treated like value 0, the "all"
                        // entry.
                        var typId = comboFundamtTypSub.SelectedItem == null ? 0 : (int)comboFundamtTypSub.SelectedItem.Value;

                        // A positive id matches items of exactly that subcategory. A value of 0
                        // shows items whose TypId is any child of the selected top-level category.
                        // For example, category 7 with children 71 and 72 shows items typed 71 or
                        // 72, sorted by Bezeichnung.
                        if (typId > 0)
                        {
                            foreach (fundamtItem item in fundamtList.Where(w => w.TypId.Equals(typId)).OrderBy(o => o.Bezeichnung))
                            {
                                Items.Add(item);
                            }
                        }
                        else
                        {
                            foreach (fundamtItem item in fundamtList.Where(w => fundamtFilterList.Where(f => f.vorgaengertypid == vorgaengerId && f.typid.Equals(w.TypId)).Any()).OrderBy(o => o.Bezeichnung))
                            {
                                Items.Add(item);
                            }
                        }                           
                    };

                    // Set only after both handlers are attached, so the initial selection fills
                    // the subcategory combo and then the list.
                    comboFundamtTyp.SelectedIndex = 0;
                    
                    comboFundamtUmkreis.SelectionChanged += (object s, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e) =>
                    {
                        var typ = (int)comboFundamtUmkreis.SelectedItem.Value;
                        // The choice is stored right away, so the next load uses this radius even
                        // if the request below fails.
                        SqlDatabase.setSetting(connection.Gnr, userSetting.SettingType.lastFundamtUmkreis, typ);
                        var loaded = false;

                        busyView.setLoading(true);

                        // The request runs on a background task while the busy indicator is shown;
                        // an exception is logged and leaves the current list in place.
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                fundamt = connection.getDataList<jsonFundamt>(data.Funktion.ToString(), new KeyValuePair<string, string>("typ", typ.ToString())).Result;
                                loaded = fundamt != null;
                            }
                            catch (Exception ex)
                            {
                                gem2go.data.Logger.Log(ex.ToString());
                                loaded = false;
                            }

                            if (fundamt != null & loaded)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {

                                    // The list is rebuilt and filtered in one pass, using the
                                    // current category and subcategory with the same rule as the
                                    // subcategory handler, but items stay in server order.
                                    Items.Clear();

                                    fundamtList = new List<fundamtItem>();
                                    foreach (jsonFundamtListItem json in fundamt[0].fundamt)
                                    {
                                        fundamtItem ili = new fundamtItem();
                                        ili.loadFromJson(connection.Gnr, true, json);
                                        ili.loadTypen(fundamt[0]);
                                        fundamtList.Add(ili);

                                        var vorgaengerId = (int)comboFundamtTyp.SelectedItem.Value;
                                        var typId = (int)comboFundamtTypSub.SelectedItem.Value;

                                        if (typId > 0)
                                        {
                                            if (ili.TypId.Equals(typId))
                                            {
                                                Items.Add(ili);
                                            }
                                        }
                                        else if (fundamtFilterList.Where(f => f.vorgaengertypid == vorgaengerId && f.typid.Equals(ili.TypId)).Any())
                                        {
                                            Items.Add(ili);
                                        }
                                    }
                                });
                            }

                            // Runs whether or not the fetch succeeded.
                            busyView.setLoading(false);
                        });
                    };

                    // This is the final selection of the saved radius, made after the radius
                    // handler exists. If no entry matches, it falls back to the first entry,
                    // whereas umkreisIndex would then equal the entry count.
                    var lastUmkreisAsResource = FundamtUmkreis.FirstOrDefault(x => (int) x.Value == lastUmkreisTyp);
                    
                    if (lastUmkreisAsResource == null)
                    {
                        lastUmkreisAsResource = FundamtUmkreis.FirstOrDefault();
                    }

                    comboFundamtUmkreis.SelectedIndex = comboFundamtUmkreis.ComboBoxSource.IndexOf(lastUmkreisAsResource);
                });
            }
        }
    }
}
