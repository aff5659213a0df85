/*
 * Adds a week-index and weekday pair, both kept as raw strings, to the inherited interval.
 */
using Newtonsoft.Json;

namespace OfficeSuite.Calendar.Meetings.Teams.Data.Recurrences;

public class RelativeMonthlyPattern : IntervalPattern
{
    [JsonProperty(PropertyName = "dayOfTheWeekIndex")]
    public string DayOfTheWeekIndex { get; set; }

    [JsonProperty(PropertyName = "dayOfTheWeek")]
    public string DayOfTheWeek { get; set; }
}
