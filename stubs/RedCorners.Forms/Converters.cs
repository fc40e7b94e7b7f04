// Stand-in for the RedCorners.Forms library: the value converters the XAML names.
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace RedCorners.Forms.Converters
{
    static class Truth
    {
        /// <summary>False for null, false, and empty or blank text; true for anything else.</summary>
        public static bool Of(object value) => value switch
        {
            null => false,
            bool b => b,
            string s => !string.IsNullOrWhiteSpace(s),
            _ => true,
        };
    }

    /// <summary>The negation of the value's truth (see HasValueConverter); back-converts a bool by negating it.</summary>
    public class NotConverter : IValueConverter
    {
        public static NotConverter Instance { get; } = new NotConverter();
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !Truth.Of(value);
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !Truth.Of(value);
    }

    /// <summary>True unless the value is null, false, or empty or blank text.</summary>
    public class HasValueConverter : IValueConverter
    {
        public static HasValueConverter Instance { get; } = new HasValueConverter();
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Truth.Of(value);
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>True when the collection (null counts as empty) has exactly as many items as the parameter says.</summary>
    public class CountIsConverter : IValueConverter
    {
        public static CountIsConverter Instance { get; } = new CountIsConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int count = 0;
            if (value is ICollection collection)
                count = collection.Count;
            else if (value is IEnumerable items)
                foreach (var _ in items) count++;
            return count == System.Convert.ToInt32(parameter, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
