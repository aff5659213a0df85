/*
 * Request-side dial-in switch, written as enabled: false unless set.
 */
using Newtonsoft.Json;


namespace OfficeSuite.Calendar.Meetings.Teams.Data
{
    public class MeetingPstnRequestInfo
    {
        [JsonProperty(PropertyName = "enabled")]
        public bool IsEnabled { get; set; }
    }
}
