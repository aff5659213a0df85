/*
 * Plain data holders for two occurrence start times; ConflictingDistance adds a TimeSpan period
 * and a count, all settable without checks.
 */
using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;

namespace OfficeSuite.Calendar.RecurrenceCalculations;

public class Conflict
{
    public DateTime2 Occurrence1StartTime { get; set; }

    public DateTime2 Occurrence2StartTime { get; set; }
}

public class ConflictingDistance : Conflict
{
    public TimeSpan Period { get; set; }

    public long ConflictsCount { get; set; }
}
