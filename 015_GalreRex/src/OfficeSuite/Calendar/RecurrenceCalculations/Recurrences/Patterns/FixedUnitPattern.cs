using System;
namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

/// <summary>Abstract base class for <see cref="RecurringPattern"/>s which recur in a fixed time unit.</summary>
public abstract class FixedUnitPattern : RecurringPattern
{
    /// <summary>
    /// Fixed-unit patterns have a single interval per cycle, so IntervalTicks = Interval *
    /// MinIntervalTicks.
    /// </summary>
    public override int MaxIntervalsCount { get; } = 1;
}

/// <inheritdoc/>
public class SecondlyPattern : FixedUnitPattern
{
    /// <summary>Gets the min. interval duration, in ticks.</summary>
    public override long MinIntervalTicks { get; } = TimeSpan.TicksPerSecond;
}

/// <inheritdoc/>
public class MinutelyPattern : FixedUnitPattern
{
    /// <summary>Gets the min. interval duration, in ticks.</summary>
    public override long MinIntervalTicks { get; } = TimeSpan.TicksPerMinute;
}

/// <inheritdoc/>
public class HourlyPattern : FixedUnitPattern
{
    /// <summary>Gets the min. interval duration, in ticks.</summary>
    public override long MinIntervalTicks { get; } = TimeSpan.TicksPerHour;
}

/// <inheritdoc/>
public class DailyPattern : FixedUnitPattern
{
    /// <summary>Gets the min. interval duration, in ticks.</summary>
    public override long MinIntervalTicks { get; } = TimeSpan.TicksPerDay;
}
