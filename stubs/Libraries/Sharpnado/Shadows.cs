// Stand-in for Sharpnado.Shadows (namespace Sharpnado.Shades): a ContentView holding the shades drawn around its content.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Sharpnado.Shades
{
    public static class Initializer
    {
        public static void Initialize(bool loggerEnable, bool materialEnable)
        {
        }
    }

    public class Shadows : ContentView
    {
        public CornerRadius CornerRadius { get; set; }
        public IEnumerable<Shade> Shades { get; set; }
    }

    public class Shade : BindableObject
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(Shade), Color.Black);

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public double Opacity { get; set; }
        public double BlurRadius { get; set; }
        public Point Offset { get; set; }
    }
}

namespace Sharpnado.Shadows
{
    // Target of an alias the app declares but never uses.
    public class Shadow
    {
    }
}
