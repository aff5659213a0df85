/*
 * Turns calendar participation enums into localization resource keys and converts attendee status
 * between ParticipationStatus and AppointmentInviteeStateType. The key lookups are switch tables
 * with a catch-all key; the light-status overload handles Organizer itself and sends the rest to
 * the full-status table by numeric cast. A round trip through the two conversions keeps Accepted,
 * Declined, Tentative and NeedsAction; every other status comes back as NeedsAction, and an
 * Organizer invitee state comes back as Accepted.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Organizer.Wpf.Extensions;

public static class ParticipationStatusExtensions
{
    /// <summary>
    /// Any role outside the four listed, such as a value added later to the enum, falls to the
    /// Other role key.
    /// </summary>
    public static string GetLocalizedStringKey(this ParticipationRole role)
    {
        switch(role)
        {
            case ParticipationRole.Optional:
                return "OSM_ParticipantRole_Optional";
            case ParticipationRole.Required:
                return "OSM_ParticipantRole_Required";
            case ParticipationRole.Chair:
                return "OSM_ParticipantRole_Chair";
            case ParticipationRole.NonParticipant:
                return "OSM_ParticipantRole_NonParticipant";
            default:
                return "OSM_ParticipantRole_Other";
        }
    }

    /// <summary>
    /// Every listed status has its own key; anything else gets the same Other key that the role
    /// lookup uses.
    /// </summary>
    public static string GetLocalizedStringKey(this ParticipationStatus status)
    {
        switch (status)
        {
            case ParticipationStatus.Accepted:
                return "OSM_InvitationStatusAccepted";
            case ParticipationStatus.Tentative:
                return "OSM_InvitationStatusTentative";
            case ParticipationStatus.Declined:
                return "OSM_InvitationStatusDeclined";
            case ParticipationStatus.NeedsAction:
                return "OSM_InvitationStatusNeedsAction";
            case ParticipationStatus.Cancelled:
                return "OSM_InvitationStatusCancelled";
            case ParticipationStatus.Completed:
                return "OSM_InvitationStatusCompleted";
            case ParticipationStatus.Confirmed:
                return "OSM_InvitationStatusConfirmed";
            case ParticipationStatus.Delegated:
                return "OSM_InvitationStatusDelegated";
            case ParticipationStatus.InProcess:
                return "OSM_InvitationStatusInProcess";
            case ParticipationStatus.None:
                return "OSM_InvitationStatusNone";
            default:
                return "OSM_ParticipantRole_Other";
        }
    }

    public static string GetLocalizedStringKey(this ParticipationStatusLight status)
    {
        // Organizer has no ParticipationStatus counterpart, so it is shown with the Chair role
        // key, the same text as a Chair role.
        if (status == ParticipationStatusLight.Organizer)
        {
            return "OSM_ParticipantRole_Chair";
        }

        // The cast relies on ParticipationStatusLight sharing numeric values with
        // ParticipationStatus for every member except Organizer; a light value with no matching status
        // falls to the "Other" key.
        return GetLocalizedStringKey((ParticipationStatus)status);
    }

    /// <summary>
    /// Only the three answer states carry over; None, Cancelled, Completed, Confirmed, Delegated,
    /// InProcess and NeedsAction all become NeedsAction.
    /// </summary>
    public static AppointmentInviteeStateType ToInviteeStateType(this ParticipationStatus status)
    {
        switch (status)
        {
            case ParticipationStatus.Accepted:
                return AppointmentInviteeStateType.Accepted;
            case ParticipationStatus.Declined:
                return AppointmentInviteeStateType.Declined;
            case ParticipationStatus.Tentative:
                return AppointmentInviteeStateType.Tentative;
            default:
                return AppointmentInviteeStateType.NeedsAction;
        }
    }

    public static ParticipationStatus ToParticipationStatus(this AppointmentInviteeStateType state)
    {
        switch (state)
        {
            // An organizer is treated as having accepted, so Organizer becomes Accepted, and
            // converting back yields Accepted rather than Organizer.
            case AppointmentInviteeStateType.Organizer:
                return ParticipationStatus.Accepted;
            case AppointmentInviteeStateType.Accepted:
                return ParticipationStatus.Accepted;
            case AppointmentInviteeStateType.Declined:
                return ParticipationStatus.Declined;
            case AppointmentInviteeStateType.Tentative:
                return ParticipationStatus.Tentative;
            // Any other invitee state, including NeedsAction, maps to NeedsAction.
            default:
                return ParticipationStatus.NeedsAction;
        }
    }
}
