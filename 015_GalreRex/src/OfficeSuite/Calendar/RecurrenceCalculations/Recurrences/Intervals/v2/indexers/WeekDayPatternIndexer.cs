using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v2.indexers
{
    /// <summary>
    /// Indexer class for week day patterns.
    /// </summary>
    /// <typeparam name="TPattern">Type of pattern that needs indexing.</typeparam>
    internal abstract class WeekDayPatternIndexer<TPattern> : PatternIndexer<TPattern> where TPattern : WeekDayPattern
    {
        /// <summary>
        /// Works out the weekday offset of each month for the pattern.
        /// </summary>
        private readonly DateService dateService;

        /// <summary>
        /// Creates a week day pattern indexer using the supplied pattern.
        /// </summary>
        /// <param name="pattern">Week day pattern.</param>
        public WeekDayPatternIndexer(TPattern pattern) : this(pattern, new DateService())
        {
        }


        /// <summary>
        /// Creates a week day pattern indexer using the supplied pattern and date service.
        /// </summary>
        /// <param name="pattern">Week day pattern.</param>
        internal WeekDayPatternIndexer(TPattern pattern, DateService dateService) : base(pattern)
        {
            this.dateService = dateService;
            // Same zoned offset and first-occurrence setup as the fixed-day indexer;
            // IsInCurrentInterval and GetInCurrentInterval are virtual, so the subclass rules
            // apply here.
            ZonedOffset = Pattern.Start - ZonedStart;
            FirstZonedOccurrence = ZonedStart;
            if (!IsInCurrentInterval(ZonedStart))
            {
                FirstZonedOccurrence = GetNextInterval(FirstZonedOccurrence);
            }
            FirstZonedOccurrence = GetInCurrentInterval(FirstZonedOccurrence);
        }

        /// <summary>
        /// Time span offset of orig DTSTART with respect to time zone DTSTART.
        /// </summary>
        protected TimeSpan ZonedOffset { get; }

        /// <summary>
        /// First occurrence validated to fit parameters: daysOfWeek, daysOfMonth.
        /// </summary>
        protected DateTime2 FirstZonedOccurrence { get; }

        /// <summary>
        /// Checks if the date lies within a valid occurrence interval.
        /// </summary>
        /// <param name="zonedDate">Time zone adjusted date.</param>
        /// <returns>True if the date lies within a valid occurrence interval.</returns>
        protected virtual bool IsInCurrentInterval(DateTime2 zonedDate) => GetDistanceFromStart(zonedDate) % Pattern.Interval == 0;

        private int GetUnitsDiff(DateTime2 zonedDate) => (int)(GetDistanceFromStart(zonedDate) % Pattern.Interval);

        private DateTime2 GetNextInterval(DateTime2 zonedDate)
        {
            var unitsDiff = GetUnitsDiff(zonedDate);
            return AddUnits(zonedDate, Pattern.Interval - unitsDiff);
        }

        /// <summary>
        /// Calculates the date within the current month according to days of the month.
        /// </summary>
        /// <param name="zonedDate">The date within the month from which we need to evaluate.</param>
        /// <returns>The date within the current month which adheres to days of the month constraints.</returns>
        protected virtual DateTime2 GetInCurrentInterval(DateTime2 zonedDate)
        {
            var dayOffset = GetDayOffset(zonedDate);
            // Sets the date to the weekday day for its month, keeping the month and time of day.
            return zonedDate.AddDays(1 + dayOffset - zonedDate.Day);
        }

        /// <summary>
        /// Gets the day offset to the first week day that is valid for the pattern.
        /// </summary>
        /// <param name="zonedDate">The date from which we need the offset.</param>
        /// <returns>Day offset from the given date to the first week day valid for the pattern.</returns>
        internal int GetDayOffset(DateTime2 zonedDate)
        {
            var dayOffset = 0;
            // Named weekdays use the weekday lookup; the Weekday, WeekendDay and Day groups each
            // have their own lookup with the same modifier.
            if (Pattern.WeekDay != WeekDay.Weekday && Pattern.WeekDay != WeekDay.WeekendDay && Pattern.WeekDay != WeekDay.Day)
            {
                dayOffset = dateService.GetDayOfWeekOffset(zonedDate.Year, zonedDate.Month, (int)Pattern.WeekDay, Pattern.Modifier);
            }
            else if (Pattern.WeekDay == WeekDay.WeekendDay)
            {
                dayOffset = dateService.GetWeekendDayOffset(zonedDate.Year, zonedDate.Month, Pattern.Modifier);
            }
            else if (Pattern.WeekDay == WeekDay.Weekday)
            {
                dayOffset = dateService.GetWeekDayOffset(zonedDate.Year, zonedDate.Month, Pattern.Modifier);
            }
            else if (Pattern.WeekDay == WeekDay.Day)
            {
                dayOffset = dateService.GetDayOffset(zonedDate.Year, zonedDate.Month, Pattern.Modifier);
            }
            return dayOffset;
        }

        /// <summary>
        /// Gets the index of the occurrence nearest but not earlier than the specified date and within the limits of the pattern.
        /// </summary>
        /// <param name="date">The date from which we start evaluating valid occurrences.</param>
        /// <returns>Index of the occurrence nearest but not earlier than the specified date.</returns>
        public override long GetNextOccurrenceIndex(DateTime2 date)
        {
            var zoned = date;
            try
            {
                zoned = date.Add(-ZonedOffset);
                if (!IsInCurrentInterval(zoned))
                {
                    zoned = GetNextInterval(zoned);
                }
                zoned = GetInCurrentInterval(zoned);
            }
            catch (ArgumentOutOfRangeException)
            {
                //do nothing, zoned will match DateTime.MaxValue, GetDistanceFromStart(zoned) will return nearest index
            }
            // Rounds up to the next whole interval; a date before the first occurrence can give
            // zero or less, which callers clamp.
            return (GetDistanceFromStart(zoned) + Pattern.Interval - 1) / Pattern.Interval;
        }

        /// <summary>
        /// Calculates the number of intervals depending on the actual occurrence and the first interval within the pattern.
        /// </summary>
        /// <param name="zonedDate">Current occurrence.</param>
        /// <returns>Index for the supplied date.</returns>
        protected abstract long GetDistanceFromStart(DateTime2 zonedDate);

        protected abstract DateTime2 AddUnits(DateTime2 zonedDate, int units);
    }
}
