/*
 * Internal contract for walking a pattern in Period steps. It finds the closest, nearest or
 * furthest occurrence periods, where a null result means no period, reports a maximum occurrence
 * count through out parameters, and moves between intervals in either direction.
 */
using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.Data;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.iterators;

internal interface IPatternIterator
{
    Period? GetClosestPeriod(Period start);

    Period? GetFurthestOccurrenceStartDate(Period start, Period from, Period to, out long maxOccurrencesCount);

    Period? GetNearestOccurrenceStartDate(Period start, Period from, out long maxOccurrencesCount);

    RecurringInterval GetRecurringInterval(Period period);

    void MoveToNextInterval(Period period);

    void MoveToPreviousInterval(Period period);
}
