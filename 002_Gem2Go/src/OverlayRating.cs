/*
 * Shows a full-screen prompt that asks the user to rate the app, with dimmed bands above and below
 * an image and a white card holding a header, a row of stars, a rate button and a "later" label.
 * Tapping "later" stores a reminder time five days ahead, closes the prompt and logs an event. The
 * rate button tracks the action, stores a setting, logs an event and calls the app's store hook if
 * one is set, then closes. Closing only raises CloseOverlay, so whoever shows the overlay must
 * handle that event to remove it. PanContainer adds no behaviour to ContentView.
 */
using System;
using System.Collections.Generic;
using static Gem2Go.TerminFilter;
using Syncfusion.SfRating.XForms;
using Xamarin.Forms;

namespace Gem2Go
{
    public class OverlayRating : StackLayout
    {
        /// <summary>
        /// Takes no arguments, so handlers learn only that the overlay should close, not which
        /// choice the user made.
        /// </summary>
        public delegate void CloseOverlayDelegate();

        /// <summary>
        /// Raised only through OnCloseOverlay; with no subscriber, the null-conditional invoke does
        /// nothing and the overlay stays on screen.
        /// </summary>
        public event CloseOverlayDelegate CloseOverlay;

        public OverlayRating()
        {
            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = Color.Transparent;
            Spacing = 0;


            TapGestureRecognizer laterTap = new TapGestureRecognizer();
            laterTap.Tapped += (s, e) =>
            {
                // Saves now plus five days under ratingShowTimeStamp before closing and logging,
                // so the reminder time is stored even if a close handler changes the page.
                gem2go.data.SqlDatabase.setSetting(0, gem2go.data.sql.userSetting.SettingType.ratingShowTimeStamp, DateTime.Now.AddDays(5));
                OnCloseOverlay();

                var param = new Dictionary<string, string>();
                param.Add("closeDialog", "1");
                App.LogEvent("rateApp", param);
            };

            // The rows are star, auto, auto and star: the two star rows take equal shares of the
            // leftover height, which keeps the image (row 1) and the card (row 2) centred
            // vertically between the dark bands in rows 0 and 3.
            Grid grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto},
                    new RowDefinition { Height = GridLength.Star }
                },
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // A black band at 0.8 opacity dims whatever lies beneath the overlay instead of hiding
            // it fully.
            StackLayout backgroundTop = new StackLayout
            {
                BackgroundColor = Color.Black,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0.8,
                Spacing = 0
            };

