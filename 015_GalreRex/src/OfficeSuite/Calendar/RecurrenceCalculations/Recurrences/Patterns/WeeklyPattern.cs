using System.Linq;
using System;
namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

/// <summary>
/// Represents a pattern which recurrs every week, on multiple points in the week timeline.
/// </summary>
public class WeeklyPattern : RecurringPattern
{
    private DayOfWeek[] daysOfWeek;

    /// <summary>
    /// Gets the days of week on which this pattern occurs.
    /// </summary>
    public required DayOfWeek[] DaysOfWeek
    {
        get => daysOfWeek;
        init
        {
            if (value is null)
            {
                throw new ArgumentNullException(nameof(DaysOfWeek));
            }

            if (!value.Any())
            {
                throw new ArgumentException($"{nameof(DaysOfWeek)} does not contain any values.", nameof(DaysOfWeek));
            }

            // Duplicate weekdays are removed so MaxIntervalsCount counts each day once.
            this.daysOfWeek = value.Distinct().ToArray();
        }
    }

    /// <summary>
    /// Gets the first day of week.
    /// </summary>
    public DayOfWeek FirstDayOfWeek { get; init; }

    /// <inheritdoc />
    public override int MaxIntervalsCount => DaysOfWeek?.Length ?? 0;

    /// <inheritdoc />
    public override long MinIntervalTicks => 7 * TimeSpan.TicksPerDay;

    /// <inheritdoc />
    public override long IntervalsCount => MaxIntervalsCount;

    /// <inheritdoc />
    public override long IntervalTicks => Interval * MinIntervalTicks;
}
