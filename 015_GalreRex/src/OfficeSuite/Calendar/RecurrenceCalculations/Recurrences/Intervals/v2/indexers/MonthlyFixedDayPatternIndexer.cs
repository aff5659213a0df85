using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v2.indexers
{
    /// <summary>
    /// Pattern Indexer class for Monthly Recurrence Pattern of FIXED_DAY type.
    /// </summary>
    internal class MonthlyFixedDayPatternIndexer : FixedDayPatternIndexer<MonthlyFixedDayPattern>
    {
        /// <summary>
        /// Creates a monthly pattern indexer using the supplied pattern.
        /// </summary>
        /// <param name="pattern">Monthly pattern.</param>
        public MonthlyFixedDayPatternIndexer(MonthlyFixedDayPattern pattern) : base(pattern)
        {
        }

        /// <summary>
        /// Checks if the date lies within a valid occurrence interval.
        /// </summary>
        /// <param name="zonedDate">Time zone adjusted date.</param>
        /// <returns>True if the date lies within a valid occurrence interval.</returns>
        /// <remarks>Day of month must be less than or equal to the Day value of Pattern.</remarks>
        protected override bool IsInCurrentInterval(DateTime2 zonedDate) => zonedDate.Day <= Pattern.Day && base.IsInCurrentInterval(zonedDate);

        /// <summary>
        /// Gets occurrence for the specified index.
        /// </summary>
        /// <param name="index">Index of the occurrence.</param>
        /// <returns>Occurrence.</returns>
        public override DateTime2 GetOccurrenceAtIndex(long index)
        {
            // Each step is counted from the first occurrence and not from the previous one, so a
            // day clamped to the 28th in February does not carry into later months.
            var total = FirstZonedOccurrence.AddMonths((int)(index * Pattern.Interval));
            var maxDayOfMonth = DateTime2.DaysInMonth(total.Year, total.Month);
            // Clamps the day to the month length, e.g. day 31 in April gives the 30th.
            var dayOfMonth = Math.Min(Pattern.Day, maxDayOfMonth);
            total = total.AddDays(dayOfMonth - total.Day);
            // Brings the zoned result back to the pattern's own time.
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
        /// Used only to move to the next valid interval; the day is set afterwards by
        /// GetInCurrentInterval.
        /// </summary>
        protected override DateTime2 AddUnits(DateTime2 zonedDate, int units) => zonedDate.AddMonths(units);
    }
}
