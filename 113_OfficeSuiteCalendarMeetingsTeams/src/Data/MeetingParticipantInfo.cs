/*
 * Describes one participant or group in JSON, with identity fields, tenant, roles, group flags and
 * addresses; MeetingParticipants uses it for the organizer and invitees.
 */
using Newtonsoft.Json;

namespace OfficeSuite.Calendar.Meetings.Teams.Data
{
    public class MeetingParticipantInfo
    {
        [JsonProperty(PropertyName = "mri")]
        public string Mri { get; set; }


        [JsonProperty(PropertyName = "objectId")]
        public string ObjectId { get; set; }


        [JsonProperty(PropertyName = "tenantId")]
        public string TenantId { get; set; }


        [JsonProperty(PropertyName = "upn")]
        public string Upn { get; set; }

        /// <summary>
        /// The JSON key "role" maps to ThreadRole, which is kept apart from meetingRole.
        /// </summary>
        [JsonProperty(PropertyName = "role")]
        public string ThreadRole { get; set; }

        [JsonProperty(PropertyName = "meetingRole")]
        public string MeetingRole { get; set; }


        /// <summary>
        /// With DefaultValueHandling.Ignore, a false isGroup is omitted when serializing.
        /// </summary>
        [JsonProperty(PropertyName = "isGroup", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsGroup { get; set; }


        [JsonProperty(PropertyName = "sipProxyAddress")]
        public string SipProxyAddress { get; set; }

        /// <summary>
        /// This key is capitalized, unlike the others in this class.
        /// </summary>
        [JsonProperty(PropertyName = "GroupType")]
        public string GroupType { get; set; }


        /// <summary>
        /// A string's default is null, so smtp is omitted only when null; an empty string is still
        /// written.
        /// </summary>
        [JsonProperty(PropertyName = "smtp", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string SmtpAddress { get; set; }
    }
}
