/*
 * Maps a light participation status to its localized display text, which
 * GroupHeaderTextConverterHelper uses for the headers of participation-status groups.
 */
using CommonServiceLocator;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Resources.DataTemplates;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Calendar.Wpf.Converters;

internal static class AppointmentLocalizationHelper
{
    /// <summary>
    /// Resolved from the ServiceLocator when the class is first touched, so the locator must
    /// already be configured with an ILocalizationService by then.
    /// </summary>
    private static ILocalizationService localization = ServiceLocator.Current.GetInstance<ILocalizationService>();

    public static string GetParticipationStatusString(ParticipationStatusLight participationStatus)
    {
        string statusString = null;

        switch (participationStatus)
        {
            case ParticipationStatusLight.Accepted:
                statusString = OfficeStrings.OSM_Calendar_AppointmentInviteeState_Accepted;
                break;
            case ParticipationStatusLight.Tentative:
                statusString = OfficeStrings.OSM_Calendar_AppointmentInviteeState_Tentative;
                break;
            case ParticipationStatusLight.Declined:
                statusString = OfficeStrings.OSM_Calendar_AppointmentInviteeState_Declined;
                break;
            case ParticipationStatusLight.NeedsAction:
                statusString = OfficeStrings.OSM_InvitationStatusNeedsAction;
                break;
            // Chair is labelled with the participant-role text instead of an invitation-status
            // text.
            case ParticipationStatusLight.Chair:
                statusString = OfficeStrings.OSM_ParticipantRole_Chair;
                break;
            // Any status not listed above, including numbers outside the enum, gets the no-status
            // header text.
            default:
                statusString = OfficeStrings.OSM_CalendarSearchViewNoStatusHeaderText;
                break;
        }

        return statusString;
    }
}
