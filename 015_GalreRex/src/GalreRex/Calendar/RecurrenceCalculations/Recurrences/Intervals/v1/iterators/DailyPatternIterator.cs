/*
 * Steps a daily pattern in whole days; each occurrence starts exactly at a period and lasts
 * IntervalTicks. The two jump methods divide tick differences into whole days to land on an
 * occurrence without iterating.
 */
using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.iterators;

internal class DailyPatternIterator : PatternIterator<DailyPattern>
{
    public DailyPatternIterator(DailyPattern pattern) : base(pattern)
    {
    }

    public override RecurringInterval GetRecurringInterval(Period period) => new()
    {
        Start = period.Ticks,
        Length = Pattern.IntervalTicks
    };

    /// <summary>
    /// Every period reached by day steps is already an occurrence, so alignment is only a copy. The
    /// copy leaves the caller's period untouched when the result is moved later.
    /// </summary>
    public override Period GetClosestPeriod(Period start) => new(start);

    public override void MoveToPreviousInterval(Period period)
    {
        period.AddDays(-Pattern.Interval);
    }

    public override void MoveToNextInterval(Period period)
    {
        period.AddDays(Pattern.Interval);
    }

    public override Period GetNearestOccurrenceStartDate(Period start, Period from, out long maxOccurrencesCount)
    {
        var intervalStart = new Period(start);
        maxOccurrencesCount = Pattern.OccurrencesCount;

        var timeSpan = from.Ticks - start.Ticks;
        var dayTimeSpan = timeSpan / TimeSpan.TicksPerDay;
        // Whole days are rounded down to a multiple of Interval. With Interval 2 and from 7 days
        // and some hours after start, DivRem gives 3 remainder 1, so the result is start plus 6
        // days and the budget drops by 3.
        var skippedIntervalsCount = Math.DivRem(dayTimeSpan, (long)Pattern.Interval, out var modulus);
        intervalStart.AddDays(dayTimeSpan - modulus);
        maxOccurrencesCount -= skippedIntervalsCount;

        return intervalStart;
    }

    public override Period GetFurthestOccurrenceStartDate(Period start, Period from, Period to, out long maxOccurrencesCount)
    {
        var intervalStart = new Period(start);
        maxOccurrencesCount = Pattern.OccurrencesCount;

        var maxIntervalsCount = Math.Max(Pattern.OccurrencesCount - 1L, 0L);

        var toDayTimeSpan = (to.Ticks - start.Ticks) / TimeSpan.TicksPerDay;
        // The target is capped at the last allowed occurrence. With OccurrencesCount 5, Interval 3
        // and to 20 days out, 20 / 3 = 6 exceeds the cap of 4, so the result is start plus 12
        // days.
        if (Math.DivRem(toDayTimeSpan, (long)Pattern.Interval, out var remainder) > maxIntervalsCount)
        {
            toDayTimeSpan = maxIntervalsCount * Pattern.Interval;
            remainder = 0;
        }

        intervalStart.AddDays(toDayTimeSpan - remainder);
        
        if (from.Ticks > start.Ticks)
        {
            maxOccurrencesCount -= (from.Ticks - start.Ticks) / TimeSpan.TicksPerDay / Pattern.Interval;
        }
        
        return intervalStart;
    }
}
