/*
 * Places the entry in a two-column grid. The entry sits in the first, star-wide column, and a
 * required field gets an asterisk label in the second, auto-sized column. The left and right
 * padding are each half of the matching content spacing from LayoutSettings.
 */
using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Holds a form entry on the odd background; a required entry gets an asterisk beside it.
    /// </summary>
    public class InputWrapper : ContentView
    {
        public enum WrapperTypes { FormInput }

        /// <summary>
        /// Keeps the wrapped view reachable, so callers can get at the entry after it has been
        /// wrapped.
        /// </summary>
        public View FormEntry { get; private set; }

        public InputWrapper(WrapperTypes type, View formEntry, bool isRequired)
        {
            FormEntry = formEntry;

            Grid container = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2, 0,
                                        LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0)
            };
            container.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
            container.Children.Add(formEntry, 0, 0);

            if (isRequired)
            {
                TextLabel asterisk = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                asterisk.Text = "*";
                asterisk.VerticalTextAlignment = TextAlignment.Center;
                container.Children.Add(asterisk, 1, 0);
            }
            else
            {
                // Without an asterisk, the entry spans both columns, so the empty auto-sized
                // column takes no width from it.
                Grid.SetColumnSpan(formEntry, 2);
            }

            Content = container;
        }
    }
}
