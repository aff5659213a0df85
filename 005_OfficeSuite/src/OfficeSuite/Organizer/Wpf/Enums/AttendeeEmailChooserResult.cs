/*
 * Cancel is 0, so a default value reads as a cancel.
 */
namespace OfficeSuite.Organizer.Wpf.Enums;

public enum AttendeeEmailChooserResult
{
    Cancel,
    SendToAllAttendees,
    SendToAlteredAttendeesOnly
}
