/*
 * Groups a meeting's people in JSON: the organizer and attendees as plain strings, plus richer
 * MeetingParticipantInfo entries for the organizer and invitees.
 */
using System.Collections.Generic;

using Newtonsoft.Json;


namespace OfficeSuite.Calendar.Meetings.Teams.Data
{
    public class MeetingParticipants
    {
        [JsonProperty(PropertyName = "organizer")]
        public string Organizer { get; set; }


        [JsonProperty(PropertyName = "attendees")]
        public string[] Attendees { get; set; }

        [JsonProperty(PropertyName = "organizerInfo")]
        public MeetingParticipantInfo OrganizerInfo { get; set; }


        [JsonProperty(PropertyName = "invitees")]
        public IEnumerable<MeetingParticipantInfo> Invitees { get; set; }
    }
}
