/*
 * Used only in the target-to-source direction: Convert leaves the target unchanged, while
 * ConvertBack unwraps a tree node into its Model and gives null for any other value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using OfficeSuite.Calendar.Wpf.Controls.TreeView;

namespace OfficeSuite.Calendar.Wpf.Converters;

public class AccountItemNodeToAccountItemViewModel : IValueConverter
{
    public virtual object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }

    public virtual object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return (value as CalendarAccountItemNode)?.Model;
    }
}
