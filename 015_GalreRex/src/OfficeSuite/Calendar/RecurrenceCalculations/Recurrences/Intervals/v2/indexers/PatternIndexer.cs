using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v2.indexers
{
    /// <summary>
    /// Base class for pattern indexers.
    /// </summary>
    /// <typeparam name="TPattern">Type of the pattern which needs indexing.</typeparam>
    internal abstract class PatternIndexer<TPattern> : IPatternIndexer where TPattern : RecurringPattern
    {
        /// <summary>
        /// Creates an indexer for the given pattern.
        /// </summary>
        /// <param name="pattern">Pattern.</param>
        protected PatternIndexer(TPattern pattern)
        {
            // Pattern must be set before the zoned start is computed, because subclass
            // constructors read both.
            Pattern = pattern;
            var zonedStart = pattern.GetZonedStartTicks();
            ZonedStart = new DateTime2(zonedStart);
        }

        /// <summary>
        /// Time zone adjusted occurrence start date.
        /// </summary>
        public DateTime2 ZonedStart { get; }

        /// <summary>
        /// Pattern of type <see cref="TPattern"/>.
        /// </summary>
        public TPattern Pattern { get; }

        /// <summary>
        /// Gets the index of an occurrence <b>nearest</b> to the specified date.
        /// </summary>
        /// <param name="date">The date for which a valid occurrence index is required.</param>
        /// <returns>Index of the occurrence nearest to the specified date.</returns>
        public long GetNearestOccurrenceIndex(DateTime2 date)
        {
            // The lookup ignores duration; the check below corrects the index when an occurrence
            // has already ended before the date.
            var next = GetNextOccurrenceIndex(date); //this method gets the nearest but not earlier than the specified date
            //the resulting index may not be positive, GetNextOccurrenceIndex may return a positive index for negative/zero input index
            next = Math.Min(Pattern.OccurrencesCount - 1, next);
            // If the occurrence at that index has ended before the date, taking its duration into
            // account, the next index is the nearest one.
            if (OccurrenceHelper.IsBeforeFirstOccurrenceAscendingOrder(GetOccurrenceAtIndex(next).Ticks, date.Ticks, Pattern.Duration.Ticks))
            {
                next++;
            }
            return next;
        }

        /// <summary>
        /// Gets the date of an occurrence <b>nearest</b> to the specified date.
        /// </summary>
        /// <param name="date">The date for which a valid occurrence index is required.</param>
        /// <returns>Date of the occurrence nearest to the specified date.</returns>
        public DateTime2 GetNearestOccurrenceStartDate(DateTime2 date)
        {
            var nextIndex = GetNearestOccurrenceIndex(date);
            return GetOccurrenceAtIndex(nextIndex);
        }

        /// <summary>
        /// Gets the index of an occurrence <b>furthest</b> from the specified date.
        /// </summary>
        /// <param name="date">The date for which a valid occurrence index is required.</param>
        /// <returns>Index of the occurrence furthest from the specified date.</returns>
        public long GetFurthestOccurrenceIndex(DateTime2 date)
        {
            // Gives the first occurrence not earlier than the date; one step back is the last
            // occurrence before it.
            var next = GetNextOccurrenceIndex(date); //this method gets the nearest but not earlier than the specified date
            DateTime2 furthestDate;
            //the resulting index may not be positive, GetNextOccurrenceIndex may return a positive index for negative/zero input index
            try
            {
                // Never points past the pattern's count limit.
                next = Math.Min(Pattern.OccurrencesCount - 1, next);
                furthestDate = GetOccurrenceAtIndex(next);
            }
            catch (ArgumentOutOfRangeException)
            {
                //if next points to an occurrence date out of bounds, just latch on the closest to it occurrence backwards
                next--;
                // A second ArgumentOutOfRangeException here is not caught and reaches the caller.
                furthestDate = GetOccurrenceAtIndex(next);
            }

            // An occurrence exactly at the date is excluded, so the bound is exclusive, which is
            // why callers add one tick to keep it.
            if (furthestDate >= date)
            {
                next--;
            }
            return next;
        }

        /// <summary>
        /// Gets the date of an occurrence <b>furthest</b> from the specified date.
        /// </summary>
        /// <param name="date">The date for which a valid occurrence index is required.</param>
        /// <returns>Date of the occurrence furthest from the specified date.</returns>
        public DateTime2 GetFurthestOccurrenceStartDate(DateTime2 date)
        {
            var nextIndex = GetFurthestOccurrenceIndex(date);
            return GetOccurrenceAtIndex(nextIndex);
        }

        /// <summary>
        /// Gets the index of the occurrence nearest but not earlier than the specified date and within the limits of the pattern.
        /// </summary>
        /// <param name="date">The date from which we start evaluating valid occurrences.</param>
        /// <returns>Index of the occurrence nearest but not earlier than the specified date.</returns>
        public abstract long GetNextOccurrenceIndex(DateTime2 date);

        /// <summary>
        /// Gets occurrence for the specified index.
        /// </summary>
        /// <param name="index">Index of the occurrence.</param>
        /// <returns>Occurrence.</returns>
        public abstract DateTime2 GetOccurrenceAtIndex(long index);
    }
}
