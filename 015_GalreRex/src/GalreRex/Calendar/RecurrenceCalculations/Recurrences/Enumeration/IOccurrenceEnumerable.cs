/*
 * Occurrence sequence that can also be read within a from–to window, or in reverse order, with or
 * without bounds.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Enumeration;

public interface IOccurrenceEnumerable<out TResult> : IEnumerable<TResult>
{
    IEnumerable<TResult> GetOccurrences(DateTime from, DateTime to);

    IEnumerable<TResult> GetOccurrences();

    IEnumerable<TResult> GetOccurrencesReverse(DateTime from, DateTime to);

    IEnumerable<TResult> GetOccurrencesReverse();
}
