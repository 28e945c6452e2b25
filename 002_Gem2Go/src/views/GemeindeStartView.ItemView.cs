/*
 * Builds the row view for one start-page highlight item and routes the page's tile, "more", link
 * and area buttons to content switches. getItemView stacks a clipped image, a shimmer placeholder
 * and a tinted title band in one single-cell grid. The title and image are bound to data, and the
 * row's tap goes to DoSwitchContent. Accessibility names follow the bound title. The click
 * handlers either raise OnSwitchContent with a LoadContentEventArgs naming the target view and
 * function, or pass the event on to AreaItemClicked.
 */
using System;
using System.Net.Http;
using FFImageLoading.Forms;
using Gem2Go.Contracts.Views;
using gem2go.data.json;
using gem2go.data.sql;
using Newtonsoft.Json.Serialization;
using Plugin.NFC;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using static gem2go.data.Gem2GoHttpConnection;
using Border = Xamarin.Forms.PancakeView.Border;

namespace Gem2Go.views
{
    public partial class GemeindeStartView : ViewContainer, IGemeindeStartView
    {
        /// <summary>
        /// Returns a single-cell Grid whose visual layers are built first, then bound, then wrapped
        /// in a rounded PancakeView. The title binding reads "Title" from the row's binding
        /// context, while the image URL is read from isvc.
        /// </summary>
        private object getItemView()
        {
            var itemRow = new Grid();
            itemRow.ColumnDefinitions = new ColumnDefinitionCollection() { new ColumnDefinition() { Width = GridLength.Star } };
            itemRow.RowDefinitions = new RowDefinitionCollection { new RowDefinition() };
            // Horizontal padding is a quarter of the content side spacing; for example, a left
            // spacing of 20 gives 5 on the left.
            itemRow.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 4, 0,
                LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 4, 0);


            #region Content

