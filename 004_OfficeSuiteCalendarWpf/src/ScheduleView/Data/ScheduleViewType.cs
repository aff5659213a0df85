/*
 * Four schedule layouts. Day is 0 and is the default, and Month is 3.
 */
namespace OfficeSuite.Calendar.Wpf.ScheduleView.Data;

public enum ScheduleViewType
{
    Day,
    WorkWeek,
    Week,
    Month
}
