/*
 * Holds a meeting's update, join and options links; only update is typed as a Uri, while join and
 * options stay plain strings.
 */
using System;
using Newtonsoft.Json;

namespace OfficeSuite.Calendar.Meetings.Teams.Data
{
    public class MeetingLinks
    {
        [JsonProperty(PropertyName = "update")]
        public Uri Update { get; set; }

        [JsonProperty(PropertyName = "join")]
        public string Join { get; set; }

        [JsonProperty(PropertyName = "options")]
        public string Options { get; set; }
    }
}
