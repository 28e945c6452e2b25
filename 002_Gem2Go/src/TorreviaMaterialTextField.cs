/*
 * A Material text field that starts with theme-bound colours and an unanimated underline. The
 * constructor's optional arguments can then set the placeholder, replace the placeholder or text
 * colour bindings, and choose a password or e-mail input type.
 */
using Xamarin.Forms;
using XF.Material.Forms.UI;

namespace Gem2Go
{
    public class TorreviaMaterialTextField : MaterialTextField
    {
        public TorreviaMaterialTextField(string placeholder = null, ThemeColor holderColor = null, string holderProperty = null, ThemeColor textColor = null, string textProperty = null, Keyboard keyboardType = null, bool isPassword = false)
        {
            ShouldAnimateUnderline = false;
            // Runs first so that the later SetBinding calls replace these defaults. The tint
            // binding is never replaced by the constructor.
            ResetColors();
            if (placeholder != null)
                Placeholder = placeholder;
            // A given theme object and colour name replace the default bindings of the placeholder and the text.
            if (holderColor != null && holderProperty != null)
            {
                SetBinding(PlaceholderColorProperty, new Binding(holderProperty, source: holderColor));
                SetBinding(FloatingPlaceholderColorProperty, new Binding(holderProperty, source: holderColor));
            }
            if (textColor != null && textProperty != null)
                SetBinding(TextColorProperty, new Binding(textProperty, source: textColor));
            // Password takes precedence over the keyboard argument. Any keyboard other than Email
            // leaves the input type at its default.
            if (isPassword)
                InputType = MaterialTextFieldInputType.Password;
            else if (keyboardType == Keyboard.Email)
                InputType = MaterialTextFieldInputType.Email;
        }

        /// <summary>
        /// Read-only view of TextFontSize; it has no setter.
        /// </summary>
        public double FontSize
        {
            get { return TextFontSize; }
        }

        /// <summary>
        /// Can be called after construction to drop custom colour bindings and put the placeholder,
        /// floating placeholder, tint and text colours back on the theme.
        /// </summary>
        public void ResetColors()
        {
            SetBinding(PlaceholderColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorDetailText)));
            SetBinding(FloatingPlaceholderColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorDetailText)));
            SetBinding(TintColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorDetailText)));
            SetBinding(TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBlack)));
        }
    }
}
