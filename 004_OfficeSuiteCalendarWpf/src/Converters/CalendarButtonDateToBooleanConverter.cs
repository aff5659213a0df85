/*
 * Reports whether a calendar button's date falls on the same day as a reference date, ignoring the
 * time of day.
 */
using OfficeSuite.Calendar.Controls.Wpf;
using System;
using System.Globalization;
using System.Windows.Data;

namespace OfficeSuite.Calendar.Wpf.Converters;

internal class CalendarButtonDateToBooleanConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        bool dateWithin = false;

        // Any failure is swallowed and the result stays false, such as a missing second value or
        // one that is not CalendarButtonContent.
        try
        {
            DateTime? referenceDate = null;

            if (values[0] != null && values[0] is DateTime)
                referenceDate = (DateTime)values[0]!;

            CalendarButtonContent? targetDate = values[1] as CalendarButtonContent;

            // Only the Date parts are compared, so 09:00 and 17:30 on one day match.
            dateWithin = referenceDate.HasValue && targetDate!.Date.Date == referenceDate.Value.Date;

        }
        catch (Exception)
        {
        }

        return dateWithin;
    }

    public object[] ConvertBack(object? value, Type[]? targetTypes, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
