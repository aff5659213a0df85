/*
 * Overall sync state: offline, syncing, up to date or paused.
 */
namespace Synchronizer.Core.Synchronization
{
    public enum SyncStatus
    {
        Offline,
        Syncing,
        UpToDate,
        Paused
    }
}
