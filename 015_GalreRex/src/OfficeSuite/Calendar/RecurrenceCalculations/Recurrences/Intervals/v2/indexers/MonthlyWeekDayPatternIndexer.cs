using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v2.indexers
{
    /// <summary>
    /// Indexer class for monthly recurrence pattern type <see cref="MonthlyWeekDayPattern"/>.
    /// </summary>
    internal class MonthlyWeekDayPatternIndexer : WeekDayPatternIndexer<MonthlyWeekDayPattern>
    {
        /// <summary>
        /// Creates a monthly week day pattern indexer for the given pattern.
        /// </summary>
        /// <param name="pattern">Monthly week day pattern.</param>
        public MonthlyWeekDayPatternIndexer(MonthlyWeekDayPattern pattern) : base(pattern)
        {
        }

        /// <summary>
        /// Checks if the date lies within a valid occurrence interval.
        /// </summary>
        /// <param name="zonedDate">Time zone adjusted date.</param>
        /// <returns>True if the date lies within a valid occurrence interval.</returns>
        /// <remarks>Day of month must not be later than the pattern's week day within that month.</remarks>
        protected override bool IsInCurrentInterval(DateTime2 zonedDate)
        {
            // Zero-based day of this month's weekday occurrence for the pattern, e.g. 13 for the
            // 14th.
            var dayOffset = GetDayOffset(zonedDate);
            // A date after this month's occurrence is already past it, so this month no longer
            // counts.
            return zonedDate.Day <= dayOffset + 1 && base.IsInCurrentInterval(zonedDate);
        }

        /// <summary>
        /// Gets occurrence for the specified index.
        /// </summary>
        /// <param name="index">Index of the occurrence.</param>
        /// <returns>Occurrence.</returns>
        public override DateTime2 GetOccurrenceAtIndex(long index)
        {
            var total = FirstZonedOccurrence.AddMonths((int)(index * Pattern.Interval));
            var dayOffset = GetDayOffset(total);
            // Sets the day to this month's weekday occurrence; e.g. an offset of 13 on the 5th
            // adds 9 days, giving the 14th.
            total = total.AddDays(1 + dayOffset - total.Day);
            return total + ZonedOffset;
        }

        /// <summary>
        /// Calculates the number of months between the supplied date and the first occurrence.
        /// </summary>
        /// <param name="zonedDate">Time zone adjusted date.</param>
        /// <returns>Number of months difference between supplied date and first occurrence.</returns>
        protected override long GetDistanceFromStart(DateTime2 zonedDate) =>
            zonedDate.Month - FirstZonedOccurrence.Month + 12 * (zonedDate.Year - FirstZonedOccurrence.Year);

        /// <summary>
        /// Used only to move to the next valid interval; the weekday is set afterwards.
        /// </summary>
        protected override DateTime2 AddUnits(DateTime2 zonedDate, int units) => zonedDate.AddMonths(units);
    }
}
