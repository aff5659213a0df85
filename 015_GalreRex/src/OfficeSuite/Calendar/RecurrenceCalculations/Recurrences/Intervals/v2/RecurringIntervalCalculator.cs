using System.Collections.Generic;
using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v2.indexers;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v2
{
    /// <summary>
    /// Calculates interval dates for supplied pattern
    /// </summary>
    public class RecurringIntervalCalculator : IRecurringIntervalCalculator
    {
        /// <summary>
        /// Processes interval dates and indices based on the supplied pattern.
        /// Intervals are calculated from index of the occurrence closest to and not earlier than the supplied date
        /// and then evaluating the following occurrences based on pattern interval from there on.
        /// </summary>
        /// <param name="pattern">Recurrence pattern based on which intervals will be calculated.</param>
        /// <param name="from">Date from which the intervals should be calculated.</param>
        /// <param name="end">The last possible date for the evaluated intervals.
        /// Intervals are evaluated until limited by this date or until pattern occurrence limits are not reached.
        /// </param>
        /// <returns>Recurrence intervals data.</returns>
        public RecurrenceIntervalsData GetIntervals(RecurringPattern pattern, DateTime2 from, DateTime2 end)
        {
            // Stays zero when the indexer cannot be built or the start index is out of range, so
            // the caller then sees no intervals and no remaining count.
            var indexCount = 0L;
            List<DateTime2> intervals;
            try
            {
                var indexer = CreateIndexer(pattern);
                // A date before the first occurrence can give a negative index; it is clamped to 0
                // so counting starts at the first occurrence.
                var startIndex = Math.Max(indexer.GetNearestOccurrenceIndex(from), 0);
                // Remaining occurrences allowed by the pattern's count limit from the start index
                // on, e.g. 10 occurrences starting at index 7 leaves 3.
                indexCount = Math.Max(pattern.OccurrencesCount - startIndex, 0);
                // Never more than the pattern asks for per call, and never past the count limit.
                var count = Math.Min(pattern.IntervalsCount, indexCount);
                // The cast to int is only for the list capacity; count is already capped by
                // IntervalsCount.
                intervals = new List<DateTime2>((int)count);
                for (var i = 0; i < count; i++)
                {
                    DateTime2 interval;
                    try
                    {
                        interval = indexer.GetOccurrenceAtIndex(startIndex + i);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // An index whose date falls outside the DateTime2 range ends the list
                        // instead of failing the whole call.
                        break;
                    }
                    // Occurrences rise with the index, so the first one past either end stops the
                    // loop; RecursUntil is compared in ticks and stays inclusive here.
                    if (interval > end || interval.Ticks > pattern.RecursUntil)
                    {
                        break;
                    }
                    intervals.Add(interval);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // The indexer itself can throw, for example while finding the first zoned
                // occurrence near the date limits; the result is then empty.
                intervals = new List<DateTime2>();
            }
            return new RecurrenceIntervalsData(intervals, indexCount);
        }

        /// <summary>
        /// Processes interval dates and indices based on the supplied pattern starting from the supplied date.
        /// Intervals are calculated from index of the occurrence closest to the supplied date
        /// and then evaluating the following occurrences from start date backwards, based on pattern interval.
        /// This method is supposed to be used for indication of "Last x events".
        /// </summary>
        /// <param name="pattern">Recurrence pattern based on which intervals will be calculated.</param>
        /// <param name="from">Date from which the intervals should be calculated.</param>
        /// <param name="end">The last possible date for the evaluated intervals (recurrence stop date).
        /// Intervals are evaluated until limited by this date or until pattern occurrence limits are not reached.
        /// Returned occurrences will never be less than (earlier) date at <b>from</b>,
        /// so we are always within a set amount of occurrences (length of interval list).
        /// </param>
        /// <returns>Recurrence intervals data with dates in descending order.</returns>
        public RecurrenceIntervalsData GetReverseIntervals(RecurringPattern pattern, DateTime2 from, DateTime2 end)
        {
            var indexCount = 0L;
            var intervals = new List<DateTime2>();
            try
            {
                var recursUntil = pattern.RecursUntil;
                // The furthest-index lookup drops an occurrence equal to its bound, so RecursUntil
                // is raised by one tick to keep an occurrence at exactly that tick; long.MaxValue
                // is skipped so it cannot overflow.
                if (recursUntil != long.MaxValue) //make RecursUntil value inclusive
                {
                    recursUntil++;
                }

                var indexer = CreateIndexer(pattern);
                // The upper bound is whichever comes first, the requested end or the pattern's own
                // stop.
                var to = new DateTime2(Math.Min(end.Ticks, recursUntil));
                var endIndex = indexer.GetFurthestOccurrenceIndex(to);
                // A negative end index means no occurrence lies before the bound, so nothing is
                // returned and the count stays 0.
                if (endIndex >= 0)
                {
                    var startIndex = Math.Max(indexer.GetNearestOccurrenceIndex(from), 0);
                    // Example: start index 3 and end index 7 give 5 occurrences, both ends
                    // included.
                    indexCount = endIndex - startIndex + 1; //add 1 to make the startIndex inclusive
                    var count = Math.Min(pattern.IntervalsCount, indexCount);
                    intervals = new List<DateTime2>((int)count);
                    for (var i = 0; i < count; i++)
                    {
                        DateTime2 interval;
                        try
                        {
                            // Walks backwards from the last occurrence, so the list comes out in
                            // descending order.
                            interval = indexer.GetOccurrenceAtIndex(endIndex - i);
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            break;
                        }
                        // Stops once an occurrence would fall outside the from/to window, taking
                        // the pattern duration into account, which keeps the list within the range
                        // that starts at from.
                        if (OccurrenceHelper.IsAfterLastOccurrence(interval.Ticks, from.Ticks, to.Ticks, pattern.Duration.Ticks, true))
                        {
                            break;
                        }
                        intervals.Add(interval);
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                intervals = new List<DateTime2>();
                // Both values are reset so a failure partway through does not return a count that
                // the list does not match.
                indexCount = 0;
            }
            return new RecurrenceIntervalsData(intervals, indexCount);
        }

        /// <summary>
        /// Every supported pattern type needs its own case; any other type throws instead of
        /// returning an empty result.
        /// </summary>
        private IPatternIndexer CreateIndexer(RecurringPattern pattern) => pattern switch
        {
            SecondlyPattern patternT => new FixedUnitPatternIndexer<SecondlyPattern>(patternT),
            MinutelyPattern patternT => new FixedUnitPatternIndexer<MinutelyPattern>(patternT),
            HourlyPattern patternT => new FixedUnitPatternIndexer<HourlyPattern>(patternT),
            DailyPattern patternT => new FixedUnitPatternIndexer<DailyPattern>(patternT),
            WeeklyPattern patternT => new WeeklyPatternIndexer(patternT),
            MonthlyFixedDayPattern patternT => new MonthlyFixedDayPatternIndexer(patternT),
            YearlyFixedDayPattern patternT => new YearlyFixedDayPatternIndexer(patternT),
            MonthlyWeekDayPattern patternT => new MonthlyWeekDayPatternIndexer(patternT),
            YearlyWeekDayPattern patternT => new YearlyWeekDayPatternIndexer(patternT),
            _ => throw new NotImplementedException($"Unrecognized pattern: {pattern}")
        };

        /// <summary>
        /// Gets the index of the occurrence closest to the supplied date.
        /// </summary>
        /// <param name="pattern">The recurrence pattern.</param>
        /// <param name="date">The date that is closest to the returned index.</param>
        /// <returns>Index of the occurrence nearest to the specified date.</returns>
        public long GetNearestOccurrenceIndex(RecurringPattern pattern, DateTime2 date) => CreateIndexer(pattern).GetNearestOccurrenceIndex(date);
    }
}
