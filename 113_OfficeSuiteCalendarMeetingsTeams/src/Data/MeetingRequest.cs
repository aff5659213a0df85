/*
 * Builds the JSON body for creating or updating a meeting, either property by property or from an
 * OnlineMeetingRequest. Identifiers, cancellation, recurrence, event type and auto-admitted users
 * are left out of the JSON when null. The remaining fields are written even when unset.
 */
using System;

using Newtonsoft.Json;

using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Calendar.Meetings.Teams.Data
{
    public class MeetingRequest
    {
        /// <summary>
        /// Leaves every property at its default so callers can set fields one by one.
        /// </summary>
        public MeetingRequest()
        { }
        /// <summary>
        /// Reads request with no null check, so a null argument throws NullReferenceException.
        /// AdmissionType, PstnConference and all optional fields stay null, and MeetingType is
        /// fixed to Scheduled.
        /// </summary>
        public MeetingRequest(OnlineMeetingRequest request) 
        {
            this.StartTime = request.StartTime;
            this.EndTime = request.EndTime;
            this.Subject = request.Subject;
            this.Location = request.Location;
            this.MeetingType = MeetingType.Scheduled;
            // Only the plain-string organizer and attendees are filled; OrganizerInfo and Invitees
            // stay null and are written as JSON null.
            this.Participants = new MeetingParticipants
            {
                Organizer = request.Organizer,
                Attendees = request.Participants
            };

        }

        [JsonProperty(PropertyName = "subject")]
        public string Subject { get; set; }


        [JsonProperty(PropertyName = "meetingType")]
        public MeetingType MeetingType { get; set; }


        /// <summary>
        /// Nullable with no null handling, so an unset admission type is sent as JSON null rather
        /// than omitted.
        /// </summary>
        [JsonProperty(PropertyName = "admissionType")]
        public AdmissionType? AdmissionType { get; set; }


        [JsonProperty(PropertyName = "participants")]
        public MeetingParticipants Participants { get; set; }


        [JsonProperty(PropertyName = "pstnConference")]
        public MeetingPstnRequestInfo PstnConference { get; set; }


        [JsonProperty(PropertyName = "startTime")]
        public DateTime StartTime { get; set; }


        [JsonProperty(PropertyName = "endTime")]
        public DateTime EndTime { get; set; }


        [JsonProperty(PropertyName = "location")]
        public string Location { get; set; }

        [JsonProperty(PropertyName = "exchangeId", NullValueHandling = NullValueHandling.Ignore)]
        public string ExchangeId { get; set; }

        [JsonProperty(PropertyName = "iCalUid", NullValueHandling = NullValueHandling.Ignore)]
        public string ICalUid { get; set; }

        [JsonProperty(PropertyName = "isCancelled", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsCancelled { get; set; }

        [JsonProperty(PropertyName = "eventRecurrenceRange", NullValueHandling = NullValueHandling.Ignore)]
        public EventRecurrenceRange EventRecurrenceRange { get; set; }

        [JsonProperty(PropertyName = "eventRecurrencePattern", NullValueHandling = NullValueHandling.Ignore)]
        public EventRecurrencePattern EventRecurrencePattern { get; set; }

        [JsonProperty(PropertyName = "eventType", NullValueHandling = NullValueHandling.Ignore)]
        public string EventType { get; set; }

        /// <summary>
        /// Kept out of the JSON body; it only holds what a caller assigns.
        /// </summary>
        [JsonIgnore]
        public string ETag { get; set; }

        [JsonProperty(PropertyName = "autoAdmittedUsers", NullValueHandling = NullValueHandling.Ignore)]
        public string autoAdmittedUsers { get; set; }

    }
}
