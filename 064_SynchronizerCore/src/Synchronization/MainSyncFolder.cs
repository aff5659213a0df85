/*
 * Keeps one user's sync root in step with the cloud. It listens to the discovery component's
 * local, cloud, pending and connection events, records the changes and flags they imply, and on
 * each scheduler alarm decides whether to run the sync engine and whether that run is full or
 * partial. The change lists and the cancellation source are guarded by one lock object, while
 * boolean flags are set by the handlers and read and cleared by the alarm callback. Start must
 * precede any sync; Stop detaches the handlers and clears the flags, and Dispose also stops if
 * needed. Online status combines the discovery connection with a cloud flag that failed requests
 * clear and the pinger sets again.
 */
namespace Synchronizer.Core.Synchronization
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using Common.EventArguments;
    using Common.ReservedNames;
    using Core.Data;
    using Core.EventArguments;
    using Core.ReservedNames;
    using Exceptions;
    using Drive;
    using Drive.Exceptions;
    using QuareFen.Core.Contracts.Interfaces;
    using OfficeSuite.BrivoVia.Contracts;
    using OfficeSuite.BrivoVia.Data;
    using OfficeSuite.BrivoVia.Exceptions;
    using Notifications;
    using Pending;
    using Synchronizer.Storage.Contracts;
    using Synchronizer.Storage.Data;
    using Synchronizer.Storage.Enumerations;
    using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;

    public class MainSyncFolder : IDisposable
    {
        /// <summary>
        /// Upper bound on the attempt number passed to ScheduleNextSynchronization; any higher
        /// attempt raises RetryLimitExceeded instead of syncing.
        /// </summary>
        private const int DefaultMaxRetryCount = 10;

        private readonly ISyncEngine syncEngine;
        private readonly ILogger logger;
        private readonly IClock syncScheduler;
        private readonly ISyncUser syncUser;
        private readonly IPendingNodeRepository pendingRepository;
        private readonly IAutoResetPinger cloudPinger;
        private readonly IWriteOperationsCountRepository operationsCountRepository;
        private readonly IFilesSync filesSyncFeed;
        /// <summary>
        /// Handle returned by PreventDirectoryDelete for the root path; it is held for the object's
        /// whole life and released only in Dispose.
        /// </summary>
        private readonly SafeHandle directoryBlockerHandle;
        /// <summary>
        /// Write-operation counts of the cloud notifications taken since the last clear;
        /// IncorrectNotificationIndex uses them to decide whether a partial sync can cover the gap
        /// between the stored and server counts.
        /// </summary>
        private readonly NotificationIndexes notificationWriteIndexes;
        private readonly IReservedFileSystemNames reservedNames;
        /// <summary>
        /// Local and cloud changes gathered by the handlers between syncs; added, copied and
        /// cleared only while holding locker.
        /// </summary>
        private readonly List<LocalChangeDiscovery> localDiscoveryChanges;
        private readonly List<CloudChangeDiscovery> cloudDiscoveryChanges;
        private readonly IDiscovery discovery;
        private readonly int maxRetryCount;
        /// <summary>
        /// Guards both change lists, the clearing of notificationWriteIndexes, and the cancelling,
        /// replacing and disposing of cts.
        /// </summary>
        private readonly object locker;

        /// <summary>
        /// Each of these flags is a reason to sync. The first two, together with
        /// transitionToConnectedStatus, discoveryError and syncRequiredFromLastSyncResult, force a
        /// full sync; syncRequiredFromStart and hasResolvedPendingNodes only trigger a run.
        /// CleanSyncFlags resets all seven.
        /// </summary>
        private bool reservedFileRenamed;
        private bool notReliableFileDetected;
        private bool syncRequiredFromStart;
        private bool syncRequiredFromLastSyncResult;
        private bool transitionToConnectedStatus;
        private bool discoveryError;
        private bool hasResolvedPendingNodes;
        /// <summary>
        /// Replaced with a fresh source each time the folder goes offline, so the next run gets an
        /// uncancelled token.
        /// </summary>
        private CancellationTokenSource cts;
        private bool started;
        private bool isCloudConnected;
        private bool hasUnauthorizedPermissions;
        /// <summary>
        /// Null means not yet known. Because Start resets it to null, the first RefreshOnlineStatus
        /// always raises ConnectedChanged, since null differs from both true and false, and
        /// schedules a full sync if online.
        /// </summary>
        private bool? isOnline;
        /// <summary>
        /// Checked only when an alarm fires; a run already in progress is not affected.
        /// </summary>
        private bool suspended;
        private bool disposed;

        /// <summary>
        /// Set for the length of a run, so an alarm arriving during a run finds the guard false and
        /// does nothing.
        /// </summary>
        private bool syncRunning;

        public MainSyncFolder(ISyncEngine syncEngine,
            IDiscovery discovery,
            IClock syncScheduler,
            ISyncUser syncUser,
            IFilesSync filesSyncFeed,
            IPendingNodeRepository pendingRepository,
            IAutoResetPinger cloudPinger,
            IWriteOperationsCountRepository operationsCountRepository,
            ILogger logger,
            FileSystem.IFileSystemFacade fileSystem)
            : this(
                  syncEngine,
                  discovery,
                  syncScheduler,
                  syncUser,
                  filesSyncFeed,
                  pendingRepository,
                  cloudPinger,
                  operationsCountRepository,
                  logger,
                  fileSystem,
                  DefaultMaxRetryCount)
        {
        }

        public MainSyncFolder(ISyncEngine syncEngine,
            IDiscovery discovery,
            IClock syncScheduler,
            ISyncUser syncUser,
            IFilesSync filesSyncFeed,
            IPendingNodeRepository pendingRepository,
            IAutoResetPinger cloudPinger,
            IWriteOperationsCountRepository operationsCountRepository,
            ILogger logger,
            FileSystem.IFileSystemFacade fileSystem,
            int maxRetryCount)
        {
            this.syncEngine = syncEngine;
            this.discovery = discovery;
            this.logger = logger;
            this.syncScheduler = syncScheduler;
            // The alarm callback makes the sync decision, and the retry predicate accepts only
            // SyncException.
            this.syncScheduler.OnAlarm = this.ScheduleNextSynchronization;
            this.syncScheduler.ShouldRetry = this.ShouldRetryScheduleNextSynchronization;
            this.syncUser = syncUser;
            this.filesSyncFeed = filesSyncFeed;
            this.pendingRepository = pendingRepository;
            this.cloudPinger = cloudPinger;
            this.operationsCountRepository = operationsCountRepository;
            this.maxRetryCount = maxRetryCount;
            this.reservedNames = new ReservedFileSystemNames();
            this.cloudDiscoveryChanges = new List<CloudChangeDiscovery>();
            this.notificationWriteIndexes = new NotificationIndexes();
            this.localDiscoveryChanges = new List<LocalChangeDiscovery>();
            // Called during construction, so syncUser.RootPath must already be usable here.
            this.directoryBlockerHandle = fileSystem.PreventDirectoryDelete(this.syncUser.RootPath);
            this.locker = new object();
        }

        public event EventHandler<SyncStartedEventArgs> SyncStarted;

        public event EventHandler<SyncFinishedEventArgs> SyncFinished;

        public event EventHandler<ConnectedChangedEventArgs> ConnectedChanged;

        public event EventHandler UnauthorizedPermissionsEncountered;

        public event EventHandler<ServerErrorEventArgs> ServerError;

        public event EventHandler<PathEventArgs> TempDirectoryError;

        public event EventHandler<EventArgs> RetryLimitExceeded;

        public event EventHandler<InvalidServerFileOrDirectoryNameEventArgs> InvalidServerFileOrDirectoryName;

        public void Start()
        {
            // Start throws after disposal; a second call while started returns without
            // re-subscribing any handler.
            if (this.disposed)
            {
                throw new ObjectDisposedException(
                    "Trying to start MainSyncFolder after it was disposed");
            }

            if (this.started)
            {
                return;
            }

            this.started = true;
            // Each start assumes the cloud is reachable and no permission block exists; whether
            // the folder is online then depends only on discovery.IsConnected.
            this.isOnline = null;
            this.isCloudConnected = true;
            this.hasUnauthorizedPermissions = false;
            this.cts = new CancellationTokenSource();
            // The handlers are attached before discovery.Start, so events raised once discovery
            // runs reach them.
            this.discovery.ConnectedChanged += this.Discovery_ConnectedChanged;
            this.discovery.CloudNotificationReceived += this.Discovery_CloudNotificationReceived;
            this.discovery.LocalNotificationReceived += this.Discovery_LocalNotificationReceived;
            this.discovery.LocalNotificationError += this.Discovery_LocalNotificationError;
            this.discovery.PendingChanged += this.Discovery_PendingChanged;
            this.discovery.PendingError += this.Discovery_PendingError;
            this.discovery.Start();
            this.cloudPinger.Connected += this.CloudPingerOnConnected;
            // Evaluated after discovery has started, so IsConnected reflects the running
            // discovery.
            this.RefreshOnlineStatus();
            // Set before the scheduler starts, so the first alarm runs a sync even when nothing
            // has been discovered yet.
            this.syncRequiredFromStart = true;
            this.syncScheduler.Start(
                TimeSpan.FromMilliseconds(1),
                TimeSpan.FromSeconds(1),
                TimeSpan.FromMinutes(10));
        }

        /// <summary>
        /// Stop does not cancel cts; a run already in progress continues, and
        /// ScheduleNextSynchronization throws away its result once it sees started is false.
        /// </summary>
        public void Stop()
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException(
                    "Trying to stop MainSyncFolder after it was disposed");
            }

            if (!this.started)
            {
                return;
            }

            this.cloudPinger.Stop();
            this.cloudPinger.Connected -= this.CloudPingerOnConnected;
            this.discovery.Stop();
            this.discovery.ConnectedChanged -= this.Discovery_ConnectedChanged;
            this.discovery.CloudNotificationReceived -= this.Discovery_CloudNotificationReceived;
            this.discovery.LocalNotificationReceived -= this.Discovery_LocalNotificationReceived;
            this.discovery.LocalNotificationError -= this.Discovery_LocalNotificationError;
            this.discovery.PendingChanged -= this.Discovery_PendingChanged;
            this.discovery.PendingError -= this.Discovery_PendingError;
            this.syncScheduler.Stop();
            this.started = false;
            // Clearing the flags means a later Start begins with only syncRequiredFromStart set.
            this.CleanSyncFlags();
        }

        public void SetSuspended(bool value)
        {
            this.suspended = value;
        }
        
        /// <summary>
        /// The source is not replaced here; it stays cancelled until a disconnect in
        /// RefreshOnlineStatus or the next Start creates a new one.
        /// </summary>
        public void RequestCancel()
        {
            lock (this.locker)
            {
                this.cts?.Cancel();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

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
                    // Stopping first detaches all handlers before discovery is disposed.
                    this.Stop();
                }

                this.discovery.Dispose();
                lock (this.locker)
                {
                    // Taken under locker because RefreshOnlineStatus may be cancelling and
                    // replacing the source at the same moment.
                    this.cts?.Dispose();
                }

                this.directoryBlockerHandle?.Dispose();
                this.syncScheduler.Dispose();
            }

            this.disposed = true;
        }

        protected virtual void OnSyncFinished(SyncFinishedEventArgs e)
        {
            this.SyncFinished?.Invoke(this, e);
        }

        protected virtual void OnSyncStarted(SyncStartedEventArgs e)
        {
            this.SyncStarted?.Invoke(this, e);
        }

        protected virtual void OnConnectedChanged(ConnectedChangedEventArgs e)
        {
            this.ConnectedChanged?.Invoke(this, e);
        }

        protected virtual void OnUnauthorizedPermissionsEncountered(EventArgs e)
        {
            this.UnauthorizedPermissionsEncountered?.Invoke(this, e);
        }

        protected virtual void OnServerError(ServerErrorEventArgs e)
        {
            this.ServerError?.Invoke(this, e);
        }

        protected virtual void OnTempDirectoryError(PathEventArgs e)
        {
            this.TempDirectoryError?.Invoke(this, e);
        }

        protected virtual void OnRetryLimitExceeded(EventArgs e)
        {
            this.RetryLimitExceeded?.Invoke(this, e);
        }

        protected virtual void OnInvalidServerFileOrDirectoryName(InvalidServerFileOrDirectoryNameEventArgs e)
        {
            this.InvalidServerFileOrDirectoryName?.Invoke(this, e);
        }

        private void CloudPingerOnConnected(object sender, EventArgs e)
        {
            // The pinger is stopped on every call; status is updated only while started, since the
            // event can arrive after Stop.
            this.cloudPinger.Stop();
            if (this.started)
            {
                this.isCloudConnected = true;
                this.RefreshOnlineStatus();
            }
        }

        /// <summary>
        /// Marking the cloud unreachable sets isOnline to false, which cancels running commands.
        /// The pinger is started if needed so that CloudPingerOnConnected can later restore the
        /// status.
        /// </summary>
        private void ServerDisconnected()
        {
            this.isCloudConnected = false;
            this.RefreshOnlineStatus();
            if (!this.cloudPinger.IsStarted)
            {
                this.cloudPinger.Start();
            }
        }

        private void RefreshOnlineStatus()
        {
            // Online requires both the cloud flag and the discovery connection. For example, going
            // from offline to cloud true and discovery true sets transitionToConnectedStatus and
            // raises ConnectedChanged(true).
            var isCurrentlyOnline = this.isCloudConnected && this.discovery.IsConnected;
            if (isCurrentlyOnline && this.isOnline != true)
            {
                this.logger.LogInfo("Connection status changed to connected - FullSync is scheduled");
                this.transitionToConnectedStatus = true;
            }

             if (this.isOnline != isCurrentlyOnline)
             {
                 if (!isCurrentlyOnline)
                 {
                     this.logger.LogInfo("Cancelling running commands due to disconnect");
                     // The old source is cancelled and replaced in one lock, so commands holding
                     // the old token stop and the next run uses a new token.
                     lock (this.locker)
                     {
                         this.cts?.Cancel();
                         this.cts = new CancellationTokenSource();
                     }
                 }

                 this.OnConnectedChanged(new ConnectedChangedEventArgs(isCurrentlyOnline));
             }

             this.isOnline = isCurrentlyOnline;
        }

        /// <summary>
        /// Called on each scheduler alarm with the retry attempt number. Throwing a SyncException
        /// asks the scheduler to retry; any other exception is not retried. When the attempt number
        /// passes maxRetryCount (10 by default), the limit event is raised and the thrown
        /// exception, which is not a SyncException, ends the retries.
        /// </summary>
        private async Task ScheduleNextSynchronization(int retryAttemp)
        {
            // Suspension returns before the retry-limit check, so suspended alarms never raise
            // RetryLimitExceeded.
            if (this.suspended)
            {
                return;
            }

            if (retryAttemp > this.maxRetryCount)
            {
                this.OnRetryLimitExceeded(EventArgs.Empty);
                throw new InvalidOperationException("Retry limit exceeded!");
            }

            // A run needs the folder started, online, free of a permission block and not already
            // running, plus at least one reason: a flag or a discovered change.
            if (this.started
                && this.isOnline == true
                && !this.hasUnauthorizedPermissions
                && !this.syncRunning
                && (this.reservedFileRenamed
                    || this.syncRequiredFromStart
                    || this.discoveryError
                    || this.syncRequiredFromLastSyncResult
                    || this.transitionToConnectedStatus
                    || this.hasResolvedPendingNodes
                    || this.notReliableFileDetected
                    || this.HasDiscoveredChanges()))
            {
                // Set before the first await, so an alarm firing while this run is waiting is
                // rejected.
                this.syncRunning = true;
                var fullSyncRequired = false;

                // Only these five flags force a full run. A run caused only by start, resolved
                // pending nodes or discovered changes stays partial unless the count checks below
                // say otherwise.
                fullSyncRequired |= this.reservedFileRenamed;
                fullSyncRequired |= this.notReliableFileDetected;
                fullSyncRequired |= this.transitionToConnectedStatus;
                fullSyncRequired |= this.discoveryError;
                fullSyncRequired |= this.syncRequiredFromLastSyncResult;
                
                // Cleared before the run starts, so events arriving during the run set the flags
                // again for the next alarm.
                this.CleanSyncFlags();

                this.OnSyncStarted(new SyncStartedEventArgs());
                try
                {
                    var serverWriteOperationsCount =
                        await this.filesSyncFeed.WriteOpsCount(
                            this.syncUser.User.Account,
                            this.syncUser.User.Token,
                            this.cts.Token);

                    var lastProcessedWriteOperationCount = this.operationsCountRepository.GetWriteOperationsCount();

                    // No stored count means there is nothing to compare against, so the run is
                    // full.
                    fullSyncRequired |= lastProcessedWriteOperationCount == null;
                    if (!fullSyncRequired && lastProcessedWriteOperationCount != null)
                    {
                        // A partial run needs the notifications to cover exactly stored+1 through
                        // the server count. For example, stored 5 and server 8 with notifications
                        // {6,7,8} stays partial, but {6,8} forces a full run.
                        var indexCheckForcesFullSync = this.IncorrectNotificationIndex(
                            lastProcessedWriteOperationCount.Value,
                            serverWriteOperationsCount);

                        fullSyncRequired |= indexCheckForcesFullSync;
                    }

                    EngineContext context;
                    if (fullSyncRequired)
                    {
                        this.logger.LogInfo("Full sync (cloud discovery only if changes detected) started.");
                        // The second argument is true when the server count differs from the
                        // stored one; with no stored count it is always true.
                        context = new EngineContext(
                            serverWriteOperationsCount,
                            serverWriteOperationsCount != lastProcessedWriteOperationCount);
                        // A full run supersedes the individually discovered changes, so they are
                        // dropped together with their indexes.
                        this.ClearDiscoveredData();
                    }
                    else
                    {
                        this.logger.LogInfo("Partial sync started as local or server changes were detected.");

                        List<LocalChangeDiscovery> localChanges;
                        List<CloudChangeDiscovery> cloudChanges;
                        // Copying and clearing in one lock means a change added during the copy
                        // cannot be cleared without being included.
                        lock (this.locker)
                        {
                            localChanges = this.localDiscoveryChanges.ToList();
                            cloudChanges = this.cloudDiscoveryChanges.ToList();
                            this.ClearDiscoveredData();
                        }

                        context = new EngineContext(serverWriteOperationsCount, localChanges, cloudChanges);
                    }

                    await this.syncEngine.Start(context, this.cts.Token);

                    // If Stop ran during the engine pass, the result is discarded: no count is
                    // stored, the flags are cleared, and the finally block raises no SyncFinished.
                    if (!this.started)
                    {
                        this.CleanSyncFlags();
                        return;
                    }

                    if (context.Error)
                    {
                        // The error forces a full sync next time. The SyncException is the type
                        // the retry predicate accepts.
                        this.syncRequiredFromLastSyncResult = true;
                        throw new SyncException("Sync error");
                    }

                    // A negative count is not stored; instead the flag makes the next run full.
                    if (context.NewOperationsCount >= 0)
                    {
                        this.operationsCountRepository.SetWriteOperationsCount(context.NewOperationsCount);
                    }
                    else
                    {
                        this.syncRequiredFromLastSyncResult = true;
                    }
                }
                catch(ServerCodeErrorException ex)
                {
                    // Server error codes are reported and not rethrown, so they end this attempt
                    // without a retry.
                    this.logger.LogError($"ServerError while syncing: {ex}");
                    if (this.started)
                    {
                        this.OnServerError(new ServerErrorEventArgs(ex.Code));
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (WebException e)
                {
                    // Connection and transfer failures mark the cloud disconnected. That cancels
                    // work, starts the pinger, and keeps further runs waiting until online again.
                    this.logger.LogError("Sync failed because of server connection error", e);
                    if (this.started)
                    {
                        this.ServerDisconnected();
                    }
                }
                catch (Drive.Exceptions.HttpTransferException e)
                {
                    this.logger.LogError("Sync failed because of Http transfer error", e);
                    if (this.started)
                    {
                        this.ServerDisconnected();
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    // The permission block stops all later runs until the next Start resets
                    // hasUnauthorizedPermissions; Stop does not reset it.
                    if (this.started)
                    {
                        this.OnUnauthorizedPermissionsEncountered(EventArgs.Empty);
                        this.hasUnauthorizedPermissions = true;
                    }
                }
                catch (global::NativeWrappers.FileOperation.Exceptions.ShellOperationException e)
                when (global::NativeWrappers.FileOperation.Exceptions.ShellOperationExceptionExtensions.IsNoAccess(e))
                {
                    if (this.started)
                    {
                        this.OnUnauthorizedPermissionsEncountered(EventArgs.Empty);
                        this.hasUnauthorizedPermissions = true;
                    }
                }
                catch (FileSystem.Exceptions.TempDirectoryIOException e)
                {
                    // The failing temp path is passed on; the exception is not rethrown.
                    if (this.started)
                    {
                        this.OnTempDirectoryError(new PathEventArgs(e.Path));
                    }
                }
                catch (Exceptions.InvalidServerFileOrDirectoryNameException e)
                {
                    if (this.started)
                    {
                        this.OnInvalidServerFileOrDirectoryName(
                            new InvalidServerFileOrDirectoryNameEventArgs(e.Names));
                    }
                }
                catch (Exception e)
                {
                    // Any exception not handled above is logged and rethrown to the scheduler.
                    this.logger.LogError("Sync Failed!", e);
                    throw;
                }
                finally
                {
                    this.logger.LogInfo("Sync end");
                    // Success means this run left no forced resync and hit no permission block.
                    // For example, an engine error sets syncRequiredFromLastSyncResult, so the
                    // event reports false along with the remaining pending count.
                    if (this.isOnline == true && this.started)
                    {
                        var remainingPendingNodes =
                            this.pendingRepository.GetNumberOfPendingNodes();

                        var eventArgs = new SyncFinishedEventArgs(
                            !this.syncRequiredFromLastSyncResult && !this.hasUnauthorizedPermissions,
                            remainingPendingNodes);

                        this.OnSyncFinished(eventArgs);
                    }

                    // Cleared last, even on failure, so the next alarm can start a run.
                    this.syncRunning = false;
                }
            }
        }

        /// <summary>
        /// Leaves hasUnauthorizedPermissions and the discovered lists untouched; those are reset by
        /// Start and ClearDiscoveredData.
        /// </summary>
        private void CleanSyncFlags()
        {
            this.reservedFileRenamed = false;
            this.notReliableFileDetected = false;
            this.syncRequiredFromStart = false;
            this.transitionToConnectedStatus = false;
            this.discoveryError = false;
            this.syncRequiredFromLastSyncResult = false;
            this.hasResolvedPendingNodes = false;
        }

        /// <summary>
        /// Only SyncException, thrown when the engine context reports an error, is retried.
        /// </summary>
        private bool ShouldRetryScheduleNextSynchronization(Exception ex)
        {
            if (ex is SyncException)
            {
                return true;
            }

            return false;
        }

        private void ClearDiscoveredData()
        {
            lock (this.locker)
            {
                this.localDiscoveryChanges.Clear();
                this.cloudDiscoveryChanges.Clear();
                this.notificationWriteIndexes.Clear();
            }
        }

        private bool HasDiscoveredChanges()
        {
            lock (this.locker)
            {
                return this.localDiscoveryChanges.Any() || this.cloudDiscoveryChanges.Any();
            }
        }

        /// <summary>
        /// Returns true when a full sync is needed. With no notifications the counts must be equal:
        /// stored 5 and server 5 allows a partial run, while server 6 forces a full one.
        /// </summary>
        private bool IncorrectNotificationIndex(long lastProcessedIndex, long serverWriteOperationsCount)
        {
            if (this.notificationWriteIndexes.Any())
            {
                var indexesMatchForPartialSync = this.notificationWriteIndexes.AreInSerialInterval(
                    lastProcessedIndex + 1,
                    serverWriteOperationsCount);
                return !indexesMatchForPartialSync;
            }

            return lastProcessedIndex != serverWriteOperationsCount;
        }

        #region Event Handlers

        private void Discovery_PendingError(object sender, PendingErrorEventArgs e)
        {
            // Only FileNotFound server errors and unauthorized access are acted on; any other
            // pending error is ignored.
            var exception = e.Error;
            switch (exception)
            {
                case ServerCodeErrorException serverException when serverException.Code == ServerCodeErrorException.ApiErrorCode.FileNotFound:
                    this.OnServerError(new ServerErrorEventArgs(serverException.Code));
                    break;
                case UnauthorizedAccessException unauthorizedAccessException:
                    this.hasUnauthorizedPermissions = true;
                    this.OnUnauthorizedPermissionsEncountered(EventArgs.Empty);
                    break;
            }
        }

        private void Discovery_PendingChanged(
            object sender,
            PendingEventArgs e)
        {
            // Resolved pendings count only while online; once set, the flag stays until
            // CleanSyncFlags.
            if (this.isOnline == true)
            {
                this.hasResolvedPendingNodes = this.hasResolvedPendingNodes || e.HasResolvedPendings;
            }
        }

        private bool IsReservedItemRenamed(string path, string oldPath)
        {
            // The new path is checked relative to the root, the old path on its own.
            return this.reservedNames.ContainsReservedName(path, this.syncUser.RootPath)
                   || this.reservedNames.ContainsReservedName(oldPath);
        }

        private void AddCloudRenameNotification(string fileKey, string fileName, string oldName)
        {
            // Renaming to or from a reserved name forces a full sync instead of recording the
            // node.
            if (this.reservedNames.IsReserved(fileName) || this.reservedNames.IsReserved(oldName))
            {
                this.reservedFileRenamed = true;
                return;
            }

            this.AddCloudNotificationCore(fileKey, fileName, false, true);
        }

        private void AddCloudMoveNotification(string nodeKey, string fileName, FileId sourceParentFileId)
        {
            // Both the moved node and, when its key is known, its former parent are recorded, so
            // both get refreshed.
            this.AddCloudNotificationCore(nodeKey, fileName, false, false);
            if (sourceParentFileId.Key != null)
            {
                this.AddCloudNotificationCore(sourceParentFileId.Key, sourceParentFileId.Name, false, false);
            }
        }

        private void AddCloudNotificationCore(string nodeKey, string fileName, bool isDeleted, bool isRenamed)
        {
            var pendingCloudNode = this.pendingRepository.GetPendingCloudNode(nodeKey);
            // The node is recorded unless it is pending download. The exception is a rename whose
            // new name equals the pending node's name. Reserved names are never recorded.
            if (pendingCloudNode == null ||
                pendingCloudNode.Reason != PendingCloudReason.Download ||
                isRenamed && pendingCloudNode.Name == fileName)
            {
                if (!this.reservedNames.ContainsReservedName(fileName, this.syncUser.RootPath))
                {
                    var changed = new CloudChangeDiscovery(nodeKey, isDeleted);
                    lock (this.locker)
                    {
                        this.cloudDiscoveryChanges.Add(changed);
                    }
                }
            }
        }

        private void Discovery_CloudNotificationReceived(object sender, CloudInfoEventArgs e)
        {
            // Notifications at or below the stored count were already processed. When no count is
            // stored, the lifted comparison is false and every notification is kept.
            var lastProcessedWriteOperationCount = this.operationsCountRepository.GetWriteOperationsCount();
            if (e.WriteOperationsCount <= lastProcessedWriteOperationCount)
            {
                // Skip this notification as the changes were already processed
                return;
            }

            if (e.IsRenamed)
            {
                this.AddCloudRenameNotification(e.FileKey, e.Name, e.OldName);
            }
            else if (e.IsMoved)
            {
                this.AddCloudMoveNotification(e.FileKey, e.Name, e.SourceParentFileId);
            }
            else
            {
                this.AddCloudNotificationCore(e.FileKey, e.Name, e.IsDeleted, false);
            }

            // The index is added even when the change itself was skipped as reserved or pending,
            // so the index sequence stays unbroken.
            this.notificationWriteIndexes.Add(e.WriteOperationsCount);
        }

        private void Discovery_ConnectedChanged(object sender, ConnectedChangedEventArgs e)
        {
            this.RefreshOnlineStatus();
        }

        private void Discovery_LocalNotificationError(object sender, EventArgs e)
        {
            // A local watcher error forces the next run to be full.
            this.discoveryError = true;
        }

        private void Discovery_LocalNotificationReceived(object sender, LocalInfoEventArgs e)
        {
            // An unreliable event is not recorded; it forces a full sync instead.
            if (!e.IsReliable)
            {
                this.notReliableFileDetected = true;
                return;
            }

            if (e.IsRenamed)
            {
                this.AddLocalRenamedDiscovery(e);
            }
            else
            {
                this.AddLocalChangedDiscovery(e);
            }
        }

        private void AddLocalRenamedDiscovery(LocalInfoEventArgs args)
        {
            // A rename involving a reserved name, on either path, forces a full sync rather than
            // recording a change.
            if (this.IsReservedItemRenamed(args.FullPath, args.OldFullPath))
            {
                this.reservedFileRenamed = true;
            }
            else
            {
                lock (this.locker)
                {
                    this.localDiscoveryChanges.Add(new LocalChangeDiscovery(args));
                }
            }
        }

        private void AddLocalChangedDiscovery(LocalInfoEventArgs args)
        {
            // Changes under reserved names are dropped without setting any flag.
            if (this.reservedNames.ContainsReservedName(args.FullPath, this.syncUser.RootPath))
            {
                return;
            }

            lock (this.locker)
            {
                this.localDiscoveryChanges.Add(new LocalChangeDiscovery(args));
            }
        }
        #endregion
    }
}
