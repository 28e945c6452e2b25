using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Multi-line text input of the app's forms; ShowBorder asks the platform renderer for the native frame.
    /// </summary>
    public class EditorRender : Editor
    {
        public static readonly BindableProperty ShowBorderProperty = BindableProperty.Create(nameof(ShowBorder), typeof(bool), typeof(EditorRender), true);

        public bool ShowBorder
        {
            get { return (bool)GetValue(ShowBorderProperty); }
            set { SetValue(ShowBorderProperty, value); }
        }
    }
}
