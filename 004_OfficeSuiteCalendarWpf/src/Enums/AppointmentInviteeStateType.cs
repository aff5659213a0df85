/*
 * Four invitee reply states, with NeedsAction as the default value 0.
 */
namespace OfficeSuite.Calendar.Wpf.Enums
{
    public enum AppointmentInviteeStateType
    {
        NeedsAction,
        Accepted,
        Declined,
        Tentative
    }
}
