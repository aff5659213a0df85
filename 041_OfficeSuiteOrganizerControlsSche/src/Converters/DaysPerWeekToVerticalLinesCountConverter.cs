/*
 * Converts a days-per-week count into the number of vertical divider lines. The default instance
 * gives one more than the count, the offset instance one fewer, and neither goes below zero.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace OfficeSuite.Organizer.Controls.ScheduleView.Converters;

internal class DaysPerWeekToVerticalLinesCountConverter : IValueConverter
{
    private readonly bool startWithOffset;

    public static DaysPerWeekToVerticalLinesCountConverter Instance { get; } = new(startWithOffset: false);
    public static DaysPerWeekToVerticalLinesCountConverter InstanceStartWithOffset { get; } = new(startWithOffset: true);

    public DaysPerWeekToVerticalLinesCountConverter(bool startWithOffset)
    {
        this.startWithOffset = startWithOffset;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // For example, 7 days gives 8 lines, or 6 with the offset. 0 gives 1, or 0 after clamping.
        // The cast throws if the value is not a boxed int.
        return Math.Max(0, (int)value + (startWithOffset ? -1 : 1));
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }
}
