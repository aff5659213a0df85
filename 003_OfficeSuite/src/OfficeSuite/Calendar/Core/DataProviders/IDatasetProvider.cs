/*
 * Read-side lookups of stored event datasets by component id, recurrence id, folder, event id or
 * remote ids. It also offers a bulk fetch of all datasets.
 */
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Calendar.Core.DataProviders;

public interface IDatasetProvider
{
    IEnumerable<EventDataset> GetByRecurrenceId(string componentId, long recurrenceId);
    IEnumerable<EventDataset> GetByComponentId(string componentId);
    /// <summary>
    /// The nullable return means callers must handle the case where no dataset matches the
    /// component id in that folder.
    /// </summary>
    EventDataset? GetByComponentIdAndFolder(string componentIdentifier, ulong folderId);
    EventDataset? GetByComponentIdAndFolder(string componentIdentifier, ulong folderId, long recurrenceId);
    IReadOnlyList<EventDataset> GetByComponentIdsAndFolder(IReadOnlyList<string> componentIds, ulong folderId);
    EventDataset? GetByEventId(ulong eventId);
    IReadOnlyList<EventDataset> GetByFolderId(ulong folderId);
    IReadOnlyList<EventDataset> GetAll();
    /// <summary>
    /// Unlike its neighbours, this returns CalendarEvent entities rather than datasets.
    /// </summary>
    IReadOnlyList<CalendarEvent> GetEventsByRemoteIds(IReadOnlyList<string> remoteIds);
    IReadOnlyList<EventDataset> GetByRemoteIds(IReadOnlyList<string> remoteIds);
    /// <summary>
    /// Try-pattern lookup: the bool result reports whether a match was found, and the out dataset
    /// is still declared nullable.
    /// </summary>
    bool TryGetByComponentIdAndFolder(string componentId, ulong folderId, out EventDataset? dataset);
}
