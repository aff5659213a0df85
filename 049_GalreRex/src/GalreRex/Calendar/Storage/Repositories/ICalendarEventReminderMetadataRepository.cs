/*
 * Extends the generic reminder metadata repository with queries by next-reminder time and by the
 * presence of reminders.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Data;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Storage.Repositories;

public interface ICalendarEventReminderMetadataRepository : IDataRepository<CalendarEventReminderMetadata, CalendarEventReminderMetadataColumn>
{
    /// <summary>
    /// The bound is a raw long tick count, so callers must use the same tick unit as the stored
    /// values.
    /// </summary>
    IReadOnlyList<ulong> FindEventIdsWithNextReminderBeforeTicks(long ticks);
    IReadOnlyList<CalendarEventReminderMetadata> GetMetadatasWithReminders();
}
