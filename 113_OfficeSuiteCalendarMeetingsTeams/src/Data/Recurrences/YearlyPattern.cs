/*
 * Yearly rule by a month string and a numeric day; it does not extend IntervalPattern, so it has
 * no interval.
 */
using Newtonsoft.Json;

namespace OfficeSuite.Calendar.Meetings.Teams.Data.Recurrences;

public class YearlyPattern
{
    [JsonProperty(PropertyName = "month")]
    public string Month { get; set; }

    [JsonProperty(PropertyName = "dayOfTheMonth")]
    public int DayOfTheMonth { get; set; }
}
