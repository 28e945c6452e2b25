using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Text entry of the app's forms; ShowBorder asks the platform renderer for the native frame.
    /// </summary>
    public class EntryRender : Entry
    {
        public static readonly BindableProperty ShowBorderProperty = BindableProperty.Create(nameof(ShowBorder), typeof(bool), typeof(EntryRender), true);

        public EntryRender() : this(true)
        {
        }

        public EntryRender(bool showBorder)
        {
            ShowBorder = showBorder;
        }

        public bool ShowBorder
        {
            get { return (bool)GetValue(ShowBorderProperty); }
            set { SetValue(ShowBorderProperty, value); }
        }
    }
}
