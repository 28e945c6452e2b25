/*
 * Keeps RemoveAccessibility in step with visibility and horizontal offset. The flag is false only
 * when the layout is visible and TranslationX is zero or positive, and true otherwise. Both
 * setters hide the base members with new, so this logic runs only when the properties are set
 * through a reference of this type, not through AbsoluteLayout or VisualElement or a binding.
 */
using Xamarin.Forms;

namespace Gem2Go
{
    public class TorreviaAbsolutelayout : AbsoluteLayout
    {
        public static readonly BindableProperty RemoveAccessibilityProperty = BindableProperty.Create("RemoveAccessibility", typeof(bool), typeof(TorreviaAbsolutelayout), false, BindingMode.TwoWay);

        public bool RemoveAccessibility
        {
            get
            {
                return (bool)GetValue(RemoveAccessibilityProperty);
            }
            set
            {
                SetValue(RemoveAccessibilityProperty, value);
            }
        }

        public new bool IsVisible
        {
            get { return base.IsVisible; }
            set
            {

                // The flag is computed from the incoming visibility and the current offset before
                // the base value changes. For example, visible with TranslationX at -300 gives
                // true.
                if (value && TranslationX < 0)
                {
                    RemoveAccessibility = true;
                }
                else if (!value && TranslationX >= 0)
                {
                    RemoveAccessibility = true;
                }
                else
                {
                    RemoveAccessibility = !value;
                }
                base.IsVisible = value;
            }
        }

        public new double TranslationX
        {
            get { return base.TranslationX; }
            set
            {
                // Mirrors the IsVisible setter, using the current visibility and the incoming
                // offset. For example, visible and 0 gives false, and hidden and 0 gives true.
                if (IsVisible && value < 0)
                {
                    RemoveAccessibility = true;
                }
                else if (!IsVisible && value >= 0)
                {
                    RemoveAccessibility = true;
                }
                else
                {
                    RemoveAccessibility = value < 0;
                }
                base.TranslationX = value;
            }
        }
    }
}
