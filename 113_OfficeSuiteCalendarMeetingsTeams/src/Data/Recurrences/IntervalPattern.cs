/*
 * Base for repeating patterns, holding the JSON interval, which is 0 if absent.
 */
using Newtonsoft.Json;

namespace OfficeSuite.Calendar.Meetings.Teams.Data.Recurrences;

public class IntervalPattern
{
    [JsonProperty(PropertyName = "interval")]
    public int Interval { get; set; }
}
