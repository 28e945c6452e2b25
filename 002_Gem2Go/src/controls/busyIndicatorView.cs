/*
 * A full-page overlay with two looks. setIntro hides the page behind the theme's white colour, and
 * setLoading dims it with a see-through 30% black layer and a spinner. setIntro binds the
 * background to the theme, while setLoading removes that binding and sets a fixed colour, so the
 * call made last decides the look. Show keeps the spinner, the visibility and the input blocking
 * in step. setOutro and setLoading(false) clear IsLoading and the ForceShow flag together.
 */
using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Overlay over the whole page: the intro (opaque, at start and municipality switch) or the
    /// loading spinner (see-through) while content is fetched.
    /// </summary>
    public class busyIndicatorView : ContentView
    {
        private readonly ActivityIndicator indicator;
        private readonly TextLabel lblText;
        /// <summary>
        /// Backing field of ForceShow; setLoading(false) and setOutro reset it directly, without
        /// going through the setter.
        /// </summary>
        private bool forceShow;

        public busyIndicatorView()
        {
            // The overlay starts hidden, so a new page is not covered before a caller asks for it.
            IsVisible = false;
            indicator = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Color = Color.Gray };
            lblText = new TextLabel { HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center };
            // The text colour follows the theme binding, so it changes with the theme instead of
            // staying fixed.
            lblText.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            UpdateTextLabel();
            Content = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand, Children = { indicator, lblText } };
        }

        public bool IsLoading { get; private set; }

        /// <summary>
        /// Shows the spinner at once, before any setLoading(true); setLoading(false) hides it again.
        /// </summary>
        public bool ForceShow
        {
            get { return forceShow; }
            set
            {
                forceShow = value;
                // Setting false only clears the flag; an overlay that is already shown stays
                // visible.
                if (value)
                    setLoading(true);
            }
        }

        public void setLoading(bool isLoading = true)
        {
            IsLoading = isLoading;
            if (!isLoading)
                forceShow = false;
            // The intro's theme binding is dropped first, or a later theme change could overwrite
            // the see-through loading colour.
            RemoveBinding(BackgroundColorProperty);
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.3);
            Show(isLoading);
        }

        public void setIntro()
        {
            IsLoading = true;
            SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
            Show(true);
        }

        public void setOutro()
        {
            IsLoading = false;
            forceShow = false;
            Show(false);
        }

        public void UpdateTextLabel()
        {
            // Re-reads the resource texts, so calling this again after they change refreshes both
            // the label and the spinner's accessible name.
            lblText.Text = AppResourceTexts.lblWait;
            AutomationProperties.SetName(indicator, AppResourceTexts.sprloading);
        }

        private void Show(bool show)
        {
            indicator.IsRunning = show;
            IsVisible = show;
            // When hidden, taps pass through to the page; when shown, the overlay swallows them.
            InputTransparent = !show;
        }
    }
}
