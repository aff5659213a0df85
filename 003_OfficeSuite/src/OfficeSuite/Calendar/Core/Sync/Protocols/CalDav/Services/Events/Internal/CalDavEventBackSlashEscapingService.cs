/*
 * Rewrites a calendar event's summary, description and location in place, doubling each pair of
 * adjacent backslashes.
 */
using System;
using OfficeSuite.Calendar.Storage.Entities;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services.Events.Internal;

/// <inheritdoc cref="ICalDavEventBackSlashEscapingService"/>
internal class CalDavEventBackSlashEscapingService : ICalDavEventBackSlashEscapingService
{
    public void EscapeBackslashes(CalendarEvent calendarEvent)
    {
        if (calendarEvent == null)
        {
            throw new ArgumentNullException(nameof(calendarEvent));
        }

        // The verbatim pattern matches two backslash characters, not one, so a pair becomes four,
        // a lone backslash stays as it is, and three become five; null fields stay null.
        calendarEvent.Summary = calendarEvent.Summary?.Replace(@"\\", @"\\\\");
        calendarEvent.Description = calendarEvent.Description?.Replace(@"\\", @"\\\\");
        calendarEvent.Location = calendarEvent.Location?.Replace(@"\\", @"\\\\");
    }
}
