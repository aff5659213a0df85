/*
 * Yearly recurrence on a weekday-based day of the configured Month, stepping Interval years;
 * GetPeriodMonth pins the DateService lookup to Month, whatever the period's own month is.
 */
namespace GalreRex.Calendar.RecurrenceCalculations.Recurrences
{
    public class YearlyWeekDayRecurrence : WeekDayRecurrence
    {
        public int Month { get; set; }

        public override int MaximumRecurringIntervals => 400;

        protected override void MoveToNextInterval(Period period)
        {
            period.AddYears(Interval);
        }

        protected override int GetPeriodMonth(Period period)
        {
            return Month;
        }

        /// <summary>
        /// Spans LCM(400, Interval) / 400 copies of the 146097-day constant, so it is always a
        /// whole multiple of that span.
        /// </summary>
        public override long IntervalTicks =>
            MathUtils.LeastCommonMultiple(MaximumRecurringIntervals, Interval) / MaximumRecurringIntervals *
            126227808000000000L;

        protected override RecurringInterval CreateRecurringInterval(Period period, int dayOffset)
        {
            // dayOffset counts from day 1, so an offset of 0 means the first of Month.
            var intervalPeriod = new Period(period.Year, Month, 1 + dayOffset,
                                            period.Hour, period.Minute, period.Second);

            return new RecurringInterval
            {
                Start = intervalPeriod.Ticks,
                Length = IntervalTicks
            };
        }

        public override Period GetNearestOccurrenceStartDate(Period start, Period from,
            out long maxOccurrencesCount)
        {
            var nearestStart = new Period(start);
            maxOccurrencesCount = OccurrencesCount;

            var intervals = from.Year - start.Year;
            var residue = intervals % Interval;
            nearestStart.AddYears(intervals - residue);
            // After the year jump, moves back to day 1 of the same month while keeping the time of
            // day.
            nearestStart.AddDays(1 - nearestStart.Day);
            maxOccurrencesCount = maxOccurrencesCount - intervals / Interval;
            return nearestStart;
        }
    }
}
