/*
 * Pairs a read-only list of DateTime2 intervals with an occurrence count in one immutable value.
 */
using System.Collections.Generic;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data
{
    public readonly record struct RecurrenceIntervalsData(IReadOnlyList<DateTime2> Intervals, long OccurrencesCount);
}
