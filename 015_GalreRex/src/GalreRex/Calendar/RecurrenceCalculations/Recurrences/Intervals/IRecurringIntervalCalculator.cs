using System;
using GalreRex.Calendar.RecurrenceCalculations.Recurrences.Patterns;
using GalreRex.Calendar.RecurrenceCalculations.Recurrences.Data;

namespace GalreRex.Calendar.RecurrenceCalculations.Recurrences.Intervals;

public interface IRecurringIntervalCalculator
{
    /// <summary>
    /// The Reverse variant prepares intervals for iterating backward from the end of the window.
    /// </summary>
    RecurrenceIntervalsData GetIntervals(RecurringPattern pattern, DateTime from, DateTime end);

    RecurrenceIntervalsData GetReverseIntervals(RecurringPattern pattern, DateTime from, DateTime end);
}
