/*
 * Turns a sequence of occurrences into one pipe-separated string of their recurrence ids, or null
 * when the sequence is empty. The time filter bounds and overridden occurrences passed in are not
 * used here.
 */
using OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;

namespace OfficeSuite.Calendar.Core.Functions
{
    internal class GetOccurrencesFunction : RecurrenceFunction<string>
    {
        public override string Name { get; } = "GetOccurrences";

        public GetOccurrencesFunction(
            IEventToRecurrenceFactory eventToRecurrenceFactory) : base(eventToRecurrenceFactory)
        {
        }

        protected override string GetResult(
            IEnumerable<Occurrence2> occurrences,
            long startTimeFilterTicks,
            long endTimeFilterTicks,
            IEnumerable<long> overriddenOccurrences)
        {
            var occurrencesList = occurrences.Select(x => x.RecurrenceId).ToList();
            string? result = null;

            if (occurrencesList.Count > 0)
            {
                // The ids keep the sequence's order; for example, ids 10 and 20 give "10|20".
                result = string.Join("|", occurrencesList);
            }
            return result;
        }
    }
}
