/*
 * Shows one Sitzungsprotokoll record fetched by detailonr and onrgnr, blocking until it arrives.
 * On the main thread it adds a file action when the record has a file and sets the header image,
 * title and date. It then lays out the actions and appends the HTML text in a web view.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using gem2go.data.sql;
using gem2go.data;
using Gem2Go.Contracts;
using gem2go.data.json;

namespace Gem2Go.views
{
	public class linkDetailView : MasterDetailView
	{
        private sitzungsprotokollItem itemData { get; set; }


        public linkDetailView() : base()
        {
        }

        public override bool CanShare() { return true; }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            List<jsonSitzungsprotokollListItem> sitzungsprotokolllist = connection.getDataList<jsonSitzungsprotokollListItem>(data.Funktion.ToString(),
                new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
                new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
            // A null or empty result shows nothing. With several records, only the first is used.
            if (sitzungsprotokolllist != null && sitzungsprotokolllist.Count > 0)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    itemData = new sitzungsprotokollItem();
                    itemData.loadFromJson(connection.Gnr, false, sitzungsprotokolllist[0]);

                    // The file action must be added before LoadStartElements, because
                    // hasActionBarItems() is read there.
                    if (!String.IsNullOrEmpty(itemData.datei))
                        addActionBarItem(ActionType.File, new FileData() { FileUrl = itemData.datei, FileSize = itemData.dateisize, FileBez = itemData.dateibez, FileExtension = itemData.dateiExtension },
                        AppResourceTexts.lblFile);

                    // The date is formatted as two-digit day and month with a four-digit year. The
                    // last argument is true only when no action bar item was added.
                    LoadStartElements(itemData.Image, itemData.Title, AppResourceTexts.lblDatum + ": " + itemData.datum.ToString("dd.MM.yyyy"), !hasActionBarItems());
                    addActionsGrid();

                    // Empty text adds no web view.
                    if (!String.IsNullOrEmpty(itemData.text))
                    {
                        WebViewRender wvr = new WebViewRender(false, false, true);

                        wvr.HtmlBodyContent = itemData.text;
                        addContainer(ContainerType.FullWidth, wvr);
                    }

                });
            }
        }
    }
}
