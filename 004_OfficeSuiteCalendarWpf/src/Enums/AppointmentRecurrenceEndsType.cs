/*
 * Three ways a recurrence can end: never, on a date, or after.
 */
namespace OfficeSuite.Calendar.Wpf.Enums;

public enum AppointmentRecurrenceEndsType
{
    Never,
    OnDate,
    After,
}
