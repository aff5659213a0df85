/*
 * Decides whether a recurring event, described by a schedule-view recurrence rule, has an
 * occurrence inside a time range. The constructor reads the rule's pattern values once into
 * read-only properties. ContainsDate then steps forward from the series start with GetNextDate,
 * which makes candidate times at a step size chosen by Frequency, and counts those that
 * MatchPattern accepts. The match methods combine small filters: a day-of-week mask, a day ordinal
 * within the month, days of the month, a month of the year, and hour and minute lists, where a
 * null list or a None mask allows every value. MatchDayPattern applies the same day-level tests
 * without the hour and minute filters.
 */
using System;
using System.Linq;
using Telerik.Windows.Controls.ScheduleView;

namespace OfficeSuite.Calendar.Wpf
{
    /// <summary>
    /// Helper class for matching dates against
    /// the pattern of a recurrent event.
    /// </summary>
    public class TelerikRecurrencePatternHelper
    {
        /// <summary>
        /// The rule must have a Pattern, since every property is read from it here and none is read
        /// from the rule later.
        /// </summary>
        public TelerikRecurrencePatternHelper(IRecurrenceRule rule)
        {
            this.Frequency = rule.Pattern.Frequency;
            this.Interval = rule.Pattern.Interval;
            this.DayOrdinal = rule.Pattern.DayOrdinal;
            this.DaysOfWeekMask = rule.Pattern.DaysOfWeekMask;
            this.MonthOfYear = rule.Pattern.MonthOfYear;
            this.HoursOfDay = rule.Pattern.HoursOfDay;
            this.DaysOfMonth = rule.Pattern.DaysOfMonth;
            this.MinutesOfHour = rule.Pattern.MinutesOfHour;
            this.RecursUntil = rule.Pattern.RecursUntil;
            this.MaxOccurrences = rule.Pattern.MaxOccurrences;
            this.FirstDayOfWeek = rule.Pattern.FirstDayOfWeek;
        }

        public RecurrenceFrequency Frequency { get; }

        public int Interval { get; }

        public int? DayOrdinal { get; }

        public RecurrenceDays DaysOfWeekMask { get; }

        public int? MonthOfYear { get; }

        public int[] HoursOfDay { get; }

        public int[] DaysOfMonth { get; }

        public int[] MinutesOfHour { get; }

        public DateTime? RecursUntil { get; }

        public int? MaxOccurrences { get; }

        public DayOfWeek FirstDayOfWeek { get; }

        private static bool MatchDayOrdinalPositive(DateTime date, int dayOrdinal, RecurrenceDays dayOfWeekMask)
        {
            // Counts the masked days from the month start up to date, so date matches when it is
            // at or after the Nth masked day and before the next one. MatchYearlyPattern also
            // checks the mask on date itself, so only the Nth masked day passes: with a Monday
            // mask and ordinal 2, the second Monday gives a count of 2, while the Tuesday after it
            // also counts 2 but fails the mask.
            var startOfMonth = CalendarHelper.GetStartOfMonth(date.Year, date.Month);
            var count = 0;
            for (; startOfMonth <= date; startOfMonth = startOfMonth.AddDays(1))
            {
                if (TelerikRecurrencePatternHelper.MatchDayOfWeekMask(startOfMonth, dayOfWeekMask))
                    ++count;
            }

            return count == dayOrdinal;
        }

        /// <summary>
        /// Counts backward from the end of the month (its last day at 23:59:59) down to and
        /// including date's own day. An ordinal of -1 therefore matches when date is the last
        /// masked day in the month. An ordinal of 0 matches only when date itself is not a masked
        /// day and none falls after it.
        /// </summary>
        private static bool MatchDayOrdinalNegative(DateTime date, int dayOrdinal, RecurrenceDays dayOfWeekMask)
        {
            var endOfMonth = CalendarHelper.GetEndOfMonth(date.Year, date.Month);
            // The count goes down so it can be compared directly with a negative ordinal, as -1
            // for the last masked day or -2 for the one before it.
            var count = 0;
            for (; date < endOfMonth; endOfMonth = endOfMonth.AddDays(-1))
            {
                if (TelerikRecurrencePatternHelper.MatchDayOfWeekMask(endOfMonth, dayOfWeekMask))
                    --count;
            }

            return count == dayOrdinal;
        }

