/*
 * Supplies the boolean recurrence function named IsRecurrenceEndBetween, true when any given
 * occurrence ends after the filter start and no later than the filter end.
 */
using OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;

namespace OfficeSuite.Calendar.Core.Functions
{
    class IsRecurrenceEndBetweenFunction(IEventToRecurrenceFactory eventToRecurrenceFactory) : RecurrenceFunction<bool>(eventToRecurrenceFactory)
    {
        public override string Name { get { return "IsRecurrenceEndBetween"; } }

        protected override bool GetResult(IEnumerable<Occurrence2> occurrences, long startTimeFilterTicks, long endTimeFilterTicks, IEnumerable<long> overriddenOccurrences)
        {
            // With start 100 and end 200, an end of 100 fails, 200 passes and 201 fails;
            // overridden occurrences are ignored.
            return occurrences.Any(o => o.End.Ticks > startTimeFilterTicks && !(o.End.Ticks > endTimeFilterTicks));
        }
    }
}
