/*
 * Operation queue repository adding lookups by Key.
 */
using OfficeSuite.Organizer.Data;
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Storage.Repositories
{
    public interface IOperationQueueRepository: IDataRepository<OperationQueueItem, OperationQueueItemColumn>
    {
        /// <summary>
        /// Returns the items for a key whose Id is above the given id, so a caller can read only
        /// the entries past a known Id.
        /// </summary>
        IReadOnlyList<OperationQueueItem> FindByKeyAndAboveId(string key, ulong id);
        /// <summary>
        /// Limits items to one key, a set of EntityIds and one item type, since contacts and groups
        /// share the same id column.
        /// </summary>
        IReadOnlyList<OperationQueueItem> FindByKeyAndIds(string key, IEnumerable<ulong> entityIds, OperationQueueItemType itemType);
    }
}
