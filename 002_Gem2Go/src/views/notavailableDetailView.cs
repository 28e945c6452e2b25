/*
 * Builds a fixed page for unavailable content: Yes and Cancel actions, a platform-specific image,
 * a hidden line container, and a centered title and text. It reads neither the connection nor the
 * loading data. All UI construction runs on the main thread.
 */
using System.Collections.Generic;

using Xamarin.Forms;

using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;

namespace Gem2Go.views
{
    public class notavailableDetailView : MasterDetailView
    {
        static List<int> notificationSent = new List<int>();
        busyIndicatorView busyIndicator;
        notAvailable itemData { get; set; }

        public notavailableDetailView(busyIndicatorView busyIndicator)
        {
            // Kept from the caller.
            this.busyIndicator = busyIndicator;
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                addActionBarItem(ActionType.NotAvaliableYes, null, AppResourceTexts.btnYes);
                addActionBarItem(ActionType.NotAvaliableNo, null, AppResourceTexts.btnCancel);
                addActionsGrid(false);

                var img = new TaggedImage
                {
                    Source = ImageSource.FromFile(DeviceExtensions.OnPlatform("iTorreVia_mehr.png", "iTorreVia_mehr.png", "Assets/iTorreVia_mehr.png"))
                };
                addContainer(ContainerType.FullWidth, img);

                addContainer(ContainerType.Line, new StackLayout() { IsVisible = false });

                var layout = new StackLayout();
                var labelTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderTitle);
                // The title color is bound to the theme's ColorAction, so it follows theme
                // changes.
                labelTitle.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorAction)));
                labelTitle.Text = AppResourceTexts.lblNotAvailableTextHdr;
                var labelText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                labelText.HorizontalTextAlignment = TextAlignment.Center;
                labelText.Text = AppResourceTexts.lblNotAvailableTextTxt;
                layout.Children.Add(labelTitle);
                layout.Children.Add(labelText);
                addContainer(ContainerType.Content, layout);

                // The image alt text repeats the page text; on every platform except iOS it is
                // prefixed with the sprbildfor label.
                img.AltText = (Device.RuntimePlatform != Device.iOS ? AppResourceTexts.sprbildfor + " " : "") + AppResourceTexts.lblNotAvailableTextTxt;
            });
        }
    }
}
