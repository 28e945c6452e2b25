/*
 * Provides two views for office-hours data: a list that loads its entries for a tile GUID and
 * opens the SprechzeitenDetails function on tap, and a detail page that loads one record by its
 * detail ids. Both fetch through the connection and block on Result, then build the UI inside
 * Device.BeginInvokeOnMainThread. The detail page adds an optional general-hours block, then one
 * contact block per person, with separator lines between the sections.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class sprechzeitenDetailView : MasterDetailView
    {

        /// <summary>
        /// Holds the record from the most recent detail load.
        /// </summary>
        sprechzeitenItem itemData { get; set; }


        public sprechzeitenDetailView()
        {

        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {

            // Sends detailonr and onrgnr with the function name and waits synchronously for the
            // result.
            List<jsonsprechzeiten> sprechzeitenlist = connection.getDataList<jsonsprechzeiten>(data.Funktion.ToString(),
            new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;

            // A null or empty result adds nothing to the page.
            if (sprechzeitenlist != null && sprechzeitenlist.Count > 0)
            {

                Device.BeginInvokeOnMainThread(() =>
                {
                    // AddLine starts false, so the first section gets no separator and each later
                    // section gets one in front of it.
                    bool AddLine = false;

                    itemData = new sprechzeitenItem();
                    // Only the first returned record is shown.
                    itemData.loadFromJson(connection.Gnr, false, sprechzeitenlist[0]);

                    LoadStartElements(itemData.Image, itemData.Title);

                    if (!string.IsNullOrEmpty(itemData.zeiten))
                    {
                        if (AddLine) addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        AddLine = true;

                        // When headerzeiten is empty, overTitle stays null and the block is added
                        // without a header.
                        TextLabel overTitle =null;

                        if (!string.IsNullOrEmpty(itemData.headerzeiten))
                        {
                            overTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                            overTitle.Text = itemData.headerzeiten;
                        }
                        WebViewRender wv = new WebViewRender(true, false, true);
                        wv.HtmlBodyContent = itemData.zeiten;

                        addContainer(ContainerType.FullWidth, wv, overTitle);

                    }

                    if (itemData.personen != null && itemData.personen.Count > 0)
                    {
                        if (AddLine) addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        AddLine = true;

                        if (!string.IsNullOrEmpty(itemData.sprechtageheader))
                        {
                            TextLabel overTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                            overTitle.Text = itemData.sprechtageheader;
                            addContainer(ContainerType.Content, overTitle);
                        }
                        foreach (Personal ps in itemData.personen)
                        {
                            // Compares by reference with the first person, so separators go
                            // between persons and never before the first.
                            if(ps !=itemData.personen[0])  addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

                            var sl = addContactBlock(null, new ContactBlockData() { Nachname = ps.name, Telefon1 = ps.tel });

                            WebViewRender wv = null;
                            if (!string.IsNullOrEmpty(ps.zeiten)) {
                                wv = new WebViewRender(true, false, true);
                                wv.HtmlBodyContent = ps.zeiten;
                            }

                            // With hours, the web view is added full width with the contact block
                            // as its header; without hours, the contact block is added alone. If
                            // both are null, that person adds nothing.
                            if (wv != null)
                            {
                                addContainer(ContainerType.FullWidth, wv, sl);
                            }
                            else if (sl != null)
                            {
                                addContainer(ContainerType.Content, sl, true, true, null, null, true);
                            }

                        }

                    }
                });

            }
        }
    }

    public class sprechzeitenListView : MasterListView
    {
        public sprechzeitenListView() : base(true, false) { }

        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.SprechzeitenDetails;
        }

        /// <summary>
        /// Sends the tile GUID as kachelgid and waits synchronously for the list.
        /// </summary>
        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            List<jsonsprechzeiten> sprechzeitenlist = connection.getDataList<jsonsprechzeiten>(data.Funktion.ToString(),
                      new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString())).Result;

            // A null result adds nothing; an empty list adds no items.
            if (sprechzeitenlist != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (jsonsprechzeiten jszeit in sprechzeitenlist)
                    {
                        // Each JSON entry becomes a gelbeseiteItem loaded with the connection's
                        // Gnr and a true flag, and is appended to Items on the main thread.
                        gelbeseiteItem newItem = new gelbeseiteItem();
                        newItem.loadFromJson(connection.Gnr, true, jszeit);
                        Items.Add(newItem);
                    }
                });
            }
        }

     
    }
}
