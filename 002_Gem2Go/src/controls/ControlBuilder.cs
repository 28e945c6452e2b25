/*
 * Collects settings in properties, then Build turns them into one FilterCombo. Each colour comes
 * as a pair: a ThemeColor object and the name of one of its properties, which Build binds on the
 * matching part of the combo. Set the properties before calling Build, because Build copies their
 * values into the new control and later changes do not reach it.
 */
using System.Collections.Generic;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Builds a form control of the given type, coloured through named ThemeColor properties.
    /// </summary>
    public class ControlBuilder
    {
        public enum ControlType { ComboBox }
        public enum LayoutType { Inline }

        private ControlType controlType;
        private LayoutType layoutType;

        public LayoutOptions HorizontalOptions { get; set; } = LayoutOptions.Fill;
        public double FontSize { get; set; }
        public List<ListBoxHelper.ListBoxEntry> ComboBoxEntries { get; set; }
        public bool Required { get; set; }
        public string Title { get; set; }
        public string Placeholder { get; set; }
        public ThemeColor HolderProperty { get; set; }
        public string HolderPropertyName { get; set; }
        public ThemeColor TextProperty { get; set; }
        public string TextPropertyName { get; set; }
        public ThemeColor BackgroundProperty { get; set; }
        public string BackgroundPropertyName { get; set; }
        public ThemeColor HeadingSubColor { get; set; }
        public string HeadingSubColorName { get; set; }

        public ControlBuilder(ControlType controlType, LayoutType layoutType)
        {
            this.controlType = controlType;
            this.layoutType = layoutType;
        }

        /// <summary>
        /// A combo box is a FilterCombo titled Title (with an asterisk when Required) over ComboBoxEntries.
        /// </summary>
        public View Build()
        {
            // The asterisk is added only for a required field. With a null Title and Required set,
            // the heading is just " *".
            FilterCombo combo = new FilterCombo(Required ? Title + " *" : Title, false, false, Placeholder);
            combo.HorizontalOptions = HorizontalOptions;
            combo.ComboBoxSource = ComboBoxEntries;
            // A FontSize of zero (the default) or less keeps the combo box's own text sizes. A
            // positive value sets both the field and its drop-down list to the same size.
            if (FontSize > 0)
            {
                combo.comboBox.TextSize = FontSize;
                combo.comboBox.DropDownTextSize = FontSize;
            }
            // Each colour binding is made only when both halves of its pair are set. A missing
            // half leaves that colour as FilterCombo sets it.
            Bind(combo.comboBox, SfComboBox.WatermarkColorProperty, HolderProperty, HolderPropertyName);
            Bind(combo.comboBox, SfComboBox.TextColorProperty, TextProperty, TextPropertyName);
            Bind(combo, VisualElement.BackgroundColorProperty, BackgroundProperty, BackgroundPropertyName);
            Bind(combo.lbl, Label.TextColorProperty, HeadingSubColor, HeadingSubColorName);
            return combo;
        }

        /// <summary>
        /// Binds by property name with the ThemeColor as the source, so the target reads the named
        /// property from that object rather than a copied value.
        /// </summary>
        private static void Bind(BindableObject target, BindableProperty property, ThemeColor source, string name)
        {
            if (source != null && !string.IsNullOrEmpty(name))
                target.SetBinding(property, new Binding(name, source: source));
        }
    }
}
