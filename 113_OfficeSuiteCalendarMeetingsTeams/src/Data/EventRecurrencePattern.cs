/*
 * Holds a meeting's recurrence rule as JSON: a pattern type string plus one optional sub-object
 * for each pattern kind. Each sub-object is left out of the output when null, so setting only the
 * one matching patternType sends a single pattern block.
 */
using Newtonsoft.Json;
using OfficeSuite.Calendar.Meetings.Teams.Data.Recurrences;

namespace OfficeSuite.Calendar.Meetings.Teams.Data;

public class EventRecurrencePattern
{
    /// <summary>
    /// No null handling is set here, so a null pattern type is written as JSON null.
    /// </summary>
    [JsonProperty(PropertyName = "patternType")]
    public string patternType { get; set; }

    [JsonProperty(PropertyName = "daily", NullValueHandling = NullValueHandling.Ignore)]
    public DailyPattern Daily { get; set; }

    [JsonProperty(PropertyName = "weekly", NullValueHandling = NullValueHandling.Ignore)]
    public WeeklyPattern Weekly { get; set; }

    [JsonProperty(PropertyName = "monthly", NullValueHandling = NullValueHandling.Ignore)]
    public MonthlyPattern Monthly { get; set; }

    [JsonProperty(PropertyName = "relativeMonthly", NullValueHandling = NullValueHandling.Ignore)]
    public RelativeMonthlyPattern RelativeMonthly { get; set; }

    [JsonProperty(PropertyName = "yearly", NullValueHandling = NullValueHandling.Ignore)]
    public YearlyPattern Yearly { get; set; }

    [JsonProperty(PropertyName = "relativeYearly", NullValueHandling = NullValueHandling.Ignore)]
    public RelativeYearlyPattern RelativeYearly { get; set; }
}
