namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services.Events.Internal
{
    using OfficeSuite.Calendar.Storage.Entities;

    /// <summary>
    /// This service escapes single occurring backslashes. Apple for example
    /// escapes "\t" to "\\t" by replacing the backslash and its escape identifier
    /// with "\\\\t".
    /// </summary>
    public interface ICalDavEventBackSlashEscapingService
    {
        /// <summary>
        /// Replaces escaping with "\\\\t" with "\\t" in recurring date string.
        /// </summary>
        /// <param name="calendarEvent">Calendar event for which to modify recurring date string.</param>
        void EscapeBackslashes(CalendarEvent calendarEvent);
    }
}
