/*
 * Shows one icon-font label, built from a text layout, as the view's content, and carries an
 * arbitrary caller-supplied Tag alongside it.
 */
using Xamarin.Forms;
using static Gem2Go.LayoutSettings;
namespace Gem2Go
{
    public class IconImage:ContentView
    {
        public FontAwesomeIconTextLabel fIcon;
        public enum TapImageType
        {
            None,
            Icon,
            BackButton,
            MenuButton,
            MapButton,
            SearchButton,
            SettingsButton,
            HomeButton,
            NotificationButton,
            NotificationCenter,
            SwitchLanguage,
            UserLogin
        };

        public IconImage(string FontAweSomeText, IconTextLabelLayout TextLayout, object type)
        {
            fIcon = LayoutSettings.getFontAwesomeIconsLabel(TextLayout);
            fIcon.Text = FontAweSomeText;
            Content = fIcon;
            // Tag is typed object, so any value, such as a TapImageType member, may be stored;
            // readers must cast it back.
            this.Tag = type;
        }

        public object Tag { get; set; }

        public string AltText
        {
            get => fIcon != null ? fIcon.AltText : "";
            set { if (fIcon != null) fIcon.AltText = value; }
        }
    }
}
