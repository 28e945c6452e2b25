/*
 * Loads one archived entry by number and shows it as a detail page. The page has an optional file
 * action, a header with image, title and date, the action grid, and the HTML text in a web view.
 * The request returns a list, and only its first element is used. The page is built on the main
 * thread.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Syncfusion.XForms.ComboBox;
using gem2go.data;
using gem2go.data.sql;
using gem2go.data.json;

namespace Gem2Go.views
{
    /// <summary>
    /// Detail view for archived items (archivDetail).
    /// </summary>
    public class archivDetailView : MasterDetailView
    {
        private archivItem? itemData { get; set; }

        public archivDetailView() : base()
        {
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // The entry is identified by detailonr and onrgnr from the loading data, and .Result
            // waits for the server reply.
            List<jsonArchivListItem>? archivlist = connection.getDataList<jsonArchivListItem>(data.Funktion.ToString(),
                new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
                new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
            // A null or empty list leaves the page without content.
            if (archivlist != null && archivlist.Count > 0)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    bool lastContainer = false;
                    itemData = new archivItem();
                    itemData.loadFromJson(connection.Gnr, false, archivlist[0]);
                    //File
                    if (!String.IsNullOrEmpty(itemData.datei))
                    {
                        // This must run before LoadStartElements, whose last argument comes from
                        // hasActionBarItems() and so depends on whether a file action was added.
                        addActionBarItem(ActionType.File, new FileData() { FileUrl = itemData.datei, FileSize = itemData.dateisize, FileBez = itemData.dateibez, FileExtension = itemData.dateiExtension }, AppResourceTexts.lblFile);
                    }
                    //StartElements
                    LoadStartElements(itemData.Image, itemData.Title, itemData.SubTitle != null ? AppResourceTexts.lblDatum + ": " + itemData.SubTitle : null, !hasActionBarItems());
                    addActionsGrid(false);
                    //Text
                    if (!String.IsNullOrEmpty(itemData.text))
                    {
                        if (lastContainer)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        lastContainer = true;
                        WebViewRender webView = new WebViewRender(false, false, true);
                        webView.HtmlBodyContent = itemData.text;
                        addContainer(ContainerType.FullWidth, webView);
                    }
                });
            }
        }
    }
}
