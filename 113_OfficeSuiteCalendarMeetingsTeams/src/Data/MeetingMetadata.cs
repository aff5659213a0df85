/*
 * Models a full meeting record in JSON: subject, times, location, admission and meeting types,
 * participants, group context, dial-in details, links, identifiers, recurrence and body. It nests
 * MeetingParticipants, TeamsMeetingGroupContext, MeetingPstnConferenceInfo, MeetingLinks,
 * EventRecurrenceRange, EventRecurrencePattern and MeetingBody. No property sets null handling, so
 * serializing writes every unset reference property as JSON null.
 */
using System;

using Newtonsoft.Json;

namespace OfficeSuite.Calendar.Meetings.Teams.Data
{
    public class MeetingMetadata
    {
        [JsonProperty(PropertyName = "admissionType")]
        public AdmissionType AdmissionType { get; set; }


        [JsonProperty(PropertyName = "meetingType")]
        public MeetingType MeetingType { get; set; }


        [JsonProperty(PropertyName = "participants")]
        public MeetingParticipants Participants { get; set; }


        [JsonProperty(PropertyName = "subject")]
        public string Subject { get; set; }

        /// <summary>
        /// These DateTime values are not nullable, so a time missing from the payload stays
        /// DateTime.MinValue rather than null.
        /// </summary>
        [JsonProperty(PropertyName = "creationTime")]
        public DateTime CreationTime { get; set; }


        [JsonProperty(PropertyName = "startTime")]
        public DateTime StartTime { get; set; }


        [JsonProperty(PropertyName = "endTime")]
        public DateTime EndTime { get; set; }


        [JsonProperty(PropertyName = "location")]
        public string Location { get; set; }


        [JsonProperty(PropertyName = "groupContext")]
        public TeamsMeetingGroupContext GroupContext { get; set; }

        [JsonProperty(PropertyName = "exchangeId")]
        public string ExchangeId { get; set; }

        [JsonProperty(PropertyName = "iCalUid")]
        public string ICalUid { get; set; }

        [JsonProperty(PropertyName = "pstnConference")]
        public MeetingPstnConferenceInfo PstnConference { get; set; }

        [JsonProperty(PropertyName = "links")]
        public MeetingLinks Links { get; set; }

        [JsonProperty(PropertyName = "numericMeetingId")]
        public string NumericMeetingId { get; set; }

        [JsonProperty(PropertyName = "onlineMeetingConfLink")]
        public string OnlineMeetingConfLink { get; set; }

        [JsonProperty(PropertyName = "eventRecurrenceRange")]
        public EventRecurrenceRange EventRecurrenceRange { get; set; }

        [JsonProperty(PropertyName = "eventRecurrencePattern")]
        public EventRecurrencePattern EventRecurrencePattern { get; set; }

        [JsonProperty(PropertyName = "eventType")]
        public string EventType { get; set; }

        /// <summary>
        /// The JSON key is "views", not "body", so a payload that sends "body" leaves this null.
        /// </summary>
        [JsonProperty(PropertyName = "views")]
        public MeetingBody Body { get; set; }

        /// <summary>
        /// Never read from or written to JSON; it only holds what a caller assigns.
        /// </summary>
        [JsonIgnore]
        public string ETag { get; set; }

        [JsonProperty(PropertyName = "autoAdmittedUsers")]
        public string autoAdmittedUsers { get; set; }

        /// <summary>
        /// The JSON key is singular "presenterOption" while the property name is plural.
        /// </summary>
        [JsonProperty(PropertyName = "presenterOption")]
        public string presenterOptions { get; set; }    
    }
}
