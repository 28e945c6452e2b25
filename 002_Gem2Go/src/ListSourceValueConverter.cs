/*
 * Converts bound values one way for display. A null value becomes null for a string target or
 * DateTime.MinValue for a DateTime target, and a string passes through unchanged. A DateTime
 * becomes a string, using the parameter as the format when it is a string, otherwise
 * DateTime.ToString() with the current culture rather than the culture argument.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Gem2Go
{
    public class ListSourceValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                if (targetType == typeof(string))
                {
                    return null;
                }
                else if (targetType == typeof(DateTime))
                {
                    return DateTime.MinValue;
                }
            }
            else if (value is string)
            {
                if (targetType == typeof(string))
                {
                    return (string)value;
                }
            }
            else if (value is DateTime)
            {
                if (targetType == typeof(string))
                {
                    var dtVal = ((DateTime)value);
                    if (parameter != null)
                    {
                        if (parameter.GetType() == typeof(string))
                        {
                            string format = (string)parameter;
                         
                            return dtVal.ToString(format);
                        }
                    }
                    
                    
                    return dtVal.ToString();
                }
            }

            // Every other combination of value and target type ends here with
            // NotImplementedException, for example an int value or a DateTime bound to a DateTime
            // target. ConvertBack always throws, so only one-way bindings work.
            throw new NotImplementedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
