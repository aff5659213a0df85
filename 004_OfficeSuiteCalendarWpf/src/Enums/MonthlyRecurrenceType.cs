/*
 * Two monthly recurrence modes. DayOfMonth is 0, so it is the default.
 */
namespace OfficeSuite.Calendar.Wpf.Enums;

public enum MonthlyRecurrenceType
{
    DayOfMonth,
    DayOfWeek,
}
