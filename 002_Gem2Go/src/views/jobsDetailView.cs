/*
 * Shows the detail screen for one job listing. When the loading data carries no ready jobListItem,
 * the code fetches the detail synchronously over the connection, turns the first returned job into
 * a jobListItem and stores it back as the source item. It then builds the layout on the main
 * thread: action bar items, a header with title and date, and optional sections for teaser HTML,
 * job fields, location and company. A separator line is drawn only between sections that are
 * actually shown.
 */
using System;
using System.Collections.Generic;
using Gem2Go.Contracts;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class jobsDetailView : MasterDetailView
    {
        /// <summary>
        /// Holds the item being shown. It is assigned inside the main-thread callback, so it stays
        /// null until loading reaches that point.
        /// </summary>
        jobListItem itemData { get; set; }
        public jobsDetailView(string typId = null) : base()
        {

        }

        /// <summary>
        /// Sharing is offered for every job detail, whatever item is loaded.
        /// </summary>
        public override bool CanShare()
        {
            return true;
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            if (data != null)
            {
                // A source item that is missing or of another type triggers a server request. An
                // item that already is a jobListItem, such as one passed from the list, skips it.
                if (data.SourceItem == null || !(data.SourceItem is jobListItem))
                {
                    // Reading the task's Result blocks until the request finishes, so the fetch
                    // runs synchronously on the calling thread. The detail ids go to the server as
                    // query pairs.
                    var detailItems = connection.getDataList<jsonJobs>(data.Funktion.ToString(), new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
                    if (detailItems != null && detailItems.Count > 0)
                    {
                        var items = new List<jobListItem>();
                        // Only the first returned record is read. Each of its jobs is loaded from
                        // JSON and given the type names from that same record.
                        foreach (jsonJobListItem jsonItem in detailItems[0].jobs)
                        {
                            var item = new jobListItem();
                            ((itemBase)item).loadFromJson(connection.Gnr, true, (jsonDataItem)jsonItem);
                            item.loadTypen(detailItems[0]);
                            items.Add(item);
                        }
                        // Only the first built item is kept. If nothing was built, SourceItem
                        // keeps its old value, and the check below then skips the layout.
                        if (items.Count > 0)
                            data.SourceItem = items[0];
                    }
                }
            }
            // UI elements must be created on the main thread, so the whole layout build is posted
            // there.
            if (data != null && data.SourceItem is jobListItem)
                Device.BeginInvokeOnMainThread(() =>
                {
                    bool containerAdded = false;
                    itemData = data.SourceItem as jobListItem;

                    if (!String.IsNullOrEmpty(itemData.DetailUrl))
                    {
                        this.addActionBarItem(ActionType.Web, itemData.DetailUrl);
                    }

                    string title = ((itemBase)itemData).Title;
                    TextLabel label;
                    // The web action is added before this call, so the last argument is false when
                    // a detail URL exists. The date is converted to local time and shown as
                    // two-digit day, two-digit month and four-digit year.
                    LoadStartElements(null, title, itemData.Datum.ToLocalTime().ToString("dd.MM.yyyy"), !this.hasActionBarItems());
                    addActionsGrid();

                    if (!string.IsNullOrEmpty(itemData.Teaser))
                    {
                        // With no teaser but with location and company set, no line comes before
                        // the location section and one line comes before the company section.
                        if (containerAdded == true)
                        {
                            this.addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        containerAdded = true;

                        WebViewRender htmlRender = new WebViewRender(false, false, true);
                        htmlRender.HtmlBodyContent = itemData.Teaser;
                        this.addContainer(ContainerType.FullWidth, htmlRender);
                    }

                    if (itemData.TypIds != null)
                    {
                        if (containerAdded == true)
                        {
                            this.addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        containerAdded = true;

                        TextLabel title2 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                        title2.Text = AppResourceTexts.lblBerufsfelder;

                        StackLayout layout = new StackLayout();
                        // Each job type value becomes one plain label, stacked under the bold
                        // heading.
                        foreach (var item in itemData.JobTyps)
                        {
                            label = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                            label.Text = item.Value;
                            layout.Children.Add(label);
                        }
                        this.addContainer(ContainerType.Content, layout, title2);
                    }

                    if (!String.IsNullOrEmpty(itemData.Ortname))
                    {
                        if (containerAdded == true)
                        {
                            this.addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        containerAdded = true;

                        TextLabel title2 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                        title2.Text = AppResourceTexts.lblDienstort;
                        label = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                        label.Text = itemData.Ortname;

                        this.addContainer(ContainerType.Content, label, title2);
                    }

                    if (!string.IsNullOrEmpty(itemData.FirmenName))
                    {
                        if (containerAdded == true)
                        {
                            this.addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        containerAdded = true;

                        TextLabel title2 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                        title2.Text = AppResourceTexts.lblFirma;

                        label = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                        label.Text = itemData.FirmenName;

                        this.addContainer(ContainerType.Content, label, title2);
                    }

                    if (!String.IsNullOrEmpty(itemData.ProviderLogoUrl))
                    {
                        // The list holds the service caption, the logo URL with objId=5 replaced
                        // by objId=4, and a null third entry.
                        this.addActionBarItem(ActionType.Provider, new List<string>() { AppResourceTexts.lblServiceVon, itemData.ProviderLogoUrl.Replace("objId=5", "objId=4"), null });
                        // The actions grid is built again, this time with true, once the provider
                        // item exists.
                        addActionsGrid(true);
                    }
                });


        }
    }
}
