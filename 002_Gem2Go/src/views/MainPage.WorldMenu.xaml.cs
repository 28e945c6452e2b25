/*
 * Builds the world menu cards in the main page's bottom sheet and does some page setup around
 * them. AddWorldMenu makes one card with an icon, a bold title, a rounded separator bar and detail
 * text. It wraps the card in a rounded, shadowed container and appends it to the given stack, so
 * each card after the first overlaps the one before it. AddBottomSheetWorldMenu creates the world
 * bottom sheet under set app conditions and adds it to the main grid. Other members preload font
 * styles off-screen and forward menu-close and back-button calls. The theme mode is read when a
 * card is built: light mode uses the passed color, and dark mode binds to the theme's "White"
 * value.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Plugin.NFC;
using Syncfusion.DataSource.Extensions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Xamarin.Forms;
using static Gem2Go.LoadContentEventArgs;
using static Gem2Go.LayoutSettings;
using static Gem2Go.views.MainPageViewContainer;
using static gem2go.data.Gem2GoHttpConnection;

namespace Gem2Go.views
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Registered under the name "RemovePanGestureRecognizer" with a default of false and
        /// one-way binding.
        /// </summary>
        public static readonly BindableProperty RemovePanGestureRecognizerProperty =
            BindableProperty.Create("RemovePanGestureRecognizer", typeof(bool), typeof(MainPage), false,
                BindingMode.OneWay);

        /// <summary>
        /// Builds a card whose title is menuText and whose detail line is detailText, then appends
        /// it to slInnerBottomSheet. The optional tgr makes the whole card tappable.
        /// </summary>
        private void AddWorldMenu(StackLayout slInnerBottomSheet, string menuText, string detailText,
            Color textColor, string faIcon, TapGestureRecognizer tgr)
        {
            // Taken before this card is added, so it is true only for the first card in the stack.
            // It sets both the shadow opacity and the upward shift further down.
            bool isEmpty = slInnerBottomSheet.Children.Count == 0;
            // Both the grid and its outer container use this color, so their backgrounds match:
            // black in dark mode, white otherwise.
            Color panelBackground = ThemeColor.Instance.eThemeMode == ThemeColor.ThemeMode.Dark
                ? LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorBlack)
                : LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorWhite);
            // Column 0 is auto-sized for the icon and column 1 takes the rest for the title. The
            // three rows hold the header, the separator and the detail text.
            Grid layoutContentWorld = new Grid
            {
                BackgroundColor = panelBackground,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = GridLength.Auto},
                    new ColumnDefinition {Width = GridLength.Star}
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Auto}
                }
            };
            double paddingLeft = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft);
            double paddingRight = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight);
            // Top and bottom padding are half the left spacing. For example, a left spacing of 20
            // gives 10 above and 10 below.
            double paddingTop = paddingLeft / 2;
            double paddingBottom = paddingLeft / 2;
            layoutContentWorld.Padding = new Thickness(paddingLeft, paddingTop, paddingRight, paddingBottom);

            FontAwesomeIconTextLabel lblArrow =
                LayoutSettings.getFontAwesomeIconsLabel(
                    LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction, null);

            lblArrow.Text = faIcon;
            lblArrow.HorizontalTextAlignment = TextAlignment.Start;
            lblArrow.VerticalOptions = LayoutOptions.Center;
            lblArrow.VerticalTextAlignment = TextAlignment.Center;
            // Only the bars icon is rotated, by 90 degrees; every other icon stays upright.
            lblArrow.Rotation = (FontAwesome.FABars.Equals(faIcon)) ? 90d : 0d;
            if (ThemeColor.Instance.eThemeMode == ThemeColor.ThemeMode.Light)
            {
                lblArrow.TextColor = textColor;
            }
            else
            {
                // In dark mode textColor is ignored and the color is bound instead, so the label
                // follows later changes to the theme's "White" value.
                lblArrow.SetBinding(
                    Label.TextColorProperty,
                    ThemeColor.Instance.GetBinding<ThemeColor>("White"));
            }


            // The parts of the card are kept out of the accessibility tree. The whole card is
            // exposed once at the end, named by its title.
            AutomationProperties.SetIsInAccessibleTree(lblArrow, false);

            layoutContentWorld.Children.Add(lblArrow, 0, 0);

            TextLabel lblTitleText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelInstanceHeader, null,
                false);

            lblTitleText.Text = menuText;
            lblTitleText.Margin = new Thickness(10, 0, 0, 0);
            lblTitleText.FontAttributes = FontAttributes.Bold;
            lblTitleText.HorizontalOptions = LayoutOptions.StartAndExpand;
            lblTitleText.VerticalOptions = LayoutOptions.Center;
            lblTitleText.VerticalTextAlignment = TextAlignment.Center;
            // Gives the title the same font size as the icon so the two line up in the header row.
            lblTitleText.CustomFontSize = lblArrow.CustomFontSize;
            if (ThemeColor.Instance.eThemeMode == ThemeColor.ThemeMode.Light)
            {
                lblTitleText.TextColor = textColor;
            }
            else
            {
                lblTitleText.SetBinding(
                    Label.TextColorProperty,
                    ThemeColor.Instance.GetBinding<ThemeColor>("White"));
            }

            AutomationProperties.SetIsInAccessibleTree(lblTitleText, false);

            layoutContentWorld.Children.Add(lblTitleText, 1, 0);

            BoxView boxSeparator = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 6,
                CornerRadius = 5
            };
            if (ThemeColor.Instance.eThemeMode == ThemeColor.ThemeMode.Light)
            {
                boxSeparator.BackgroundColor = textColor;
            }
            else
            {
                boxSeparator.SetBinding(
                    VisualElement.BackgroundColorProperty,
                    ThemeColor.Instance.GetBinding<ThemeColor>("White"));
            }

            AutomationProperties.SetIsInAccessibleTree(boxSeparator, false);
            layoutContentWorld.Children.Add(boxSeparator, 0, 1);

            // The last child is the separator that was just added, so the separator spans both
            // columns.
            Grid.SetColumnSpan(
                layoutContentWorld.Children[layoutContentWorld.Children.Count - 1],
                2
            );

            TextLabel lblTextDetail = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelBonusworldHeaderDetails,
                null, false);
            lblTextDetail.Text = detailText;
            lblTextDetail.HorizontalOptions = LayoutOptions.FillAndExpand;
            lblTextDetail.VerticalOptions = LayoutOptions.Center;
            lblTextDetail.VerticalTextAlignment = TextAlignment.Center;
            if (ThemeColor.Instance.eThemeMode == ThemeColor.ThemeMode.Light)
            {
                lblTextDetail.TextColor = textColor;
            }
            else
            {
                lblTextDetail.SetBinding(
                    Label.TextColorProperty,
                    ThemeColor.Instance.GetBinding<ThemeColor>("White"));
            }

            AutomationProperties.SetIsInAccessibleTree(lblTextDetail, false);
            layoutContentWorld.Children.Add(lblTextDetail, 0, 2);

            // Same indexing as above, this time for the detail label, so it runs under both the
            // icon and the title.
            Grid.SetColumnSpan(
                layoutContentWorld.Children[layoutContentWorld.Children.Count - 1],
                2
            );

            StackLayout stContainer = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = panelBackground
            };

            // Both the requested and the minimum height are set to the bottom sheet bar height,
            // which fixes the height of every card.
            stContainer.HeightRequest = stContainer.MinimumHeightRequest =
                LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.BottomSheetBar);

            stContainer.Children.Add(layoutContentWorld);

            int cornerRadius = 10;
            // Only the top corners are rounded (radius 10). The bottom edge is square so it meets
            // the card that follows.
            Xamarin.Forms.PancakeView.PancakeView frame = new Xamarin.Forms.PancakeView.PancakeView
            {
                Border = new Xamarin.Forms.PancakeView.Border
                {
                    Thickness = 0,
                    Color = Color.Transparent
                },
                CornerRadius = new CornerRadius(cornerRadius, cornerRadius, 0, 0),
                Padding = 0,
                Content = stContainer,
                IsClippedToBounds = false
            };
            Sharpnado.Shades.Shadows s = new Sharpnado.Shades.Shadows()
            {
                CornerRadius = cornerRadius,
                Shades = new List<Sharpnado.Shades.Shade>()
                {
                    new Sharpnado.Shades.Shade()
                    {
                        // The first card gets an opacity of 0 and so casts no shadow; later cards
                        // get 0.2 opacity with no offset.
                        Color = Color.Black,
                        Opacity = isEmpty ? 0.0 : 0.2,
                        Offset = new Point(0, 0),
                    },
                },
                Content = frame
            };

            if (!isEmpty)
            {
                // Each card after the first moves up 5 units, so it overlaps the bottom of the
                // card before it.
                s.TranslationY = -5;
            }

            // When tgr is null the card gets no tap handler.
            if (null != tgr)
            {
                s.GestureRecognizers.Add(tgr);
            }

            slInnerBottomSheet.Children.Add(s);

            AutomationProperties.SetIsInAccessibleTree(s, true);

            AutomationProperties.SetName(s, lblTitleText.Text);
        }

        private void AddBottomSheetWorldMenu()
        {
            // The sheet is created only when the app runs as Gem2Go, KioskGnr is 0 and
            // IsBottomSheetWorldAvailable is false. The new sheet goes into row 2 of the main
            // layout grid.
            if (App.ApplicationRunAs == App.AppRunAs.Gem2Go && App.KioskGnr == 0 &&
                !IsBottomSheetWorldAvailable)
            {
                bottomSheetWorld = new BottomSheetMenu();

                // When the sheet is closed by panning, voice-over is turned back on and the bar
                // buttons are reset to none with no tap image.
                bottomSheetWorld.OnPanClosed += delegate
                {
                    EnableVoiceOver();
                    this.SetBarButtons(null,
                        new ViewContainer.BarButtonEventArgs { addButton = false, barButtons = BarButtons.None },
                        IconImage.TapImageType.None);
                };

                ((Grid)mainLayout.Content).Children.Add(bottomSheetWorld, 0, 2);
            }
        }

        /// <summary>
        /// Adds one label for each TextLabel font style to an off-screen row.
        /// </summary>
        private void PreloadFontStyles()
        {
            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            foreach (TextLabel.FontStyle curr in Enum.GetValues(typeof(TextLabel.FontStyle)))
            {
                // The enum's default value gets no label, so only the non-default styles are
                // rendered.
                if (curr != default(TextLabel.FontStyle))
                {
                    stackLayout.Children.Add(
                        new TextLabel
                        {
                            CustomFont = curr,
                            Text = "dummy"
                        }
                        );
                }
            }

            // A y of -50 with a height of 1 puts the row above the visible area, and width -1 lets
            // it size itself. Inserting it at index 0 places it before all other children of the
            // page's AbsoluteLayout.
            AbsoluteLayout.SetLayoutBounds(stackLayout, new Rectangle(0, -50, -1, 1));
            ((AbsoluteLayout)this.Content).Children.Insert(0, stackLayout);
        }

        /// <summary>
        /// Event handler signature that passes straight to closeMenu, so it can be attached to
        /// events.
        /// </summary>
        private void OnCloseMenu(object s, EventArgs e)
        {
            closeMenu();
        }

        private void CallBaseBackButtonPressed()
        {
            // Calls the base ContentPage back-button handling directly and skips any override in
            // this class.
            base.OnBackButtonPressed();
        }

        private void RaiseBackButtonPressed()
        {
            // Wraps SendBackButtonPressed so the page raises the back-button event through its own
            // method.
            SendBackButtonPressed();
        }
    }
}
