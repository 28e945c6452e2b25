/*
 * Builds the item template for the top highlight block of the start view. Each item is a padded
 * one-cell grid holding a rounded card, and the card contains a darkened image layout with a
 * shimmer placeholder and a tinted caption band at the bottom. Title and image come from "Title"
 * and "Image" on the item's binding context, and isvc both converts the image value and supplies
 * the requested image size. The shimmer hides once the image finishes loading. A tap passes the
 * bound "Item" on to DoSwitchContent.
 */
using FFImageLoading.Transformations;

using Gem2Go.Contracts.Views;
using Syncfusion.XForms.Shimmer;
using Xamarin.Essentials;
using Xamarin.Forms;
using Gem2Go.Contracts;

namespace Gem2Go.views
{
    public partial class GemeindeStartView : ViewContainer, IGemeindeStartView
    {
        protected DataTemplate getHighLightTemplateTop()
        {
            // The factory runs once per created item, so every item gets its own controls, and the
            // handlers below capture only that item's locals.
            return new DataTemplate(() =>
            {
                // The horizontal padding is a quarter of the left and right content spacing, which
                // is narrower than the caption's own padding.
                Grid itemRow = new Grid()
                {
                    ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star } },
                    RowDefinitions = new RowDefinitionCollection { new RowDefinition() },
                    Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 4,0,
                   LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 4, 0)
                };

                CachedImageFF imgStart = new CachedImageFF()
                {
                    HeightRequest = isvc.PreferedHeight,
                    WidthRequest = isvc.PreferedWidth,
                    Aspect = Aspect.AspectFill,
                    VerticalOptions = LayoutOptions.Start
                };

                // The image starts hidden from accessibility. On iOS it is added back, with a
                // name, once the title text arrives.
                imgStart.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);

                // Bounds (0,0,1,1) with all flags proportional make the child fill its parent
                // AbsoluteLayout. The same pair is reused below for the overlay, the band
                // background and the shimmer.
                AbsoluteLayout.SetLayoutBounds(imgStart, new Rectangle(0d, 0d, 1, 1));
                AbsoluteLayout.SetLayoutFlags(imgStart, AbsoluteLayoutFlags.All);

                // getDarkedImage wraps imgStart in an AbsoluteLayout. The caption band and the
                // shimmer are later added to this layout.
                AbsoluteLayout imageEditGrid = getDarkedImage(imgStart, 0);

                AbsoluteLayout.SetLayoutBounds(imageEditGrid, new Rectangle(0d, 0d, 1, 1));
                AbsoluteLayout.SetLayoutFlags(imageEditGrid, AbsoluteLayoutFlags.All);

                AbsoluteLayout imageGrid = new AbsoluteLayout() { VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.FillAndExpand };

                var bv2 = new BoxView();
                // The band uses the theme's main colour in bonus-world mode and black otherwise.
                // Either way its 0.65 opacity lets the image show through.
                if (Tools.IsBonusWorld)
                {
                    bv2.Color = ThemeColor.Instance.ColorBonusWeltMainColor;
                }
                else
                {
                    bv2.Color = Color.Black;
                }
                bv2.Opacity = 0.65;

                AbsoluteLayout.SetLayoutBounds(bv2, new Rectangle(0d, 0d, 1, 1));
                AbsoluteLayout.SetLayoutFlags(bv2, AbsoluteLayoutFlags.All);


                // CornerRadius runs top-left, top-right, bottom-left, bottom-right, so only the
                // bottom corners are rounded. They use the same 10 × reduzeFaktor as the outer
                // card, so the band follows the card's bottom edge.
                Xamarin.Forms.PancakeView.PancakeView sib2 = new Xamarin.Forms.PancakeView.PancakeView()
                {
                    Border = new Xamarin.Forms.PancakeView.Border { Thickness = 0, Color = Color.Transparent },
                    CornerRadius = new CornerRadius(0, 0, 10 * LayoutSettings.reduzeFaktor, 10 * LayoutSettings.reduzeFaktor),
                    Padding = 0,
                    Content = bv2,
                    HasShadow = false,
                    IsClippedToBounds = true
                };

                AbsoluteLayout.SetLayoutBounds(sib2, new Rectangle(0d, 0d, 1, 1));
                AbsoluteLayout.SetLayoutFlags(sib2, AbsoluteLayoutFlags.All);

                imageGrid.Children.Add(sib2);

