using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;
using System;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.iterators
{
    internal abstract class WeekDayPatternIterator<TPattern> : PatternIterator<TPattern> where TPattern : WeekDayPattern
    {
        protected readonly DateService dateService;
        private int timeZoneCalibration;


        protected abstract RecurringInterval CreateRecurringInterval(Period period, int dayOffset);

        public WeekDayPatternIterator(TPattern pattern) : this(pattern, new DateService())
        {
        }

        internal WeekDayPatternIterator(TPattern pattern, DateService dateService) : base(pattern)
        {
            this.dateService = dateService;
            if (Pattern.Start.Day != ZonedStart.Day)
            {
                timeZoneCalibration = Pattern.Start.Ticks < ZonedStart.Ticks ? -1 : 1;
                return;
            }
            timeZoneCalibration = 0;
        }

        internal int GetFirstDayOfMonthOffset(int year, int month)
        {
            if (!Period.IsLeapYear(year))
            {
                return CalendarConstants.DaysToMonth365[month - 1];
            }

            return CalendarConstants.DaysToMonth366[month - 1];
        }

        public override Period GetClosestPeriod(Period start)
        {
            var result = new Period(start);
            if (GetRecurringInterval(result).Start < start.Ticks)
            {
                MoveToNextInterval(result);
            }

            return result;
        }

        internal int GetDayOffset(Period period)
        {
            var daysToStartFrom = 0;

            if (Pattern.WeekDay != WeekDay.Weekday &&
                Pattern.WeekDay != WeekDay.WeekendDay &&
                Pattern.WeekDay != WeekDay.Day)
            {
                daysToStartFrom = dateService.GetDayOfWeekOffset(period.Year, GetPeriodMonth(period),
                    (int)Pattern.WeekDay, Pattern.Modifier
                );
            }
            else if (Pattern.WeekDay == WeekDay.WeekendDay)
            {
                daysToStartFrom = dateService.GetWeekendDayOffset(period.Year, GetPeriodMonth(period), Pattern.Modifier);
            }
            else if (Pattern.WeekDay == WeekDay.Weekday)
            {
                daysToStartFrom = dateService.GetWeekDayOffset(period.Year, GetPeriodMonth(period), Pattern.Modifier);
            }
            else if (Pattern.WeekDay == WeekDay.Day)
            {
                daysToStartFrom = dateService.GetDayOffset(period.Year, GetPeriodMonth(period), Pattern.Modifier);
            }
            return daysToStartFrom;
        }

        public override RecurringInterval GetRecurringInterval(Period period)
        {
            if (Pattern.Modifier < -1)
            {
                throw new ArgumentException(nameof(Pattern.Modifier));
            }
            var dayOffset = GetDayOffset(period) + timeZoneCalibration;

            return CreateRecurringInterval(period, dayOffset);
        }

        protected virtual int GetPeriodMonth(Period period)
        {
            return period.Month;
        }
    }
}