            // The image starts out of the accessibility tree; on iOS the title handler below puts
            // it back once a title arrives.
            var imgStart = new CachedImageFF();
            imgStart.HeightRequest = isvc.PreferedHeight;
            imgStart.WidthRequest = isvc.PreferedWidth;
            imgStart.Aspect = Aspect.AspectFill;
            AutomationProperties.SetIsInAccessibleTree(imgStart, false);
            imgStart.VerticalOptions = LayoutOptions.Start;
            AbsoluteLayout.SetLayoutBounds(imgStart, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(imgStart, AbsoluteLayoutFlags.SizeProportional);

            // getDarkedImage wraps the image in a layout whose Children list later receives the
            // title overlay and the shimmer.
            var imgFilter = getDarkedImage(imgStart, 0);
            AbsoluteLayout.SetLayoutBounds(imgFilter, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(imgFilter, AbsoluteLayoutFlags.SizeProportional);
            var alTitleWithFilter = new AbsoluteLayout();
            alTitleWithFilter.VerticalOptions = LayoutOptions.End;
            alTitleWithFilter.HorizontalOptions = LayoutOptions.FillAndExpand;

            var bv = new BoxView();
            // In the bonus world the band uses the theme's main colour instead of black, at the
            // same 0.65 opacity.
            if (Tools.IsBonusWorld)
            {
                bv.Color = ThemeColor.Instance.ColorBonusWeltMainColor;
            }
            else
            {
                bv.Color = Color.Black;
            }

            bv.Opacity = 0.65;
            AbsoluteLayout.SetLayoutBounds(bv, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(bv, AbsoluteLayoutFlags.SizeProportional);
            var pvColor = new PancakeView();
            pvColor.Border = new Border(){ Thickness = 0 }; pvColor.Border.Color = Color.Transparent;
            // Only the two bottom corners are rounded, matching the outer image radius so the band
            // follows the clipped image edge.
            pvColor.CornerRadius = new CornerRadius(0,0, 10 * LayoutSettings.reduzeFaktor,10 * LayoutSettings.reduzeFaktor);
            pvColor.Padding = 0;
            pvColor.Content = bv;
            pvColor.HasShadow = false;
            pvColor.IsClippedToBounds = true; 
            AbsoluteLayout.SetLayoutBounds(pvColor, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(pvColor, AbsoluteLayoutFlags.SizeProportional);
            alTitleWithFilter.Children.Add(pvColor);

            // Title

            var slTitle = new StackLayout();
            slTitle.HorizontalOptions = LayoutOptions.CenterAndExpand;
            slTitle.VerticalOptions = LayoutOptions.CenterAndExpand;
            slTitle.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                5 * LayoutSettings.reduzeFaktor,
                LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                5 * LayoutSettings.reduzeFaktor);

            var lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderTitle, null, false);
            // Outside the bonus world the title may wrap to two lines before truncating at the
            // tail.
            if (! Tools.IsBonusWorld)
            {
                lblTitle.Lines = 2;
            }
            lblTitle.LineBreakMode = LineBreakMode.TailTruncation;
            lblTitle.VerticalTextAlignment = TextAlignment.Center;
            lblTitle.HorizontalTextAlignment = TextAlignment.Center;
            lblTitle.TextColor = Color.White;
            slTitle.Children.Add(lblTitle);
            AbsoluteLayout.SetLayoutBounds(slTitle, new Rectangle(0, 1, 1, 1));
            AbsoluteLayout.SetLayoutFlags(slTitle, AbsoluteLayoutFlags.SizeProportional);
            alTitleWithFilter.Children.Add(slTitle);
            // Width -1 is not used here; height -1 lets the band size itself, and with
            // proportional position y = 1 the band sits at the bottom of the image.
            AbsoluteLayout.SetLayoutBounds(alTitleWithFilter, new Rectangle(0, 1, 1, -1));
            AbsoluteLayout.SetLayoutFlags(alTitleWithFilter, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            // The band height is a multiple of the title font size: with a size of 16 this gives
            // 32 in the bonus world and 56 otherwise, the taller band leaving room for two lines.
            if (Tools.IsBonusWorld)
            {
                alTitleWithFilter.HeightRequest = lblTitle.CustomFontSize * 2;
            }
            else
            {
                alTitleWithFilter.HeightRequest = lblTitle.CustomFontSize * 3.5;
            }
            
            // The title band is added to the image wrapper before the shimmer is inserted.
            imgFilter.Children.Add(alTitleWithFilter);


            // Shader for Image => while the Images will be loaded
            var maShader = new Syncfusion.XForms.Shimmer.SfShimmer();
            var bvShader = new BoxView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            bvShader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundEven)));
            maShader.CustomView = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition(){Width = GridLength.Star}
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition()
                    {
                        Height = GridLength.Star
                    }
                },
                Children =
                {
                    {
                        bvShader, 0,0
                    }
                }
            };

            // The shimmer takes the same requested size as the image so that it covers the same
            // area.
            maShader.WidthRequest = imgStart.WidthRequest;
            maShader.HeightRequest = imgStart.HeightRequest;
            maShader.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorWhite)));
            maShader.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundEven)));

            AbsoluteLayout.SetLayoutBounds(maShader, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(maShader, AbsoluteLayoutFlags.SizeProportional);
            // Insert at index 1 places the shimmer after whatever child sits first. Children
            // already at index 1 or later move up and draw above it. Insert needs at least one
            // existing child, which the band added just above provides.
            imgFilter.Children.Insert(1, maShader);


            // The hide is posted to the main thread, so the shimmer changes happen on the UI
            // thread whatever thread raises AfterLoading.
            imgStart.AfterLoading += (sender, ev) =>
            {
                // Remove Shader-Image
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    maShader.IsActive = false;
                    maShader.IsVisible = false;
                });
            };

            // This handler is attached before the Title binding is set, so the first bound text
            // also triggers it.
            lblTitle.PropertyChanged += (sender, ev) =>
            {
                if (ev.PropertyName == nameof(lblTitle.Text))
                {
                    // On iOS the image carries the accessible name; elsewhere the whole row does.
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
            #endregion  //Content
            #region Bindings
            lblTitle.SetBinding(Label.TextProperty, "Title");
            // The binding source is isvc, not the row's binding context, so all rows read "Image"
            // from that same object.
            imgStart.SetBinding(CachedImageFF.CacheUrlSource, "Image", BindingMode.TwoWay, isvc);


            #endregion  //Bindings

            #region Round-Corners for Mobile

            // The outer PancakeView clips the image, shimmer and band to one rounded rectangle.
            var pvImage = new PancakeView();
            pvImage.Border = new Border(){ Thickness = 0 }; pvImage.Border.Color = Color.Transparent;
            pvImage.CornerRadius = 10 * LayoutSettings.reduzeFaktor;
            pvImage.Padding = 0;
            pvImage.Content = imgFilter;
            pvImage.HasShadow = false;
            pvImage.IsClippedToBounds = true; 
            itemRow.Children.Add(pvImage, 0, 0);

            #endregion

            var tap = new TapGestureRecognizer();
            // The command parameter is bound to the item's "Item" property, so the recognizer
            // passed as sender carries it into DoSwitchContent.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Item");

            tap.Tapped += (sender, ev) =>
            {
                DoSwitchContent(sender, ev);
            };

            itemRow.GestureRecognizers.Add(tap);

            // Outside iOS the row is made accessible from the start, before any title is known.
            if (Device.RuntimePlatform != Device.iOS)
            {
                AutomationProperties.SetIsInAccessibleTree(itemRow, true);
            }

            return itemRow;
        }

        /// <summary>
        /// Tile buttons share the row tap's path through DoSwitchContent.
        /// </summary>
        private void BtnKachelClicked(object sender, EventArgs ev)
        {
            DoSwitchContent(sender, ev);
        }

        private void btnMehr_KachelClicked(object s, EventArgs e)
        {
            // Opens the highlight list in the generic view, with a menu item labelled with the
            // "more" text as its source; btnMehrHl_Clicked raises the same request.
            OnSwitchContent(s, new LoadContentEventArgs()
            {
                Target = LoadContentEventArgs.SwitchTarget.GenericView,
                TargetFunktion = Gem2GoFunktion.HighlightItemList,
                SourceItemData = new menuItem() { KachelFunktion = Gem2GoFunktion.HighlightItemList, Text = AppResourceTexts.lblMehr }
            });
        }

        private void btnKommunalLink_Clicked(object s, EventArgs e)
        {
            // Unlike the other handlers, this one passes the page itself as sender, and the source
            // item carries a fixed external URL for the HTML link view.
            OnSwitchContent(this, new LoadContentEventArgs()
            {
                Target = LoadContentEventArgs.SwitchTarget.GenericView,
                TargetFunktion = Gem2GoFunktion.HtmlLink,
                SourceItemData = new htmlLinkItem() { Url = "https://municipal-magazine.example" }
            });
        }

        private void PvArea_Tapped(object s, EventArgs e)
        {
            // Forwards the original sender and arguments unchanged to whoever listens on
            // AreaItemClicked.
            AreaItemClicked.Invoke(s, e);
		}

        private void btnMehrHl_Clicked(object s, EventArgs e)
        {
            OnSwitchContent(s, new LoadContentEventArgs()
            {
                Target = LoadContentEventArgs.SwitchTarget.GenericView,
                TargetFunktion = Gem2GoFunktion.HighlightItemList,
                SourceItemData = new menuItem() { KachelFunktion = Gem2GoFunktion.HighlightItemList, Text = AppResourceTexts.lblMehr }
            });
        }

        /// <summary>
        /// Allow for standard NavigationsMenu on Bonus-World
        /// </summary>
        private void btnWasWoAb_Clicked(object s, EventArgs e)
        {
            // Only the bonus world switches straight to the WasWoAb list with an empty menu item;
            // every other world defers to the area handler.
            if (Tools.eWorlds == Tools.Worlds.Bonus)
            {
                OnSwitchContent(this, new LoadContentEventArgs()
                {
                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                    TargetFunktion = Gem2GoFunktion.WasWoAbListView,
                    SourceItemData = new menuItem() { }
                });
            }
            else
            {
                AreaItemClicked.Invoke(s, e);
            }
        }
	}
}
