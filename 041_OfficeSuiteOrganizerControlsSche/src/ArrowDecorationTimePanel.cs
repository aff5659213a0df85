/*
 * Declares small enums for the schedule view: arrow directions, start or end time boundaries,
 * months-view modes, appointment container kinds and day or month view types.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace OfficeSuite.Organizer.Controls.ScheduleView;

public enum ArrowDirection
{
    Up,
    Down,
    Left,
    Right,
}

internal enum TimeBoundary
{
    Start,
    End,
}

internal enum MonthsViewMode
{
    Full,
    DaysViewHeader,
}

public enum AppointmentsContainerType
{
    FullMonthsView,
    DaysViewHeader,
    DaysView,
}

public enum ViewType
{
    DayView,
    MonthView,
}
