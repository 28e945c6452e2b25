/*
 * Builds the dashboard entirely in code: a bold title, a card frame with bound card fields beside
 * a QR code and a countdown bar, a capacity carousel with a page indicator, and a bottom row of
 * shortcut items built from a bound list. The constructor calls InitializeComponent, which lays
 * out the root grid and hands the two frames to CreateCardFrame and CreateCapacityFrame, which in
 * turn use the static label helpers. All shown values come through bindings against the view's
 * binding context. IndicatorView and This must be set before the frame builders run, because both
 * frames reference them.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;

namespace Gem2Go.views.Xaml.Talberex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TalberexDashboardView : ViewContainer
    {
        /// <summary>
        /// Self-reference used as the explicit binding source for the QR size, so the size is read
        /// through this view's BindingContext rather than through the image's own inherited
        /// context.
        /// </summary>
        private TalberexDashboardView This;
        /// <summary>
        /// One shared instance: the carousel links to it and it is also placed in the layout
        /// beneath the carousel.
        /// </summary>
        private IndicatorView IndicatorView;

        public TalberexDashboardView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets This and IndicatorView first, since CreateCardFrame and CreateCapacityFrame read
        /// them; the star row takes all remaining height and the auto row holds the shortcut strip.
        /// </summary>
        private void InitializeComponent()
        {
            This = this;
            IndicatorView = new IndicatorView
            {
                IndicatorColor = Color.LightGray,
                SelectedIndicatorColor = Color.DarkGray,
                HorizontalOptions = LayoutOptions.Center
            };

            var rootGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var outerStack = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRow(outerStack, 0);

            var contentStack = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };

            var titleLabel = new TextLabel
            {
                Text = "Recyclinghof Info",
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.EndAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            titleLabel.SetValue(TextLabel.TorreviaFontSizeProperty, 40d);
            titleLabel.SetDynamicResource(Label.TextColorProperty, "ColorBlack");
            titleLabel.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorWhite");
            contentStack.Children.Add(titleLabel);

            contentStack.Children.Add(CreateCardFrame());
            contentStack.Children.Add(CreateCapacityFrame());

            outerStack.Children.Add(contentStack);
            rootGrid.Children.Add(outerStack);

            var shortCutStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            shortCutStack.SetBinding(BindableLayout.ItemsSourceProperty, "ShortCutItems");
            Grid.SetRow(shortCutStack, 1);
            BindableLayout.SetItemTemplate(shortCutStack, new DataTemplate(LoadShortcutTemplate));
            rootGrid.Children.Add(shortCutStack);

            Content = rootGrid;
        }

        private Frame CreateCardFrame()
        {
            var cardFrame = new Frame
            {
                HasShadow = false,
                CornerRadius = 5f,
                Margin = new Thickness(10, 0, 10, 0),
                Padding = new Thickness(10),
                BackgroundColor = (Color)Application.Current.Resources["TalberexLightBlue"],
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var tapGesture = new TapGestureRecognizer();
            // Tapping anywhere on the card runs the bound ToggleQrCodeImageColorCommand; the frame
            // has no handler of its own.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "ToggleQrCodeImageColorCommand");
            cardFrame.GestureRecognizers.Add(tapGesture);

            // Left star column holds the info grid, right auto column sizes to the QR image; the
            // fixed 20-unit second row carries the countdown bar.
            var cardGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(20) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            // Row 0 is the header, rows 1 to 4 hold caption/value pairs, and the final star row
            // absorbs leftover height so the pairs stay packed at the top.
            var infoGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(infoGrid, 0);
            Grid.SetColumn(infoGrid, 0);

            var headerLabel = CreateCardLabel(0, 0, 32d);
            // Header spans both columns so the title is not squeezed into the caption column.
            Grid.SetColumnSpan(headerLabel, 2);
            headerLabel.Text = "Bürgerkarte";
            headerLabel.FontAttributes = FontAttributes.Bold;
            infoGrid.Children.Add(headerLabel);

            infoGrid.Children.Add(CreateCaptionLabel(1, "Tagnummer:"));
            infoGrid.Children.Add(CreateValueLabel(1, "TagNumber", null));
            infoGrid.Children.Add(CreateCaptionLabel(2, "Info:"));
            infoGrid.Children.Add(CreateValueLabel(2, "Info", null));
            infoGrid.Children.Add(CreateCaptionLabel(3, "Gültig ab:"));
            infoGrid.Children.Add(CreateValueLabel(3, "ValidFrom", null));
            infoGrid.Children.Add(CreateCaptionLabel(4, "Gültig bis:"));
            // The format appends a unit, so a RefreshCountDown of 27 shows as "27 Sek.".
            infoGrid.Children.Add(CreateValueLabel(4, "RefreshCountDown", "{0} Sek."));

            cardGrid.Children.Add(infoGrid);

            // The 300x300 options set the resolution of the generated bitmap, while the on-screen
            // size comes from the QrSize bindings; PureBarcode omits ZXing's human-readable text
            // and Margin 1 keeps a one-module quiet zone.
            var qrCodeImage = new ZXingBarcodeImageView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BarcodeFormat = BarcodeFormat.QR_CODE,
                BarcodeOptions = new EncodingOptions
                {
                    Width = 300,
                    Height = 300,
                    Margin = 1,
                    PureBarcode = true
                }
            };
            Grid.SetRow(qrCodeImage, 0);
            Grid.SetColumn(qrCodeImage, 1);
            // Width and height bind to the same QrSize value, keeping the code square.
            qrCodeImage.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.QrSize", source: This));
            qrCodeImage.SetBinding(VisualElement.HeightRequestProperty, new Binding("BindingContext.QrSize", source: This));
            qrCodeImage.SetBinding(ZXingBarcodeImageView.BarcodeValueProperty, "QrCodeValue");
            cardGrid.Children.Add(qrCodeImage);

            var countDownBar = new ProgressBar();
            Grid.SetRow(countDownBar, 1);
            Grid.SetColumn(countDownBar, 0);
            Grid.SetColumnSpan(countDownBar, 2);
            // ProgressBar works with a fraction from 0 to 1, so QrCountDownValue is expected in
            // that range; 0.5 draws half the bar.
            countDownBar.SetBinding(ProgressBar.ProgressProperty, "QrCountDownValue");
            // Dynamic resource, so the bar colour follows later changes to the "White" resource.
            countDownBar.SetDynamicResource(ProgressBar.ProgressColorProperty, "White");
            cardGrid.Children.Add(countDownBar);

            cardFrame.Content = cardGrid;
            return cardFrame;
        }

        private Frame CreateCapacityFrame()
        {
            var capacityFrame = new Frame
            {
                HasShadow = false,
                BorderColor = Color.Transparent,
                CornerRadius = 5f,
                Margin = new Thickness(10, 0, 10, 0),
                Padding = new Thickness(10, 0, 10, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Background resolved dynamically, updating if "ColorWhite" is replaced at runtime.
            capacityFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorWhite");

            var capacityGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var capacityTitle = new TextLabel
            {
                Text = "Recyclinghof Auslastung Area",
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(capacityTitle, 0);
            capacityTitle.SetValue(TextLabel.TorreviaFontSizeProperty, 20d);
            capacityGrid.Children.Add(capacityTitle);

            var carouselStack = new StackLayout();
            Grid.SetRow(carouselStack, 1);

            // Fixed 85-unit height; each item view comes from a CapacityTemplate built with this
            // view.
            var capacityCarousel = new CarouselView
            {
                IndicatorView = IndicatorView,
                HeightRequest = 85d,
                ItemTemplate = new DataTemplate(new CapacityTemplate(this).LoadDataTemplate)
            };
            capacityCarousel.SetBinding(ItemsView.ItemsSourceProperty, "CapacityItems");
            carouselStack.Children.Add(capacityCarousel);
            // Added after the carousel so the dots render below it.
            carouselStack.Children.Add(IndicatorView);

            capacityGrid.Children.Add(carouselStack);
            capacityFrame.Content = capacityGrid;
            return capacityFrame;
        }

        /// <summary>
        /// Common base for card text: places the label in a grid cell, sets its font size and binds
        /// its colour to the "White" resource; callers then add text or a binding.
        /// </summary>
        private static TextLabel CreateCardLabel(int row, int column, double fontSize)
        {
            var label = new TextLabel();
            Grid.SetRow(label, row);
            Grid.SetColumn(label, column);
            label.SetValue(TextLabel.TorreviaFontSizeProperty, fontSize);
            label.SetDynamicResource(Label.TextColorProperty, "White");
            return label;
        }

        private static TextLabel CreateCaptionLabel(int row, string text)
        {
            var label = CreateCardLabel(row, 0, 20d);
            label.Text = text;
            return label;
        }

        /// <summary>
        /// A null stringFormat shows the bound value's plain string conversion.
        /// </summary>
        private static TextLabel CreateValueLabel(int row, string path, string stringFormat)
        {
            var label = CreateCardLabel(row, 1, 20d);
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
            return label;
        }
    }
}