        private static int GetMonthIndex(DateTime start, DateTime dateTime)
        {
            // The month difference plus twelve times the year gap, for example March 2023 to
            // January 2024 gives 1 - 3 + 12 = 10. MatchPattern only uses it modulo Interval.
            return dateTime.Month - start.Month + (Math.Abs(dateTime.Year - start.Year) * 12);
        }

        private int GetWeekIndex(DateTime start, DateTime current)
        {
            // Whole days from the date CalendarHelper gives for start's week are divided by 7, so
            // days 0 to 6 after it give index 0 and days 7 to 13 give index 1.
            var firstDayOfWeek = CalendarHelper.GetFirstDayOfWeek(start, this.FirstDayOfWeek);
            return current.Subtract(firstDayOfWeek).Days / 7;
        }

        private bool MatchHoursOfDay(DateTime start)
        {
            var hour = start.Hour;
            // A null list allows every hour.
            return this.HoursOfDay == null || this.HoursOfDay.Contains(hour);
        }

        private bool MatchMinutesOfHour(DateTime start)
        {
            var minute = start.Minute;
            // A null list allows every minute.
            return this.MinutesOfHour == null || this.MinutesOfHour.Contains(minute);
        }

        private bool MatchYearlyPattern(DateTime dateTime)
        {
            // Monthly and Yearly rules share this test, and each filter passes when its property
            // is unset.
            return
                TelerikRecurrencePatternHelper.MatchDayOfWeekMask(dateTime, this.DaysOfWeekMask) &&
                TelerikRecurrencePatternHelper.MatchDayOrdinal(dateTime, this.DayOrdinal, this.DaysOfWeekMask) &&
                this.MatchDayOfMonth(dateTime) &&
                this.MatchMonthOfYear(dateTime);
        }

        private bool MatchDayOfMonth(DateTime start)
        {
            if (this.DaysOfMonth != null)
            {
                var day = start.Day;

                // Negative entries count back from the month's end: -1 becomes the last day, so in
                // a 29-day February -1 gives 29 and -2 gives 28.
                var negativeDays = new int[this.DaysOfMonth.Length];
                for (var i = 0; i < this.DaysOfMonth.Length; i++)
                {
                    if (this.DaysOfMonth[i] < 0)
                    {
                        var daysInMonth = DateTime.DaysInMonth(start.Year, start.Month);
                        negativeDays[i] = daysInMonth + this.DaysOfMonth[i] + 1;
                        if (negativeDays[i] <= 0)
                            return false;
                        if (negativeDays[i] == day)
                            return true;
                    }
                }

                // Checks the positive entries, since a resolved negative entry that equals the day
                // has already returned.
                return this.DaysOfMonth.Contains(day);
            }

            return true;
        }

        private bool MatchMonthOfYear(DateTime start)
        {
            // A null month allows every month.
            if (this.MonthOfYear != null)
                return start.Month == this.MonthOfYear.Value;
            return true;
        }

        protected static bool MatchDayOfWeekMask(DateTime start, RecurrenceDays daysOfWeekMask)
        {
            // A None mask allows every weekday. Otherwise the weekday is turned into its
            // RecurrenceDays flag and tested against the mask.
            return daysOfWeekMask == RecurrenceDays.None || daysOfWeekMask.HasDay(start.DayOfWeek.GetRecurrenceDay());
        }

