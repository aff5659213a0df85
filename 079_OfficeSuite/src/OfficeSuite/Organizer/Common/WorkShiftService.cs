/*
 * Computes the working intervals that fall on one date from a shift definition. It reads the
 * previous day's shift and this date's shift, first yields the morning remainder of a previous
 * night shift, then yields this date's shift clipped at the next midnight.
 */
using OfficeSuite.Organizer.Common.Interfaces;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Common;

public class WorkShiftService : IWorkShiftService
{
    public IEnumerable<DateTimeSpan> GetWorkingHours(
        IWorkShiftDefinition workShiftDefinition,
        DateOnly date)
    {
        // DateOnly.MinValue has no previous day, and AddDays(-1) would throw, so that day counts
        // as a rest day.
        var previousWorkShift = date.DayNumber == DateOnly.MinValue.DayNumber
            ? WorkShift.RestDay
            : workShiftDefinition.GetWorkShift(date.AddDays(-1));
        var dayStart = date.ToDateTime(TimeOnly.MinValue);
        // End modulo a day gives where yesterday's shift stops today: 22:00 plus 8 h gives End 30
        // h, so nightStart is 06:00. Min keeps the ticks within DateTime's range.
        var nightStart = previousWorkShift.IsNightShift
            ? new DateTime(Math.Min(
                val1: dayStart.Ticks + previousWorkShift.End.Ticks % TimeSpan.TicksPerDay,
                val2: DateTime.MaxValue.Ticks))
            : dayStart;
        var workShift = workShiftDefinition.GetWorkShift(date);
        // Record struct equality means any shift starting at midnight with zero duration counts as
        // rest.
        if (workShift == WorkShift.RestDay)
        {
            if (previousWorkShift.IsNightShift)
                yield return new DateTimeSpan(dayStart, nightStart);
            yield break;
        }
        if (previousWorkShift.IsNightShift)
            yield return new DateTimeSpan(dayStart, nightStart);
        if (workShift.IsNightShift)
        {
            const long ticksPerDay = TimeSpan.TicksPerDay;
            // A night shift is cut at midnight; the next date's call yields its remainder as that
            // day's morning span.
            yield return new DateTimeSpan(
                Start: dayStart.AddTicks(workShift.Start.Ticks),
                End: new DateTime(Math.Min(
                    val1: dayStart.Ticks + ticksPerDay,
                    val2: DateTime.MaxValue.Ticks)));
            yield break;
        }
        yield return new DateTimeSpan(
            Start: dayStart.AddTicks(workShift.Start.Ticks),
            End: dayStart.AddTicks(workShift.End.Ticks));
    }
}
