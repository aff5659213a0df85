using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v2.indexers
{
    /// <summary>
    /// Indexer class for yearly recurrence pattern type <see cref="YearlyWeekDayPattern"/>.
    /// </summary>
    internal class YearlyWeekDayPatternIndexer : WeekDayPatternIndexer<YearlyWeekDayPattern>
    {
        /// <summary>
        /// Creates a yearly week day pattern indexer for the given pattern.
        /// </summary>
        /// <param name="pattern">Yearly week day pattern.</param>
        public YearlyWeekDayPatternIndexer(YearlyWeekDayPattern pattern) : base(pattern)
        {
        }

        /// <summary>
        /// Checks if the date lies within a valid occurrence interval.
        /// </summary>
        /// <param name="zonedDate">Time zone adjusted date.</param>
        /// <returns>True if the date lies within a valid occurrence interval.</returns>
        /// <remarks>The date must not be later than the pattern's week day within the pattern's month.</remarks>
        protected override bool IsInCurrentInterval(DateTime2 zonedDate)
        {
            var inCurrent = base.IsInCurrentInterval(zonedDate);
            if (inCurrent)
            {
                var dayOffset = GetDayOffset(zonedDate);
                // Past the pattern month, or past its weekday within it, means this year's
                // occurrence is already gone.
                inCurrent = zonedDate.Month < Pattern.Month || (zonedDate.Month == Pattern.Month && zonedDate.Day <= dayOffset + 1);
            }
            
            return inCurrent;
        }

        /// <summary>
        /// Calculates the date within the current year according to days of the year.
        /// </summary>
        /// <param name="zonedDate">The date within the year from which we need to evaluate.</param>
        /// <returns>The date within the current year which adheres to days of the year constraints.</returns>
        protected override DateTime2 GetInCurrentInterval(DateTime2 zonedDate)
        {
            // The month is set before the weekday offset is taken, because the offset depends on
            // the month.
            zonedDate = zonedDate.AddMonths(Pattern.Month - zonedDate.Month);
            return base.GetInCurrentInterval(zonedDate);
        }

        /// <summary>
        /// Gets occurrence for the specified index.
        /// </summary>
        /// <param name="index">Index of the occurrence.</param>
        /// <returns>Occurrence.</returns>
        public override DateTime2 GetOccurrenceAtIndex(long index)
        {
            var total = FirstZonedOccurrence.AddYears((int)(index * Pattern.Interval));
            var dayOffset = GetDayOffset(total);
            // Sets the day to the weekday occurrence in the pattern month of that year.
            total = total.AddDays(1 + dayOffset - total.Day);
            return total + ZonedOffset;
        }

        /// <summary>
        /// Calculates the number of years between the supplied date and the first occurrence.
        /// </summary>
        /// <param name="zonedDate">Time zone adjusted date.</param>
        /// <returns>Number of years between supplied date and first occurrence.</returns>
        protected override long GetDistanceFromStart(DateTime2 zonedDate) => zonedDate.Year - FirstZonedOccurrence.Year;

        protected override DateTime2 AddUnits(DateTime2 zonedDate, int units) => zonedDate.AddYears(units);
    }
}
