/*
 * Reports a batch of index operations, each naming an entity id, the operation kind and the queued
 * item type.
 */
using OfficeSuite.Contacts.Core.Enums;
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Core.EventArguments;

public class ContactIndexedData
{
    public int EntityId { get; set; }
    public IndexOperationType OperationType { get; set; }
    public OperationQueueItemType ItemType { get; set; }
}

public class ContactIndexedEventArgs : EventArgs
{
    public IEnumerable<ContactIndexedData> IndexOperations { get; set; }
}
