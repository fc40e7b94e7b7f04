/*
 * Shows "Unanswered" for null or blank values and otherwise the value's own ToString text;
 * converting back is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ObreRo.Converters
{
    public class NullAsUnansweredConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valueString = value?.ToString();

            // Whitespace-only text, such as a single space, also counts as unanswered.
            if (string.IsNullOrWhiteSpace(valueString)) return "Unanswered";
            
            return valueString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        { 
            throw new NotSupportedException();
        }
    }
}
