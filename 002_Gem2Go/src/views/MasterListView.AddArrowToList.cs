/*
 * Adds a trailing arrow column to a list row's grid. For most lists this is just a centered
 * chevron icon. When the list is a coupon list, the chevron is instead wrapped in a colored,
 * rounded "bonus area". That area holds a bound points label, a coins icon and, for
 * bonusweltCouponListView only, a thin progress strip. Sizes scale with
 * LayoutSettings.reduzeFaktor, and the bound property names resolve against the binding context
 * the row hands down to its children.
 */
using System;
using System.Linq;
using gem2go.data.sql;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public abstract partial class MasterListView : ViewContainer
    {
        protected void AddArrowToList(Grid itemRow)
        {
            // The new Auto column is the last one, so both placements below address it as
            // ColumnDefinitions.Count - 1. For example, a row with two columns gets the arrow in
            // column 2, row 0.
            itemRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            FontAwesomeIconTextLabel iconLabel = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularListIconLarge, null);
            iconLabel.Text = FontAwesome.FAChevronRight;
            // Default arrow color from the theme; the bonus branch later rebinds this property to
            // "White", replacing this binding.
            iconLabel.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorListArrow"));
            iconLabel.VerticalOptions = LayoutOptions.Center;
            iconLabel.HorizontalOptions = LayoutOptions.Center;
            iconLabel.VerticalTextAlignment = TextAlignment.Center;
            iconLabel.Padding = new Thickness(5 * LayoutSettings.reduzeFaktor, 0, 0, 0);
            // The chevron is decorative, so it is hidden from screen readers.
            AutomationProperties.SetIsInAccessibleTree(iconLabel, false);
            // Only the first item is inspected, and GetType() must equal bonusWalletCouponItem
            // exactly, so subclasses do not switch on the bonus layout. An empty or null Items
            // list falls through to the plain arrow unless the view itself is a
            // bonusweltCouponListView.
            if (this is bonusweltCouponListView || (Items != null && Items.Any() && Items[0].GetType() == typeof(bonusWalletCouponItem)))
            {
                StackLayout slBonusArea = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                slBonusArea.SetBinding(Grid.BackgroundColorProperty, "BonusAreaColor");

                Grid gIconCoins = new Grid();
                gIconCoins.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                gIconCoins.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                gIconCoins.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                gIconCoins.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                gIconCoins.ColumnSpacing = 6 * LayoutSettings.reduzeFaktor;
                gIconCoins.VerticalOptions = LayoutOptions.CenterAndExpand;
                gIconCoins.HorizontalOptions = LayoutOptions.FillAndExpand;
                gIconCoins.RowSpacing = 6 * LayoutSettings.reduzeFaktor;
                // Right padding matches the shared content spacing so the icons line up with other
                // row content.
                gIconCoins.Padding = new Thickness(5, 5, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 5);

                if (this is bonusweltCouponListView)
                {
                    // A 1-unit top/left inset keeps the strip inside the rounded corner of the
                    // bonus area.
                    StackLayout slScratch = new StackLayout { Padding = new Thickness(1 * LayoutSettings.reduzeFaktor, 1 * LayoutSettings.reduzeFaktor, 0, 0) };
                    GradientProgressBar mProgressBarScratch = new GradientProgressBar();
                    mProgressBarScratch.SetBinding(GradientProgressBar.PercentageProperty, "Progress");
                    mProgressBarScratch.BarBackgroundColor = Color.Transparent;
                    mProgressBarScratch.CornerRadius = 0;
                    mProgressBarScratch.SetBinding(GradientProgressBar.GradientStartColorProperty, "BonusAreaProgressColor");
                    mProgressBarScratch.SetBinding(GradientProgressBar.GradientEndColorProperty, "BonusAreaProgressColor");
                    // The bar is 4 units tall and shows no percentage text. Transparent text
                    // colors plus a zero font size suppress any label the bar would draw.
                    mProgressBarScratch.HeightRequest = LayoutSettings.reduzeFaktor * 4;
                    mProgressBarScratch.TextColor = Color.Transparent;
                    mProgressBarScratch.AlternativeTextColor = Color.Transparent;
                    mProgressBarScratch.FontSize = 0;
                    mProgressBarScratch.VerticalOptions = LayoutOptions.Center;

                    // Only the top-left corner is rounded, matching the bonus area's top-left
                    // radius, and clipping keeps the bar inside that curve.
                    Xamarin.Forms.PancakeView.PancakeView pV = new Xamarin.Forms.PancakeView.PancakeView { Border = new Xamarin.Forms.PancakeView.Border { Thickness = 0, Color = Color.Transparent }, CornerRadius = new CornerRadius(Convert.ToSingle(5 * LayoutSettings.reduzeFaktor), 0, 0, 0), Padding = 0, Content = mProgressBarScratch, HasShadow = false, IsClippedToBounds = true };

                    slScratch.Children.Add(pV);
                    // The strip is shown or hidden per item through "IsProgressVisible".
                    slScratch.SetBinding(StackLayout.IsVisibleProperty, "IsProgressVisible");
                    slBonusArea.Children.Add(slScratch);
                }

                TextLabel lblCoinsIcon = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListCoins, null, false);
                lblCoinsIcon.VerticalOptions = LayoutOptions.Center;
                lblCoinsIcon.HorizontalOptions = LayoutOptions.Center;
                lblCoinsIcon.VerticalTextAlignment = TextAlignment.Center;
                // The points text comes from each item's "PunkteString" and sits above the coins
                // icon in column 0.
                lblCoinsIcon.SetBinding(Label.TextProperty, "PunkteString");
                AutomationProperties.SetIsInAccessibleTree(lblCoinsIcon, false);
                gIconCoins.Children.Add(lblCoinsIcon, 0, 0);

                TextLabel lblCoinsAltText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListCoins, null, false);
                lblCoinsAltText.VerticalOptions = LayoutOptions.Center;
                lblCoinsAltText.HorizontalOptions = LayoutOptions.Center;
                lblCoinsAltText.VerticalTextAlignment = TextAlignment.Center;
                lblCoinsAltText.CustomFont = TextLabel.FontStyle.FontAwesomeRegular;
                lblCoinsAltText.Text = FontAwesome.FACoins;
                // The coins glyph carries the localized points word as alternate text, though both
                // labels are still kept out of the accessibility tree.
                lblCoinsAltText.AltText = AppResourceTexts.lblPunkte;
                AutomationProperties.SetIsInAccessibleTree(lblCoinsAltText, false);
                gIconCoins.Children.Add(lblCoinsAltText, 0, 1);

                iconLabel.CustomFont = TextLabel.FontStyle.FontAwesomeSolid;
                iconLabel.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("White"));

                gIconCoins.Children.Add(iconLabel, 1, 0);
                // Spanning both rows centers the chevron vertically beside the points and coins
                // pair.
                Grid.SetRowSpan(iconLabel, 2);

                slBonusArea.Children.Add(gIconCoins);
                slBonusArea.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == Page.WidthProperty.PropertyName)
                    {
                        double itemWidth = slBonusArea.Width;
                    }
                };

                // Rounding top-left and bottom-left gives the bonus area a tab shape against the
                // row's left side, with square corners on the right.
                Xamarin.Forms.PancakeView.PancakeView pV2 = new Xamarin.Forms.PancakeView.PancakeView { Border = new Xamarin.Forms.PancakeView.Border { Thickness = 0, Color = Color.Transparent }, CornerRadius = new CornerRadius(Convert.ToSingle(5 * LayoutSettings.reduzeFaktor), 0, Convert.ToSingle(5 * LayoutSettings.reduzeFaktor), 0), Padding = 0, Content = slBonusArea, HasShadow = false, IsClippedToBounds = true };
                // The 5-unit vertical padding keeps the colored area from touching the row's top
                // and bottom edges.
                StackLayout borderStackLayout = new StackLayout { Padding = new Thickness(0, 5, 0, 5), VerticalOptions = LayoutOptions.CenterAndExpand, Spacing = 0 };
                borderStackLayout.Children.Add(pV2);
                itemRow.Children.Add(borderStackLayout, itemRow.ColumnDefinitions.Count - 1, 0);
            }
            else
            {
                itemRow.Children.Add(iconLabel, itemRow.ColumnDefinitions.Count - 1, 0);
            }
        }
    }
}
