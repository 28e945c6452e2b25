/*
 * Builds a fresh view tree for one highlight entry: a grid row holding a rounded frame around the
 * layered AbsoluteLayout that getDarkedImage returns for a cached image. A translucent bar at the
 * bottom shows the bound title, and in bonus-world mode the bar takes the theme color and a
 * top-right badge with a bound icon is added. A shimmer placeholder covers the image until
 * AfterLoading fires. The Title, Image, TypIcon, TypIconVisible and Item bindings resolve against
 * whatever binding context the row is given, and tapping the row forwards to DoSwitchContent.
 */
using System;
using Gem2Go.Contracts.ViewModels;
using Gem2Go.Contracts.Views;
using Gem2Go.core;
using Xamarin.Forms;
using PancakeView = Xamarin.Forms.PancakeView;

namespace Gem2Go.views
{
    public partial class GemeindeStartView : ViewContainer, IGemeindeStartView
    {
        object CreateHighLightItem()
        {
            // The horizontal padding is a quarter of the content spacing, so a ContentSpacingLeft
            // of 20 gives 5 units on the left.
            var itemRow = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star } },
                RowDefinitions = new RowDefinitionCollection { new RowDefinition() },
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 4, 0,
                LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 4, 0)
            };
            // The shimmer built later copies these two sizes, so it matches the image exactly.
            CachedImageFF? imgStart = new CachedImageFF
            {
                HeightRequest = isvcCarousel.PreferedHeight,
                WidthRequest = isvcCarousel.PreferedWidth,
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.Start
            };
            // The image stays out of the accessibility tree until a title arrives; on iOS the
            // title handler then adds it back with that title as its name.
            AutomationProperties.SetIsInAccessibleTree(imgStart, false);
            // Bounds of (0,0,1,1) with only SizeProportional place the view at absolute 0,0 with
            // the parent's full width and height.
            AbsoluteLayout.SetLayoutBounds(imgStart, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(imgStart, AbsoluteLayoutFlags.SizeProportional);
            // Later steps add the bar and badge to graph and insert the shimmer at index 1, so
            // graph must already have at least one child.
            AbsoluteLayout? graph = base.getDarkedImage(imgStart);
            AbsoluteLayout.SetLayoutBounds(graph, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(graph, AbsoluteLayoutFlags.SizeProportional);
            var aerkMain = new AbsoluteLayout() { VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.FillAndExpand };
            // In bonus-world mode only the color changes; the 0.65 opacity applies in both modes.
            var boxLead = new BoxView()
            {
                Color = Color.Black,
                Opacity = 0.65,
            };

            if (Tools.IsBonusWorld)
            {
                boxLead.Color = ThemeColor.Instance.ColorBonusWeltMainColor;
            }

            AbsoluteLayout.SetLayoutBounds(boxLead, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(boxLead, AbsoluteLayoutFlags.SizeProportional);
            // The CornerRadius order is top-left, top-right, bottom-left, bottom-right, so only
            // the bottom corners round, matching the frame's 10×reduzeFaktor radius.
            var aerkLead = new PancakeView.PancakeView()
            {
                Border = new PancakeView.Border { Thickness = 0, Color = Color.Transparent },
                CornerRadius = new CornerRadius(0, 0, 10 * LayoutSettings.reduzeFaktor, 10 * LayoutSettings.reduzeFaktor),
                Padding = 0,
                Content = boxLead,
                HasShadow = false,
                IsClippedToBounds = true,
            };
            AbsoluteLayout.SetLayoutBounds(aerkLead, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(aerkLead, AbsoluteLayoutFlags.SizeProportional);

            aerkMain.Children.Add(aerkLead);

            TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderTitle);
            var titleStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 5 * LayoutSettings.reduzeFaktor,
                                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 5 * LayoutSettings.reduzeFaktor)
            }
                .AddChild(lblTitle);
            // The two-line limit applies only outside bonus-world mode; tail truncation cuts off
            // overflow in both modes.
            if (!Tools.IsBonusWorld)
            {
                lblTitle.Lines = 2;
            }
            lblTitle.LineBreakMode = LineBreakMode.TailTruncation;
            lblTitle.VerticalTextAlignment = lblTitle.HorizontalTextAlignment = TextAlignment.Center;
            lblTitle.TextColor = Color.White;
            // With SizeProportional alone, the 1 in the Y slot is an absolute offset of one unit,
            // while width and height fill the bar.
            AbsoluteLayout.SetLayoutBounds(titleStack, new Rectangle(0, 1, 1, 1));
            AbsoluteLayout.SetLayoutFlags(titleStack, AbsoluteLayoutFlags.SizeProportional);
            aerkMain.Children.Add(titleStack);

            // PositionProportional makes Y=1 the bottom edge, and a height of -1 means auto-size,
            // so the HeightRequest set below decides the bar's height.
            AbsoluteLayout.SetLayoutBounds(aerkMain, new Rectangle(0, 1, 1, -1));
            AbsoluteLayout.SetLayoutFlags(aerkMain, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.PositionProportional);

            // The bar height scales with the title font: at size 16 it is 32 in bonus-world mode
            // and 16×3.5 = 56 otherwise, which leaves room for two lines.
            if (Tools.IsBonusWorld)
            {
                aerkMain.HeightRequest = lblTitle.CustomFontSize * 2;
            }
            else
            {
                aerkMain.HeightRequest = lblTitle.CustomFontSize * (2 + 1.5);
            }


            graph.Children.Add(aerkMain);
            if (Tools.IsBonusWorld)
            {
                // The badge rounds only its top-right and bottom-left corners, following the
                // frame's top-right curve.
                var aerkTop = new AbsoluteLayout() { VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.End };
                var boxTop = new BoxView()
                {
                    Color = ThemeColor.Instance.ColorBonusWeltMainColor,
                    Opacity = 0.65,
                };
                AbsoluteLayout.SetLayoutBounds(boxTop, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(boxTop, AbsoluteLayoutFlags.SizeProportional);
                var aerkTopLeft = new PancakeView.PancakeView()
                {
                    Border = new PancakeView.Border { Thickness = 0, Color = Color.Transparent },
                    CornerRadius = new CornerRadius(0, 10 * LayoutSettings.reduzeFaktor, 10 * LayoutSettings.reduzeFaktor, 0),
                    Padding = 0,
                    Content = boxTop,
                    HasShadow = false,
                    IsClippedToBounds = true,
                };
                AbsoluteLayout.SetLayoutBounds(aerkTopLeft, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(aerkTopLeft, AbsoluteLayoutFlags.SizeProportional);

                aerkTop.Children.Add(aerkTopLeft);

                // FATicket is only the starting glyph; the TypIcon binding set just below takes
                // over the Text property.
                var imgIcon = new FontAwesomeIconTextLabel()
                {
                    CustomFont = TextLabel.FontStyle.FontAwesomeSolid,
                    CustomFontSize = lblTitle.CustomFontSize,
                    TextColor = lblTitle.TextColor,
                    Text = FontAwesome.FATicket
                };

                imgIcon.SetBinding(Label.TextProperty, "TypIcon");
                imgIcon.VerticalTextAlignment = imgIcon.HorizontalTextAlignment = TextAlignment.Center;

                var imgIconcontainer = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                }
                    .AddChild(imgIcon);

                AbsoluteLayout.SetLayoutBounds(imgIconcontainer, new Rectangle(0, 1, 1, 1));
                AbsoluteLayout.SetLayoutFlags(imgIconcontainer, AbsoluteLayoutFlags.SizeProportional);


                aerkTop.Children.Add(imgIconcontainer);

                // X=1 and Y=0 in proportional mode anchor the badge to the top-right, and the -1
                // height defers to the HeightRequest below.
                AbsoluteLayout.SetLayoutBounds(aerkTop, new Rectangle(1, 0, 1, -1));
                AbsoluteLayout.SetLayoutFlags(aerkTop, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.PositionProportional);
                // The height is the icon size plus 10×reduzeFaktor above and below, so a size of
                // 16 with a factor of 1 gives 36.
                aerkTop.HeightRequest = imgIcon.CustomFontSize + (2 * (10 * LayoutSettings.reduzeFaktor));
                // The badge shifts one unit right and one unit up from its anchored position.
                aerkTop.TranslationX = 1;
                aerkTop.TranslationY = -1;
                // The badge appears only when the item's TypIconVisible is true.
                aerkTop.SetBinding(VisualElement.IsVisibleProperty, "TypIconVisible");

                graph.Children.Add(aerkTop);
            }


            // The shimmer's colors are theme bindings rather than fixed values, so they follow
            // ThemeColor changes.
            var shimmer = new Syncfusion.XForms.Shimmer.SfShimmer()
            {
                CustomView = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star } },
                    RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = GridLength.Star } },
                }
                .AddChild(new BoxView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand }
                    .SetBindingExt(BoxView.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundEven))), 0, 0),
                WidthRequest = imgStart.WidthRequest,
                HeightRequest = imgStart.HeightRequest,
            }
                .SetBindingExt(Syncfusion.XForms.Shimmer.SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorWhite)))
                .SetBindingExt(Syncfusion.XForms.Shimmer.SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundEven)));
            AbsoluteLayout.SetLayoutBounds(shimmer, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(shimmer, AbsoluteLayoutFlags.SizeProportional);
            // Later children draw on top, so inserting at index 1 puts the shimmer beneath the bar
            // and badge already added, which keep showing while it runs.
            graph.Children.Insert(1, shimmer);

            // The hide is marshalled to the main thread because AfterLoading does not promise
            // which thread it runs on; if the image never loads, the shimmer stays.
            imgStart.AfterLoading += (object? sender, EventArgs ev) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    shimmer.IsActive = false;
                    shimmer.IsVisible = false;
                });
            };
            // The handler is attached before the Title binding at the end, so the first bound
            // title also sets the accessible name: on the row outside iOS, and on the image on
            // iOS.
            lblTitle.PropertyChanged += (object? sender, System.ComponentModel.PropertyChangedEventArgs ev) =>
            {
                if (ev.PropertyName == Label.TextProperty.PropertyName)
                {
                    if (Device.RuntimePlatform != Device.iOS)
                    {
                        AutomationProperties.SetIsInAccessibleTree(itemRow, true);
                        AutomationProperties.SetName(itemRow, (lblTitle as Label).Text);
                    }
                    else
                    {
                        AutomationProperties.SetIsInAccessibleTree(imgStart, true);
                        AutomationProperties.SetName(imgStart, (lblTitle as Label).Text);
                    }

                }
            };

            lblTitle.SetBinding(Label.TextProperty, "Title");
            // The image source binds to the item's Image property, with isvcCarousel as the
            // converter that resizes its URL.
            imgStart.SetBinding(CachedImageFF.CacheUrlSource, "Image", BindingMode.OneWay, isvcCarousel);
            // Clipping to bounds lets the 10×reduzeFaktor radius trim the image, shimmer and
            // overlays inside graph.
            var frameMain = new PancakeView.PancakeView()
            {
                Border = new PancakeView.Border { Thickness = 0, Color = Color.Transparent },
                CornerRadius = 10 * LayoutSettings.reduzeFaktor,
                Padding = 0,
                Content = graph,
                HasShadow = false,
                IsClippedToBounds = true,
            };
            itemRow.Children.Add(frameMain, 0, 0);

            var tapGest = new TapGestureRecognizer();
            // The bound Item travels as the recognizer's CommandParameter, and the Tapped handler
            // passes the recognizer on as sender.
            tapGest.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Item");
            tapGest.Tapped += (object? sender, EventArgs ev) =>
            {
                DoSwitchContent(sender, ev);
            };
            itemRow.GestureRecognizers.Add(tapGest);
            // Outside iOS the whole row is accessible from the start; on iOS only the image joins
            // the tree, once a title is set.
            if (Device.RuntimePlatform != Device.iOS)
            {
                AutomationProperties.SetIsInAccessibleTree(itemRow, true);
            }

            return itemRow;
        }
        /// <summary>
        /// Passes sender and arguments to DoSwitchContent unchanged, the same forwarding the row's
        /// tap handler does.
        /// </summary>
        void HighLightItemTapped(object? sender, EventArgs ev)
        {
            DoSwitchContent(sender, ev);
        }
    }
}
