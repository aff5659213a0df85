/*
 * Extends the generic attendee repository with sync-flag and existence lookups keyed by event id.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Data;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Storage.Repositories;

public interface ICalendarAttendeeRepository : IDataRepository<CalendarAttendee, CalendarAttendeeColumn>
{
    IReadOnlyList<ulong> FindEventIdsBySyncFlag(SyncFlag flag);
    /// <summary>
    /// Answers only whether any attendee row exists for the event.
    /// </summary>
    bool EventHasAttendees(ulong eventId);
}
