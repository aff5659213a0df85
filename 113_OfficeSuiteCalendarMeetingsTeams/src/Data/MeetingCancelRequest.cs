/*
 * Internal JSON body with one nullable isCancelled flag, written as null when unset.
 */
using Newtonsoft.Json;

namespace OfficeSuite.Calendar.Meetings.Teams.Data
{
    internal sealed class MeetingCancelRequest
    {
        [JsonProperty(PropertyName = "isCancelled")]
        public bool? IsCancelled { get; set; }
    }   
}
