/*
 * Keeps RemoveAccessibility false only while the layout is visible and its TranslationX is zero or
 * more. A hidden layout, or a visible one moved to a negative offset, gets true.
 */
using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// StackLayout with the same RemoveAccessibility rules as TorreviaGrid.
    /// </summary>
    public class TorreviaStacklayout : StackLayout
    {
        #region RemoveAccessibility Property
        public static readonly BindableProperty RemoveAccessibilityProperty =
            BindableProperty.Create("RemoveAccessibility", typeof(bool), typeof(TorreviaStacklayout), false, BindingMode.OneWay);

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
        /// Because new hides the base IsVisible, only assignments through a TorreviaStacklayout
        /// reference run this logic. The flag changes before the base visibility does.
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
        /// Same rule as the IsVisible setter, read from the other side: the current visibility is
        /// combined with the new offset before the offset is applied.
        /// </summary>
        public new double TranslationX
        {
            get
            {
                return base.TranslationX;
            }
            set
            {
                // Worked case: a visible layout slid to -300 gets true, and slid back to 0 gets
                // false. A hidden one gets true at either offset.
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
