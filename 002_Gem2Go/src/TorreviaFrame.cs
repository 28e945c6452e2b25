/*
 * A Frame whose base float corner radius is set to zero. A separate bindable CornerRadius property
 * hides the base one and stores a per-corner CornerRadius value.
 */
using Xamarin.Forms;

namespace Gem2Go
{
    public class TorreviaFrame : Frame
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create("TorreviaFrame", typeof(CornerRadius), typeof(TorreviaFrame), null, BindingMode.OneWay);

        public new CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }
        public TorreviaFrame()
        {
            base.CornerRadius = 0f;
        }
    }
}
