using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v2.indexers
{
    /// <summary>
    /// Indexer class for fixed day patterns.
    /// </summary>
    /// <typeparam name="TPattern">Type of pattern that needs indexing.</typeparam>
    internal abstract class FixedDayPatternIndexer<TPattern> : PatternIndexer<TPattern> where TPattern : FixedDayPattern
    {
        /// <summary>
        /// Creates a fixed day pattern indexer using the supplied pattern.
        /// </summary>
        /// <param name="pattern">Fixed day pattern.</param>
        public FixedDayPatternIndexer(TPattern pattern) : base(pattern)
        {
            // Difference between the pattern start and its zoned start; indices are worked out in
            // zoned time and this is added back to each result.
            ZonedOffset = Pattern.Start - ZonedStart;
            FirstZonedOccurrence = ZonedStart;
            // If the zoned start falls after this interval's valid day, or outside the repeat
            // step, the first occurrence moves to the next valid interval.
            if (!IsInCurrentInterval(ZonedStart))
            {
                FirstZonedOccurrence = GetNextInterval(FirstZonedOccurrence);
            }
            // Moves the date to the pattern's day inside the chosen interval, so
            // FirstZonedOccurrence always sits on a valid day.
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
        protected virtual bool IsInCurrentInterval(DateTime2 zonedDate) => GetUnitsDiff(zonedDate) == 0;

        /// <summary>
        /// Position of the date inside the repeat step, e.g. with Interval 3, a date 7 units after
        /// the first occurrence gives 1.
        /// </summary>
        private int GetUnitsDiff(DateTime2 zonedDate) => (int)(GetDistanceFromStart(zonedDate) % Pattern.Interval);

        private DateTime2 GetNextInterval(DateTime2 zonedDate)
        {
            var unitsDiff = GetUnitsDiff(zonedDate);
            // Moves forward to the next interval start; e.g. diff 1 with Interval 3 adds 2 units.
            return AddUnits(zonedDate, Pattern.Interval - unitsDiff);
        }

        /// <summary>
        /// Calculates the date within current interval according to days of the month.
        /// </summary>
        /// <param name="date">The date from which we need to start evaluating.</param>
        /// <returns>The date within the current interval which adheres to days of the month constraints.</returns>
        protected virtual DateTime2 GetInCurrentInterval(DateTime2 date)
        {
            var maxDayOfMonth = DateTime2.DaysInMonth(date.Year, date.Month);
            // Clamps the day to the month length, so day 31 in a 30-day month gives the 30th, and
            // in February the 28th or 29th.
            var dayOfMonth = Math.Min(Pattern.Day, maxDayOfMonth);
            return date.AddDays(dayOfMonth - date.Day);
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
                // The date is moved into zoned time first so it can be compared with
                // FirstZonedOccurrence.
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
            // Rounds up to the next whole interval; e.g. a distance of 4 with Interval 3 gives
            // index 2.
            return (GetDistanceFromStart(zoned) + Pattern.Interval - 1) / Pattern.Interval;
        }

        /// <summary>
        /// Adds the given number of pattern units to the date.
        /// </summary>
        /// <param name="zonedDate">Time zone adjusted date.</param>
        /// <param name="units">Number of units to add.</param>
        /// <returns>The date moved by the given number of units.</returns>
        protected abstract DateTime2 AddUnits(DateTime2 zonedDate, int units);

        /// <summary>
        /// Calculates the number of intervals depending on the actual occurrence and the first interval within the pattern.
        /// </summary>
        /// <param name="zonedDate">Current occurrence.</param>
        /// <returns>Index for the supplied date.</returns>
        protected abstract long GetDistanceFromStart(DateTime2 zonedDate);
    }
}
