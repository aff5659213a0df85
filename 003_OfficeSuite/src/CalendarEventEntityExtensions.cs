/*
 * Checks only the start zone id; a null event or an empty id gives false.
 */
using OfficeSuite.Calendar.Storage.Entities;

public static class CalendarEventEntityExtensions
{
    public static bool HasTimeZonesSet(this CalendarEvent calendarEvent)
    {
        return !string.IsNullOrEmpty(calendarEvent?.StartDateTimeZoneId);
    }
}
