/*
 * Doubles backslash pairs in an event's summary, description and location, changing the event
 * object in place; null fields stay null and a null event throws.
 */
using System;
using OfficeSuite.Calendar.Storage.Entities;

namespace OfficeSuite.Calendar.Core.Sync.Services.CalDav
{
    internal class CalDavEventBackSlashEscapingService : ICalDavEventBackSlashEscapingService
    {
        public void EscapeBackslashes(CalendarEvent calendarEvent)
        {
            if (calendarEvent == null)
            {
                throw new ArgumentNullException(nameof(calendarEvent));
            }

            // The strings are verbatim, so two backslash characters become four; a lone backslash
            // has no match and stays, while a run of three becomes five.
            calendarEvent.Summary = calendarEvent.Summary?.Replace(@"\\", @"\\\\");
            calendarEvent.Description = calendarEvent.Description?.Replace(@"\\", @"\\\\");
            calendarEvent.Location = calendarEvent.Location?.Replace(@"\\", @"\\\\");
        }
    }
}