            grid.Children.Add(backgroundTop, 0, 0);
            StackLayout contentContainer = new StackLayout
            {
                BackgroundColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            contentContainer.Padding = new Thickness(0, 0, 0, 0);

            // Children go only into rows 1 to 3 (header stack, rate button, later label), and
            // RowSpacing 15 separates them. The side and top/bottom padding come from the shared
            // layout settings.
            Grid contentGrid = new Grid()
            {
                RowSpacing = 15,
                BackgroundColor = Color.White,
                Padding = new Thickness(
                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)),
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Auto}
                },
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            contentContainer.Children.Add(contentGrid);
            // The card fills outer row 2; the image container is added to row 1 further down.
            grid.Children.Add(contentContainer, 0, 2);

            StackLayout backgroundBot = new StackLayout
            {
                BackgroundColor = Color.Black,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0.8,
                Spacing = 0
            };

            grid.Children.Add(backgroundBot, 0, 3);
            // The outer grid is attached now, but the image container is still added to it
            // afterwards; the grid is live, so that later child still shows.
            Children.Add(grid);

            StackLayout imageContainer = new StackLayout() { Spacing = 0 };
            TaggedImage ratingImage = new TaggedImage();

            // In the CarAppTemplateTest mode the rating image is stretched to half the container
            // height, and AspectFill crops it. Otherwise the app icon is centred at its own size
            // with 10 units of top padding.
            if (App.ApplicationRunAs == App.AppRunAs.CarAppTemplateTest)
            {
                ratingImage.Source = ImageSource.FromFile(DeviceExtensions.OnPlatform("rating.png", "rating.png", "Assets/rating.png"));
                ratingImage.HorizontalOptions = LayoutOptions.FillAndExpand;
                ratingImage.VerticalOptions = LayoutOptions.FillAndExpand;
                ratingImage.HeightRequest = LayoutSettings.appContainerHeight / 2;
                ratingImage.Aspect = Aspect.AspectFill;
            }
            else
            {
                ratingImage.Source = ImageSource.FromFile(DeviceExtensions.OnPlatform("Icon.png", "icon.png", "Assets/icon.png"));
                ratingImage.HorizontalOptions = LayoutOptions.Center;
                ratingImage.VerticalOptions = LayoutOptions.Center;
                imageContainer.Padding = new Thickness(0, 10, 0, 0);
            }

            imageContainer.VerticalOptions = LayoutOptions.Center;

            imageContainer.BackgroundColor = Color.White;
            imageContainer.Children.Add(ratingImage);
            grid.Children.Add(imageContainer, 0, 1);
            StackLayout headerStack = new StackLayout() { Spacing = 15 };

            TextLabel ratingHeaderLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelRatingHeader);
            ratingHeaderLabel.HorizontalOptions = LayoutOptions.Center;
            ratingHeaderLabel.HorizontalTextAlignment = TextAlignment.Center;
            // Inserts the app title into the header resource text, then upper-cases the whole
            // result.
            ratingHeaderLabel.Text = String.Format(AppResourceTexts.lblRatingHeader, AppResourceTexts.appTitle).ToUpper();

            TextLabel ratingTextLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelRatingText);
            ratingTextLabel.HorizontalOptions = LayoutOptions.Center;
            ratingTextLabel.HorizontalTextAlignment = TextAlignment.Center;
            ratingTextLabel.Text = AppResourceTexts.lblRatingText;

            TextLabel ratingStars = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelRatingSolidStar);
            ratingStars.TextColor = Color.FromRgb(255, 195, 0);
            // Five solid star glyphs in one amber label are only decoration; they take no input
            // and the user picks no rating here.
            ratingStars.Text = FontAwesome.FAStar+FontAwesome.FAStar+FontAwesome.FAStar+FontAwesome.FAStar+FontAwesome.FAStar;
            ratingStars.HorizontalOptions = LayoutOptions.Center;

            headerStack.Children.Add(ratingHeaderLabel);
            headerStack.Children.Add(ratingTextLabel);
            headerStack.Children.Add(ratingStars);

            contentGrid.Children.Add(headerStack, 0, 1);

            // The font size scales with container width against a 640 base: a width of 640 gives
            // 30, and 1280 gives 60.
            FilterButton yesBtn = new FilterButton(AppResourceTexts.lblRatingBewerten, null)
            {
                CornerRadius = 15,
                BorderColor = Color.Gray,
                BackgroundColor = Color.FromRgb(111, 111, 111),
                TextColor = Color.White,
                FontSize = (LayoutSettings.appContainerWidth / 640 * 30),
                FontAttributes = FontAttributes.Bold,
                Padding = new Thickness(50, 15, 50, 15)
            };

            // Only Android centres and expands the button; other platforms keep the default
            // horizontal options.
            if (Device.RuntimePlatform == Device.Android)
            {
                yesBtn.HorizontalOptions = LayoutOptions.CenterAndExpand;
            }

            // The button is half the container width, e.g. 360 for a 720-wide container.
            yesBtn.WidthRequest = LayoutSettings.appContainerWidth / 2;

            yesBtn.Text = AppResourceTexts.lblRatingBewerten;

            // The steps run in order: track, store the setting, log, open the store hook, close.
            // If App.RateApp is null, no store opens, but the overlay still closes.
            yesBtn.Clicked += (s, e) =>
            {
                Tools.piwikTracker.trackAction(null, "Bewertung Weiterleitung zum Store",null);
                gem2go.data.SqlDatabase.setSetting(0, gem2go.data.sql.userSetting.SettingType.userRated, false);
                
                var param = new Dictionary<string, string>();
                param.Add("redirectToStore", "1");
                App.LogEvent("rateApp", param);

                App.RateApp?.Invoke();
                OnCloseOverlay();
            };

            // The "later" choice is a styled label, not a button; the laterTap recognizer built
            // above gives it its action.
            TextLabel noBtn = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
            noBtn.HorizontalOptions = LayoutOptions.Center;
            noBtn.HorizontalTextAlignment = TextAlignment.Center;
            noBtn.TextColor = Color.FromRgb(111,111,111);
            noBtn.Text = AppResourceTexts.lblRatingLater;
            noBtn.GestureRecognizers.Add(laterTap);

            contentGrid.Children.Add(yesBtn, 0, 2);
            contentGrid.Children.Add(noBtn, 0, 3);

            // With SizeProportional, a width and height of 1 make the overlay fill its parent when
            // placed in an AbsoluteLayout, while x and y stay absolute at 0.
            AbsoluteLayout.SetLayoutBounds(this, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(this, AbsoluteLayoutFlags.SizeProportional);
        }

        /// <summary>
        /// This is public so the host can also close the overlay. It only raises the event and
        /// never removes the view itself.
        /// </summary>
        public void OnCloseOverlay()
        {
            CloseOverlay?.Invoke();
        }
    }

    /// <summary>
    /// The empty constructor leaves every ContentView default unchanged.
    /// </summary>
    public class PanContainer : ContentView
    {
        public PanContainer()
        {

        }
    }


}
