/*
 * Pairs an Occurrence2 with an alarm time; both are read-only and kept as passed in.
 */
using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;

namespace OfficeSuite.Calendar.RecurrenceCalculations;

public class AlarmOccurrence(Occurrence2 occurrence, DateTime alarmDateTime)
{
    public Occurrence2 Occurrence { get; } = occurrence;

    public DateTime AlarmDateTimeUtc { get; } = alarmDateTime;
}
