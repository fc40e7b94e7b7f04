/*
 * Turns an enum value into display text. It uses the Description attribute on the matching enum
 * member when there is one and falls back to the member name. Non-enum input throws
 * ArgumentException, and converting back is unsupported.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms;

namespace ObreRo.Converters
{
    public class EnumToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is Enum myEnum))
				throw new ArgumentException($"{value?.GetType().Name} is not a valid enumeration type");

			var enumValue = myEnum.ToString();

			// A flags combination or an undefined numeric value yields a name that matches no
			// member, so the array is empty and the plain ToString text is returned.
			var memInfo = value.GetType().GetMember(enumValue);

			if (memInfo.Length > 0)
			{
				var attributes = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

				if (attributes.Length > 0)
					return ((DescriptionAttribute) attributes[0]).Description;
			}

			return myEnum.ToString();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
