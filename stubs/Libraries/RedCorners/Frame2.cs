// Stand-in for RedCorners.Forms (Frame2): a Frame with a shadow colour and radius.
using Xamarin.Forms;

namespace RedCorners.Forms
{
    public class Frame2 : Frame
    {
        public static readonly BindableProperty ShadowColorProperty = BindableProperty.Create(nameof(ShadowColor), typeof(Color), typeof(Frame2), Color.Black);
        public static readonly BindableProperty ShadowRadiusProperty = BindableProperty.Create(nameof(ShadowRadius), typeof(float), typeof(Frame2), 0f);

        public Color ShadowColor
        {
            get { return (Color)GetValue(ShadowColorProperty); }
            set { SetValue(ShadowColorProperty, value); }
        }

        public float ShadowRadius
        {
            get { return (float)GetValue(ShadowRadiusProperty); }
            set { SetValue(ShadowRadiusProperty, value); }
        }
    }
}

namespace RedCorners.Layouts
{
    // The app imports this namespace but uses no type from it.
    internal static class NamespaceUse
    {
    }
}
