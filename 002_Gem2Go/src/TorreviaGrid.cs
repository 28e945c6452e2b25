/*
 * A Grid that keeps a bindable RemoveAccessibility flag in step with its visibility and horizontal
 * offset. The flag is false only while the grid is visible and TranslationX is zero or more, and
 * true in the three other combinations.
 */
using Xamarin.Forms;

namespace Gem2Go
{
    public class TorreviaGrid : Grid
    {
        #region RemoveAccessibility Property
        public static readonly BindableProperty RemoveAccessibilityProperty =
            BindableProperty.Create("RemoveAccessibility", typeof(bool), typeof(TorreviaGrid), false, BindingMode.OneWay);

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
        #endregion RemoveAccessibility Property

        /// <summary>
        /// Hides the base IsVisible with new, so this logic runs only when the value is assigned
        /// through a TorreviaGrid reference. Assigning through a base-type reference or setting
        /// IsVisibleProperty skips it. The flag changes before the base visibility does.
        /// </summary>
        public new bool IsVisible
        {
            get
            {
                return base.IsVisible;
            }
            set
            {
                if (value == true && TranslationX < 0)
                {
                    RemoveAccessibility = true;
                }
                else if (value == false && TranslationX >= 0)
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
        /// <summary>
        /// Worked case: a visible grid moved to -200 gives true, and moved back to 0 gives false. A
        /// hidden grid gives true at either offset.
        /// </summary>
        public new double TranslationX
        {
            get
            {
                return base.TranslationX;
            }
            set
            {
                if (IsVisible == true && value < 0)
                {
                    RemoveAccessibility = true;
                }
                else if (IsVisible == false && value >= 0)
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
