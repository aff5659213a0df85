/*
 * Escapes backslashes within the given calendar event for CalDAV exchange.
 */
namespace OfficeSuite.Calendar.Core.Sync.Services.CalDav
{
    using OfficeSuite.Calendar.Storage.Entities;

    public interface ICalDavEventBackSlashEscapingService
    {
        void EscapeBackslashes(CalendarEvent calendarEvent);
    }
}
