/*
 * Yearly recurrence on a fixed day in the configured Month, stepping Interval years at a time; the
 * day comes from GetRealDay and the time of day from the given period.
 */
namespace GalreRex.Calendar.RecurrenceCalculations.Recurrences
{
    public class YearlyFixedDayRecurrence : FixedDayRecurrence
    {
        public int Month { get; set; }

        public override int MaximumRecurringIntervals => 400;

        /// <summary>
        /// The constant is 146097 days in ticks, matching the 400 in MaximumRecurringIntervals.
        /// Interval 3 gives an LCM of 1200, so three such spans, while Interval 100 gives one.
        /// </summary>
        public override long IntervalTicks =>
            MathUtils.LeastCommonMultiple(MaximumRecurringIntervals, Interval) / MaximumRecurringIntervals *
            126227808000000000L;

        protected override RecurringInterval GetRecurringInterval(Period period)
        {
            var intervalPeriod = new Period(period.Year, Month, GetRealDay(period),
                                            period.Hour, period.Minute, period.Second);

            return new RecurringInterval
            {
                Start = intervalPeriod.Ticks,
                Length = IntervalTicks
            };
        }

        protected override int GetPeriodMonth(Period period)
        {
            return Month;
        }

        protected override void MoveToNextInterval(Period period)
        {
            period.AddYears(Interval);
        }

        public override Period GetNearestOccurrenceStartDate(Period start, Period from,
            out long maxOccurrencesCount)
        {
            var nearestStart = new Period(start);
            maxOccurrencesCount = OccurrencesCount;

            // A gap of 7 years with Interval 4 leaves residue 3, so the start moves 4 years and
            // one occurrence comes off the count.
            var intervals = from.Year - start.Year;
            var residue = intervals % Interval;
            nearestStart.AddYears(intervals - residue);
            maxOccurrencesCount = maxOccurrencesCount - intervals / Interval;

            return nearestStart;
        }
    }
}
