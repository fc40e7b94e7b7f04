/*
 * Reports whether a bound value has content: lists and other collections are true when they hold
 * at least one item, and any other value is true when not null; ConvertBack runs the same test
 * again.
 */
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace ObreRo.Converters
{
    public class HasItemsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IList list)
            {
                return list.Count > 0;
            }
            else if (value is ICollection collection)
            {
                return collection.Count > 0;
            }
            
            // A string is not a collection here, so even an empty string yields true.
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }        
    }
}
