/*
 * Carries a meeting's description in HTML and plain-text forms; MeetingMetadata reads it under the
 * JSON key "views".
 */
using Newtonsoft.Json;

namespace OfficeSuite.Calendar.Meetings.Teams.Data
{
    public class MeetingBody
    {
        [JsonProperty(PropertyName = "html")]
        public string Html { get; set; }
        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }

        
    }
}
