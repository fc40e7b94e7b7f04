using System;
using System.Globalization;
using Xamarin.Forms;

namespace ObreRo.Converters
{
    /// <summary>
    /// True when the value's text equals the parameter (e.g. a count and "0", an enum and its
    /// name); Invert gives "not equals".
    /// </summary>
    public class EqualsConverter : IValueConverter
    {
        public bool Invert { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value?.ToString() == parameter?.ToString()) != Invert;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
