/*
 * Internal contract that maps between dates and long occurrence indexes of a pattern, in both
 * directions, with next, nearest and furthest lookups.
 */
using System;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v2.indexers;

internal interface IPatternIndexer
{
    long GetNextOccurrenceIndex(DateTime date);

    long GetNearestOccurrenceIndex(DateTime date);

    long GetFurthestOccurrenceIndex(DateTime date);

    DateTime GetOccurrenceAtIndex(long index);

    DateTime GetNearestOccurrenceStartDate(DateTime date);

    DateTime GetFurthestOccurrenceStartDate(DateTime date);
}
