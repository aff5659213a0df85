using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace OfficeSuite.Framework.Wpf.Converters;

public class MultiBindingBooleanToVisibilityInvertedConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Any value that is not a bool, such as an unset binding, makes the counts differ, so the
        // element stays collapsed.
        var booleans = values.OfType<bool>().ToList();
        // Visible only when every value is a bool and at least one is false; an empty array gives
        // Collapsed.
        bool val = (booleans.Count == values.Length) && booleans.Any(b => !b);
        Visibility res = Visibility.Collapsed;
        if (val)
        {
            res = Visibility.Visible;
        }
        return res;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
