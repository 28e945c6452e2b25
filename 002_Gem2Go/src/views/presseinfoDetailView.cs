/*
 * Loads one press release for the detail page and builds its layout. loadDetailData blocks on the
 * HTTP request. Then, on the main thread, it turns the first returned entry into a presseinfoItem
 * stored in itemData, and adds an optional file download action, the header, an empty actions grid
 * and the HTML body, in that order.
 */
using Syncfusion.XForms.TextInputLayout;
using System.Collections.Generic;


using Xamarin.Forms;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;

namespace Gem2Go.views
{
    public class presseinfoDetailView : MasterDetailView
    {
        private presseinfoItem itemData
        {
            get; set;
        }
        public presseinfoDetailView() : base()
        {

        }

        /// <summary>
        /// Teilen ist erlaubt
        /// </summary>
        /// <returns></returns>
        public override bool CanShare()
        {
            return true;
        }

        /// <summary>
        /// Requests the press info identified by DetailOnr and DetailOnrGnr; when the response is
        /// null or empty, no UI is built.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, MasterDetailView.DetailLoadingData data)
        {
            //Deserialize Presseinfo Daten
            var presselist = connection.getDataList<jsonPresseinfoListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
                                                                                                            new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;

            // Daten ok
            if (presselist != null && presselist.Count > 0)
            {
                // All controls are created inside this callback, so they are built on the UI
                // thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    bool hasPreviousContent = false;

                    itemData = new presseinfoItem();
                    // Only the first entry of the response is used; any further entries are
                    // ignored.
                    itemData.loadFromJson(connection.Gnr, false, presselist[0]);

                    // Download Datei
                    if (!string.IsNullOrEmpty(itemData.datei))
                    {
                        // This must run before the header is set, because LoadStartElements
                        // receives whether any action bar item exists.
                        addActionBarItem(ActionType.File, new FileData() { FileUrl = itemData.datei, FileSize = itemData.dateisize, FileBez = itemData.dateibez, FileExtension = itemData.dateiExtension },
                                                                                                                AppResourceTexts.lblFile);
                    }

                    //Kopf setzen
                    LoadStartElements(itemData.Image, itemData.Title, itemData.datum, !hasActionBarItems());
                    // keine Aktionen
                    addActionsGrid(false);

                    if (!string.IsNullOrEmpty(itemData.text))
                    {
                        if (hasPreviousContent)
                        {
                            // A separator line goes only between the body and content added before
                            // it.
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }

                        hasPreviousContent = true;

                        // The press text is rendered as HTML body content in a full-width web
                        // view.
                        WebViewRender render = new WebViewRender(false)
                        {
                            HtmlBodyContent = itemData.text
                        };

                        addContainer(ContainerType.FullWidth, render);

                    }
                });
            }


        }
    }
}
