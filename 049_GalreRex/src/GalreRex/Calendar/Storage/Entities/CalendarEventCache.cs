/*
 * Pairs an event Id with its attendee count as a plain data holder with no logic.
 */
namespace OfficeSuite.Calendar.Storage.Entities;

internal class CalendarEventCache
{
    public ulong Id { get; set; }

    public int AttendeesCount { get; set; }
}
