// Stand-in for Xamarin.Forms.PancakeView: a ContentView holding its corner radius, border and shadow.
namespace Xamarin.Forms.PancakeView
{
    /// <summary>
    /// Nothing here draws the corners, border or shadow; the library renders them around the
    /// content.
    /// </summary>
    public class PancakeView : ContentView
    {
        public CornerRadius CornerRadius { get; set; }
        public Border Border { get; set; }
        public bool HasShadow { get; set; }
        public DropShadow Shadow { get; set; }
    }

    public enum BorderDrawingStyle
    {
        Inside,
        Outside
    }

    public class Border : BindableObject
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(Border), Color.Default);

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public int Thickness { get; set; }
        public BorderDrawingStyle DrawingStyle { get; set; }
    }

    public class DropShadow : BindableObject
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(DropShadow), Color.Black);

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public Point Offset { get; set; }
        public float BlurRadius { get; set; }
    }
}
