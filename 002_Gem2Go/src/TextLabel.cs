/*
 * Label subclasses for themed text. TextLabel adds bindable properties for lines, selectability,
 * custom fonts and sizes, and accessibility text, and binds its text colour to ThemeColor. In
 * OnPropertyChanged it shrinks or truncates long text when AutoSizeLengthDependent is set. It also
 * converts a change of TorreviaFontSize into CustomFontSize. BadgeLabel adds an integer Value and
 * an event raised on request, and FontAwesomeIconTextLabel adds an untyped Tag.
 */
using System;
using System.Runtime.CompilerServices;
using RedCorners.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Device = Xamarin.Forms.Device;

using Label = Xamarin.Forms.Label;

namespace Gem2Go
{
    /// <summary>
    /// A binding Text Label
    /// </summary>
    public class TextLabel : Label
    {
        /// <summary>
        /// Font Mode
        /// </summary>
        public enum FontStyle
        {
            Default,

            CamptonLight,

            CamptonBold,

            OpenSansRegular,

            OpenSansBold,

            OpenSansItalic,

            FontAwesomeBrands,

            FontAwesomeRegular,

            FontAwesomeSolid,

            FontAwesomeLight,
        }

        /// <summary>
        /// Holds the text from before the last assignment through the TextLabel Text setter. It is
        /// exposed as OldValue, with _newValue exposed as NewValue.
        /// </summary>
        public string _oldValue;

        public string _newValue;

