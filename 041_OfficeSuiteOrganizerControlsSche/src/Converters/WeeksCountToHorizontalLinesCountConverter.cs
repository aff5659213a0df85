using System;
using System.Globalization;
using System.Windows.Data;

namespace OfficeSuite.Organizer.Controls.ScheduleView.Converters;

/// <summary>
/// One line between each two weeks: a week count of n gives n - 1 lines, never fewer than none.
/// </summary>
internal class WeeksCountToHorizontalLinesCountConverter : IValueConverter
{
    public static WeeksCountToHorizontalLinesCountConverter Instance { get; } = new();

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Math.Max(0, (int)value - 1);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }
}
