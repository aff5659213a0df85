/*
 * Supplies the boolean recurrence function named IsRecurrenceBetween, whose answer depends only on
 * whether the occurrence sequence it is handed has any element.
 */
using OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;

namespace OfficeSuite.Calendar.Core.Functions;

class IsRecurrenceBetweenFunction(IEventToRecurrenceFactory eventToRecurrenceFactory) : RecurrenceFunction<bool>(eventToRecurrenceFactory)
{
    public override string Name => "IsRecurrenceBetween";

    protected override bool GetResult(IEnumerable<Occurrence2> occurrences, long startTimeFilterTicks, long endTimeFilterTicks, IEnumerable<long> overriddenOccurrences)
    {
        // Tick bounds and overridden occurrences are not consulted here, so an empty sequence
        // gives false and any element gives true.
        return occurrences.Any();
    }
}
