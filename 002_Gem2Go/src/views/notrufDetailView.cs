/*
 * Shows the detail page of one emergency entry, fetched by its detailonr and onrgnr. Only the
 * first item of the returned list is used and becomes itemData. The page is then built on the main
 * thread in this order: an optional phone action, the start elements, the action grid, a contact
 * block and an HTML text block. Nothing is built when the request yields null or an empty list.
 */
using System.Collections.Generic;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Gem2Go.views;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
namespace Gem2Go.views
{
    public class notrufDetailView : MasterDetailView
    {
        /// <summary>
        /// Null until a detail request returns at least one item; it is set inside the main-thread
        /// callback.
        /// </summary>
        notrufItem itemData;
        public notrufDetailView() : base()
        {
            itemData = null;
        }
        public override bool CanShare()
        {
            return true;
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            var notruflist = connection.getDataList<jsonNotrufListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
            if (notruflist != null && notruflist.Count > 0)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Records whether a block has been added, so a separator line goes only
                    // between blocks and never before the first. With both a contact block and
                    // text present, the order is Content, Line, FullWidth.
                    bool lastElement = false;
                    itemData = new notrufItem();
                    itemData.loadFromJson(connection.Gnr, false, notruflist[0]);
                    if (!string.IsNullOrEmpty(itemData.tel))
                    {
                        addActionBarItem(MasterDetailView.ActionType.Telefon, new ContactData
                        {
                            Telefon1 = itemData.tel,
                            Nachname = itemData.Title
                        });
                    }
                    // Runs after the phone action is added, so hasActionBarItems already reflects
                    // it. The fourth argument is true only when no phone number was set.
                    LoadStartElements(null, itemData.Title, null, !hasActionBarItems(), false, true, false);
                    addActionsGrid();
                    var contactBlock = addContactBlock(AppResourceTexts.contactContact, new ContactBlockData()
                    {
                        Nachname = itemData.Title,
                        Telefon1 = itemData.tel,
                        Web = itemData.web
                    });
                    if (contactBlock != null)
                    {
                        if (lastElement)
                        {
                            addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        lastElement = true;
                        addContainer(MasterDetailView.ContainerType.Content, contactBlock);
                    }
                    if (!string.IsNullOrEmpty(itemData.text))
                    {
                        var itemText = new WebViewRender(false, false, true);
                        itemText.HtmlBodyContent = itemData.text;
                        if (lastElement)
                        {
                            addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        lastElement = true;
                        addContainer(MasterDetailView.ContainerType.FullWidth, itemText);
                    }

                });
            }
        }
    }
}
