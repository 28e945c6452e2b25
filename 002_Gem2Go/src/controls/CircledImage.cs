/*
 * Mirrors FillColor into BackgroundColor through its change callback, keeps BorderColor as a
 * bindable value, and uses AltText as the accessibility name.
 */
using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Round image (action icons, badges) with a border and a fill colour behind it.
    /// </summary>
    public class CircledImage : Image
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CircledImage), default(Color));
        /// <summary>
        /// The callback runs only when the new value differs from the old one, so BackgroundColor
        /// is not touched until FillColor is first set to a non-default colour.
        /// </summary>
        public static readonly BindableProperty FillColorProperty = BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(CircledImage), default(Color), propertyChanged: (b, o, n) => ((CircledImage)b).BackgroundColor = (Color)n);

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        public string AltText
        {
            get { return AutomationProperties.GetName(this); }
            set
            {
                // An empty or null text takes the image out of the accessible tree, so screen
                // readers skip decorative icons.
                AutomationProperties.SetIsInAccessibleTree(this, !string.IsNullOrEmpty(value));
                AutomationProperties.SetName(this, value);
            }
        }
    }
}
