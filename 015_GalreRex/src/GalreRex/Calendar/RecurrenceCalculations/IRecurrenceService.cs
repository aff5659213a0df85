/*
 * Declares a conflict-detection service over calendar events. GetConflicts overloads compare two
 * occurrence sequences, two recurring patterns, or a pattern with a sequence in either argument
 * order, or check a single source within a start–end range; some overloads take an extra endDate.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using Occurrence = OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data.Occurrence2;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations
{
    public interface IRecurrenceService
    {
        /// <summary>
        /// Yields ConflictingDistance values rather than Conflict, and only for pairs of patterns;
        /// the second overload takes an extra endDate.
        /// </summary>
        IEnumerable<ConflictingDistance> GetConflictingDistances(RecurringPattern event1, RecurringPattern event2);
        IEnumerable<ConflictingDistance> GetConflictingDistances(RecurringPattern event1, RecurringPattern event2, DateTime endDate);
        IEnumerable<Conflict> GetConflicts(IEnumerable<Occurrence> occurrences1, IEnumerable<Occurrence> occurrences2);
        IEnumerable<Conflict> GetConflicts(IEnumerable<Occurrence> occurrences, DateTime start, DateTime end);
        IEnumerable<Conflict> GetConflicts(RecurringPattern recurringEvent1, RecurringPattern recurringEvent2);
        IEnumerable<Conflict> GetConflicts(RecurringPattern recurringEvent1, RecurringPattern recurringEvent2, DateTime endDate);
        IEnumerable<Conflict> GetConflicts(IEnumerable<Occurrence> occurrences1, RecurringPattern pattern);
        IEnumerable<Conflict> GetConflicts(RecurringPattern pattern, IEnumerable<Occurrence> occurrences2);
        IEnumerable<Conflict> GetConflicts(RecurringPattern pattern, DateTime start, DateTime end);
    }
}
