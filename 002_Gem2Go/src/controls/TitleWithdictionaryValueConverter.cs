using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Shows a list row's dictionary text, or its alternative value when there is none; bound to
    /// IsVisible it tells whether either has a text.
    /// </summary>
    public class TitleWithdictionaryValueConverter : IMultiValueConverter
    {
        /// <summary>
        /// altPath may be written with its owner in front ("sql.itemBase.EntryDate"); only the
        /// last part names the property.
        /// </summary>
        public static BindingBase UseAltText(string path, string altPath)
        {
            return new MultiBinding
            {
                Bindings = { new Binding(path), new Binding(altPath.Split('.').Last()) },
                Converter = new TitleWithdictionaryValueConverter()
            };
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string text = values?.Select(v => v is DateTime d ? (d == DateTime.MinValue ? null : d.ToString("d", culture)) : v?.ToString())
                                 .FirstOrDefault(s => !string.IsNullOrEmpty(s));
            if (targetType == typeof(bool))
                return text != null;
            return text;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
