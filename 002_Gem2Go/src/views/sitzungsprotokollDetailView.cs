/*
 * Fetches one session-minutes record for the detail identifiers and builds the detail page from
 * its first entry on the main thread. The page gets an optional file action, a header with image,
 * title and a date or year line, and the actions grid. If the record has text, a full-width HTML
 * web view follows. Sharing is always offered.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Forms;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Gem2Go.views;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class sitzungsprotokollDetailView : MasterDetailView
    {
        /// <summary>
        /// Set only inside the main-thread callback, from the first list entry.
        /// </summary>
        private sitzungsprotokollItem itemData { get; set; }

        public sitzungsprotokollDetailView() : base()
        {
        }

        public override bool CanShare()
        {
            return true;
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // Result blocks this call until the request finishes, and only the first entry of the
            // returned list is used.
            var sitzungsprotokolllist = connection.getDataList<jsonSitzungsprotokollListItem>(data.Funktion.ToString(),
                new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
                new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;

            if (sitzungsprotokolllist != null && sitzungsprotokolllist.Count > 0)
            {
                // UI controls are created and added only inside this main-thread callback.
                Device.BeginInvokeOnMainThread(() =>
                {
                    bool isSet = false;
                    itemData = new sitzungsprotokollItem();
                    itemData.loadFromJson(connection.Gnr, false, sitzungsprotokolllist[0]);

                    // The file action is added before the header is built, so the
                    // hasActionBarItems call below already counts it.
                    if (!string.IsNullOrEmpty(itemData.datei))
                    {
                        addActionBarItem(ActionType.File,
                            new FileData() { FileUrl = itemData.datei, FileSize = itemData.dateisize, FileBez = itemData.dateibez, FileExtension = itemData.dateiExtension },
                            AppResourceTexts.lblFile, null, null, false);
                    }

                    var imageUrl = itemData.Image;
                    var title = itemData.Title;
                    // An unset date (DateTime.MinValue) falls back to the label, a colon and only
                    // the four-digit year of jahr. Otherwise the label is followed by the date as
                    // day.month.year. Both values are converted to local time first.
                    var content = itemData.datum == DateTime.MinValue ? AppResourceTexts.lblYear + ": " + itemData.jahr.ToLocalTime().ToString("yyyy") : AppResourceTexts.lblDatum + ": " + itemData.datum.ToLocalTime().ToString("dd.MM.yyyy");
                    LoadStartElements(imageUrl, title, content, !hasActionBarItems());
                    addActionsGrid();

                    if (!string.IsNullOrEmpty(itemData.text))
                    {
                        if (isSet)
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

                        isSet = true;

                        WebViewRender webView = new WebViewRender(autoFitHeight: false, autoAlternateZoom: false);
                        webView.HtmlBodyContent = itemData.text;
                        addContainer(ContainerType.FullWidth, webView);
                    }
                });
            }
        }
    }
}
