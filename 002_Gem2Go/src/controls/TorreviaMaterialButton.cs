/*
 * Each colour needs two settings: a ThemeColor object and a property name. Every setter stores its
 * half and then tries to bind. The binding is made once both halves are present, so the two can be
 * set in either order, and setting either half again rebinds with the new pair.
 */
using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Form button whose background and text colours follow named colours of a theme object
    /// (e.g. ThemeColor.Instance and "ColorActionBar").
    /// </summary>
    public class TorreviaMaterialButton : Button
    {
        private ThemeColor backgroundProperty;
        private string backgroundPropertyName;
        private ThemeColor textColorProperty;
        private string textColorPropertyName;

        public ThemeColor BackgroundProperty
        {
            get { return backgroundProperty; }
            set { backgroundProperty = value; BindColor(BackgroundColorProperty, backgroundProperty, backgroundPropertyName); }
        }

        public string BackgroundPropertyName
        {
            get { return backgroundPropertyName; }
            set { backgroundPropertyName = value; BindColor(BackgroundColorProperty, backgroundProperty, backgroundPropertyName); }
        }

        /// <summary>
        /// The new keyword hides the inherited static field inside this class, which is why the
        /// bindable property is written as Button.TextColorProperty in full.
        /// </summary>
        public new ThemeColor TextColorProperty
        {
            get { return textColorProperty; }
            set { textColorProperty = value; BindColor(Button.TextColorProperty, textColorProperty, textColorPropertyName); }
        }

        public string TextColorPropertyName
        {
            get { return textColorPropertyName; }
            set { textColorPropertyName = value; BindColor(Button.TextColorProperty, textColorProperty, textColorPropertyName); }
        }

        /// <summary>
        /// Setting a half back to null or empty does not remove a binding already made; the earlier
        /// binding stays in place.
        /// </summary>
        private void BindColor(BindableProperty property, ThemeColor source, string name)
        {
            if (source != null && !string.IsNullOrEmpty(name))
                SetBinding(property, new Binding(name, source: source));
        }
    }
}
