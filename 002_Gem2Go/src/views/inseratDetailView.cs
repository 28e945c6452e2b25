/*
 * Fetches one listing over the HTTP connection and builds its detail page from it. loadDetailData
 * waits for the request, then switches to the main thread, loads the first returned entry into
 * itemData and adds action-bar entries for a file, mail address or link when each is present. It
 * then builds the header and the action grid, and appends HTML text, contact HTML and a contact
 * block. The local lastContainer flag puts a separator line only between these sections.
 */
#region

using System.Collections.Generic;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.BehaviorsPack;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI;
using XF.Material.Forms.UI.Dialogs;
#endregion

namespace Gem2Go.views
{
    public class inseratDetailView : MasterDetailView
    {
        /// <summary>
        /// Holds the item built from the first list entry. It is assigned on the main thread inside
        /// loadDetailData.
        /// </summary>
        private inseratItem itemData { get; set; }

        public inseratDetailView()
        {

        }

        public override bool CanShare()
        {
            return true;
        }
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // The query sends detailonr and onrgnr as parameters, and .Result blocks the calling
            // thread until the list arrives.
            List<jsonInseratListItem> inseratlist = connection.getDataList<jsonInseratListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;

            // A null or empty list builds nothing, so the page keeps no content.
            if (inseratlist != null && inseratlist.Count > 0)
            {
                // All view construction runs on the main thread because it changes UI elements.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Stays false until a section is added, so the first section gets no separator
                    // above it. For example, with both Text and Kontakt set, Text is added without
                    // a line and Kontakt gets one.
                    bool lastContainer = false;

                    itemData = new inseratItem();
                    // Only the first entry is used, even if the list holds more.
                    itemData.loadFromJson(connection.Gnr, false, inseratlist[0]);

                    if (!string.IsNullOrEmpty(itemData.Datei))
                    {
                        addActionBarItem(ActionType.File, new FileData()
                        {
                            FileUrl = itemData.Datei,
                            FileSize = itemData.DateiSize,
                            FileBez = itemData.DateiBez,
                            FileExtension = itemData.DateiExtension
                        }, AppResourceTexts.lblFile);
                    }
                    if (!string.IsNullOrEmpty(itemData.Email))
                    {
                        addActionBarItem(ActionType.Mail, new ContactData() { EMail = itemData.Email });
                    }
                    if (!string.IsNullOrEmpty(itemData.Link))
                    {
                        addActionBarItem(ActionType.Web, itemData.Link);
                    }

                    // The subtitle is prefixed with the date label, or null when SubTitle is null.
                    // The fourth argument is true only when no action-bar item was added above, so
                    // this call must follow those additions.
                    LoadStartElements(itemData.Image, itemData.Title, itemData.SubTitle != null ? AppResourceTexts.lblDatum + ": " + itemData.SubTitle : null, !hasActionBarItems(), false, true);

                    addActionsGrid(false);

                    if (!string.IsNullOrEmpty(itemData.Text))
                    {
                        if (lastContainer)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        lastContainer = true;

                        WebViewRender webView = new WebViewRender(false, false, true);
                        webView.HtmlBodyContent = itemData.Text;

                        addContainer(ContainerType.FullWidth, webView);
                    }

                    if (!string.IsNullOrEmpty(itemData.Kontakt))
                    {
                        if (lastContainer)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        lastContainer = true;

                        TextLabel headerLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        headerLabel.Text = AppResourceTexts.lblKontakt;

                        WebViewRender webView = new WebViewRender(true, false, true);
                        webView.HtmlBodyContent = itemData.Kontakt;

                        addContainer(ContainerType.FullWidth, webView, headerLabel);
                    }

                    // The same email and link that may already have action-bar entries are passed
                    // here as well.
                    StackLayout contactBlock = addContactBlock(AppResourceTexts.contactAdress, new ContactBlockData()
                    {
                        EMail = itemData.Email,
                        Web = itemData.Link,
                        WebBez = itemData.LinkBez
                    });
                    // addContactBlock can return null, and then neither a separator nor a
                    // container is added.
                    if (contactBlock != null)
                    {
                        if (lastContainer)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        lastContainer = true;

                        addContainer(ContainerType.Content, contactBlock, true, true);
                    }
                });
            }
        }
    }
}
