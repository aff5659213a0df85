/*
 * Units for a reminder's time. None is 0, so it is the default.
 */
namespace OfficeSuite.Calendar.Wpf.Enums;

public enum AppointmentReminderTimeType
{
    None,
    Minutes,
    Hours,
    Days,
    Weeks,
}
