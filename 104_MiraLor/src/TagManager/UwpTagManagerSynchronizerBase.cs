/*
 * Lets a sync run only in the process that newly creates a named cross-process mutex. It also
 * forces a sync when the package's install date is at or after the last recorded sync.
 */
using QuareFen.Core;
using System.Threading.Tasks;

namespace MiraLor.TagManager
{
    public abstract class UwpTagManagerSynchronizerBase : TagManagerSynchronizerBase
    {
        protected abstract string SyncMutexName { get; }

        public UwpTagManagerSynchronizerBase(double syncIntervalMs, ITagManagerSynchronizationInfo tagManagerSynchronizationInfo)
            : base(syncIntervalMs, tagManagerSynchronizationInfo)
        {
        }
        protected override async Task SyncIfNeeded()
        {
            using (CrossProcessSynchronizationMutex mutex = new CrossProcessSynchronizationMutex(SyncMutexName))
            {
                // The mutex already exists, so another process is syncing and this call returns at
                // once.
                if (!mutex.CreatedNew)
                {
                    return;
                }
                await base.SyncIfNeeded();
            }
        }
        protected override bool ShouldSync()
        {
            // An install at or after the last sync time triggers a sync, even when the base rule
            // would not.
            if (Windows.ApplicationModel.Package.Current.InstalledDate.UtcDateTime >= tagManagerSynchronizationInfo.LastSynchronizationUtc)
            {
                return true;
            }

            return base.ShouldSync();
        }
    }
}
