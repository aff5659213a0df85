/*
 * Contract returning RecurrenceIntervalsData for a pattern over a from–end window, with separate
 * methods for forward and reverse intervals.
 */
using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals;

public interface IRecurringIntervalCalculator
{
    RecurrenceIntervalsData GetIntervals(RecurringPattern pattern, DateTime from, DateTime end);

    RecurrenceIntervalsData GetReverseIntervals(RecurringPattern pattern, DateTime from, DateTime end);
}
