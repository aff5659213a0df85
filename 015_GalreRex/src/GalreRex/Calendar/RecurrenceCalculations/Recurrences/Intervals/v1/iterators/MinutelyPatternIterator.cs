/*
 * Steps a minutely pattern in whole minutes; each occurrence starts exactly at a period and lasts
 * IntervalTicks. Both jump methods turn tick differences into whole minutes, round them down to a
 * multiple of Interval, and lower the occurrence budget to match.
 */
using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.iterators;

internal class MinutelyPatternIterator : PatternIterator<MinutelyPattern>
{
    public MinutelyPatternIterator(MinutelyPattern pattern) : base(pattern)
    {
    }

    public override RecurringInterval GetRecurringInterval(Period period) => new()
    {
        Start = period.Ticks,
        Length = Pattern.IntervalTicks
    };

    /// <summary>
    /// Minute steps only ever reach occurrence starts, so alignment is just a copy.
    /// </summary>
    public override Period GetClosestPeriod(Period start) => new(start);

    public override void MoveToPreviousInterval(Period period)
    {
        period.AddMinutes(-Pattern.Interval);
    }

    public override void MoveToNextInterval(Period period)
    {
        period.AddMinutes(Pattern.Interval);
    }

    public override Period GetNearestOccurrenceStartDate(Period start, Period from, out long maxOccurrencesCount)
    {
        var intervalStart = new Period(start);
        maxOccurrencesCount = Pattern.OccurrencesCount;

        var timeSpan = from.Ticks - start.Ticks;
        var minuteTimeSpan = timeSpan / TimeSpan.TicksPerMinute;
        // With Interval 15 and from 50 minutes after start, DivRem gives 3 remainder 5, so the
        // result is start plus 45 minutes and the budget drops by 3.
        var skippedIntervalsCount = Math.DivRem(minuteTimeSpan, (long)Pattern.Interval, out var modulus);
        intervalStart.AddMinutes(minuteTimeSpan - modulus);
        maxOccurrencesCount -= skippedIntervalsCount;

        return intervalStart;
    }

    public override Period GetFurthestOccurrenceStartDate(Period start, Period from, Period to, out long maxOccurrencesCount)
    {
        var intervalStart = new Period(start);
        maxOccurrencesCount = Pattern.OccurrencesCount;

        var maxIntervalsCount = Math.Max(Pattern.OccurrencesCount - 1L, 0L);

        var toMinuteTimeSpan = (to.Ticks - start.Ticks) / TimeSpan.TicksPerMinute;
        // The cap is the last allowed occurrence. With OccurrencesCount 4 and Interval 10, a to 95
        // minutes out gives 9 > 3, so the result is start plus 30 minutes.
        if (Math.DivRem(toMinuteTimeSpan, (long)Pattern.Interval, out var remainder) > maxIntervalsCount)
        {
            toMinuteTimeSpan = maxIntervalsCount * Pattern.Interval;
            remainder = 0;
        }

        intervalStart.AddMinutes(toMinuteTimeSpan - remainder);

        if (from.Ticks > start.Ticks)
        {
            // Subtracts the whole Interval-minute steps that lie between start and from.
            maxOccurrencesCount -= (from.Ticks - start.Ticks) / TimeSpan.TicksPerMinute / Pattern.Interval;
        }
        
        return intervalStart;
    }
}
