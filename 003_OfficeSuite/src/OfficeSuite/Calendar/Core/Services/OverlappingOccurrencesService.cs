/*
 * Finds occurrences of a recurrence that collide with moving one instance, in two passes. The
 * first covers the span of either the old or the new times; the second covers the calendar day of
 * the new start. Both passes exclude the moved instance by its recurrence id.
 */
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Enumeration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Services;

internal class OverlappingOccurrencesService : IOverlappingOccurrencesService
{
    public IEnumerable<Occurrence2> GetOverlappingOccurrences(
        IOccurrenceEnumerable<Occurrence2> recurrence,
        long recurrenceId,
        EventTimeInfo currentTimeInfo,
        EventTimeInfo newTimeInfo)
    {
        DateTime startRange = new DateTime(Math.Min(currentTimeInfo.StartUtc.Ticks, newTimeInfo.StartUtc.Ticks));
        // One tick is taken off the later end so the range stops just before it; for example,
        // current 10:00–11:00 and new 10:30–12:00 give 10:00 to one tick before 12:00.
        DateTime endRange = new DateTime(Math.Max(currentTimeInfo.EndUtc.Ticks, newTimeInfo.EndUtc.Ticks) - 1);

        foreach (var occurrence in recurrence
                     .GetOccurrences(startRange, endRange)
                     .Where(x => x.RecurrenceId != recurrenceId))
        {
            yield return occurrence;
        }

        // For timed events the day is the new start's date in its own start time zone; for all-day
        // events it is the plain UTC date. Each occurrence's start is converted the same way
        // before the days are compared.
        DateTime startDate = newTimeInfo.StartUtc.Date;
        if (!newTimeInfo.IsAllDay)
        {
            startDate = newTimeInfo.StartUtc.FromUtc(newTimeInfo.StartTimeZoneId).Date;
        }

        foreach (var occurrence in recurrence
                     .GetOccurrences(startDate, startDate.AddDays(1).AddTicks(-1))
                     .Where(x => x.RecurrenceId != recurrenceId))
        {
            var startTime = occurrence.Start;
            if (!occurrence.IsAllDay)
            {
                startTime = ((DateTime)occurrence.Start).FromUtc(occurrence.StartTimeZone);
            }

            if (startTime.Date == startDate.Date)
            {
                yield return occurrence;
            }
        }
    }
}

public record EventTimeInfo(DateTime StartUtc, DateTime EndUtc, string StartTimeZoneId, string EndTimeZoneId, bool IsAllDay);
