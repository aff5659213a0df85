/*
 * Binding converter that turns a read-only list of dates into a list of DateTimeSpan values, each
 * running from a day's midnight to the next midnight.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView.Converters;

internal class DateOnlyDaysToDateTimeSpanDaysConverter : IValueConverter
{
    public static DateOnlyDaysToDateTimeSpanDaysConverter Instance { get; } = new();

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is IReadOnlyList<DateOnly> days)
        {
            return days.Select(day =>
            {
                DateTime daStart = day.ToDateTime(TimeOnly.MinValue);
                // For day D, the start is D at 00:00 and the end is D+1 at 00:00. The end is
                // clamped to DateTime.MaxValue ticks so the last representable day doesn't
                // overflow.
                DateTime dayEnd = new DateTime(Math.Min(daStart.Ticks + TimeSpan.TicksPerDay, DateTime.MaxValue.Ticks));
                return new DateTimeSpan(daStart, dayEnd);
            }).ToList();
        }

        // Input that is not a list of dates leaves the binding target unchanged.
        return Binding.DoNothing;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }
}
