/*
 * Declares a factory that builds occurrence enumerables from a RecurringPattern, yielding either
 * plain long values per occurrence or full Occurrence2 records.
 */
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using Occurrence = OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data.Occurrence2;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Enumeration;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations;

public interface IRecurrenceFactory
{
    IOccurrenceEnumerable<long> CreateSimpleRecurrence(RecurringPattern pattern);

    IOccurrenceEnumerable<Occurrence> CreateRecurrence(RecurringPattern pattern);
}
