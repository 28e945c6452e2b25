/*
 * Builds the item template for a highlights carousel: each item is a padded grid holding a
 * rounded, clipped frame. Inside that frame sit an image, a loading shimmer, a translucent title
 * bar at the bottom and, in the bonus world, a type icon at the top. Item data reaches these views
 * only through bindings to Title, Image, TypIcon, TypIconVisible and Item on the binding context.
 * The shimmer is hidden once the image reports it has loaded, the accessible name follows the
 * title text, and a tap passes control to DoSwitchContent.
 */
using FFImageLoading;
using Gem2Go.Contracts;
using Gem2Go.Contracts.Models;
using Gem2Go.Contracts.Views;
using Newtonsoft.Json;
using Syncfusion.XForms.Buttons;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;

namespace Gem2Go.views
{
    public partial class GemeindeStartView : ViewContainer, IGemeindeStartView
    {
        /// <summary>
        /// Returns a template rather than a view, so the factory lambda runs once per item view
        /// created. Every item therefore gets its own views and event handlers, while the layout
        /// settings, theme and isvcCarousel are shared.
        /// </summary>
        protected DataTemplate getHighLightTemplate()
        {
            return new DataTemplate(() =>
            {
                var itemRow = new Grid();
                itemRow.ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star } };
                itemRow.RowDefinitions = new RowDefinitionCollection { new RowDefinition() };
                // Horizontal padding is a quarter of the content spacing on each side; for
                // example, a left spacing of 20 gives 5.
                itemRow.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 4, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 4, 0);

