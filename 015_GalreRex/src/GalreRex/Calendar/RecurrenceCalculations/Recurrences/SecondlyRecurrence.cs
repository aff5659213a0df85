/*
 * Steps a recurrence in whole seconds. Every period is its own interval start, and each step adds
 * Interval seconds to the period passed in. A jump-ahead helper skips whole groups of Interval
 * seconds between a start and a target, lowering the remaining occurrence count to match.
 */
namespace GalreRex.Calendar.RecurrenceCalculations.Recurrences
{
    public class SecondlyRecurrence : Recurrence
    {
        protected readonly DateService dateService;

        public SecondlyRecurrence()
            : this(new DateService())
        {
        }

        internal SecondlyRecurrence(DateService dateService)
        {
            this.dateService = dateService;
        }

        /// <summary>
        /// 10,000,000 ticks of 100 ns make one second, so IntervalTicks spans Interval seconds.
        /// </summary>
        protected override long RecurringIntervalLength => 10000000L;

        public override int MaximumRecurringIntervals => 1;

        public override long IntervalTicks => RecurringIntervalLength * Interval;

        protected override RecurringInterval GetRecurringInterval(Period period)
        {
            return new RecurringInterval
            {
                Start = period.Ticks,
                Length = IntervalTicks
            };
        }

        protected override Period GetClosestPeriod(Period start)
        {
            return new Period(start);
        }

        protected override void MoveToNextInterval(Period period)
        {
            period.AddSeconds(Interval);
        }

        public override Period GetNearestOccurrenceStartDate(Period start, Period from,
            out long maxOccurrencesCount)
        {
            var nearestStart = new Period(start);
            maxOccurrencesCount = OccurrencesCount;

            // Example: Interval 5 and from 17 s after start give intervals 17 and residue 2, so
            // the start moves 15 s forward and the count drops by 3.
            var intervals = (long)(from - start).TotalSeconds;
            var residue = intervals % Interval;
            nearestStart.AddSeconds(intervals - residue);
            maxOccurrencesCount = maxOccurrencesCount - intervals / Interval;

            return nearestStart;
        }
    }
}
