using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v2.indexers
{
    /// <summary>
    /// Indexer class for yearly fixed day recurrence pattern type <see cref="YearlyFixedDayPattern"/>.
    /// </summary>
    internal class YearlyFixedDayPatternIndexer : FixedDayPatternIndexer<YearlyFixedDayPattern>
    {
        /// <summary>
        /// Creates a yearly fixed day pattern indexer for the given pattern.
        /// </summary>
        /// <param name="pattern">Yearly fixed day pattern.</param>
        public YearlyFixedDayPatternIndexer(YearlyFixedDayPattern pattern) : base(pattern)
        {
        }

        /// <summary>
        /// Checks if the date lies within a valid occurrence interval.
        /// </summary>
        /// <param name="zonedDate">Time zone adjusted date.</param>
        /// <returns>True if the date lies within a valid occurrence interval.</returns>
        protected override bool IsInCurrentInterval(DateTime2 zonedDate)
        {
            var inCurrent = base.IsInCurrentInterval(zonedDate);
            
            if(inCurrent)
            {
                // Also false once the year's valid day has passed, e.g. in December for a pattern
                // set to 5 March.
                inCurrent = zonedDate.Month < Pattern.Month || (zonedDate.Month == Pattern.Month && zonedDate.Day <= Pattern.Day);
            }

            return inCurrent;
        }

        /// <summary>
        /// Calculates the date within the current year according to days of the year.
        /// </summary>
        /// <param name="date">The date from which we need to start evaluating.</param>
        /// <returns>The date within the current year which adheres to days of the year constraints.</returns>
        protected override DateTime2 GetInCurrentInterval(DateTime2 date)
        {
            // Moves to the pattern's month first; the base then sets the day and clamps it, e.g.
            // 29 February becomes the 28th in other years.
            date = date.AddMonths(Pattern.Month - date.Month);            
            return base.GetInCurrentInterval(date);
        }

        /// <summary>
        /// Gets occurrence for the specified index.
        /// </summary>
        /// <param name="index">Index of the occurrence.</param>
        /// <returns>Occurrence.</returns>
        public override DateTime2 GetOccurrenceAtIndex(long index)
        {
            // Counted from the first occurrence each time, so a day clamped in one year does not
            // carry into later years.
            var total = FirstZonedOccurrence.AddYears((int)(index * Pattern.Interval));
            var maxDayOfMonth = DateTime2.DaysInMonth(total.Year, total.Month);
            var dayOfMonth = Math.Min(Pattern.Day, maxDayOfMonth);
            total = total.AddDays(dayOfMonth - total.Day);
            return total + ZonedOffset;
        }

        /// <summary>
        /// Calculates the number of years between the supplied date and the first occurrence.
        /// </summary>
        /// <param name="zonedDate">Time zone adjusted date.</param>
        /// <returns>Number of years between supplied date and first occurrence.</returns>
        protected override long GetDistanceFromStart(DateTime2 zonedDate) => zonedDate.Year - FirstZonedOccurrence.Year;

        /// <summary>
        /// Used only to move to the next valid year; month and day are set afterwards.
        /// </summary>
        protected override DateTime2 AddUnits(DateTime2 zonedDate, int units) => zonedDate.AddYears(units);
    }
}
