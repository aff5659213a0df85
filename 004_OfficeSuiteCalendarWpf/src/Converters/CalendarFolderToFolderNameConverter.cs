/*
 * Builds a calendar folder's display name from exactly four bound values: two flags, the full name
 * and an optional short name. Any other count gives DoNothing.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace OfficeSuite.Calendar.Wpf.Converters;

public class CalendarFolderToFolderNameConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (values.Length == 4)
        {
            if (values[0] is not bool isOutlook)
            {
                return Binding.DoNothing;
            }
            if (values[1] is not bool isTrash)
            {
                return Binding.DoNothing;
            }
            if (values[2] is not string fullName)
            {
                return Binding.DoNothing;
            }

            string? shortName = values[3] as string;

            // The short name is appended only when both flags are false and a short name exists.
            // For example, "Work" with "W" becomes "Work (W)"; otherwise the full name is returned
            // alone.
            if (!isOutlook && !isTrash && shortName != null)
            {
                return fullName + " (" + shortName + ")";
            }

            return fullName;
        }

        return Binding.DoNothing;
    }

    public object?[]? ConvertBack(object? value, Type[]? targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
