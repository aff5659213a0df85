/*
 * Holds a meeting's dial-in details: conference ID, toll and toll-free numbers, preferred
 * location, and a nullable announcements flag that stays null when the payload omits it.
 */
using Newtonsoft.Json;


namespace OfficeSuite.Calendar.Meetings.Teams.Data
{
    public class MeetingPstnConferenceInfo
    {
        [JsonProperty(PropertyName = "exitEntryAnnouncements")]
        public bool? ExitEntryAnnouncements { get; set; }


        [JsonProperty(PropertyName = "preferredLocation")]
        public string PreferredLocation { get; set; }


        [JsonProperty(PropertyName = "conferenceId")]
        public string ConferenceId { get; set; }


        [JsonProperty(PropertyName = "tollFreeNumbers")]
        public string[] TollFreeNumbers { get; set; }


        [JsonProperty(PropertyName = "tollNumber")]
        public string TollNumber { get; set; }

    }
}
