using XF.Material.Forms.UI;

namespace ZenteRo
{
    /// <summary>
    /// Material text field whose underline does not animate and whose colours follow ThemeColor.
    /// </summary>
    public class TorreviaMaterialTextField : MaterialTextField
    {
        public TorreviaMaterialTextField()
        {
            ShouldAnimateUnderline = false;
            ResetColors();
        }

        /// <summary>
        /// Call this again to restore the theme bindings after any of these colours has been set
        /// directly, since that replaces the binding.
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
