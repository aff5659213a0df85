/*
 * Maps an error payload with capitalized JSON keys onto a debug text plus typed status and
 * sub-code values from MeetingStatusCode and MeetingErrorSubCode.
 */
using Newtonsoft.Json;

namespace OfficeSuite.Calendar.Meetings.Teams.Data
{
    public class MeetingErrorMessage
    {
        [JsonProperty(PropertyName = "DebugMessage")]
        public string DebugMessage { get; set; }

        [JsonProperty(PropertyName = "StatusCode")]
        public MeetingStatusCode StatusCode { get; set; }

        [JsonProperty(PropertyName = "ErrorSubCode")]
        public MeetingErrorSubCode ErrorSubCode { get; set; }
    }
}
