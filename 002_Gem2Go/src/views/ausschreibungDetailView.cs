/*
 * Shows one tender in full. loadDetailData fetches it by detail onr and onrgnr, then builds the
 * page on the main thread. Only the first returned entry is used. A file attachment becomes an
 * action bar entry first, then the start elements and the actions grid are laid out. Any HTML text
 * follows in a full-width web view. CanShare always reports true.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Plugin.NFC;
using Syncfusion.DataSource;
using Syncfusion.DataSource.Extensions;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class ausschreibungDetailView : MasterDetailView
    {
        private ausschreibungItem itemData { get; set; }

        public ausschreibungDetailView()
        {
        }

        public override bool CanShare()
        {
            return true;
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, MasterDetailView.DetailLoadingData data)
        {
            var aussList = connection.getDataList<jsonAusschreibungListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
            // If the result is null or empty, the page content is never built.
            if (aussList != null && aussList.Count > 0)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var insertLine = false;
                    // The loaded item is kept in itemData. loadFromJson is passed false here,
                    // while both list views pass true.
                    itemData = new ausschreibungItem();
                    itemData.loadFromJson(connection.Gnr, false, aussList[0]);
                    if (!string.IsNullOrEmpty(itemData.datei))
                    {
                        // This has to run before LoadStartElements, because that call receives
                        // !hasActionBarItems(), which depends on whether the attachment was added.
                        addActionBarItem(ActionType.File, new FileData { FileUrl = itemData.datei, FileSize = itemData.dateisize, FileBez = itemData.dateibez, FileExtension = itemData.dateiExtension }, AppResourceTexts.lblFile, null, null, false);
                    }
                    // The subtitle is shown with the date label in front of it, or passed as null
                    // when it is missing.
                    LoadStartElements(itemData.Image, itemData.Title, itemData.SubTitle != null? AppResourceTexts.lblDatum + ": " + itemData.SubTitle : null, !hasActionBarItems(), false, true, false);
                    addActionsGrid();
                    //text
                    if (!string.IsNullOrEmpty(itemData.text))
                    {
                        if (insertLine)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        insertLine = true;
                        // The text is set as the renderer's HTML body content, and the renderer is
                        // then added as a full-width container.
                        var renderer = new WebViewRender(false, false, true);
                        renderer.HtmlBodyContent = itemData.text;
                        addContainer(ContainerType.FullWidth, renderer);
                    }
                });
            }
        }
    }
}
