/*
 * Sets the visibility of a tree element by whether its calendar account node is a root. Root nodes
 * are hidden, while other nodes and non-node values are visible.
 */
using OfficeSuite.Calendar.Wpf.Controls.TreeView;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace OfficeSuite.Calendar.Wpf.Converters;

public class ChildCalendarToVisibilityConverter : IValueConverter
{
    private readonly BooleanToVisibilityConverter straightConverter = new BooleanToVisibilityConverter();

    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        CalendarAccountItemNode node = value as CalendarAccountItemNode;
        if (node != null)
        {
            // BooleanToVisibilityConverter maps true to Visible and false or null to Collapsed,
            // and the result is then inverted. IsRoot true ends as Hidden, which keeps its layout
            // space, while false or a missing view model ends as Visible.
            var result = straightConverter.Convert(node?.ViewModel?.IsRoot, targetType, parameter, culture);
            return result.Equals(Visibility.Collapsed) ? Visibility.Visible : Visibility.Hidden;
        }

        return Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
