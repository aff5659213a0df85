/*
 * Describes a shift by start time and length; End may run past 24 hours, for example 22:00 plus 8
 * h.
 */
using System;

namespace OfficeSuite.Organizer.Common;

public record struct WorkShift(TimeOnly Start, TimeSpan Duration)
{
    public static WorkShift RestDay = new(Start: TimeOnly.MinValue, Duration: TimeSpan.Zero);

    /// <summary>
    /// The comparison is strict, so a shift ending exactly at midnight is not a night shift.
    /// </summary>
    public bool IsNightShift => Start.Ticks + Duration.Ticks > TimeSpan.TicksPerDay;

    public TimeSpan End => Duration.Add(Start.ToTimeSpan());
}
