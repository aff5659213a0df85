/*
 * Columns of an operation queue row: the target EntityId, its ItemType as OperationQueueItemType,
 * and a string Key with a string Value.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Entities
{
    public enum OperationQueueItemColumn
    {
        [ColumnType(typeof(ulong), false)]
        Id = 1,
        [ColumnType(typeof(ulong), false)]
        EntityId = 2,
        [ColumnType(typeof(OperationQueueItemType), false)]
        ItemType = 4,
        [ColumnType(typeof(string), false)]
        Key = 8,
        [ColumnType(typeof(string), false)]
        Value = 16

    }
}
