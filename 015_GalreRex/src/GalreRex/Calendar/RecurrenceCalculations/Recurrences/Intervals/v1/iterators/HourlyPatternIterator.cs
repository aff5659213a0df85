/*
 * Steps an hourly pattern in whole hours; each occurrence starts exactly at a period and lasts
 * IntervalTicks. Both jump methods turn tick differences into whole hours and round them down to a
 * multiple of Interval.
 */
using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.iterators;

internal class HourlyPatternIterator : PatternIterator<HourlyPattern>
{
    public HourlyPatternIterator(HourlyPattern pattern) : base(pattern)
    {
    }

    public override RecurringInterval GetRecurringInterval(Period period) => new()
    {
        Start = period.Ticks,
        Length = Pattern.IntervalTicks
    };

    /// <summary>
    /// Hour steps only ever reach occurrence starts, so no alignment is needed beyond a copy.
    /// </summary>
    public override Period GetClosestPeriod(Period start) => new(start);

    public override void MoveToPreviousInterval(Period period)
    {
        period.AddHours(-Pattern.Interval);
    }

    public override void MoveToNextInterval(Period period)
    {
        period.AddHours(Pattern.Interval);
    }

    public override Period GetNearestOccurrenceStartDate(Period start, Period from, out long maxOccurrencesCount)
    {
        var intervalStart = new Period(start);
        maxOccurrencesCount = Pattern.OccurrencesCount;

        var timeSpan = from.Ticks - start.Ticks;
        var hourTimeSpan = timeSpan / TimeSpan.TicksPerHour;
        // With Interval 5 and from 12 hours after start, DivRem gives 2 remainder 2, so the result
        // is start plus 10 hours and the budget drops by 2.
        var skippedIntervalsCount = Math.DivRem(hourTimeSpan, (long)Pattern.Interval, out var modulus);
        intervalStart.AddHours(hourTimeSpan - modulus);
        maxOccurrencesCount -= skippedIntervalsCount;

        return intervalStart;
    }

    public override Period GetFurthestOccurrenceStartDate(Period start, Period from, Period to, out long maxOccurrencesCount)
    {
        var intervalStart = new Period(start);
        maxOccurrencesCount = Pattern.OccurrencesCount;

        // An OccurrencesCount of 0 or 1 gives a cap of 0 intervals, so the jump below cannot move
        // past start.
        var maxIntervalsCount = Math.Max(Pattern.OccurrencesCount - 1L, 0L);

        var toHourTimeSpan = (to.Ticks - start.Ticks) / TimeSpan.TicksPerHour;
        if (Math.DivRem(toHourTimeSpan, (long)Pattern.Interval, out var remainder) > maxIntervalsCount)
        {
            toHourTimeSpan = maxIntervalsCount * Pattern.Interval;
            remainder = 0;
        }

        intervalStart.AddHours(toHourTimeSpan - remainder);
        
        // Only whole Interval-hour steps before from leave the budget. For example, from 7 hours
        // after start with Interval 3 removes 2.
        if (from.Ticks > start.Ticks)
        {
            maxOccurrencesCount -= (from.Ticks - start.Ticks) / TimeSpan.TicksPerHour / Pattern.Interval;
        }
        
        return intervalStart;
    }
}
