namespace OfficeSuite.Organizer.Wpf.Enums;

/// <summary>
/// Organizer is 0, so a default value reads as Organizer, not New.
/// </summary>
public enum AppointmentInviteeStateType
{
        Organizer,
        Accepted,
        Tentative,
        Declined,
        NeedsAction,
        New,
        // An invitee whose state is not known yet
        Unknown
}
