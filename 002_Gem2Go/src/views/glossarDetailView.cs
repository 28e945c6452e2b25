/*
 * Loads one glossary entry and builds its detail page. The connection's blocking getDataList call
 * supplies the data, and only the first record returned is used. The page is then assembled on the
 * main thread in this order: an optional web action, the header with image and title, the action
 * grid, and finally the entry's HTML text.
 */
using Gem2Go.views;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Syncfusion.XForms.TextInputLayout;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class glossarDetailView : MasterDetailView
    {
        glossarItem itemData { get; set; }

        public glossarDetailView()
        {
        }
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // The request blocks on Result. onrgnr is filled only when SourceItem is an
            // App.AppStartParameter; in every other case it is sent as an empty value.
            List<jsonGlossar> glossarlist = connection.getDataList<jsonGlossar>(data.Funktion.ToString(), new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()), new KeyValuePair<string, string>("onrgnr", (data.SourceItem != null && data.SourceItem is App.AppStartParameter) ? ((App.AppStartParameter)data.SourceItem).OnrGnr.ToString() : ""), new KeyValuePair<string, string>("providerId", data.ProviderId.ToString())).Result;
            if ((glossarlist != null) && (glossarlist.Count > 0))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    bool isFirstContainer = false;
                    // itemData is created and filled inside the main-thread lambda, so it is set
                    // only once the posted work runs.
                    itemData = new glossarItem();
                    itemData.loadFromJson(connection.Gnr, false, glossarlist[0]);
                    if (!string.IsNullOrEmpty(itemData.Link))
                        addActionBarItem(ActionType.Web, itemData.Link, null);
                    // The last argument is true only when no action bar item exists, which here
                    // means Link was empty.
                    LoadStartElements(itemData.Image, itemData.Title, null, !hasActionBarItems());
                    addActionsGrid();
                    if (!string.IsNullOrEmpty(itemData.Text))
                    {
                        if (isFirstContainer)
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        isFirstContainer = true;
                        // The entry text is treated as HTML body content and shown full width.
                        WebViewRender htmlText = new WebViewRender();
                        htmlText.HtmlBodyContent = itemData.Text;
                        addContainer(ContainerType.FullWidth, htmlText);
                    }
                });
            }
        }
    }
}
