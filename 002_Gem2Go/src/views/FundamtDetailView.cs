/*
 * Builds the detail page for a single fundamtItem. loadDetailData uses the item handed over in
 * SourceItem; when there is none, it fetches the item from the server by DetailOnr and
 * DetailOnrGnr and takes the first result. All UI work then runs in one main-thread callback. That
 * callback first adds the phone, mail and contact action bar items, then the title header and
 * action grid, and then optional content blocks in a fixed order: opening hours, contact address,
 * categories, provider, message text. A local hasContentBlock flag is shared by those blocks, so a
 * separator line appears only between blocks and never above the first.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using gem2go.data;
using gem2go.data.json;

namespace Gem2Go.views
{
    public class fundamtDetailView : MasterDetailView
    {
        /// <summary>
        /// The item currently displayed; it is assigned on the main thread inside loadDetailData
        /// before any block reads it.
        /// </summary>
        private gem2go.data.sql.fundamtItem itemData { get; set; }

        public fundamtDetailView(string typId = null)
        {
        }

        public override bool CanShare()
        {
            return true;
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            if (data != null)
            {
                // A SourceItem that is missing or of another type means no usable office object
                // was handed over, so it is fetched here and waited on synchronously through
                // .Result.
                if (data.SourceItem == null ||
                    !(data.SourceItem is gem2go.data.sql.fundamtItem))
                {
                    var item = connection.getDataList<jsonFundamt>(data.Funktion.ToString(), new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
                    if (item != null && item.Count > 0)
                    {
                        List<gem2go.data.sql.fundamtItem> li = new List<gem2go.data.sql.fundamtItem>();
                        foreach (jsonFundamtListItem json in item[0].fundamt)
                        {
                            gem2go.data.sql.fundamtItem ili = new gem2go.data.sql.fundamtItem();
                            // Each item takes its type names from the response's shared type list,
                            // and the response-wide meldungstext is copied into every entry.
                            ili.loadFromJson(connection.Gnr, true, json);
                            ili.loadTypen(item[0]);
                            ili.Meldungstext = item[0].meldungstext;
                            li.Add(ili);
                        }
                        // A response with zero offices leaves SourceItem as it was. If the list is non-empty,
                        // SourceItem becomes the first office, so the check below passes.
                        if (li.Count > 0)
                        {
                            data.SourceItem = li[0];
                        }
                    }
                }

                // Checked again because the fetch may have returned nothing; in that case no UI is
                // built at all.
                if (data != null && data.SourceItem is gem2go.data.sql.fundamtItem)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        bool hasContentBlock = false;
                        itemData = (data.SourceItem as gem2go.data.sql.fundamtItem);

                        if (!string.IsNullOrEmpty(itemData.Tel))
                        {
                            addActionBarItem(ActionType.Telefon, new ContactData { Telefon1 = itemData.Tel }, null, null);
                        }

                        if (!string.IsNullOrEmpty(itemData.Email))
                        {
                            addActionBarItem(ActionType.Mail, new ContactData { EMail = itemData.Email }, null, null);
                        }
                        
                        if (!string.IsNullOrEmpty(itemData.Title))
                        {
                            // The contact entry is offered only when there is a Title and at least
                            // one of phone or email. For example, an office with only a fax number
                            // gets no phone, mail or contact item.
                            if (!string.IsNullOrEmpty(itemData.Tel) || !string.IsNullOrEmpty(itemData.Email))
                            {
                                addActionBarItem(ActionType.Contact, new ContactData { Nachname = itemData.Fundbuero, Strasse = itemData.Strasse, Ort = itemData.Ort, Telefon1 = itemData.Tel, EMail = itemData.Email }, null, null);
                            }
                        }

                        // Called after the action bar items are added so that hasActionBarItems()
                        // reflects them; its fourth argument is true only when none were added.
                        LoadStartElements(null, itemData.Title, null, !hasActionBarItems(), false, true);
                        addActionsGrid(false);

                        // Opening hours are the first block, so hasContentBlock is still false
                        // here and this block never gets a leading line.
                        if (!string.IsNullOrWhiteSpace(itemData.Oeffnungszeiten))
                        {
                            if (hasContentBlock)
                            {
                                addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                            }

                            hasContentBlock = true;

                            var lblOpenTimes = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                            lblOpenTimes.Text = AppResourceTexts.lblOpenTimes;
                            // The opening hours are HTML, so they are rendered in a WebViewRender
                            // under a bold label.
                            var webView = new WebViewRender(true, false, true);
                            webView.HtmlBodyContent = itemData.Oeffnungszeiten;
                            addContainer(ContainerType.FullWidth, webView, lblOpenTimes);
                        }

                        var contactLayout = addContactBlock(AppResourceTexts.contactAdress, new ContactBlockData { Bezeichnung = itemData.Fundbuero, Ort = itemData.Ort, Strasse = itemData.Strasse, Telefon1 = itemData.Tel, FaxNummer = itemData.Fax, EMail = itemData.Email });
                        // addContactBlock may return null, and then the address section and its
                        // separator are both skipped.
                        if (contactLayout != null)
                        {
                            if (hasContentBlock)
                            {
                                addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                            }

                            hasContentBlock = true;
                            addContainer(ContainerType.Content, contactLayout, true, true, null, null, true);
                        }

                        // int.MinValue marks an item without a type. Otherwise every name in
                        // FundamtTyps is listed under one bold heading. For example, with no
                        // opening hours but an address, the address gets no line above it while
                        // this block does.
                        if (itemData.TypId != int.MinValue)
                        {
                            if (hasContentBlock)
                            {
                                addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                            }

                            hasContentBlock = true;

                            StackLayout catLayout = new StackLayout();

                            var lblCat = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                            lblCat.Text = AppResourceTexts.lblKategorie;
                            catLayout.Children.Add(lblCat);

                            foreach (gem2go.data.sql.fundamtFilterItem filter in itemData.FundamtTyps)
                            {
                                lblCat = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                                lblCat.Text = filter.Bezeichnung;
                                catLayout.Children.Add(lblCat);
                            }

                            addContainer(ContainerType.Content, catLayout, true, true, null, null, true);
                        }

                        if (!string.IsNullOrEmpty(itemData.ProviderLogoUrl))
                        {
                            // The provider entry is added after the content blocks, and
                            // addActionsGrid is called a second time with true. The logo URL has
                            // its "objId=5" text replaced by "objId=4" before it is passed.
                            addActionBarItem(ActionType.Provider, new List<string> { AppResourceTexts.lblServiceVon, itemData.ProviderLogoUrl.Replace("objId=5", "objId=4"), null });
                            addActionsGrid(true);
                        }

                        if (!string.IsNullOrEmpty(itemData.Meldungstext))
                        {
                            if (hasContentBlock)
                            {
                                addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                            }

                            hasContentBlock = true;

                            // The message text is HTML rendered full width as the last block, with
                            // a separator only if some block came before it.
                            var webView = new WebViewRender(false, false, true);
                            webView.HtmlBodyContent = itemData.Meldungstext;
                            addContainer(ContainerType.FullWidth, webView);
                        }
                    });
                }
            }
        }
    }
}
