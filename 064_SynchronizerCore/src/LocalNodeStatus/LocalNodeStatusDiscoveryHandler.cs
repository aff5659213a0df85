/*
 * Turns discovery events into local node status changes through the status manager. Listen
 * subscribes to the local, local-error and cloud notifications. StopListening and Dispose
 * unsubscribe. Local deletions and renames only touch paths in a particular status state. Other
 * local changes mark a file Other unless its write time still matches the time stored by the
 * synchronizer. Cloud notifications are mapped to a local path through the synced node repository.
 * A local notification error wipes every stored status. After disposal, Listen and the modify and
 * cloud paths throw ObjectDisposedException.
 */
using System;
using Synchronizer.Core.Notifications;
using Synchronizer.Core.Synchronization;
using Synchronizer.FileSystem;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Enumerations;

namespace Synchronizer.Core.LocalNodeStatus
{
    public class LocalNodeStatusDiscoveryHandler : ILocalNodeStatusDiscoveryHandler, IDisposable
    {
        private readonly ILocalNodeStatusManager localNodeStatusManager;
        private readonly ISyncedNodeRepository syncedNodeRepository;
        private readonly IDiscovery discovery;
        private readonly IFileSystemFacade fileSystemFacade;
        private readonly ISyncUser syncUser;
        /// <summary>
        /// Set once by Dispose and never cleared, so a disposed handler cannot be started again.
        /// </summary>
        private bool disposed;

        public LocalNodeStatusDiscoveryHandler(
            ILocalNodeStatusManager localNodeStatusManager,
            IDiscovery discovery,
            IFileSystemFacade fileSystemFacade,
            ISyncUser syncUser,
            ISyncedNodeRepository syncedNodeRepository)
        {
            this.localNodeStatusManager = localNodeStatusManager;
            this.discovery = discovery;
            this.fileSystemFacade = fileSystemFacade;
            this.syncUser = syncUser;
            this.syncedNodeRepository = syncedNodeRepository;
        }

        public void Listen()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(LocalNodeStatusDiscoveryHandler));
            }

            // Unsubscribing first keeps a second Listen call from attaching each handler twice;
            // removing a handler that is not attached does nothing.
            this.StopListening();
            this.discovery.CloudNotificationReceived += this.DiscoveryCloudNotificationReceived;
            this.discovery.LocalNotificationReceived += this.DiscoveryLocalNotificationReceived;
            this.discovery.LocalNotificationError += this.DiscoveryLocalNotificationError;
        }

        public void StopListening()
        {
            this.discovery.CloudNotificationReceived -= this.DiscoveryCloudNotificationReceived;
            this.discovery.LocalNotificationReceived -= this.DiscoveryLocalNotificationReceived;
            this.discovery.LocalNotificationError -= this.DiscoveryLocalNotificationError;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The early return makes repeated Dispose calls harmless; only the disposing path detaches
        /// from discovery.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                this.StopListening();
            }

            disposed = true;
        }

        private void DiscoveryLocalNotificationError(object sender, EventArgs e)
        {
            // Clears all statuses through DeleteAll, which neither adjusts ancestor counts nor
            // refreshes shell items.
            this.localNodeStatusManager.DeleteAll();
        }

        private void DiscoveryLocalNotificationReceived(object sender, LocalInfoEventArgs args)
        {
            // The relative path is computed once and used as the status key in every branch below.
            var relativePath = syncUser.GetRelativePath(args.FullPath);
            switch (args.ChangeType)
            {
                case LocalChangeType.Deleted:
                    // A deleted path is marked Other only if it already has a status other than
                    // None; SetStatus here does no shell refresh.
                    if (this.localNodeStatusManager.GetStatus(relativePath) != Status.None)
                    {
                        this.localNodeStatusManager.SetStatus(relativePath, Status.Other);
                    }

                    return;
                case LocalChangeType.Renamed:
                    // The rename is handled only when the new path has status None. The manager
                    // then moves the records under the old path to the new one and marks the new
                    // path Other. A new path that already has a status is left untouched.
                    if (this.localNodeStatusManager.GetStatus(relativePath) == Status.None)
                    {
                        var oldRelativePath = syncUser.GetRelativePath(args.OldFullPath);
                        this.localNodeStatusManager.SetStatusForRenameAndNotifyShell(Status.Other,
                            oldRelativePath, relativePath);
                    }

                    return;
                default:
                    {
                        // Any other change type reads the current status first, so the modify
                        // check can tell whether the file was synced.
                        var oldStatus = this.localNodeStatusManager.GetStatus(relativePath);
                        this.DiscoveryFileModified(args, oldStatus, relativePath);
                        break;
                    }
            }
        }

        private void DiscoveryFileModified(LocalInfoEventArgs args, Status oldStatus, string relativePath)
        {
            this.ThrowIfDisposed();

            // Directories are skipped; only file changes affect status here.
            if (this.fileSystemFacade.DirectoryExists(args.FullPath))
            {
                return;
            }

            // For a synced file, equal stored and current write times mean the content is
            // unchanged since sync, so the status stays IsSynced. Any difference falls through to
            // Other.
            if (oldStatus == Status.IsSynced)
            {
                // Check if the last modified date is the same as the one synchronized before
                var oldModifiedTime =
                    this.localNodeStatusManager.GetDateModifiedBySynchronizer(relativePath);

                // Without a stored time there is nothing to compare against, so the file is marked
                // Other.
                if (oldModifiedTime != null)
                {
                    var newModifiedTime = this.fileSystemFacade.GetFileInfo(args.FullPath).LastWriteTimeUtc;

                    if (newModifiedTime == oldModifiedTime)
                    {
                        return;
                    }
                }
            }

            // Marks the file Other and refreshes its shell item; the manager also adds one to the
            // syncing-children count of every ancestor that has a record.
            this.localNodeStatusManager.SetStatusAndNotifyShell(relativePath, Status.Other);
        }

        private void DiscoveryCloudNotificationReceived(object sender, CloudInfoEventArgs e)
        {
            this.ThrowIfDisposed();

            // Every cloud notification marks the matching local path Other, whatever the kind of
            // cloud change.
            this.SetStatusByCloudNodeKeyAndNotifyShell(e.FileKey, Status.Other);
        }

        private void SetStatusByCloudNodeKeyAndNotifyShell(string nodeKey, Status newStatus)
        {
            this.ThrowIfDisposed();

            try
            {
                // The catch below treats InvalidOperationException from this lookup as a cloud
                // node without a local path, so nothing is updated for it.
                var localRelativePath = this.syncedNodeRepository.GetRelativeLocalPath(nodeKey);
                this.localNodeStatusManager.SetStatusAndNotifyShell(localRelativePath, newStatus);
            }
            catch (InvalidOperationException)
            {
                // there is no local path for new cloud nodes
            }
        }

        /// <summary>
        /// Called at the start of the handlers, so events that arrive after disposal fail loudly
        /// instead of changing statuses.
        /// </summary>
        private void ThrowIfDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(
                    "Trying to use LocalNodeStatusDiscoveryHandler after it was disposed");
            }
        }
    }
}
