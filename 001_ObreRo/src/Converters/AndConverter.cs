using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace ObreRo.Converters
{
    /// <summary>
    /// True when every value is true, or with Any set, when at least one is ("Or").
    /// </summary>
    public class AndConverter : IMultiValueConverter
    {
        public bool Any { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return Any ? values.Any(v => v is true) : values.All(v => v is true);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
