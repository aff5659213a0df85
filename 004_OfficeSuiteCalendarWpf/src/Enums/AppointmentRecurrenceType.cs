/*
 * Recurrence frequencies. Never is 0, so it is the default value.
 */
namespace OfficeSuite.Calendar.Wpf.Enums;

public enum AppointmentRecurrenceType
{
    Never,
    Daily,
    Weekly,
    Monthly,
    Yearly,
}
