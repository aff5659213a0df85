using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

/// <summary>Abstract base class for <see cref="RecurringPattern"/>s which can have multiple weekdays on which to occur.</summary>
public abstract class WeekDayPattern : RecurringPattern
{
    /// <summary>Gets the min. interval duration, in ticks.</summary>
    public override long MinIntervalTicks { get; } = 146097 * TimeSpan.TicksPerDay;

    /// <summary>
    /// Gets the weekday on which to occur.
    /// </summary>
    /// <remarks>
    /// Uses the <see cref="WeekDay"/> type, since none of the default ones supports <see cref="WeekDay.Weekday"/> and <see cref="WeekDay.WeekendDay"/>.
    /// </remarks>
    public required WeekDay WeekDay { get; set; }

    /// <summary>
    /// Gets the number of the weekday on which to occur.
    /// </summary>
    /// <example>
    /// Consider a monthly recurrence which should occur on the first friday every month.
    /// The <see cref="WeekDay"/> is set to <see cref="WeekDay.Friday"/>, while <see cref="Modifier"/> is set to 1. This means the recurrence
    /// will occur on the first friday, every first month of the <see cref="MonthlyWeekDayPattern.Interval"/> interval.
    /// </example>
    public int Modifier { get; set; }
}

/// <inheritdoc />
public class MonthlyWeekDayPattern : WeekDayPattern
{
    /// <inheritdoc />
    public override int MaxIntervalsCount { get; } = 4800;
}

/// <inheritdoc />
public class YearlyWeekDayPattern : WeekDayPattern
{
    /// <inheritdoc />
    public override int MaxIntervalsCount { get; } = 400;

    /// <summary>
    /// Gets the month on which to occur.
    /// </summary>
    /// <remarks>For example, the recurrence <see cref="WeekDayPattern.Modifier"/> for october should refer to the weekdays amount of october month.</remarks>
    public required int Month { get; init; }
}