                StackLayout stackHeading = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 5 * LayoutSettings.reduzeFaktor, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 5 * LayoutSettings.reduzeFaktor)
                };

                TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderTitle);

                // Outside bonus-world mode the title is capped at two wrapped lines. In
                // bonus-world mode the label keeps whatever the layout settings gave it.
                if (!Tools.IsBonusWorld)
                {
                    lblTitle.Lines = 2;
                }

                lblTitle.LineBreakMode = LineBreakMode.WordWrap;
                lblTitle.VerticalTextAlignment = TextAlignment.Center;
                lblTitle.HorizontalTextAlignment = TextAlignment.Center;
                lblTitle.TextColor = Color.White;

                stackHeading.Children.Add(lblTitle);

                // A proportional y of 1 anchors the heading to the bottom of the band, and it
                // spans the band's full width and height.
                AbsoluteLayout.SetLayoutBounds(stackHeading, new Rectangle(0, 1, 1, 1));
                AbsoluteLayout.SetLayoutFlags(stackHeading, AbsoluteLayoutFlags.All);

                imageGrid.Children.Add(stackHeading);

                // Only position and width are proportional, so the height of -1 is the
                // absolute-layout auto size. The band sits at the bottom of the image at full
                // width, and HeightRequest below decides its real height.
                AbsoluteLayout.SetLayoutBounds(imageGrid, new Rectangle(0, 1, 1, -1));
                AbsoluteLayout.SetLayoutFlags(imageGrid, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

                // The band height scales with the title font. For a CustomFontSize of 16 it is 32
                // in bonus-world mode and 56 otherwise, which leaves room for the two-line title
                // and its padding.
                if (Tools.IsBonusWorld)
                {
                    imageGrid.HeightRequest = (lblTitle.CustomFontSize * 2);
                }
                else
                {
                    imageGrid.HeightRequest = (lblTitle.CustomFontSize * 3.5);
                }

                imageEditGrid.Children.Add(imageGrid);

                BoxView shimmerBox = new BoxView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };
                // Binding to the theme instance, rather than copying a colour, lets the
                // placeholder follow theme colour changes.
                shimmerBox.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));

                SfShimmer shimmer = new SfShimmer
                {                    
                    CustomView = new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star } },
                        RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = GridLength.Star } },
                        Children = {
                                shimmerBox,
                            },
                    },
                    WidthRequest = imgStart.WidthRequest, 
                    HeightRequest = imgStart.HeightRequest
                };
                shimmer.SetBinding(SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                shimmer.SetBinding(SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));

                AbsoluteLayout.SetLayoutBounds(shimmer, new Rectangle(0d, 0d, 1, 1));
                AbsoluteLayout.SetLayoutFlags(shimmer, AbsoluteLayoutFlags.All);

                // The caption band was already added, so the layout has at least one child and
                // index 1 is valid. The shimmer is drawn above the child at index 0 and below any
                // later ones.
                imageEditGrid.Children.Insert(1, shimmer);

                imgStart.AfterLoading += (sender, ev) =>
                {
                    // The load callback is not assumed to run on the UI thread, so the shimmer
                    // changes are posted to the main thread. Turning it off and hiding it reveals
                    // the loaded image.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        shimmer.IsActive = false;
                        shimmer.IsVisible = false;
                    });
                };

                // This handler is attached before the Title binding is set, so the first bound
                // title already sets the accessible name. On iOS the name goes on the image;
                // elsewhere it goes on the whole row.
                lblTitle.PropertyChanged += (sender, ev) =>
                {
                    if (ev.PropertyName == Label.TextProperty.PropertyName)
                    {
                        if (Device.RuntimePlatform != Device.iOS)
                        {
                            itemRow.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                            itemRow.SetValue(AutomationProperties.NameProperty, lblTitle.Text);
                        }
                        else
                        {
                            imgStart.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                            imgStart.SetValue(AutomationProperties.NameProperty, lblTitle.Text);
                        }
                    }
                };

                lblTitle.SetBinding(Label.TextProperty, "Title");
                // isvc acts as the converter from the bound "Image" value to the cache source of
                // the image.
                imgStart.SetBinding(CachedImageFF.CacheUrlSource, "Image", BindingMode.OneWay, converter: isvc);

                Xamarin.Forms.PancakeView.PancakeView sibWeltenView = new Xamarin.Forms.PancakeView.PancakeView()
                {
                    Border = new Xamarin.Forms.PancakeView.Border { Thickness = 0, Color = Color.Transparent },
                    CornerRadius = 10 * LayoutSettings.reduzeFaktor,
                    Padding = 0,
                    Content = imageEditGrid,
                    HasShadow = false,
                    IsClippedToBounds = true
                };

                itemRow.Children.Add(sibWeltenView, 0, 0);

                TapGestureRecognizer gestureSelect = new TapGestureRecognizer();
                // The tap's event arguments carry the bound "Item" as their parameter, which is
                // how DoSwitchContent learns which entry was chosen.
                gestureSelect.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Item");
                gestureSelect.Tapped += (sender, ev) =>
                {
                    DoSwitchContent(sender, ev);
                };

                itemRow.GestureRecognizers.Add(gestureSelect);

                // On platforms other than iOS the row itself is the accessible element from the
                // start, and its name is filled in when the title changes.
                if (Device.RuntimePlatform != Device.iOS)
                {
                    itemRow.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                }
                return itemRow;
            });
        }
    }
}
