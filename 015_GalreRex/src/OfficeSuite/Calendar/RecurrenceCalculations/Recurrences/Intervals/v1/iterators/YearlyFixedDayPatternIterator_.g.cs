using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.iterators;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;
using System;
using System.Linq;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.iterators
{
    internal class YearlyFixedDayPatternIterator : FixedDayPatternIterator<YearlyFixedDayPattern>
    {
        public YearlyFixedDayPatternIterator(YearlyFixedDayPattern pattern) : base(pattern)
        {
        }

        public override RecurringInterval GetRecurringInterval(Period period)
        {
            var next = new Period(period.Year, GetPeriodMonth(period), GetRealDay(period),
                period.Hour, period.Minute, period.Second);

            return new RecurringInterval { Start = next.Ticks, Length = this.Pattern.IntervalTicks };
        }

        protected override int GetPeriodMonth(Period period)
        {
            var month = Pattern.Month;
            if (startFromPreviousMonth)
            {
                month += 1;
            }
            else if (startFromNextMonth)
            {
                month -= 1;
            }
            return month;
        }

        public override void MoveToPreviousInterval(Period period)
        {
            period.AddYears(-Pattern.Interval);
        }

        public override void MoveToNextInterval(Period period)
        {
            period.AddYears(Pattern.Interval);
        }


        public override Period GetNearestOccurrenceStartDate(Period start, Period from, out long maxOccurrencesCount)
        {
            Period result = new Period(start);
            maxOccurrencesCount = Pattern.OccurrencesCount;

            var yearsFromStart = from.Year - start.Year;
            var steps = Math.DivRem(yearsFromStart, Pattern.Interval, out var calibrationStep);
            result.AddYears(yearsFromStart - calibrationStep);

            maxOccurrencesCount -= steps;

            return result;
        }

        public override Period GetFurthestOccurrenceStartDate(Period start, Period from, Period to, out long maxOccurrencesCount)
        {
            Period result = new Period(start);
            maxOccurrencesCount = Pattern.OccurrencesCount;
            var maxCountableOccurrences = Math.Max(Pattern.OccurrencesCount - 1L, 0L);
            var yearsFromStart = to.Year - start.Year;

            var steps = Math.DivRem(yearsFromStart, Pattern.Interval, out var calibrationStep);
            if (steps > maxCountableOccurrences)
            {
                yearsFromStart = (int)maxCountableOccurrences * Pattern.Interval;
                calibrationStep = 0;
            }

            result.AddYears(yearsFromStart - calibrationStep);

            if (from.Ticks > start.Ticks)
            {
                maxOccurrencesCount -= (from.Year - start.Year) / Pattern.Interval;
            }

            return result;
        }
    }
}
