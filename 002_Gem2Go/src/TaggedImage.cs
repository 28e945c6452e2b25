/*
 * An Image that also carries an arbitrary Tag object and an AltText string that controls how
 * screen readers present the image.
 */
using Xamarin.Forms;

namespace Gem2Go
{
    public class TaggedImage : Image
    {
        public static readonly BindableProperty AltTextProperty = BindableProperty.Create(
            propertyName: "AltText",
            returnType: typeof(string),
            declaringType: typeof(TaggedImage),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                // A null alt text takes the image out of the accessibility tree; any other value
                // keeps it in and becomes its spoken name.
                AutomationProperties.SetIsInAccessibleTree(bindable, newValue != null);
                AutomationProperties.SetName(bindable, (string)newValue);
            });
        /// <summary>
        /// Plain CLR property, not bindable, and not read anywhere in this class.
        /// </summary>
        public object Tag { get; set; }
        public string AltText
        {
            get => (string)GetValue(AltTextProperty);
            // The setter stores the value and updates the accessibility tree and name; bindings
            // update them through the property-changed callback.
            set
            {
                SetValue(AltTextProperty, value);
                if (value == null)
                {
                    AutomationProperties.SetIsInAccessibleTree(this, false);
                }
                else
                {
                    AutomationProperties.SetIsInAccessibleTree(this, true);
                }

                AutomationProperties.SetName(this, value);
            }
        }
    }
}
