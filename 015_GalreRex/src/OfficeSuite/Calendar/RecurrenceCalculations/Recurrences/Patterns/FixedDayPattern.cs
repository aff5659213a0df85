using System;
namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

/// <summary>Abstract base class for <see cref="RecurringPattern"/>s which have a fixed day.</summary>
public abstract class FixedDayPattern : RecurringPattern
{
    /// <summary>Gets the min. interval duration, in ticks.</summary>
    public override long MinIntervalTicks { get; } = 146097 * TimeSpan.TicksPerDay;

    ///<summary>Gets the day on which the recurring pattern occurs.</summary>
    public required int Day { get; init; }
}

/// <inheritdoc/>
public class MonthlyFixedDayPattern : FixedDayPattern
{
    /// <summary>
    /// 4800 months = 400 years, one full calendar cycle.
    /// </summary>
    public override int MaxIntervalsCount { get; } = 4800;
}

/// <inheritdoc/>
public class YearlyFixedDayPattern : FixedDayPattern
{
    /// <summary>
    /// 400 years, one full calendar cycle.
    /// </summary>
    public override int MaxIntervalsCount { get; } = 400;

    /// <summary>Gets the month in whcih the pattern occurs.</summary>
    public required int Month { get; init; }
}
