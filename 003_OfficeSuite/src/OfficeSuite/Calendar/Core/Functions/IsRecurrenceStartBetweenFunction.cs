using OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;

namespace OfficeSuite.Calendar.Core.Functions
{
    class IsRecurrenceStartBetweenFunction(IEventToRecurrenceFactory eventToRecurrenceFactory) : RecurrenceFunction<bool>(eventToRecurrenceFactory)
    {
        public override string Name { get { return "IsRecurrenceStartBetween"; } }

        // if the date is equal to the endTimeFilter we add it into the results because the filter's end time if inclusive
        protected override bool GetResult(IEnumerable<Occurrence2> occurrences, long startTimeFilterTicks, long endTimeFilterTicks, IEnumerable<long> overriddenOccurrences)
        {
            // Both bounds are inclusive here, unlike the end-time check, which excludes an end
            // equal to the window start. With a window of 100 to 200, starts of 100 and 200 both
            // match.
            return occurrences.Any(o => o.Start.Ticks >= startTimeFilterTicks && !(o.Start.Ticks > endTimeFilterTicks)); // reversed < because this is the endTime
        }
    }
}
