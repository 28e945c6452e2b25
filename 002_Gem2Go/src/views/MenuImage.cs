/*
 * Builds a square menu icon: an AbsoluteLayout whose size comes from the layout settings, with a
 * cached image from a URL centred inside it at about 71 percent of that size. The border and fill
 * colours are only stored as bindable properties here; this class draws nothing with them itself.
 */
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class MenuImage : AbsoluteLayout
    {
        /// <summary>
        /// Both properties default to an empty Color and bind two-way.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(propertyName: nameof(BorderColor), typeof(Color), typeof(CircledImage), default(Color), BindingMode.TwoWay);
        public static readonly BindableProperty FillColorProperty = BindableProperty.Create(propertyName: nameof(FillColor), typeof(Color), typeof(CircledImage), default(Color), BindingMode.TwoWay);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Color FillColor
        {
            get => (Color)GetValue(FillColorProperty);
            set => SetValue(FillColorProperty, value);
        }

        #region CONSTRUCTOR
        /// <summary>
        /// Chains to the empty constructor before building the content.
        /// </summary>
        public MenuImage(string url, Color borderColor, Color fillColor, string AltText) : this()
        {
            // The URL is passed through the converter so that any string the converter accepts
            // becomes an ImageSource.
            var svgConverter = new ImageSourceValueConverter();

            var img = new CachedImageFF()
            {
                Source = (ImageSource)svgConverter.Convert(url, typeof(ImageSource), null, null)
            };
            var imageSize = (int)LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.MenuImage);
            // The inner image takes 71 percent of the outer size, truncated to an int: a 50 unit
            // layout gives 35.5 and so a 35 unit image.
            var innerImageSize = (int)(imageSize * 0.71);
            this.WidthRequest = imageSize;
            this.HeightRequest = imageSize;
            img.WidthRequest = innerImageSize;
            img.HeightRequest = innerImageSize;
            // A proportional position of 0.5, 0.5 centres the image, and a size of -1 lets it use
            // its own width and height requests.
            AbsoluteLayout.SetLayoutBounds(img, new Rectangle(.5, .5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(img, AbsoluteLayoutFlags.PositionProportional);

            img.AltText = AltText;
            this.Children.Add(img);

            this.BorderColor = borderColor;
            this.FillColor = fillColor;


        }
        public MenuImage()
        {
        }
        #endregion
    }
}
