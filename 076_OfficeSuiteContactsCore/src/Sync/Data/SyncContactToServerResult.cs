/*
 * Outcome of pushing one contact to the server: the operation state, the resource's address and
 * its ETag.
 */
using OfficeSuite.Organizer.Core.Sync.Enums;

namespace OfficeSuite.Contacts.Core.Sync.Data;

internal class SyncContactToServerResult
{
    public SyncOperationState OperationResult { get; set; }
    public string ResourceAddress { get; set; }
    public string ETag { get; set; }
}
