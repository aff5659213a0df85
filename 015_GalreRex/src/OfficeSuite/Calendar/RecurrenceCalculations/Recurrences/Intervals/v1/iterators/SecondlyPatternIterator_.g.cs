using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.iterators;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;
using System;
using System.Linq;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.iterators
{
    internal class SecondlyPatternIterator : PatternIterator<SecondlyPattern>
    {
        public SecondlyPatternIterator(SecondlyPattern pattern) : base(pattern)
        {
        }

        public override RecurringInterval GetRecurringInterval(Period period)
        {
            return new RecurringInterval { Start = period.Ticks, Length = this.Pattern.IntervalTicks };
        }

        public override Period GetClosestPeriod(Period start)
        {
            return new Period(start);
        }

        public override void MoveToPreviousInterval(Period period)
        {
            period.AddSeconds(-Pattern.Interval);
        }

        public override void MoveToNextInterval(Period period)
        {
            period.AddSeconds(Pattern.Interval);
        }


        public override Period GetNearestOccurrenceStartDate(Period start, Period from, out long maxOccurrencesCount)
        {
            Period result = new Period(start);
            maxOccurrencesCount = Pattern.OccurrencesCount;

            var intervalsFromStart = (from.Ticks - start.Ticks) / TimeSpan.TicksPerSecond;
            var steps = Math.DivRem(intervalsFromStart, (long)Pattern.Interval, out var calibrationStep);
            result.AddSeconds(intervalsFromStart - calibrationStep);
            maxOccurrencesCount -= steps;

            return result;
        }

        public override Period GetFurthestOccurrenceStartDate(Period start, Period from, Period to, out long maxOccurrencesCount)
        {
            Period result = new Period(start);
            maxOccurrencesCount = Pattern.OccurrencesCount;
            var maxCountableOccurrences = Math.Max(Pattern.OccurrencesCount - 1L, 0L);

            var intervalsFromStart = (to.Ticks - start.Ticks) / TimeSpan.TicksPerSecond;
            var steps = Math.DivRem(intervalsFromStart, (long)Pattern.Interval, out var calibrationStep);
            if (steps > maxCountableOccurrences)
            {
                intervalsFromStart = maxCountableOccurrences * Pattern.Interval;
                calibrationStep= 0;
            }

            result.AddSeconds(intervalsFromStart - calibrationStep);

            if (from.Ticks > start.Ticks)
            {
                maxOccurrencesCount -= ((from.Ticks - start.Ticks) / TimeSpan.TicksPerSecond) / Pattern.Interval;
            }

            return result;
        }
    }
}
