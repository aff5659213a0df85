/*
 * Shows the add-reminder button only while fewer reminders are selected than allowed and every
 * extra boolean binding is true.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace OfficeSuite.Calendar.Wpf.Converters;

public class AddReminderButtonVisibilityConverter : System.Windows.Data.IMultiValueConverter
{
    public object Convert(object?[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (values.Length < 2 || values[0] is not int selectedReminders || values[1] is not int maxAllowed)
        {
            return System.Windows.Data.Binding.DoNothing;
        }

        // Values after the first two are optional flags: non-bool entries are ignored and no flags
        // at all counts as enabled. So 2 of 3 with flags true,true gives Visible, and 3 of 3 gives
        // Collapsed.
        bool allEnabled = values.Skip(2).OfType<bool>().ToList().All(b => b);

        return selectedReminders < maxAllowed && allEnabled ? Visibility.Visible : Visibility.Collapsed;
    }

    public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
