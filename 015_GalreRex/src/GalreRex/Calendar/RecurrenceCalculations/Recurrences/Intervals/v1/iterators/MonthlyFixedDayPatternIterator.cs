/*
 * Steps a monthly fixed-day pattern by whole calendar months and places each occurrence on the day
 * GetRealDay picks, keeping the period's time of day. The jump methods count month differences
 * while ignoring days and times. They return the first of the target month, so GetClosestPeriod
 * and GetRealDay settle the actual day.
 */
using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.iterators;

/// <summary>
///     Iterator over <see cref="MonthlyFixedDayPattern" />, but can be used for
///     <see cref="YearlyFixedDayPattern" />
///     with month = 1.
/// </summary>
internal class MonthlyFixedDayPatternIterator : FixedDayPatternIterator<MonthlyFixedDayPattern>
{
    public MonthlyFixedDayPatternIterator(MonthlyFixedDayPattern pattern) : base(pattern)
    {
    }

    /// <summary>
    /// Rebuilds the start in the period's year and month with the calibrated day, so the period
    /// itself may sit on any day of that month.
    /// </summary>
    public override RecurringInterval GetRecurringInterval(Period period) => new()
    {
        Start = new Period(period.Year, period.Month, GetRealDay(period), period.Hour, period.Minute, period.Second).Ticks,
        Length = Pattern.IntervalTicks
    };
    
    public override void MoveToPreviousInterval(Period period)
    {
        period.AddMonths(-Pattern.Interval);
    }

    public override void MoveToNextInterval(Period period)
    {
        period.AddMonths(Pattern.Interval);
    }

    public override Period GetNearestOccurrenceStartDate(Period start, Period from, out long maxOccurrencesCount)
    {
        var intervalStart = new Period(start);
        maxOccurrencesCount = Pattern.OccurrencesCount;

        // Start in March 2023, from in August 2024 and Interval 4 give months 5 + 12 = 17. DivRem
        // returns 4 remainder 1, so the result is the first of July 2024 and the budget drops by
        // 4.
        var months = (from.Month - start.Month) + 12 * (from.Year - start.Year);
        var skippedIntervalsCount = Math.DivRem(months, Pattern.Interval, out var modulus);
        intervalStart.AddMonths(months - modulus);
        intervalStart.AddDays(1 - intervalStart.Day);
        maxOccurrencesCount -= skippedIntervalsCount;

        return intervalStart;
    }

    public override Period GetFurthestOccurrenceStartDate(Period start, Period from, Period to, out long maxOccurrencesCount)
    {
        var intervalStart = new Period(start);

        maxOccurrencesCount = Pattern.OccurrencesCount;
        var maxIntervalsCount =
            Math.Max(Pattern.OccurrencesCount - 1L, 0L);

        var months = (to.Month - start.Month) + 12 * (to.Year - start.Year);
        if (Math.DivRem(months, Pattern.Interval, out var remainder) > maxIntervalsCount)
        {
            // Capped at (OccurrencesCount - 1) × Interval months. With OccurrencesCount 3 and
            // Interval 6, a to 20 months out becomes 12 months.
            months = (int)maxIntervalsCount * Pattern.Interval;
            remainder = 0;
        }

        intervalStart.AddMonths(months - remainder);
        intervalStart.AddDays(1 - intervalStart.Day);

        if (from.Ticks > start.Ticks)
        {
            // Counts the whole Interval-month steps between the months of start and from, ignoring
            // their days.
            maxOccurrencesCount -=  ((from.Month - start.Month) + 12 * (from.Year - start.Year))/ Pattern.Interval;
        }
        
        return intervalStart;
    }
}
