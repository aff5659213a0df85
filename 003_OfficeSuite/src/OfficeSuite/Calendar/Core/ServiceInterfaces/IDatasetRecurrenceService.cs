/*
 * Recurrence helpers for datasets. They test whether a recurrence id belongs to a dataset, try to
 * create an exception event for an occurrence, and find conflicts with other datasets bounded by a
 * maximum count.
 */
using OfficeSuite.Calendar.Core.Data;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;

namespace OfficeSuite.Calendar.Core.ServiceInterfaces;

public interface IDatasetRecurrenceService
{
    bool RecurrenceBelongsTo(EventDataset dataset, long recurrenceId);
    bool TryCreateException(EventDataset dataset, long recurrenceId, out CalendarEvent? exception);
    bool TryGetConflicts(EventDataset invitationDataset, IEnumerable<EventDataset> datasets, int maxConflicts, out List<EventConflict> conflicts);
}
