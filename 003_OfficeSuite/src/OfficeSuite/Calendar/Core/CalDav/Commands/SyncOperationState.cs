/*
 * Outcome of one synchronization operation: success, failure or disconnected.
 */
namespace OfficeSuite.Calendar.Core.CalDav.Commands
{
    public enum SyncOperationState
    {
        Success = 0,
        Failure = 1,
        Disconnected = 2
    }
}