        protected static bool MatchDayOrdinal(DateTime date, int? dayOrdinal, RecurrenceDays daysOfWeekMask)
        {
            // Without an ordinal, any day passes.
            if (!dayOrdinal.HasValue)
                return true;
            // Zero is sent to the negative branch, which matches only a date that is not a masked
            // day and has no masked day after it in the month.
            return dayOrdinal.GetValueOrDefault() <= 0
                ? TelerikRecurrencePatternHelper.MatchDayOrdinalNegative(date, dayOrdinal.Value, daysOfWeekMask)
                : TelerikRecurrencePatternHelper.MatchDayOrdinalPositive(date, dayOrdinal.Value, daysOfWeekMask);
        }

        /// <summary>
        /// Gets the next date.
        /// </summary>
        /// <param name="start">The start date.</param>
        /// <param name="index">The index of the occurrence.</param>
        protected DateTime GetNextDate(DateTime start, int index)
        {
            // Each call rebuilds the candidate from start and index, so ContainsDate can use a
            // plain counter. The step size is the finest unit the rule sets, so the filters in
            // MatchPattern see every hour or minute they might allow.
            switch (this.Frequency)
            {
                case RecurrenceFrequency.Minutely:
                    return start.AddMinutes(index * this.Interval);
                case RecurrenceFrequency.Hourly:
                    if (this.MinutesOfHour != null)
                        return start.AddMinutes(index * this.Interval);
                    return start.AddHours(index * this.Interval);
                case RecurrenceFrequency.Daily:
                    if (this.MinutesOfHour != null)
                        return start.AddMinutes(index * this.Interval);
                    if (this.HoursOfDay != null)
                        return start.AddHours(index * this.Interval);
                    return start.AddDays(index * this.Interval);
                case RecurrenceFrequency.Weekly:
                    // Weekly and Monthly step one day per index and ignore Interval here.
                    // MatchPattern applies the interval through the week or month index.
                    return start.AddDays(index);
                case RecurrenceFrequency.Monthly:
                    return start.AddDays(index);
                case RecurrenceFrequency.Yearly:
                    var nextDate = start;
                    // Yearly needs MonthOfYear set, since Value on an empty nullable throws
                    // InvalidOperationException, which ContainsDate does not catch.
                    var month = this.MonthOfYear.Value;
                    if (nextDate.Month != month)
                    {
                        // Moves to the first day of the target month: this year if it is still
                        // ahead, otherwise next year. For example, October 2023 with month 3 gives
                        // 1 March 2024. The new DateTime keeps hour, minute and second but drops
                        // milliseconds.
                        var nextYear = nextDate.Month < month ? nextDate.Year : nextDate.Year + 1;
                        nextDate = new DateTime(nextYear, month, 1, nextDate.Hour, nextDate.Minute, nextDate.Second);
                    }

                    // Walks index days through the target month only: a step that leaves it jumps
                    // to the 1st of that month in the following year, so 31 March 2024 is followed
                    // by 1 March 2025.
                    for (var i = 0; i < index; i++)
                    {
                        var nextYear = nextDate.Year + 1;
                        nextDate = nextDate.AddDays(1);
                        if (nextDate.Month != month)
                        {
                            nextDate = new DateTime(nextYear, month, 1, nextDate.Hour, nextDate.Minute, nextDate.Second);
                        }
                    }
                    return nextDate;
                default:
                    throw new ArgumentException("Invalid RecurrenceFrequency");
            }
        }

