/*
 * Adds a numeric dayOfMonth to the inherited interval.
 */
using Newtonsoft.Json;

namespace OfficeSuite.Calendar.Meetings.Teams.Data.Recurrences;

public class MonthlyPattern : IntervalPattern
{
    [JsonProperty(PropertyName = "dayOfMonth")]
    public int DayOfMonth { get; set; }
}
