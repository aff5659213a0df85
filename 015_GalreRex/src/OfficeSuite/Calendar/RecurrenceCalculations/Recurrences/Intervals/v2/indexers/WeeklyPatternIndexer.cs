using System.Linq;
using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v2.indexers
{
    /// <summary>
    /// Pattern indexer for weekly pattern.
    /// </summary>
    internal class WeeklyPatternIndexer : PatternIndexer<WeeklyPattern>
    {
        private readonly DayOfWeek timeZoneCalibratedFirstDayOfWeek;
        private readonly DayOfWeek[] timeZoneCalibratedDaysOfWeek;
        protected readonly DateService dateService;

        /// <summary>
        /// Creates a weekly pattern indexer with the supplied pattern.
        /// </summary>
        /// <param name="pattern">Weekly pattern.</param>
        public WeeklyPatternIndexer(WeeklyPattern pattern) : this(pattern, new DateService())
        {
        }

        /// <summary>
        /// Creates a weekly pattern indexer with the supplied pattern.
        /// </summary>
        /// <param name="pattern">Weekly pattern.</param>
        internal WeeklyPatternIndexer(WeeklyPattern pattern, DateService dateService) : base(pattern)
        {
            this.dateService = dateService;
            //try calibrating days to orig time zone
            if (Pattern.Start.Day != ZonedStart.Day)
            {
                if (Pattern.Start.Ticks < ZonedStart.Ticks)
                {
                    // The zoned start falls a day later than Start, so every weekday moves back
                    // one; e.g. Monday (1) becomes Sunday (0), and Sunday wraps to Saturday (6).
                    timeZoneCalibratedFirstDayOfWeek = (DayOfWeek)((7 + (int)Pattern.FirstDayOfWeek - 1) % 7);
                    timeZoneCalibratedDaysOfWeek = Pattern.DaysOfWeek.Select(x => (DayOfWeek)((7 + (int)x - 1) % 7)).ToArray();
                }
                else
                {
                    // The zoned start falls a day earlier than Start, so every weekday moves
                    // forward one, with Saturday wrapping to Sunday.
                    timeZoneCalibratedFirstDayOfWeek = (DayOfWeek)(((int)Pattern.FirstDayOfWeek + 1) % 7);
                    timeZoneCalibratedDaysOfWeek = Pattern.DaysOfWeek.Select(x => (DayOfWeek)(((int)x + 1) % 7)).ToArray();
                }
            }
            else
            {
                timeZoneCalibratedDaysOfWeek = Pattern.DaysOfWeek;
                timeZoneCalibratedFirstDayOfWeek = Pattern.FirstDayOfWeek;
            }
        }

        /// <summary>
        /// Gets the index of the occurrence nearest but not earlier than the specified date and within the limits of the pattern.
        /// </summary>
        /// <param name="date">The date from which we start evaluating valid occurrences.</param>
        /// <returns>Index of the occurrence nearest but not earlier than the specified date.</returns>
        public override long GetNextOccurrenceIndex(DateTime2 date)
        {
            //we need to recalculate days order, in order to make the sequence starts with the value according to the FirstDayOfWeek
            //otherwise the first week could be incorrectly calculated
            //ORDER CALCULATION
            var daysOrder = timeZoneCalibratedDaysOfWeek;
            var firstDayOfWeek = timeZoneCalibratedFirstDayOfWeek;
            // Weekdays become positions counted from the first day of the week, so weeks split at
            // that day.
            var daysOrder2 = daysOrder.Select(x => dateService.ToDayOfWeek(x, firstDayOfWeek)).ToArray();
            var startDayOrder = dateService.ToDayOfWeek(Pattern.Start.DayOfWeek, firstDayOfWeek);
            var dateDayOrder = dateService.ToDayOfWeek(date.DayOfWeek, firstDayOfWeek);
            var daysEarlierOrEqualStart = daysOrder2.Count(x => x < startDayOrder);
            // Pattern days before the date's own weekday, within the same week, are already past.
            var daysEarlierOrEqualDate = daysOrder2.Count(x => x < dateDayOrder);
            //INDEX CALCULATION
            var startWeek = Pattern.Start.Ticks / TimeSpan.TicksPerDay - startDayOrder; //first day of start week
            var week = date.Ticks / TimeSpan.TicksPerDay - dateDayOrder; //first day of date week
            // Whole intervals give full sets of pattern days; the start week's days before Start
            // are taken off, since index 0 is the first day on or after Start.
            var occurrence = Math.DivRem((week - startWeek) / 7, (long)Pattern.Interval, out var off) * daysOrder.Length - daysEarlierOrEqualStart;
            if (off != 0)
            {
                // The date falls in a week that is not an interval week, so the index jumps to the
                // start of the next interval week.
                occurrence += daysOrder.Length;
            }
            else
            {
                occurrence += daysEarlierOrEqualDate;
            }
            return occurrence;
        }

        /// <summary>
        /// Gets occurrence for the specified index.
        /// </summary>
        /// <param name="index">Index of the occurrence.</param>
        /// <returns>Occurrence.</returns>
        public override DateTime2 GetOccurrenceAtIndex(long index)
        {
            var daysOrder = timeZoneCalibratedDaysOfWeek;
            var firstDayOfWeek = timeZoneCalibratedFirstDayOfWeek;
            var startDayOrder = dateService.ToDayOfWeek(Pattern.Start.DayOfWeek, firstDayOfWeek);
            // Sorted here, unlike in GetNextOccurrenceIndex, so that off picks days in week order.
            var daysOrder2 = daysOrder.Select(x => dateService.ToDayOfWeek(x, firstDayOfWeek)).OrderBy(x => x).ToArray();
            //index earlier or equal start = all items in daysOrder minus index of current occurrence
            var daysEarlierOrEqualStart = daysOrder2.Count(x => x < startDayOrder);
            // Example: 3 days per week, index 4 and 1 day before start give weeks 1 and off 2.
            var weeks = (int)Math.DivRem(index + daysEarlierOrEqualStart, (long)daysOrder2.Length, out var off);
            var dayToAdd = daysOrder2[off];
            // Moves back to the start week's first day, then forward by whole interval weeks and
            // the chosen day's position.
            var occurrence = Pattern.Start.AddDays((weeks * Pattern.Interval * 7) - startDayOrder + dayToAdd); //must align start day to week start, this is modulo align
            return occurrence;
        }
    }
}
