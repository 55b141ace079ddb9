/*
 * Converts a bound width into a value 30 units smaller, and passes any other value through
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace BranoVex.Views
{
	public class WidthShortenerConverter : IValueConverter
	{
		public object Convert(object value, Type targetType,
			object parameter, CultureInfo culture)
		{
			// Only a boxed double is shortened, so 200.0 becomes 170.0.
			if (value is double)
				return (double)value - 30;
			return value;
		}

		public object ConvertBack(object value, Type targetType,
			object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
