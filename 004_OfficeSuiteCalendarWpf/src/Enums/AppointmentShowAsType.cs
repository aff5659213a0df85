/*
 * Availability states an appointment can show. Busy is 0, so it is the default.
 */
namespace OfficeSuite.Calendar.Wpf.Enums;

public enum AppointmentShowAsType
{
    Busy,
    Tentative,
    Free,
    OutOfOffice,
    WorkingElsewhere,
}
