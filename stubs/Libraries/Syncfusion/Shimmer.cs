// Stand-in for Syncfusion SfShimmer (Syncfusion.XForms.Shimmer): shows its CustomView while IsActive.
using Xamarin.Forms;

namespace Syncfusion.XForms.Shimmer
{
    /// <summary>
    /// Shows CustomView while IsActive and nothing otherwise, and Color and WaveColor go unused,
    /// whereas Syncfusion's SfShimmer animates a wave while active and shows its Content once
    /// inactive.
    /// </summary>
    public class SfShimmer : ContentView
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create("Color", typeof(Color), typeof(SfShimmer), Color.Default);

        public static readonly BindableProperty WaveColorProperty = BindableProperty.Create("WaveColor", typeof(Color), typeof(SfShimmer), Color.Default);

        public static readonly BindableProperty IsActiveProperty = BindableProperty.Create(nameof(IsActive), typeof(bool), typeof(SfShimmer), true,
            propertyChanged: (b, o, n) => ((SfShimmer)b).Update());

        View customView;

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public View CustomView
        {
            get { return customView; }
            set
            {
                customView = value;
                Update();
            }
        }

        void Update()
        {
            Content = IsActive ? customView : null;
        }
    }
}
