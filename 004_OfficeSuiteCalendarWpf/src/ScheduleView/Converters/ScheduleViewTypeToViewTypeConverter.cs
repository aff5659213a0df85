/*
 * Maps the schedule's view type onto the control's view type, for one-way bindings only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using OfficeSuite.Calendar.Wpf.ScheduleView.Data;
using OfficeSuite.Organizer.Controls.ScheduleView;

namespace OfficeSuite.Calendar.Wpf.ScheduleView.Converters;

internal class ScheduleViewTypeToViewTypeConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Month maps to MonthView and every other ScheduleViewType maps to DayView. The unboxing
        // cast fails if value is not a ScheduleViewType.
        return (ScheduleViewType)value == ScheduleViewType.Month ? ViewType.MonthView : ViewType.DayView;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
