/*
 * Turns several bound values into Visible only when every value is a bool and at least one is
 * false. An empty list, all true, or any non-bool value gives Collapsed. Example: true, false
 * gives Visible.
 */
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
        var booleans = values.OfType<bool>().ToList();
        bool anyFalse = (booleans.Count == values.Length) && booleans.Any(b => !b);
        Visibility visibility = Visibility.Collapsed;
        if (anyFalse)
        {
            visibility = Visibility.Visible;
        }
        return visibility;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
