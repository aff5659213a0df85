/*
 * Outcome of a sync operation: success, failure, or not updated.
 */
namespace OfficeSuite.Organizer.Core.Sync.Enums
{
    public enum SyncOperationState
    {
        Success,
        Failure,
        NotUpdated
    }
}
