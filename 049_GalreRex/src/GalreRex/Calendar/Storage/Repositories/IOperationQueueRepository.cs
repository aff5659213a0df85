/*
 * Extends the generic operation queue repository with lookups of queue items by key, limited to
 * ids above a bound or to an explicit id list.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Data;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Storage.Repositories;

public interface IOperationQueueRepository : IDataRepository<OperationQueueItem, OperationQueueItemColumn>
{
    IReadOnlyList<OperationQueueItem> FindByKeyAndAboveId(string key, ulong id);
    IReadOnlyList<OperationQueueItem> FindByKeyAndIds(string key, IReadOnlyList<ulong> ids);
}