                #region Normal
                // The requested size comes from isvcCarousel, the same object that converts the
                // image URL. The image and the shimmer laid over it are then both sized from those
                // values.
                CachedImageFF imgStart = new CachedImageFF()
                {
                    HeightRequest = isvcCarousel.PreferedHeight,
                    WidthRequest = isvcCarousel.PreferedWidth,
                    Aspect = Aspect.AspectFill,
                    VerticalOptions = LayoutOptions.Start,
                };
                // The image starts out hidden from accessibility. On iOS the title handler below
                // adds it back with a name.
                Xamarin.Forms.AutomationProperties.SetIsInAccessibleTree(imgStart, false);
                AbsoluteLayout.SetLayoutBounds(imgStart, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(imgStart, AbsoluteLayoutFlags.SizeProportional);

                // The caption bar, icon and shimmer are all added to the layout that
                // getDarkedImage returns for the image. That layout is also the content of the
                // rounded outer frame.
                var innerlayout = getDarkedImage(imgStart, 0, null, null);

                AbsoluteLayout.SetLayoutBounds(innerlayout, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(innerlayout, AbsoluteLayoutFlags.SizeProportional);

                var itemLayout = new AbsoluteLayout();
                itemLayout.VerticalOptions = LayoutOptions.End;
                itemLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

                // The bar behind the title is 65% opaque. In the bonus world only its color
                // changes, to the bonus main color.
                BoxView bvStart = new BoxView() { Color = Color.Black, Opacity = 0.65 };
                if (Tools.IsBonusWorld)
                {
                    bvStart.Color = ThemeColor.Instance.ColorBonusWeltMainColor;
                }

                AbsoluteLayout.SetLayoutBounds(bvStart, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(bvStart, AbsoluteLayoutFlags.SizeProportional);

                // Only the bottom corners are rounded (top left, top right, bottom left, bottom
                // right). With the same radius as the outer frame, the bar's edges follow that
                // frame's rounded bottom.
                var framStart = new Xamarin.Forms.PancakeView.PancakeView()
                {
                    Border = new Xamarin.Forms.PancakeView.Border
                    {
                        Thickness = 0,
                        Color = Color.Transparent,
                    },
                    CornerRadius = new CornerRadius(0, 0, 10 * LayoutSettings.reduzeFaktor, 10 * LayoutSettings.reduzeFaktor),
                    Padding = 0,
                    Content = bvStart,
                    HasShadow = false,
                    IsClippedToBounds = true,
                };
                AbsoluteLayout.SetLayoutBounds(framStart, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(framStart, AbsoluteLayoutFlags.SizeProportional);

                itemLayout.Children.Add(framStart);

                var whlLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 5 * LayoutSettings.reduzeFaktor, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 5 * LayoutSettings.reduzeFaktor)
                };

                TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderTitle);

                // Wenn Bonuswelt versuch die 50% weniger zu machen
                if (!Tools.IsBonusWorld)
                {
                    // Outside the bonus world the title is capped at two lines, and the tail
                    // truncation below cuts off the rest. In the bonus world the line count stays
                    // as getLayoutLabel set it.
                    lblTitle.Lines = 2;
                }

                lblTitle.LineBreakMode = LineBreakMode.TailTruncation;
                lblTitle.VerticalTextAlignment = TextAlignment.Center;
                lblTitle.HorizontalTextAlignment = TextAlignment.Center;
                lblTitle.TextColor = Color.White;

                whlLayout.Children.Add(lblTitle);

                // This stack uses y = 1 with size-proportional flags only, so the 1 is taken as an
                // absolute offset rather than a fraction.
                AbsoluteLayout.SetLayoutBounds(whlLayout, new Rectangle(0, 1, 1, 1));
                AbsoluteLayout.SetLayoutFlags(whlLayout, AbsoluteLayoutFlags.SizeProportional);

                itemLayout.Children.Add(whlLayout);

                // Position and width are proportional, so the bar is pinned to the bottom (y = 1)
                // at full width. Its height of -1 is the automatic size, so the HeightRequest set
                // below decides it.
                AbsoluteLayout.SetLayoutBounds(itemLayout, new Rectangle(0, 1, 1, -1));
                AbsoluteLayout.SetLayoutFlags(itemLayout, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

                if (Tools.IsBonusWorld)
                {
                    // The bar height scales with the title font size. With a font size of 16, it
                    // is 32 in the bonus world and 3.5 × 16 = 56 otherwise.
                    itemLayout.HeightRequest = lblTitle.CustomFontSize * 2;
                }
                else
                {
                    itemLayout.HeightRequest = lblTitle.CustomFontSize * 3.5;
                }

                innerlayout.Children.Add(itemLayout);

                if (Tools.IsBonusWorld)
                {
                    var itemBonusIconLayout = new AbsoluteLayout();
                    itemBonusIconLayout.VerticalOptions = LayoutOptions.Start;
                    itemBonusIconLayout.HorizontalOptions = LayoutOptions.End;

                    BoxView bvBonusIconStart = new BoxView() { Color = ThemeColor.Instance.ColorBonusWeltMainColor, Opacity = 0.65 };

                    AbsoluteLayout.SetLayoutBounds(bvBonusIconStart, new Rectangle(0, 0, 1, 1));
                    AbsoluteLayout.SetLayoutFlags(bvBonusIconStart, AbsoluteLayoutFlags.SizeProportional);

                    // This frame rounds the top-right and bottom-left corners. That matches the
                    // outer frame's top-right corner and rounds the icon box's inner corner.
                    var framBonusIconStart = new Xamarin.Forms.PancakeView.PancakeView()
                    {
                        Border = new Border
                        {
                            Thickness = 0,
                            Color = Color.Transparent,
                        },
                        CornerRadius = new CornerRadius(0, 10 * LayoutSettings.reduzeFaktor, 10 * LayoutSettings.reduzeFaktor, 0),
                        Padding = 0,
                        Content = bvBonusIconStart,
                        HasShadow = false,
                        IsClippedToBounds = true,
                    };
                    AbsoluteLayout.SetLayoutBounds(framBonusIconStart, new Rectangle(0, 0, 1, 1));
                    AbsoluteLayout.SetLayoutFlags(framBonusIconStart, AbsoluteLayoutFlags.SizeProportional);


                    itemBonusIconLayout.Children.Add(framBonusIconStart);

                    var whlBonusIconLayout = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    };

                    // The ticket glyph is only the initial text. The TypIcon binding on the next
                    // line replaces it once the binding context supplies a value.
                    FontAwesomeIconTextLabel lblBonusIcon = new FontAwesomeIconTextLabel()
                    {
                        CustomFont = TextLabel.FontStyle.FontAwesomeSolid,
                        CustomFontSize = lblTitle.CustomFontSize,
                        TextColor = lblTitle.TextColor,
                        Text = FontAwesome.FATicket
                    };
                    lblBonusIcon.SetBinding(FontAwesomeIconTextLabel.TextProperty, new Binding("TypIcon"));

                    lblBonusIcon.VerticalTextAlignment = TextAlignment.Center;
                    lblBonusIcon.HorizontalTextAlignment = TextAlignment.Center;

                    whlBonusIconLayout.Children.Add(lblBonusIcon);

                    AbsoluteLayout.SetLayoutBounds(whlBonusIconLayout, new Rectangle(0, 1, 1, 1));
                    AbsoluteLayout.SetLayoutFlags(whlBonusIconLayout, AbsoluteLayoutFlags.SizeProportional);

                    itemBonusIconLayout.Children.Add(whlBonusIconLayout);

                    AbsoluteLayout.SetLayoutBounds(itemBonusIconLayout, new Rectangle(1, 0, 1, -1));
                    AbsoluteLayout.SetLayoutFlags(itemBonusIconLayout, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

                    // Aufgrund des screen ändert sich vielleicht der padding, deshalb sicherstellen das icon in viereckig bleibt
                    itemBonusIconLayout.HeightRequest = lblBonusIcon.CustomFontSize + (2 * (10 * LayoutSettings.reduzeFaktor));
                    // Shifting the box one unit right and one unit up pushes it into the outer
                    // frame's clipped top-right corner.
                    itemBonusIconLayout.TranslationX = 1;
                    itemBonusIconLayout.TranslationY = -1;
                    // Whether the icon shows at all is decided per item by the TypIconVisible
                    // value.
                    itemBonusIconLayout.SetBinding(AbsoluteLayout.IsVisibleProperty, new Binding("TypIconVisible"));
                    innerlayout.Children.Add(itemBonusIconLayout);
                }

                // The shimmer is a single full-size box whose background, wave and base colors are
                // bound to the theme. Any theme color change therefore applies to it without
                // rebuilding the template.
                var shimmer = new Syncfusion.XForms.Shimmer.SfShimmer();
                var shimmerContent = new Grid();
                shimmerContent.ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                };
                shimmerContent.RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition{ Height = GridLength.Star },
                };
                BoxView wholeframeShimmer = new BoxView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };
                wholeframeShimmer.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundEven)));
                shimmerContent.Children.Add(wholeframeShimmer, 0, 0);
                shimmer.CustomView = shimmerContent;
                shimmer.WidthRequest = imgStart.WidthRequest;
                shimmer.HeightRequest = imgStart.HeightRequest;
                shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorWhite)));
                shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundEven)));

                AbsoluteLayout.SetLayoutBounds(shimmer, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(shimmer, AbsoluteLayoutFlags.SizeProportional);
                // Inserting at index 1 puts the shimmer after the layout's first child but before
                // the caption bar and icon added above, so those stay drawn on top of it. The
                // layout returned by getDarkedImage must already hold at least one child, or
                // Insert throws.
                innerlayout.Children.Insert(1, shimmer);

                // Both IsActive and IsVisible are turned off, so the animation stops and the
                // placeholder no longer covers the image. BeginInvokeOnMainThread queues the
                // change onto the UI thread.
                imgStart.AfterLoading += delegate
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        shimmer.IsActive = false;
                        shimmer.IsVisible = false;
                    });
                };
                // The accessible name is set whenever the bound title text changes, not once at
                // creation. Outside iOS the whole row carries the name; on iOS the image carries
                // it instead.
                lblTitle.PropertyChanged += (sender, ev) =>
                {
                    if (ev.PropertyName == Label.TextProperty.PropertyName)
                    {
                        if (Device.RuntimePlatform != Device.iOS)
                        {
                            AutomationProperties.SetIsInAccessibleTree(itemRow, true);
                            AutomationProperties.SetName(itemRow, lblTitle.Text);
                        }
                        else
                        {
                            AutomationProperties.SetIsInAccessibleTree(imgStart, true);
                            AutomationProperties.SetName(imgStart, lblTitle.Text);
                        }
                    }
                };
                // Title, TypIcon and Image bind to the item's BindingContext; isvcCarousel is the
                // converter that resizes the item's image URL.
                lblTitle.SetBinding(Label.TextProperty, new Binding("Title"));
                imgStart.SetBinding(CachedImageFF.CacheUrlSource, new Binding("Image", BindingMode.OneWay, isvcCarousel, null));

                // The outer frame rounds all four corners and clips its content. That clipping is
                // what trims the image, shimmer, bar and icon to the rounded shape.
                var innerFrame = new Xamarin.Forms.PancakeView.PancakeView()
                {
                    Border = new Xamarin.Forms.PancakeView.Border
                    {
                        Thickness = 0,
                        Color = Color.Transparent,
                    },
                    CornerRadius = 10 * LayoutSettings.reduzeFaktor,
                    Padding = 0,
                    Content = innerlayout,
                    HasShadow = false,
                    IsClippedToBounds = true,
                };

                itemRow.Children.Add(innerFrame, 0, 0);
                var tpHighlights = new TapGestureRecognizer();
                // The tapped item is carried in CommandParameter. DoSwitchContent receives the
                // recognizer as sender and can read the item from there.
                tpHighlights.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Item"));
                tpHighlights.Tapped += (sender, ev) =>
                {
                    DoSwitchContent(sender, ev);
                };
                itemRow.GestureRecognizers.Add(tpHighlights);
                // Outside iOS the row joins the accessibility tree as soon as it is created. Its
                // name follows later from the title handler.
                if (Device.RuntimePlatform != Device.iOS)
                {
                    AutomationProperties.SetIsInAccessibleTree(itemRow, true);
                }
                return itemRow;
                #endregion
            });
        }
    }
}
