/*
 * Yearly rule by month, week index and weekday, all kept as strings; it does not extend
 * IntervalPattern, so it has no interval.
 */
using Newtonsoft.Json;

namespace OfficeSuite.Calendar.Meetings.Teams.Data.Recurrences;

public class RelativeYearlyPattern
{
    [JsonProperty(PropertyName = "month")]
    public string Month { get; set; }

    [JsonProperty(PropertyName = "dayOfTheWeekIndex")]
    public string DayOfTheWeekIndex { get; set; }

    [JsonProperty(PropertyName = "dayOfTheWeek")]
    public string DayOfTheWeek { get; set; }
}
