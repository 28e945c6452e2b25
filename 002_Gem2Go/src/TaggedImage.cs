using Xamarin.Forms;

namespace Gem2Go
{
    public class TaggedImage : Image
    {
        /// <summary>
        /// One-way bindable property; the default null keeps the image out of the accessibility
        /// tree.
        /// </summary>
        public static readonly BindableProperty AltTextProperty = BindableProperty.Create(
            propertyName: "AltText",
            returnType: typeof(string),
            declaringType: typeof(TaggedImage),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);
        public object Tag { get; set; }
        public string AltText
        {
            get => (string)GetValue(AltTextProperty);
            // The setter only updates the accessibility tree and name; it never calls SetValue, so
            // the getter keeps returning the default null.
            set
            {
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
