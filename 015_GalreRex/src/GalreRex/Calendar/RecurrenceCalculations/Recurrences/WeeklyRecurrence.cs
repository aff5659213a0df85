/*
 * Recurs on a set of weekdays every Interval weeks. DaysOfWeek is deduplicated on assignment, and
 * its count gives both the occurrences per interval and the maximum. InitializeTimeZoneProperties
 * builds a copy of those days shifted by one when the zoned start falls on another calendar day.
 * GetClosestPeriod and MoveToNextInterval read only that shifted copy when asking DateService for
 * the next matching day. GetNearestOccurrenceStartDate jumps ahead by whole groups of Interval
 * weeks.
 */
using System;
using System.Linq;

namespace GalreRex.Calendar.RecurrenceCalculations.Recurrences
{
    public class WeeklyRecurrence : Recurrence
    {
        protected readonly DateService dateService;

        private DayOfWeek[] timeZoneCalibratedDaysOfWeek;

        public WeeklyRecurrence()
            : this(new DateService())
        {
        }

        internal WeeklyRecurrence(DateService dateService)
        {
            this.dateService = dateService;
        }

        /// <summary>
        /// Ticks in seven days, so IntervalTicks spans Interval weeks.
        /// </summary>
        protected override long RecurringIntervalLength => 6048000000000L;

        private DayOfWeek[] daysOfWeek;

        public DayOfWeek[] DaysOfWeek
        {
            get { return daysOfWeek; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(DaysOfWeek));
                if (!value.Any())
                    throw new ArgumentException(@"DaysOfWeek does not contain any values.", nameof(DaysOfWeek));
                // Duplicates are dropped so that the day count used for interval and occurrence
                // totals counts each day once.
                daysOfWeek = value.Distinct().ToArray();
            }
        }

        public DayOfWeek FirstDayOfWeek { get; set; }

        public override int MaximumRecurringIntervals => DaysOfWeek.Length;

        public override long RecurringIntervals => DaysOfWeek.Length;

        public override long IntervalTicks => Interval * RecurringIntervalLength;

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
            var nearestStart = new Period(start);
            var dayOffset = dateService.GetNearestDayOfWeekOffset(nearestStart.Year,
                                                                  nearestStart.Month,
                                                                  nearestStart.Day,
                                                                  timeZoneCalibratedDaysOfWeek,
                                                                  FirstDayOfWeek,
                                                                  true);
            // A negative offset points back in the week; adding 7 * Interval moves it into the
            // next active week, so -2 with Interval 2 gives 12 days.
            if (dayOffset < 0)
                dayOffset = 7 * Interval + dayOffset;

            nearestStart.AddDays(dayOffset);
            return nearestStart;
        }

        protected override void MoveToNextInterval(Period period)
        {
            var dayOffset = dateService.GetNearestDayOfWeekOffset(period.Year,
                                                                  period.Month,
                                                                  period.Day,
                                                                  timeZoneCalibratedDaysOfWeek,
                                                                  FirstDayOfWeek,
                                                                  false);
            // Unlike GetClosestPeriod, zero also wraps here, so an offset of zero becomes a full 7
            // * Interval days instead of staying on the same day.
            if (dayOffset <= 0)
                dayOffset = 7 * Interval + dayOffset;
            period.AddDays(dayOffset);
        }

        public override Period GetNearestOccurrenceStartDate(Period start, Period from,
            out long maxOccurrencesCount)
        {
            var nearestStart = new Period(start);
            maxOccurrencesCount = OccurrencesCount;

            // Whole weeks between the calendar dates: 23 days gives 3. With Interval 2 the residue
            // 1 is dropped, the start moves 14 days and the count drops by one interval times the
            // number of days.
            var intervals = (long)(from.Date - start.Date).TotalDays / 7;
            var residue = intervals % Interval;
            nearestStart.AddDays((intervals - residue) * 7);
            maxOccurrencesCount = maxOccurrencesCount - (intervals / Interval) * DaysOfWeek.Length;
            return nearestStart;
        }

        protected override void InitializeTimeZoneProperties(Period zonedStart)
        {
            if (Start.Day != zonedStart.Day)
                if (Start < zonedStart)
                {
                    // Shifts each day one back, wrapping Sunday (0) to Saturday (6) through the
                    // added 7.
                    timeZoneCalibratedDaysOfWeek = DaysOfWeek.Select(x => (DayOfWeek)((7 + (int)x - 1) % 7)).ToArray();
                }
                else
                {
                    // Shifts each day one forward, wrapping Saturday (6) to Sunday (0).
                    timeZoneCalibratedDaysOfWeek = DaysOfWeek.Select(x => (DayOfWeek)(((int)x + 1) % 7)).ToArray();
                }
            else
                timeZoneCalibratedDaysOfWeek = DaysOfWeek;
        }
    }
}
