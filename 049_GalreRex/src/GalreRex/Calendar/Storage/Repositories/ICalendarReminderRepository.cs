using GalreRex.Organizer.Common.Enums;
using GalreRex.Calendar.Storage.Entities;
using GalreRex.Organizer.Data;
using System.Collections.Generic;

namespace GalreRex.Calendar.Storage.Repositories;

/// <summary>
/// Reminder rows are stored per event, so lookups return event ids.
/// </summary>
public interface ICalendarReminderRepository : IDataRepository<CalendarReminder, CalendarReminderColumn>
{
    IReadOnlyList<ulong> FindEventIdsBySyncFlag(SyncFlag flag);
}
