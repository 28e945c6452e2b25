using System.Collections.Generic;
using FFImageLoading.Forms;
using gem2go.data.json;
using gem2go.data.sql;
using Syncfusion.SfImageEditor.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gem2Go.views
{
    public partial class textDetailView : MasterDetailView
    {
        /// <summary>
        /// Builds the page for a stored item.
        /// </summary>
        private void addContent(textItem textItem)
        {
            this.LoadStartElements(null, textItem.Title, null, false, false, true, false, null);
            // The body view is added only when there is text, so an item with a title and no body
            // shows just the title.
            if (!string.IsNullOrEmpty(textItem.Text))
            {
                WebViewRender labelText = new WebViewRender(false, false, true)
                {
                    HtmlBodyContent = textItem.Text
                };
                this.addContainer(ContainerType.FullWidth, labelText, null, null, null);
            }
        }

        // A municipality without a text answers an empty list: the detail then stays empty.
        private void OnShowDetail(object sender, ActionLoadEventArgs e)
        {
            if (((List<jsonTextListItem>)e.ActionList)?.Count > 0)
                addJsonContent((List<jsonTextListItem>)e.ActionList, _loaderData.DetailOnrGnr);
        }

        private void addJsonContent(List<jsonTextListItem> text, int gnr)
        {
            textItem item = new textItem();
            // Only the first list entry is read; OnShowDetail hands on only a list with entries.
            item.loadFromJson(gnr, false, text[0]);
            this.LoadStartElements(null, item.Title, null, false, false, true, false, null);
            if (!string.IsNullOrEmpty(item.Text))
            {
                WebViewRender labelText = new WebViewRender(false, false, true)
                {
                    HtmlBodyContent = item.Text
                };
                this.addContainer(ContainerType.FullWidth, labelText, null, null, null);
            }
        }
    
        // A text detail has no tabs of its own to count.
        private void calcCountOfTabs()
        {
        }
}
}
