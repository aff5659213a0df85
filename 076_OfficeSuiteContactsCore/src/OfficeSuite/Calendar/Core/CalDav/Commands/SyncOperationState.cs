/*
 * The two outcomes of a sync operation: success or failure.
 */
namespace OfficeSuite.Calendar.Core.CalDav.Commands
{
    public enum SyncOperationState
    {
        Success,
        Failure,
    }
}
