using System;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Visible while the bound text is empty: a row's HideDataItemNameText hides its name once it has a value.
    /// </summary>
    public class StringVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Gives ReturnWhenTrue or ReturnWhenFalse for a bool; a Binding given as value is read from its source.
    /// </summary>
    public class BooleanValueConverter : IValueConverter
    {
        public object ReturnWhenTrue { get; set; }
        public object ReturnWhenFalse { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object result = value is bool && (bool)value ? ReturnWhenTrue : ReturnWhenFalse;
            Binding binding = result as Binding;
            if (binding != null && binding.Source != null && !string.IsNullOrEmpty(binding.Path))
            {
                PropertyInfo property = binding.Source.GetType().GetProperty(binding.Path);
                result = property?.GetValue(binding.Source);
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, ReturnWhenTrue);
        }
    }

    /// <summary>
    /// The date marker of a row's image shows only when the row has a marker value.
    /// </summary>
    public class ImageMarkerValueToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The tile colour of a row's image by its computed data type: the action colour of the current section.
    /// </summary>
    public class SourceItemDataTypToValueSelectColorConverterImage : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ThemeColor.Instance.ColorAction;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The text colour on a row's image tile by its computed data type: the text colour for action surfaces.
    /// </summary>
    public class SourceItemDataTypToImageFontColorConverterImage : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ThemeColor.Instance.ColorTextAction;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The icon text of a row for the menu tiles in IconList; bound to a bool it tells whether the row has one.
    /// </summary>
    public class ImageConverterWithIconSelect : IValueConverter
    {
        public IconObjektCollection IconList { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value?.ToString();
            if (targetType == typeof(bool))
                return !string.IsNullOrEmpty(text);
            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
