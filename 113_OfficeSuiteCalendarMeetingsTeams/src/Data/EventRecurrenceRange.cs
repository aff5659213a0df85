/*
 * Gives the date span of a recurrence in JSON; startDate is always written, and endDate may be
 * null.
 */
using System;
using Newtonsoft.Json;

namespace OfficeSuite.Calendar.Meetings.Teams.Data;

public class EventRecurrenceRange
{
    [JsonProperty(PropertyName = "startDate")]
    public DateTime startDate { get; set; }

    [JsonProperty(PropertyName = "endDate")]
    public DateTime? endDate { get; set; }
}
