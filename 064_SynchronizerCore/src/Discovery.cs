/*
 * Collects change notifications from four sources and re-raises them as its own events: the local
 * folder watcher, two cloud notification listeners and a pending inspector. Start subscribes to
 * every source and starts those it calls Start on, and Stop cancels the token, then unsubscribes
 * in the same order. Watcher and listener callbacks are not raised directly. Each one is queued
 * through InvokeOnSyncScheduler onto the injected taskScheduler and checks started again when it
 * runs, so nothing is raised after Stop even for work already queued. Pending inspector events are
 * forwarded at once on the thread that raised them, and cloud notifications pass only when their
 * account matches syncUser's account.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Synchronizer.Drive;
using Synchronizer.Drive.Notification;
using Synchronizer.Drive.Notification.EventArguments;
using Synchronizer.Common.EventArguments;
using Synchronizer.Core.Synchronization;
using Synchronizer.Core.Notifications;
using Synchronizer.Core.Pending;
using Synchronizer.Core.Threading;
using Synchronizer.FileSystem;
using Synchronizer.FileSystem.Exceptions;
using QuareFen.Core.Contracts.Interfaces;

namespace Synchronizer.Core
{
    /// <summary>
    /// Can be started and stopped repeatedly, but once disposed both Start and Stop throw
    /// ObjectDisposedException.
    /// </summary>
    public class Discovery : IDiscovery
    {
        private readonly IMSCNotificationListener brivoViaNotificationListener;
        private readonly IFileSystemWatcher fileSystemWatcher;
        private readonly IFileSystemFacade fileSystemFacade;
        private readonly SingleThreadTaskScheduler taskScheduler;
        private readonly ISyncUser syncUser;
        private readonly INotificationServiceListener notificationServiceListener;
        private readonly ILogger logger;
        private readonly IPendingInspector pendingInspector;
        /// <summary>
        /// Created anew by each Start and cancelled by Stop; its token goes to every queued action,
        /// so actions still waiting in the scheduler when Stop runs are cancelled before they
        /// start.
        /// </summary>
        private CancellationTokenSource cts;
        private bool disposed;
        /// <summary>
        /// Set before subscribing in Start and cleared before unsubscribing in Stop; queued actions
        /// read it when they run, so one that runs after Stop raises nothing.
        /// </summary>
        private bool started;

        public Discovery(
            IMSCNotificationListener brivoViaNotificationListener,
            IFileSystemWatcher fileSystemWatcher,
            IFileSystemFacade fileSystemFacade,
            INotificationServiceListener notificationServiceListener,
            SingleThreadTaskScheduler taskScheduler,
            ISyncUser syncUser,
            IPendingInspector pendingInspector,
            ILogger logger)
        {
            this.brivoViaNotificationListener = brivoViaNotificationListener;
            this.fileSystemWatcher = fileSystemWatcher;
            this.fileSystemFacade = fileSystemFacade;
            this.taskScheduler = taskScheduler;
            this.syncUser = syncUser;
            this.notificationServiceListener = notificationServiceListener;
            this.pendingInspector = pendingInspector;
            this.logger = logger;
        }

        public event EventHandler<LocalInfoEventArgs> LocalNotificationReceived;

        public event EventHandler LocalNotificationError;

        public event EventHandler<CloudInfoEventArgs> CloudNotificationReceived;

        public event EventHandler<ConnectedChangedEventArgs> ConnectedChanged;

        public event EventHandler<PendingEventArgs> PendingChanged;

        public event EventHandler<PendingErrorEventArgs> PendingError;

        /// <summary>
        /// Read straight from the listener on each access, whether or not this instance is started.
        /// </summary>
        public bool IsConnected => this.brivoViaNotificationListener.IsConnected;

        /// <summary>
        /// A second call while started returns without subscribing again, which would otherwise
        /// make every event fire twice.
        /// </summary>
        public void Start()
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException($"Trying to start {nameof(Discovery)} after it was disposed");
            }

            if (this.started)
            {
                return;
            }

            this.started = true;
            // A fresh source is needed per start because Stop leaves the previous one cancelled,
            // and a cancelled token would drop every queued action.
            this.cts = new CancellationTokenSource();

            this.brivoViaNotificationListener.NotificationReceived += this.BrivoViaNotificationListenerNotificationReceived;
            this.brivoViaNotificationListener.ConnectedChanged += this.BrivoViaNotificationListenerOnConnectedChanged;
            this.brivoViaNotificationListener.Start();

            this.fileSystemWatcher.Changed += this.FileSystemWatcher_Changed;
            this.fileSystemWatcher.Created += this.FileSystemWatcher_Created;
            this.fileSystemWatcher.Deleted += this.FileSystemWatcher_Deleted;
            this.fileSystemWatcher.Renamed += this.FileSystemWatcher_Renamed;
            this.fileSystemWatcher.Error += this.FileSystemWatcher_Error;
            // The watcher is rooted at syncUser.RootPath as read at this moment, so a later change
            // to that path takes effect only after Stop and Start.
            this.fileSystemWatcher.Start(this.syncUser.RootPath);

            // This listener is only subscribed and unsubscribed; this class never starts or stops
            // it.
            this.notificationServiceListener.NotificationReceived += this.NotificationServiceListenerNotificationReceived;

            this.pendingInspector.PendingChanged += this.PendingInspectorPendingChanged;
            this.pendingInspector.Error += this.PendingInspectorError;
            this.pendingInspector.Start();
        }

        /// <summary>
        /// Returns at once when not started, so repeated calls do nothing.
        /// </summary>
        public void Stop()
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException("Trying to stop Discovery after it was disposed");
            }

            if (!this.started)
            {
                return;
            }

            this.started = false;
            // Cancel comes first so that actions still waiting in the scheduler are dropped before
            // the sources are detached.
            this.cts.Cancel();

            this.brivoViaNotificationListener.NotificationReceived -= this.BrivoViaNotificationListenerNotificationReceived;
            this.brivoViaNotificationListener.ConnectedChanged -= this.BrivoViaNotificationListenerOnConnectedChanged;
            this.brivoViaNotificationListener.Stop();

            this.fileSystemWatcher.Changed -= this.FileSystemWatcher_Changed;
            this.fileSystemWatcher.Created -= this.FileSystemWatcher_Created;
            this.fileSystemWatcher.Deleted -= this.FileSystemWatcher_Deleted;
            this.fileSystemWatcher.Renamed -= this.FileSystemWatcher_Renamed;
            this.fileSystemWatcher.Error -= this.FileSystemWatcher_Error;
            this.fileSystemWatcher.Stop();

            this.notificationServiceListener.NotificationReceived -= this.NotificationServiceListenerNotificationReceived;

            this.pendingInspector.PendingChanged -= this.PendingInspectorPendingChanged;
            this.pendingInspector.Error -= this.PendingInspectorError;
            this.pendingInspector.Stop();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops first if running so that every source subscription is removed, then disposes the
        /// watcher and the token source; the listeners and the inspector are not disposed here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                if (this.started)
                {
                    this.Stop();
                }
                    
                this.fileSystemWatcher?.Dispose();
                this.cts?.Dispose();
            }

            // Set even when disposing is false, so only the first call does any work.
            this.disposed = true;
        }

        /// <summary>
        /// Called from actions running on taskScheduler for both cloud sources; handlers run
        /// synchronously inside the queued action.
        /// </summary>
        protected virtual void OnCloudNotficationReceived(CloudInfoEventArgs e)
        {
            this.CloudNotificationReceived?.Invoke(this, e);
        }

        protected virtual void OnLocalNotficationReceived(LocalInfoEventArgs e)
        {
            this.LocalNotificationReceived?.Invoke(this, e);
        }

        protected virtual void OnConnectedChanged(ConnectedChangedEventArgs e)
        {
            this.ConnectedChanged?.Invoke(this, e);
        }

        protected virtual void OnPendingChanged(PendingEventArgs e)
        {
            this.PendingChanged?.Invoke(this, e);
        }

        protected virtual void OnPendingError(PendingErrorEventArgs e)
        {
            this.PendingError?.Invoke(this, e);
        }

        /// <summary>
        /// Both pending handlers skip the scheduler and the started check; they run on whatever
        /// thread the inspector raises them on.
        /// </summary>
        private void PendingInspectorError(object sender, PendingErrorEventArgs e)
        {
            this.OnPendingError(e);
        }

        private void PendingInspectorPendingChanged(object sender, PendingEventArgs e)
        {
            this.OnPendingChanged(e);
        }

        /// <summary>
        /// Queued like the other listener events, with the args passed through unchanged.
        /// </summary>
        private void BrivoViaNotificationListenerOnConnectedChanged(object sender, ConnectedChangedEventArgs e)
        {
            this.InvokeOnSyncScheduler(
                () =>
                {
                    if (this.started)
                    {
                        this.OnConnectedChanged(e);
                    }
                });
        }

        private void BrivoViaNotificationListenerNotificationReceived(object sender, PushInfoEventArg e)
        {
            this.InvokeOnSyncScheduler(
                () =>
                {
                    if (this.started)
                    {
                        // Pushes for any other account are dropped silently; string == is an
                        // exact, case-sensitive ordinal match.
                        if (this.SameAccount(this.syncUser.User.Account, e.Entry.Account))
                        {
                            // Every push action names a file or folder, so each one produces a cloud
                            // notification here.
                            {
                                // Renames carry the old name, relocations carry the source and
                                // destination parents, and all other actions carry only whether
                                // they delete the node (the others have it read again).
                                var isCurrentPathChanged = e.Action == NotificationAction.FileRenamed || e.Action == NotificationAction.DirectoryRenamed;
                                CloudInfoEventArgs notificationArguments;
                                // The new name goes through NameCleaner.Clean in every branch, and
                                // renames clean the old name the same way.
                                var name = NameCleaner.Clean(e.Entry.Name);
                                if (isCurrentPathChanged)
                                {
                                    var oldName = NameCleaner.Clean(e.OldName);
                                    notificationArguments = new CloudInfoEventArgs(e.Entry.Account, e.Entry.Key, name, e.WriteOperationsCount, oldName);
                                }
                                else if (e.Action == NotificationAction.FileMoved || e.Action == NotificationAction.DirectoryMoved)
                                {
                                    // Source and destination parents are passed as received,
                                    // without cleaning.
                                    notificationArguments = new CloudInfoEventArgs(e.Entry.Account, e.Entry.Key, name, e.WriteOperationsCount, e.SourceParent, e.DestinationParent);
                                }
                                else
                                {
                                    // Creates, changes and every other action land here, with
                                    // isDeleted true only for a file or directory delete.
                                    var isDeleted = e.Action is NotificationAction.FileDeleted or NotificationAction.DirectoryDeleted;
                                    notificationArguments = new CloudInfoEventArgs(e.Entry.Account, e.Entry.Key, name, e.WriteOperationsCount, isDeleted);
                                }

                                this.OnCloudNotficationReceived(notificationArguments);
                            }
                        }
                    }
                });
        }

        /// <summary>
        /// Returns the node's index number from the facade, or null when the path is neither a file
        /// nor a directory or when the lookup throws. Both cases are only logged, never thrown, so
        /// the raised args just carry a null node.
        /// </summary>
        private ulong? GetIndexNode(string path)
        {
            var dirExists = this.fileSystemFacade.DirectoryExists(path);
            var fileExists = this.fileSystemFacade.FileExists(path);

            if (!dirExists && !fileExists)
            {
                // shouldn't ignore, this could be moment after rename or before delete accurred
                this.logger.LogInfo($"File/dir {path} for which notification was received is missing. Could be deleted/renamed after that");

                return null;
            }

            try
            {
                // dirExists tells the facade which kind of entry to open; a path that exists only
                // as a file passes false.
                return this.fileSystemFacade.GetFileInformationByPath(path, dirExists).IndexNode;
            }
            catch (Exception ex)
            {
                this.logger.LogWarn($"Error getting {nameof(FileInformation)} for {path}", ex);
                return null;
            }
        }

        private void FileSystemWatcher_Renamed(object sender, System.IO.RenamedEventArgs e)
        {
            this.InvokeOnSyncScheduler(
                () =>
                {
                    if (this.started)
                    {
                        // The index node is read at the new path when the action runs, and
                        // OldFullPath is passed along unchanged.
                        var indexNode = this.GetIndexNode(e.FullPath);
                        var localInfoEventArgs = new LocalInfoEventArgs(e.FullPath, indexNode, e.OldFullPath);
                        this.OnLocalNotficationReceived(localInfoEventArgs);
                    }
                });
        }

        /// <summary>
        /// No index lookup is done for deletes because the path is already gone, so the args carry
        /// only the full path.
        /// </summary>
        private void FileSystemWatcher_Deleted(object sender, System.IO.FileSystemEventArgs e)
        {
            this.InvokeOnSyncScheduler(
                () =>
                {
                    if (this.started)
                    {
                        var localInfoEventArgs = new LocalInfoEventArgs(e.FullPath);
                        this.OnLocalNotficationReceived(localInfoEventArgs);
                    }
                });
        }

        /// <summary>
        /// The index node is read when the queued action runs, which can be later than the event,
        /// so a path removed in between yields a null node.
        /// </summary>
        private void FileSystemWatcher_Created(object sender, System.IO.FileSystemEventArgs e)
        {
            this.InvokeOnSyncScheduler(
                () =>
                {
                    if (this.started)
                    {
                        var indexNode = this.GetIndexNode(e.FullPath);

                        var localInfoEventArgs = new LocalInfoEventArgs(e.FullPath, indexNode);
                        this.OnLocalNotficationReceived(localInfoEventArgs);
                    }
                });
        }

        /// <summary>
        /// Same handling as Created: each change event produces one local notification, with the
        /// index node read when the action runs.
        /// </summary>
        private void FileSystemWatcher_Changed(object sender, System.IO.FileSystemEventArgs e)
        {
            this.InvokeOnSyncScheduler(
                () =>
                {
                    if (this.started)
                    {
                        var indexNode = this.GetIndexNode(e.FullPath);

                        var localInfoEventArgs = new LocalInfoEventArgs(e.FullPath, indexNode);
                        this.OnLocalNotficationReceived(localInfoEventArgs);
                    }
                });
        }

        private void FileSystemWatcher_Error(object sender, System.IO.ErrorEventArgs e)
        {
            // The error is logged at once on the watcher's thread, while the
            // LocalNotificationError event itself is queued like the other local events.
            this.logger.LogError("FSW error", e.GetException());

            // this could mean we lost some FileSystemWatcher events -> FullSync will be made
            this.logger.LogWarn("Full sync scheduled as there was FileSystemWatcher error.");
            this.InvokeOnSyncScheduler(
                          () =>
                          {
                              if (this.started)
                              {
                                  this.LocalNotificationError.Invoke(this, EventArgs.Empty);
                              }
                          });
        }

        /// <summary>
        /// These args already arrive as CloudInfoEventArgs and are re-raised unchanged after the
        /// same account check used for pushes.
        /// </summary>
        private void NotificationServiceListenerNotificationReceived(object sender, CloudInfoEventArgs e)
        {
            this.InvokeOnSyncScheduler(
                () =>
                {
                    if (this.started && this.SameAccount(this.syncUser.User.Account, e.Account))
                    {
                        this.OnCloudNotficationReceived(e);
                    }
                });
        }

        /// <summary>
        /// Queues the action on taskScheduler with the current cts token; if that token is
        /// cancelled before the task starts, the action never runs.
        /// </summary>
        private Task InvokeOnSyncScheduler(Action action)
        {
            return Task.Factory.StartNew(
                action,
                this.cts.Token,
                TaskCreationOptions.None,
                this.taskScheduler);
        }

        /// <summary>
        /// Ordinal, case-sensitive equality, under which two null accounts count as equal.
        /// </summary>
        private bool SameAccount(string first, string second)
        {
            return first == second;
        }
    }
}
