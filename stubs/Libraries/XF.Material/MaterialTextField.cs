// Stand-in for XF.Material.Forms (Forms half): Material.Init and MaterialTextField, a text field built on an Entry.
using System;
using Xamarin.Forms;

namespace XF.Material.Forms
{
    /// <summary>
    /// Wraps a plain Entry: Text, Placeholder, TextColor and PlaceholderColor are bound onto it,
    /// and its TextChanged and Focused are raised again from this view. FloatingPlaceholderColor,
    /// TintColor and ShouldAnimateUnderline are only stored, so no floating label, tint or animated
    /// underline is drawn as XF.Material's text field draws them.
    /// </summary>
    public static class Material
    {
        /// <summary>
        /// The body is empty, unlike XF.Material's Init, which sets up the library's resources and
        /// configuration before its controls are used.
        /// </summary>
        public static void Init(Application app)
        {
        }
    }
}

namespace XF.Material.Forms.UI
{
    public enum MaterialTextFieldInputType
    {
        Default,
        Email,
        Password,
        Telephone,
        Url
    }

    public class MaterialTextField : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MaterialTextField), string.Empty, BindingMode.TwoWay);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(MaterialTextField), string.Empty);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(MaterialTextField), Color.Default);
        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(MaterialTextField), Color.Default);
        public static readonly BindableProperty FloatingPlaceholderColorProperty = BindableProperty.Create(nameof(FloatingPlaceholderColor), typeof(Color), typeof(MaterialTextField), Color.Default);
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(MaterialTextField), Color.Default);

        readonly Entry entry = new Entry();
        MaterialTextFieldInputType inputType;

        public MaterialTextField()
        {
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            entry.SetBinding(Entry.TextColorProperty, new Binding(nameof(TextColor), source: this));
            entry.SetBinding(Entry.PlaceholderColorProperty, new Binding(nameof(PlaceholderColor), source: this));
            entry.FontSize = 16;
            entry.TextChanged += (s, e) => TextChanged?.Invoke(this, e);
            entry.Focused += (s, e) => Focused?.Invoke(this, e);
            Content = entry;
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public new event EventHandler<FocusEventArgs> Focused;

        public new void Focus()
        {
            entry.Focus();
        }

        public new void Unfocus()
        {
            entry.Unfocus();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public Color PlaceholderColor
        {
            get { return (Color)GetValue(PlaceholderColorProperty); }
            set { SetValue(PlaceholderColorProperty, value); }
        }

        public Color FloatingPlaceholderColor
        {
            get { return (Color)GetValue(FloatingPlaceholderColorProperty); }
            set { SetValue(FloatingPlaceholderColorProperty, value); }
        }

        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }

        public double TextFontSize => entry.FontSize;

        public bool ShouldAnimateUnderline { get; set; } = true;

        public bool IsClearButtonVisible
        {
            get { return entry.ClearButtonVisibility == ClearButtonVisibility.WhileEditing; }
            set { entry.ClearButtonVisibility = value ? ClearButtonVisibility.WhileEditing : ClearButtonVisibility.Never; }
        }

        public MaterialTextFieldInputType InputType
        {
            get { return inputType; }
            set
            {
                inputType = value;
                entry.IsPassword = value == MaterialTextFieldInputType.Password;
                entry.Keyboard = value == MaterialTextFieldInputType.Email ? Keyboard.Email
                    : value == MaterialTextFieldInputType.Telephone ? Keyboard.Telephone
                    : value == MaterialTextFieldInputType.Url ? Keyboard.Url
                    : Keyboard.Default;
            }
        }
    }
}

namespace XF.Material.Forms.UI.Dialogs
{
    // The app imports this namespace but uses no type from it.
    internal static class NamespaceUse
    {
    }
}

namespace XF.Material.Forms.UI.Dialogs.Configurations
{
    // The app imports this namespace but uses no type from it.
    internal static class NamespaceUse
    {
    }
}

namespace XF.Material.Forms.Resources
{
    // The app imports this namespace but uses no type from it.
    internal static class NamespaceUse
    {
    }
}
