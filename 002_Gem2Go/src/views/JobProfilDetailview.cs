/*
 * Shows the detail page of one job entry loaded from the server. loadDetailData fetches the list
 * for the requested function with detailonr and onrgnr query values, reads only the first entry
 * into a jobprofilItem and then builds the page on the main thread: action bar items first, then
 * the header and action grid, then a series of text sections separated by lines. Sharing is
 * switched off for this view.
 */
using System.Collections.Generic;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class jobProfilDetailView : MasterDetailView
    {
        private jobListItem itemData
        {
            get;
            set;
        }

        public jobProfilDetailView(string  typId=null) 
        {
        }

        public override bool CanShare()
        {
            return false;
        }
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // The request is waited on synchronously through Result, so this method blocks its
            // caller until the list arrives; a null or empty list leaves the page unchanged.
            var jsonitms = connection.getDataList<jsonJobProfil>(data.Funktion.ToString(),  new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
            if (jsonitms != null && jsonitms.Count > 0)
            {
                var itm = jsonitms[0];
                var itemData = new jobprofilItem();
                // SubTitleFormat is set first, then loadFromJson fills the item from the first
                // JSON entry using the connection's Gnr.
                itemData.SubTitleFormat = AppResourceTexts.lblListBisDatum;
                itemData.loadFromJson(connection.Gnr, false, itm);
                // All view building runs on the main thread, because Xamarin.Forms views must be
                // changed there.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // firstEntry starts false, so no line is drawn above the first section; each
                    // later section gets a separator line first. Example: preview text, category
                    // and firm give text, line, category, line, firm.
                    var firstEntry = false;
                    if (itemData.GsOnr > 0)  //wird für alle fcälle gebraucht
                    {
                        // A firm action is added only when GsOnr is positive; it is built from
                        // GsOnr, the connection's Gnr and GsGnr.
                        addActionBarItem(ActionType.Firma, new gelbeseiteItem() { onr = itemData.GsOnr.ToString(), Gnr = connection.Gnr, onrgnr = itemData.GsGnr.ToString() });
                    }
                    if (!string.IsNullOrEmpty(itemData.Link))
                    {
                        addActionBarItem(ActionType.Web, itemData.Link);
                    }

                    
                    // The header, made from the photo, title and subtitle, and the actions grid
                    // come before any text section.
                    LoadStartElements(itemData.Foto, itemData.Title, itemData.SubTitle);
                    addActionsGrid(false);
                    // The full text takes priority; the preview text is shown only when Text is
                    // null or empty, and either one goes into a full-width web view.
                    if (!string.IsNullOrEmpty(itemData.Text))
                    {
                        if (firstEntry)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        firstEntry = true;
                        var wvr = new WebViewRender(false, false, true);
                        wvr.HtmlBodyContent = itemData.Text;
                        addContainer(ContainerType.FullWidth, wvr);
                    }
                    else if (!string.IsNullOrEmpty(itemData.VorschauText))
                    {
                        if (firstEntry)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        firstEntry = true;
                        var wv = new WebViewRender(false, false, true);
                        wv.HtmlBodyContent = itemData.VorschauText;
                        addContainer(ContainerType.FullWidth, wv);
                    }

                    if (!string.IsNullOrEmpty(itemData.TypBez))
                    {
                        if (firstEntry)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }   
                        firstEntry = true;
                        // Each of these sections pairs a bold caption label with a value label;
                        // only the category value is wrapped in its own StackLayout.
                        var lbl1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                        lbl1.Text = AppResourceTexts.lblKategorie;
                        var stl0 = new StackLayout();
                        var lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                        lbl.Text = itemData.TypBez;
                        stl0.Children.Add(lbl);
                        addContainer(ContainerType.Content, stl0, lbl1);
                    }
                    if (!string.IsNullOrEmpty(itemData.Ortname))
                    {
                        if (firstEntry)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }  
                        firstEntry = true;
                        var lbl1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                        lbl1.Text = AppResourceTexts.lblDienstort; ;
                        var lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                        lbl.Text = itemData.Ortname;
                        addContainer(ContainerType.Content, lbl, lbl1);
                    }
                    // The firm name, when present, is the last section on the page.
                    if (!string.IsNullOrEmpty(itemData.Firma))

                    {
                        if (firstEntry) { addContainer(ContainerType.Line, LayoutSettings.getLayoutLine()); }
                        firstEntry = true;
                        var lbl1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                        lbl1.Text = AppResourceTexts.lblFirma; ;
                        var lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                        lbl.Text = itemData.Firma;
                        addContainer(ContainerType.Content, lbl, lbl1);
                    }
                });



            }
        }
    }
}
