/*
 * Tells whether a queued item's EntityId refers to a contact (0) or a group (1).
 */
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Storage.Entities
{
    public enum OperationQueueItemType
    {
        Contact,
        Group
    }
}
