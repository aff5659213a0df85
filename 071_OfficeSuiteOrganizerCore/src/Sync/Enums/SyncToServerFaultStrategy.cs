/*
 * Four ways to respond when syncing to the server faults.
 */
namespace OfficeSuite.Organizer.Core.Sync.Enums
{
    public enum SyncToServerFaultStrategy
    {
        RemoveData,
        RecoverDataFromServer,
        Continue,
        Abort
    }
}
