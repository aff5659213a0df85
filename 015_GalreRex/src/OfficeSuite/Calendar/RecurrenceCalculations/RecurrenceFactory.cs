using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Calculation;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Enumeration;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals;

namespace OfficeSuite.Calendar.RecurrenceCalculations;

/// <summary>
/// Default implementation of <see cref="IRecurrenceFactory"/>. Acts as a wrapper for existing components.
/// </summary>
public class RecurrenceFactory : IRecurrenceFactory
{
    private readonly IRecurrenceInformationProvider informationProvider;

    /// <param name="informationProvider">Information provider to be passed into recurrences.</param>
    public RecurrenceFactory(IRecurrenceInformationProvider informationProvider)
    {
        this.informationProvider = informationProvider;
    }

    /// <summary>
    /// Creates a simple recurrence, only containing <see cref="long"/> <see cref="RecurrenceId"/>s.
    /// </summary>
    public IOccurrenceEnumerable<long> CreateSimpleRecurrence(RecurringPattern pattern)
    {
        // Each call builds a new enumerable with its own SimpleRecurrenceCalculator, so no
        // calculator state is shared between recurrences made by this factory.
        return new OccurrenceEnumerable<long>(informationProvider, new SimpleRecurrenceCalculator(), pattern);
    }

    /// <summary>
    /// Creates a recurrence with full support for <see cref="Occurrence2"/>, while including the original occurrences, only affected by deletion.
    /// </summary>
    public IOccurrenceEnumerable<Occurrence2> CreateRecurrence(RecurringPattern pattern)
    {
        // The extended calculator yields full Occurrence2 values; per the contract above, deleted
        // occurrences are dropped but moved ones still appear at their regular place.
        return new OccurrenceEnumerable<Occurrence2>(informationProvider, new ExtendedRecurrenceCalculator(), pattern);
    }
}
