using System;
using System.Globalization;
using Xamarin.Forms;

namespace ObreRo.Converters
{
    /// <summary>
    /// True when the value is null; Invert gives "is not null".
    /// </summary>
    public class IsNullConverter : IValueConverter
    {
        public bool Invert { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value == null) != Invert;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
