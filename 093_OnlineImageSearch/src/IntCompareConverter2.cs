/*
 * Converts an integer-like value to true when it equals the integer parameter, and converts true
 * back into that parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace OnlineImageSearch
{
    public class IntCompareConverter2 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value != null && (int)System.Convert.ChangeType(value, typeof(int)) == ((int)System.Convert.ChangeType(parameter, typeof(int))));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // False returns Binding.DoNothing, so the source keeps its current value.
            return ((bool)value) == false ? Binding.DoNothing : parameter;
        }
    }
}