        /// <summary>
        /// These properties are static fields, so all labels share one BindableProperty each.
        /// </summary>
        public static readonly BindableProperty LinesProperty = BindableProperty.Create(
            propertyName: "Lines",
            returnType: typeof(int),
            declaringType: typeof(TextLabel),
            defaultValue: 1,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty SelectableProperty = BindableProperty.Create(
            propertyName: "Selectable",
            returnType: typeof(bool),
            declaringType: typeof(TextLabel),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// For custom fonts
        /// </summary>
        public static readonly BindableProperty CustomFontProperty =
        BindableProperty.Create(propertyName: "CustomFont",
                                returnType: typeof(FontStyle),
                                declaringType: typeof(TextLabel),
                                defaultValue: FontStyle.Default,
                                BindingMode.TwoWay);

        public static readonly BindableProperty CustomFontSizeProperty =
        BindableProperty.Create(propertyName: "CustomFontSize",
                                returnType: typeof(double),
                                declaringType: typeof(TextLabel),
                                defaultValue: Double.MinValue,
                                BindingMode.TwoWay);

        public static readonly BindableProperty DynamicCustomFontSizeProperty =
        BindableProperty.Create(propertyName: "DynamicCustomFontSize",
                                returnType: typeof(double),
                                declaringType: typeof(TextLabel),
                                defaultValue: Double.MinValue,
                                BindingMode.TwoWay);

        /// <summary>
        /// Registered under the name "TorreviaFontSizeProperty". OnPropertyChanged compares against
        /// that same name, so the two must stay in step.
        /// </summary>
        public static readonly BindableProperty TorreviaFontSizeProperty =
            BindableProperty.Create(propertyName: "TorreviaFontSizeProperty",
                returnType: typeof(double),
                declaringType: typeof(TextLabel),
                defaultValue: Double.MinValue,
                BindingMode.TwoWay);

        public static readonly BindableProperty AltTextProperty =
           BindableProperty.Create(propertyName: "AltText",
            returnType: typeof(string),
            declaringType: typeof(TextLabel),
             defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay);
       

        /// <summary>
        /// Lines for alignment
        /// </summary>
        public int Lines
        {
            get { return (int)GetValue(LinesProperty); }
            set { SetValue(LinesProperty, value); }
        }

        public bool Selectable
        {
            get { return (bool)GetValue(SelectableProperty); }
            set { SetValue(SelectableProperty, value); }
        }

        /// <summary>
        /// To bind to Text
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            // This hides Label.Text without overriding it. The old and new values are recorded
            // only when Text is set through a TextLabel-typed reference. Bindings and Label-typed
            // callers write TextProperty directly and leave both values unchanged.
            set { _oldValue = (string)GetValue(TextProperty); _newValue = value; SetValue(TextProperty, value); }
        }

        public string OldValue
        {
            get { return _oldValue; }
        }

        public string NewValue
        {
            get { return _newValue; }
        }

        public FontStyle CustomFont
        {
            get { return (FontStyle)GetValue(TextLabel.CustomFontProperty); }
            set { SetValue(TextLabel.CustomFontProperty, value); }
        }

        public double CustomFontSize
        {
            get { return (double)GetValue(TextLabel.CustomFontSizeProperty); }
            set { SetValue(TextLabel.CustomFontSizeProperty, value); }
        }

        public double DynamicCustomFontSize
        {
            get { return (double)GetValue(TextLabel.DynamicCustomFontSizeProperty); }
            set { SetValue(TextLabel.DynamicCustomFontSizeProperty, value); }
        }

        /// <summary>
        /// When true, each Text change recomputes FontSize from the text length in
        /// OnPropertyChanged.
        /// </summary>
        public bool AutoSizeLengthDependent { get; set; }

        /// <summary>
        /// The box the text is laid out in, as the caller sizes it.
        /// </summary>
        public double TextWidth { get; set; }
        public double TextHeight { get; set; }

        private string textColorPropertyName;

        /// <summary>
        /// Name of the ThemeColor property the text colour is bound to.
        /// </summary>
        public string TextColorPropertyName
        {
            get { return textColorPropertyName; }
            // Replaces the constructor's ColorBlack binding with a binding to the named ThemeColor
            // property.
            set { textColorPropertyName = value; SetBinding(TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(value)); }
        }

        public double TorreviaFontSize
        {
            get { return (double)GetValue(TextLabel.TorreviaFontSizeProperty); }
            set { SetValue(TextLabel.TorreviaFontSizeProperty, value); }
        }

        public string AltText
        {
            get { return (string)GetValue(AltTextProperty); }
            // A null value removes the label from the accessibility tree; any other value keeps it
            // there and becomes its accessible name. The name is set in both cases.
            set { if(value == null) AutomationProperties.SetIsInAccessibleTree(this, false); else AutomationProperties.SetIsInAccessibleTree(this, true); AutomationProperties.SetName(this, value); SetValue(AltTextProperty, value); }
        }

        public TextLabel()
        {
            // The text colour follows the theme's ColorBlack until TextColorPropertyName rebinds
            // it.
            SetBinding(TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Long text shrinks the font in proportion to its length beyond 16 characters,
            // starting from the LabelInstanceHeader font size. With a base of 30, 32 characters
            // give 30 / 2 = 15, and 48 or more give 30 / 3 = 10. At 16 characters or fewer, or
            // with a non-positive base, FontSize is set to the base as it is.
            if (AutoSizeLengthDependent && propertyName == Label.TextProperty.PropertyName)
            {
                double sizePart = 1;
                double fallbackFontSize = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelInstanceHeader).CustomFontSize;
                if (Text != null && Text.Length > 16 && fallbackFontSize > 0)
                {
                    sizePart = Text.Length / 16.0;
                    if (sizePart >= 1 && sizePart < 3)
                    {
                        FontSize = fallbackFontSize / sizePart;
                    }
                    else if (sizePart >= 3)
                    {
                        sizePart = 3;
                        FontSize = fallbackFontSize / sizePart;
                        //wenn die längenanpassung nicht ausreicht länge Texte abschneiden
                        if (Text.Length > 58)
                        {
                            // Over 58 characters, the text is cut to 55 plus three dots, 58 in
                            // all. Setting Text re-enters this method, which now finds 58
                            // characters, keeps the size at base / 3 and truncates no further.
                            Text = Text.Substring(0, 55) + "...";
                        }
                    }
                }
                else
                {
                    FontSize = fallbackFontSize;
                }
            }

            // Any exception from the scaling or from the base handler is caught and discarded, so
            // the property change goes on without it.
            try
            {
                if (propertyName == TextLabel.TorreviaFontSizeProperty.PropertyName)
                {
                    // Turns the raw TorreviaFontSize into CustomFontSize: a scaling of 1.2, a size
                    // of 10 and fontSkaleFaktor 1 give 12. Setting CustomFontSize re-enters this
                    // method under a different name, so it does not loop.
                    CustomFontSize = LayoutSettings.getFontScaling(false) * TorreviaFontSize * LayoutSettings.fontSkaleFaktor;
                }

                base.OnPropertyChanged(propertyName);
            }
            catch (Exception ex) { }
        }
    }

    public class BadgeLabel : TextLabel
    {
        public int Value;

        public BadgeLabel() { }

        /// <summary>
        /// Raises ValueRaisedChanged with this label as the sender; Value itself is left unchanged.
        /// </summary>
        public void RaiseValue()
        {
            OnValueRaisedChanged(this, EventArgs.Empty);
        }


        public delegate void ValueRaisedDelegate(object sender, EventArgs e);

        public event ValueRaisedDelegate ValueRaisedChanged;

        protected void OnValueRaisedChanged(object sender, EventArgs e)
        {
            ValueRaisedChanged?.Invoke(sender, e);
        }
    }

    public class FontAwesomeIconTextLabel : TextLabel
    {
        public FontAwesomeIconTextLabel()
        {
        }

        /// <summary>
        /// Holds any object a caller attaches; the label itself does not read it.
        /// </summary>
        public object Tag { get; set; }
    }
}
