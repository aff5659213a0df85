/*
 * Base for recurrences that land on a day of some kind within a month, chosen by WeekDay and
 * Modifier: a named day, a weekday, a weekend day or any day. GetRecurringInterval asks
 * DateService for the day offset in the month given by GetPeriodMonth. It adds the one-day
 * time-zone correction set by InitializeTimeZoneProperties and hands the result to the derived
 * CreateRecurringInterval. GetClosestPeriod uses that interval to step past a month whose
 * occurrence already lies before the start.
 */
using System;

namespace GalreRex.Calendar.RecurrenceCalculations.Recurrences
{
    public abstract class WeekDayRecurrence : Recurrence
    {
        protected readonly DateService dateService;

        /// <summary>
        /// Days added to every offset: -1 or 1 when the zoned start falls on a different calendar
        /// day than Start, else 0.
        /// </summary>
        private int timeZoneCalibration;

        public WeekDayRecurrence()
            : this(new DateService())
        {
        }

        internal WeekDayRecurrence(DateService dateService)
        {
            this.dateService = dateService;
        }

        public WeekDay WeekDay { get; set; }

        public int Modifier { get; set; }

        protected override long RecurringIntervalLength => 126227808000000000L;

        internal int GetFirstDayOfMonthOffset(int year, int month)
        {
            if (!Period.IsLeapYear(year))
                return CalendarConstants.DaysToMonth365[month - 1];
            return CalendarConstants.DaysToMonth366[month - 1];
        }

        protected override Period GetClosestPeriod(Period start)
        {
            var nearestStart = new Period(start);

            // If this month's occurrence begins before start, the first one comes from the next
            // interval.
            if (GetRecurringInterval(nearestStart).Start < start.Ticks)
                MoveToNextInterval(nearestStart);

            return nearestStart;
        }


        internal int GetDayOffset(Period period)
        {
            var dayOffset = 0;
            // The group values 7, 8 and 9 are checked first; any other value is passed on as a
            // DayOfWeek number.
            if (WeekDay != WeekDay.Weekday && WeekDay != WeekDay.WeekendDay && WeekDay != WeekDay.Day)
                dayOffset = dateService.GetDayOfWeekOffset(period.Year, GetPeriodMonth(period), (int)WeekDay, Modifier);
            else if (WeekDay == WeekDay.WeekendDay)
                dayOffset = dateService.GetWeekendDayOffset(period.Year, GetPeriodMonth(period), Modifier);
            else if (WeekDay == WeekDay.Weekday)
                dayOffset = dateService.GetWeekDayOffset(period.Year, GetPeriodMonth(period), Modifier);
            else if (WeekDay == WeekDay.Day)
                dayOffset = dateService.GetDayOffset(period.Year, GetPeriodMonth(period), Modifier);
            return dayOffset;
        }

        protected override RecurringInterval GetRecurringInterval(Period period)
        {
            if (Modifier < -1)
                throw new ArgumentException("Modifier");

            var dayOffset = GetDayOffset(period) + timeZoneCalibration;

            return CreateRecurringInterval(period, dayOffset);
        }

        protected abstract RecurringInterval CreateRecurringInterval(Period period, int dayOffset);

        protected override void InitializeTimeZoneProperties(Period zonedStart)
        {
            if (Start.Day != zonedStart.Day)
                timeZoneCalibration = Start < zonedStart ? -1 : 1;
            else
                timeZoneCalibration = 0;
        }

        protected virtual int GetPeriodMonth(Period period)
        {
            return period.Month;
        }
    }
}
