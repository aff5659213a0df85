/*
 * Adds a list of weekday names, as strings, to the inherited interval.
 */
using Newtonsoft.Json;

namespace OfficeSuite.Calendar.Meetings.Teams.Data.Recurrences;

public class WeeklyPattern : IntervalPattern
{
    [JsonProperty(PropertyName = "daysOfTheWeek")]
    public string[] daysOfTheWeek { get; set; }
}
