/*
 * Loads a list of FAQ entries for the requested function and shows each one as a collapsible panel
 * in the detail view. The list is fetched synchronously, and the page is then built on the main
 * thread. A start header is set first, then every entry with both a title and a body becomes a
 * rounded panel holding an expander with an HTML label.
 */
using gem2go.data;
using gem2go.data.json;
using Xamarin.Forms;

namespace Gem2Go.views
{

    public class bonusweltInfoDetailView : MasterDetailView
    {

      
        // the embedded OpenSans font of the iOS text view; its data is not in the sources
        const string c_nativeFontSourceBase64 = "";

        public bonusweltInfoDetailView() { }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            var funktion = data.Funktion;
            // Blocks the calling thread on the request's Result until the list is returned.
            var faqs = connection.getDataList<jsonFaqListItem>(funktion.ToString()).Result;

            // A null list adds nothing, not even the start header.
            if (faqs != null)
            {
                // All view construction happens here because Xamarin.Forms elements must be
                // changed on the UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    LoadStartElements(null, AppResourceTexts.lblBonusInfoUndHIlfe);
                    foreach (var item in faqs)
                    {

                        // Entries missing either the body text or the title are skipped silently.
                        if (!string.IsNullOrEmpty(item.text) && !string.IsNullOrEmpty(item.bez))
                        {

                            StackLayout contentLayout = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };

                            TextLabel textLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null);
                            textLabel.HorizontalTextAlignment = TextAlignment.Start;

                            var html = item.text;
                            if (Device.RuntimePlatform == "iOS")
                            {
                                string tc = ThemeColor.Instance.ColorDetailText.ToHex();
                                // ToHex yields "#AARRGGBB", so skipping three characters drops the
                                // '#' and alpha, e.g. "#FF336699" becomes "336699".
                                tc = tc.Substring(3);
                                // On iOS the HTML body is wrapped in a document whose style
                                // applies the theme colour and the label's font size.
                                html = "<html><head><style type =\"text/css\"> @font-face {{ font-family: 'OpenSans';  src: url(data:application/x-font-woff;charset=utf-8;base64," + c_nativeFontSourceBase64 + "); format('woff');   font-weight: normal; font-style: normal; }}" +
                                    " body{font-family: 'OpenSans';color:#" + tc + ";font-size:" +
                                    ((int)textLabel.CustomFontSize).ToString() + ";}</style></head><body>" + html + "</body></html>";
                            }
                            textLabel.Text = html;
                            textLabel.TextType = TextType.Html;

                            contentLayout.Children.Add(textLabel);

                            // The expander starts open only for the entry whose number matches the
                            // requested DetailOnr.
                            Expander expander = GetExpander(item.bez, contentLayout, item.onrAsInt == data.DetailOnr);

                            Grid grid = new Grid() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                            grid.Children.Add(expander);


                            // The corner radius scales with reduzeFaktor, and clipping keeps the
                            // expander inside the rounded corners.
                            Xamarin.Forms.PancakeView.PancakeView pc = new Xamarin.Forms.PancakeView.PancakeView()
                            {
                                Border = new Xamarin.Forms.PancakeView.Border() { Thickness = 0, Color = Color.Transparent },
                                CornerRadius = 10 * LayoutSettings.reduzeFaktor,
                                Padding = 0,
                                Content = grid,
                                HasShadow = false,
                                IsClippedToBounds = true
                            };


                            var sl = new StackLayout() { Spacing = 0 };


                            sl.Children.Add(pc);
                            // Each entry becomes its own content container, in list order.
                            addContainer(ContainerType.Content, sl);
                        }
                    }
                });
            }
        }
    }
}
