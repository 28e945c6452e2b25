using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Frame with a border of its own width; OutlineColor is the border colour.
    /// </summary>
    public class ExtendedFrame : Frame
    {
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(ExtendedFrame), 1);

        public ExtendedFrame()
        {
            HasShadow = false;
        }

        public int BorderWidth
        {
            get { return (int)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public int BorderRadius
        {
            get { return (int)CornerRadius; }
            set { CornerRadius = value; }
        }
    }
}
