using OfficeSuite.Calendar.Domain;
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Common.Enums
{
    public static class ParticipationStatusLightExtensions
    {
        /// <summary>
        /// The light status of an attendee: Organizer for the chair, otherwise the same value as
        /// the status.
        /// </summary>
        public static ParticipationStatusLight ToParticipationStatusLight(this ParticipationStatus participationStatus, string role)
        {
            return role == CalendarAttendeeRole.OrganizingAttendee.GetDescription()
                ? ParticipationStatusLight.Organizer
                : (ParticipationStatusLight)participationStatus;
        }
    }
}
