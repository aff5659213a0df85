/*
 * Extends the generic event repository with lookups by component id, folder, recurrence id and
 * sync flag. It also has queries that return occurrence data for a time window and per-folder
 * component id sets or version maps.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Data;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Storage.Repositories;

public interface ICalendarEventRepository : IDataRepository<CalendarEvent, CalendarEventColumn>
{
    IReadOnlyList<CalendarEvent> FindEventsByComponentIdAndFolder(string componentId, ulong folderId);
    IReadOnlyList<CalendarEvent> FindEventsByComponentIdAndFolderAndRecurrenceId(string componentId, ulong folderId, long recurrenceId);
    IReadOnlyList<CalendarEvent> FindEventsByComponentIdAndRecurrenceId(string componentId, long recurrenceId);
    IReadOnlyList<CalendarEvent> FindEventsByComponentIdsAndFolderId(IEnumerable<string> componentIds, ulong folderId);
    IReadOnlyList<CalendarEvent> FindEventsBySyncFlag(SyncFlag flag);
    IReadOnlyList<CalendarEvent> FindEventsBySyncFlagOrEventIds(SyncFlag flag, IEnumerable<ulong> eventIds);
    IReadOnlyList<CalendarEvent> GetByFolderIdAndNotSyncFlag(ulong folderId, SyncFlag notSyncFlag);
    IReadOnlyList<CalendarEvent> FindEventSyncMetadataByComponentIdsAndFolderId(IEnumerable<string> componentIds, ulong folderId);
    /// <summary>
    /// A HashSet, so each component id appears once even if several events in the folder share it.
    /// </summary>
    HashSet<string> GetComponentIdsByFolderId(ulong folderId);
    /// <summary>
    /// Two separate tick ranges are passed, one for ordinary events and one for all-day events. The
    /// flag widens the search beyond the default folder selection.
    /// </summary>
    IReadOnlyList<OccurrenceInfo> GetOccurrenceInfos(long startTicks, long endTicks, long allDayEventStartTicks, long allDayEventEndTicks, bool loadFromAllFolders);
    /// <summary>
    /// Each component id maps to one version string, so a component id is a single key in the
    /// result.
    /// </summary>
    IReadOnlyDictionary<string, string> GetComponentIdVersionIdMapByFolderId(ulong folderId);
}
