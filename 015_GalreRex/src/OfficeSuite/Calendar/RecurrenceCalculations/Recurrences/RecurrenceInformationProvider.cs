/*
 * Prepares the inputs for enumerating a pattern's occurrences. It resolves the pattern's start and
 * end time zones and their UTC offsets at the first occurrence, and clamps the search start to the
 * pattern start. For non-UTC start zones, it shifts both search bounds by how much the offset has
 * changed since the pattern start. It then asks the interval calculator for forward or reverse
 * intervals, and returns them in a RecurrenceInfo along with the unshifted bounds.
 */
using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;
using NodaTime;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences;

/// <summary>
/// Default implementation for <see cref="IRecurrenceInformationProvider"/>, based on an <see cref="IRecurringIntervalCalculator"/>.
/// </summary>
public class RecurrenceInformationProvider : IRecurrenceInformationProvider
{
    private readonly IRecurringIntervalCalculator intervalCalculator;

    /// <param name="intervalCalculator">Interval calculator to use.</param>
    public RecurrenceInformationProvider(IRecurringIntervalCalculator intervalCalculator)
    {
        this.intervalCalculator = intervalCalculator;
    }

    /// <summary>
    /// reverse selects GetReverseIntervals. Otherwise the forward intervals are requested for the
    /// same bounds.
    /// </summary>
    private RecurrenceIntervalsData GetIntervalsData(RecurringPattern pattern, DateTime2 from, DateTime2 to, bool reverse)
    {
        RecurrenceIntervalsData intervals;

        if (reverse)
        {
            intervals = intervalCalculator.GetReverseIntervals(pattern, from, to);
        }
        else
        {
            intervals = intervalCalculator.GetIntervals(pattern, from, to);
        }

        return intervals;
    }

    public RecurrenceInfo PrepareRecurrenceData(RecurringPattern pattern, DateTime2 from, DateTime2 to, bool reverse)
    {
        if (pattern == null)
        {
            throw new ArgumentNullException(nameof(pattern));
        }

        DateTimeZone startDateTimeZone = pattern.GetStartDateTimeZone();
        DateTimeZone endDateTimeZone = pattern.GetEndDateTimeZone();

        // These are the offsets at the first occurrence's start and end, so the end zone is
        // evaluated one Duration after Start.
        long offsetStart = startDateTimeZone.GetUtcOffsetTicks(pattern.Start.Ticks);
        long offsetEnd = endDateTimeZone.GetUtcOffsetTicks(pattern.Start.Ticks + pattern.Duration.Ticks);

        // Searching never begins before the pattern start.
        long fromSearch = Math.Max(from.Ticks, pattern.Start.Ticks);

        var convertedFrom = new DateTime2(fromSearch);
        var convertedTo = to;

        if (startDateTimeZone.Id != "UTC")
        {
            // For example, an offset of +1h at the pattern start and +2h at fromSearch moves both
            // bounds one hour later.
            long offsetDifference = startDateTimeZone.GetUtcOffsetTicks(fromSearch) - offsetStart;

            long convertedFromLong = AdjustForTimeZoneDifference(fromSearch, offsetDifference);
            long convertedToLong = AdjustForTimeZoneDifference(to.Ticks, offsetDifference);

            // convertedFrom is assigned only after both constructors succeed. If either throws
            // ArgumentOutOfRangeException, both unshifted bounds are kept.
            try
            {
                var shiftedFrom = new DateTime2(convertedFromLong);
                convertedTo = new DateTime2(convertedToLong);
                convertedFrom = shiftedFrom;
            }
            catch (ArgumentOutOfRangeException)
            {
            }
        }

        var intervalsData = GetIntervalsData(pattern, convertedFrom, convertedTo, reverse);

        // The original from and to are passed on alongside the intervals, which were computed from
        // the shifted bounds.
        return new RecurrenceInfo(pattern, intervalsData, from, to, startDateTimeZone, endDateTimeZone, reverse, offsetStart, offsetEnd);
    }

    /// <summary>
    /// Ticks of 0 and DateTime.MaxValue are left unshifted, so open-ended bounds stay at the edges
    /// of the range.
    /// </summary>
    private long AdjustForTimeZoneDifference(long ticks, long difference)
    {
        if (ticks != 0 && ticks != DateTime.MaxValue.Ticks)
        {
            ticks += difference;
        }

        return ticks;
    }
}
