/*
 * Extends the generic reminder repository with a lookup of the event ids whose reminders carry a
 * given sync flag.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Data;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Storage.Repositories;

public interface ICalendarReminderRepository : IDataRepository<CalendarReminder, CalendarReminderColumn>
{
    IReadOnlyList<ulong> FindEventIdsBySyncFlag(SyncFlag flag);
}
