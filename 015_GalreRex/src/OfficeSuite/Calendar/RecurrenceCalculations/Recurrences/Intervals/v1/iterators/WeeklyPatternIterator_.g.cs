using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.iterators;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;
using System;
using System.Linq;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.iterators
{
    internal class WeeklyPatternIterator : PatternIterator<WeeklyPattern>
    {
        protected readonly DateService dateService;
        private readonly DayOfWeek timeZoneCalibratedFirstDayOfWeek;
        private readonly DayOfWeek[] timeZoneCalibratedDaysOfWeek;

        public WeeklyPatternIterator(WeeklyPattern pattern) : this(pattern, new DateService())
        {
        }

        internal WeeklyPatternIterator(WeeklyPattern pattern, DateService dateService) : base(pattern)
        {
            this.dateService = dateService;
            if (Pattern.Start.Day != ZonedStart.Day)
            {
                if (Pattern.Start.Ticks < ZonedStart.Ticks)
                {
                    var firstDay = (int)Pattern.FirstDayOfWeek;
                    timeZoneCalibratedFirstDayOfWeek = (DayOfWeek)((7 + firstDay - 1) % 7);

                    var daysPerWeek = Pattern.DaysOfWeek;
                    timeZoneCalibratedDaysOfWeek = daysPerWeek.Select(x => (int) x)
                        .Select(x => (DayOfWeek)((7 + x - 1) % 7))
                        .ToArray();
                    return;
                }

                var firstDayOfWeek = (int)Pattern.FirstDayOfWeek;
                timeZoneCalibratedFirstDayOfWeek = (DayOfWeek)((firstDayOfWeek + 1) % 7);

                var days = Pattern.DaysOfWeek;
                timeZoneCalibratedDaysOfWeek = days.Select(x => (int)x)
                    .Select(x => (DayOfWeek)((x + 1) % 7))
                    .ToArray();
                return;
            }
            timeZoneCalibratedDaysOfWeek = Pattern.DaysOfWeek;
            timeZoneCalibratedFirstDayOfWeek = Pattern.FirstDayOfWeek;
        }

        public override RecurringInterval GetRecurringInterval(Period period)
        {
            return new RecurringInterval { Start = period.Ticks, Length = this.Pattern.IntervalTicks };
        }

        public override Period GetClosestPeriod(Period start)
        {
            var result = new Period(start);
            var steps = dateService.GetNearestDayOfWeekOffset(result.Year, result.Month, result.Day, timeZoneCalibratedDaysOfWeek, timeZoneCalibratedFirstDayOfWeek, true, false);
            if (steps < 0)
            {
                steps = 7 * Pattern.Interval + steps;
            }

            result.AddDays(steps);
            return result;
        }

        public override void MoveToPreviousInterval(Period period)
        {
            var steps = dateService.GetNearestDayOfWeekOffset(period.Year, period.Month, period.Day, timeZoneCalibratedDaysOfWeek, timeZoneCalibratedFirstDayOfWeek, false, true);
            if (steps >= 0)
            {
                steps = -7 * Pattern.Interval + steps;
            }
            period.AddDays(steps);
        }

        public override void MoveToNextInterval(Period period)
        {
            var steps = dateService.GetNearestDayOfWeekOffset(period.Year, period.Month, period.Day, timeZoneCalibratedDaysOfWeek, timeZoneCalibratedFirstDayOfWeek, false, false);
            if (steps <= 0)
            {
                steps = 7 * Pattern.Interval + steps;
            }

            period.AddDays(steps);
        }

        public override Period GetNearestOccurrenceStartDate(Period start, Period from, out long maxOccurrencesCount)
        {
            Period result = new Period(start);
            maxOccurrencesCount = Pattern.OccurrencesCount;

            var steps = ((from.Ticks - start.Ticks)) / TimeSpan.TicksPerDay / 7;
            var intervals = Math.DivRem(steps, (long)Pattern.Interval, out var calibrationStep);
            result.AddDays((steps - calibrationStep) * 7);
            maxOccurrencesCount -= intervals * Pattern.DaysOfWeek.Length;

            return result;
        }

        public override Period GetFurthestOccurrenceStartDate(Period start, Period from, Period to, out long maxOccurrencesCount)
        {
            Period result = GetClosestPeriod(start);
            Period calibrated = new Period(result);
            maxOccurrencesCount = Pattern.OccurrencesCount;

            var intervals = Math.DivRem(Pattern.OccurrencesCount - 1L, (long)Pattern.DaysOfWeek.Length, out var missedDays);
            var futureSteps = (to.Ticks - result.Ticks) / TimeSpan.TicksPerDay / 7;
            var steps = Math.DivRem(futureSteps, (long)Pattern.Interval, out var calibrationStep);
            if (steps >= intervals)
            {
                steps = intervals * Pattern.Interval;
                calibrationStep = 0;
                calibrated.AddDays((steps - calibrationStep) * 7);
                for (int i = 0; i < missedDays; ++i)
                {
                    MoveToNextInterval(calibrated);
                }
            }
            else
            {

                calibrated.AddDays((futureSteps - calibrationStep) * 7);

                var closest = new Period(calibrated);
                while (closest <= to)
                {
                    calibrated = new Period(closest);
                    MoveToNextInterval(closest);
                }
            }


            if (from.Ticks > result.Ticks)
            {
                maxOccurrencesCount -= (((from.Ticks - result.Ticks)) / TimeSpan.TicksPerDay / 7)/Pattern.Interval * Pattern.DaysOfWeek.Length;
            }

            return calibrated;
        }
    }
}
