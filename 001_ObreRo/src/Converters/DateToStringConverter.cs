/*
 * Formats DateTime and DateTimeOffset values for display as two-digit month, two-digit day and
 * four-digit year, separated by slashes with spaces around them; converting back always yields
 * null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ObreRo.Converters
{
    public class DateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime dt)
            {
                return dt.ToString("MM / dd / yyyy");
            }

            if (value is DateTimeOffset dateTimeOffset)
            {
                return dateTimeOffset.ToString("MM / dd / yyyy");
            }

            // Any other value, null included, shows the binding parameter's text instead, or null
            // when no parameter is given.
            return parameter?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
