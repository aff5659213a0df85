using GalreRex.Calendar.RecurrenceCalculations.Recurrences.Data;
using GalreRex.Calendar.RecurrenceCalculations.Recurrences.Enumeration;
using GalreRex.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace GalreRex.Calendar.RecurrenceCalculations;

public interface IRecurrenceFactory
{
    /// <summary>
    /// The simple recurrence gives start ticks, while CreateRecurrence gives full Occurrence
    /// values.
    /// </summary>
    IOccurrenceEnumerable<long> CreateSimpleRecurrence(RecurringPattern pattern);

    IOccurrenceEnumerable<Occurrence> CreateRecurrence(RecurringPattern pattern);
}
