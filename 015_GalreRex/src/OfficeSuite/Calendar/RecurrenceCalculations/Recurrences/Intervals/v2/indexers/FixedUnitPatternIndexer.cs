using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v2.indexers
{
    /// <summary>
    /// Indexer class for fixed unit patterns.
    /// </summary>
    internal class FixedUnitPatternIndexer<TPattern> : PatternIndexer<TPattern> where TPattern : RecurringPattern
    {
        /// <summary>
        /// Creates a fixed unit pattern indexer using the supplied pattern.
        /// </summary>
        /// <param name="pattern">Fixed unit pattern.</param>
        public FixedUnitPatternIndexer(TPattern pattern) : base(pattern)
        {
        }

        /// <summary>
        /// Gets the nearest index for the given date.
        /// If the date lies between occurrences, the next occurrence is returned.
        /// </summary>
        /// <param name="date">The date from which we start evaluating valid occurrences.</param>
        /// <returns>Index of the nearest occurrence for the given date.</returns>
        /// <remarks>
        /// This should work for any pattern that doesn't exceed day and whose unit is fixed (={hours|minutes|seconds}).
        /// </remarks>
        public override long GetNextOccurrenceIndex(DateTime2 date) =>
            ((date.Ticks - Pattern.Start.Ticks) / Pattern.MinIntervalTicks + Pattern.Interval - 1) / Pattern.Interval;

        /// <summary>
        /// Gets the occurrence for the given index.
        /// </summary>
        /// <remarks>
        /// This should work for any pattern that doesn't exceed day and whose unit is fixed (={hours|minutes|seconds}).
        /// </remarks>
        public override DateTime2 GetOccurrenceAtIndex(long index) => Pattern.Start.AddTicks(index * Pattern.Interval * Pattern.MinIntervalTicks);
    }
}