        public bool MatchPattern(DateTime start, DateTime dateTime)
        {
            // For the three finest frequencies, Interval is already applied by the step in
            // GetNextDate, so only the filters are checked and start is not used.
            switch (this.Frequency)
            {
                case RecurrenceFrequency.Minutely:
                    return this.MatchHoursOfDay(dateTime);
                case RecurrenceFrequency.Hourly:
                    return this.MatchHoursOfDay(dateTime) && this.MatchMinutesOfHour(dateTime);
                case RecurrenceFrequency.Daily:
                    return TelerikRecurrencePatternHelper.MatchDayOfWeekMask(dateTime, this.DaysOfWeekMask) &&
                           this.MatchHoursOfDay(dateTime) && this.MatchMinutesOfHour(dateTime);
                case RecurrenceFrequency.Weekly:
                    // Only weeks whose index is a multiple of Interval are active. With no mask,
                    // the event falls on the same weekday as start.
                    if (this.GetWeekIndex(start, dateTime) % this.Interval != 0)
                        return false;
                    if (this.DaysOfWeekMask == RecurrenceDays.None)
                        return start.DayOfWeek == dateTime.DayOfWeek;
                    return TelerikRecurrencePatternHelper.MatchDayOfWeekMask(dateTime, this.DaysOfWeekMask);

                case RecurrenceFrequency.Monthly:
                    return TelerikRecurrencePatternHelper.GetMonthIndex(start, dateTime) % this.Interval == 0 &&
                           this.MatchYearlyPattern(dateTime);

                case RecurrenceFrequency.Yearly:
                    return this.MatchYearlyPattern(dateTime);

                default:
                    throw new ArgumentException("Invalid RecurrenceFrequency");
            }
        }

        public bool MatchDayPattern(DateTime start, DateTime dateTime)
        {
            // Optimization checking if the date is after the start
            if (start > dateTime)
            {
                return false;
            }


            // Checks whole days only, with no hour or minute filters. Minutely and Hourly are not
            // handled and fall to the exception.
            switch (this.Frequency)
            {
                case RecurrenceFrequency.Daily:
                    return TelerikRecurrencePatternHelper.MatchDayOfWeekMask(dateTime, this.DaysOfWeekMask);
                case RecurrenceFrequency.Weekly:
                    if (this.GetWeekIndex(start, dateTime) % this.Interval != 0)
                        return false;
                    if (this.DaysOfWeekMask == RecurrenceDays.None)
                        return start.DayOfWeek == dateTime.DayOfWeek;
                    return TelerikRecurrencePatternHelper.MatchDayOfWeekMask(dateTime, this.DaysOfWeekMask);

                case RecurrenceFrequency.Monthly:
                    return TelerikRecurrencePatternHelper.GetMonthIndex(start, dateTime) % this.Interval == 0 &&
                           this.MatchYearlyPattern(dateTime);

                case RecurrenceFrequency.Yearly:
                    return this.MatchYearlyPattern(dateTime);

                default:
                    throw new ArgumentException("Invalid RecurrenceFrequency");
            }
        }

        public bool ContainsDate(DateTime date, DateTime from, DateTime to)
        {
            // counter is the candidate index given to GetNextDate, and count is the number of
            // candidates that matched so far.
            var counter = 0;
            var count = 0;

            // Candidates after the earlier of RecursUntil and to cannot fall in the range, so they
            // end the walk.
            var until = this.RecursUntil ?? DateTime.MaxValue;
            if (to < until)
                until = to;
            // Matches before from also count toward MaxOccurrences: a daily rule with three
            // occurrences and from on the fifth day ends the loop after three matches and returns
            // false.
            var maxOccurrences = this.MaxOccurrences ?? int.MaxValue;
            while (count < maxOccurrences)
            {
                // The first candidate, index 0, is date itself, except for Yearly rules whose
                // start is outside the target month.
                DateTime nextDate = date;
                try
                {
                    nextDate = this.GetNextDate(date, counter++);
                }
                catch (ArgumentOutOfRangeException)
                {
                     // next date is going outside the bounds - means it's the end 
                    break;
                }

                // Candidates only move forward, so the first one past until ends the search.
                if (until < nextDate)
                    break;

                if (this.MatchPattern(date, nextDate))
                {
                    ++count;
                    if (nextDate >= from)
                        return true;
                }
            }

            return false;
        }

    }
}
