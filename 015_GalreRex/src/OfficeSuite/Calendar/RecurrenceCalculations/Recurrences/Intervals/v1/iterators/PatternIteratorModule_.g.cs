using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.iterators;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;
using System;
using System.Linq;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.iterators
{
    internal class MonthlyWeekDayPatternIterator : WeekDayPatternIterator<MonthlyWeekDayPattern>
    {
        public MonthlyWeekDayPatternIterator(MonthlyWeekDayPattern pattern) : base(pattern)
        {
        }

        public override void MoveToPreviousInterval(Period period)
        {
            period.AddMonths(-Pattern.Interval);
        }

        public override void MoveToNextInterval(Period period)
        {
            period.AddMonths(Pattern.Interval);
        }

        protected override RecurringInterval CreateRecurringInterval(Period period, int dayOffset)
        {
            var next = new Period(period.Year, period.Month, 1 + dayOffset,
                period.Hour, period.Minute, period.Second);

            return new RecurringInterval { Start = next.Ticks, Length = this.Pattern.IntervalTicks };
        }

        public override Period GetNearestOccurrenceStartDate(Period start, Period from, out long maxOccurrencesCount)
        {
            Period result = new Period(start);
            maxOccurrencesCount = Pattern.OccurrencesCount;

            var intervalsFromStart = (from.Month - start.Month) + 12 * (from.Year - start.Year);

            var steps = Math.DivRem(intervalsFromStart, Pattern.Interval, out var calibrationStep);
            result.AddMonths(intervalsFromStart - calibrationStep);
            result.AddDays(1 - result.Day);

            maxOccurrencesCount -= steps;
            return result;
        }

        public override Period GetFurthestOccurrenceStartDate(Period start, Period from, Period to, out long maxOccurrencesCount)
        {
            Period result = new Period(start);
            maxOccurrencesCount = Pattern.OccurrencesCount;
            var maxCountableOccurrences = Math.Max(Pattern.OccurrencesCount - 1L, 0L);
            var intervalsFromStart = (to.Month - start.Month) + 12 * (to.Year - start.Year);

            var steps = Math.DivRem(intervalsFromStart, Pattern.Interval, out var calibrationStep);
            if (steps > maxCountableOccurrences)
            {
                intervalsFromStart = (int)maxCountableOccurrences * Pattern.Interval;
                calibrationStep = 0;
            }

            result.AddMonths(intervalsFromStart - calibrationStep);
            result.AddDays(1 - result.Day);

            if (from.Ticks > start.Ticks)
            {
                maxOccurrencesCount -= ((from.Month - start.Month) +  12 * (from.Year - start.Year)) / Pattern.Interval;
            }

            return result;
        }
    }
}
