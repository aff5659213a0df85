/*
 * Contract for turning stored events and recurrence patterns into Occurrence2 values and
 * occurrence enumerables used by recurrence calculations.
 */
using NodaTime;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Enumeration;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Domain;
using CalendarEvent = OfficeSuite.Calendar.Storage.Entities.CalendarEvent;
using RecurrencePattern = OfficeSuite.Calendar.Domain.RecurrencePattern;

namespace OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;

public interface IEventToRecurrenceFactory
{
    (IEnumerable<Occurrence2> occurrences, RecurringPattern pattern) CreateOccurrences(EventDataset dataset);
    Occurrence2 CreateOccurrence(CalendarEvent calendarEvent);
    /// <summary>
    /// Enumerates occurrences as plain long values rather than Occurrence2. The flag decides
    /// whether deleted occurrences are included.
    /// </summary>
    IOccurrenceEnumerable<long> CreateSimpleRecurrence(RecurrencePattern pattern, bool includeDeletedOccurrences);
    /// <summary>
    /// The overridden occurrences argument defaults to null, so callers without overrides can omit
    /// it.
    /// </summary>
    IOccurrenceEnumerable<Occurrence2> CreateRecurrence(RecurrencePattern pattern, bool includeDeletedOccurrences, IEnumerable<Occurrence2>? overriddenOccurrences = null);
}
