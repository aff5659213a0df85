using System;
using System.Globalization;
using System.Windows.Data;

namespace MiraLor.Utils.ValueConverters
{
    /// <summary>
    /// Converts a boolean to its opposite, both ways; a value that is not a boolean passes
    /// unchanged.
    /// </summary>
    public class BooleanToInvertBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is bool b ? !b : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            Convert(value, targetType, parameter, culture);
    }
}
