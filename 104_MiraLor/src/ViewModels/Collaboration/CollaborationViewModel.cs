/*
 * Runs one document's real-time collaboration session through a collaboration delegate. It makes
 * sure a local proxy process is running, learns the proxy's port from shared settings, and passes
 * the document, file key, revision, account id and session id to the delegate to start, sync,
 * close or disconnect. After Start, a one-second dispatcher timer syncs with the server unless a
 * registered sync blocker reports blocked. Each sync result goes through HandleResultFromSync,
 * which updates online, pending-change and access-rights state and may switch the object into an
 * error state. While an error view model is set, most public properties and Save/ToggleAutoSave
 * defer to it and the timer is stopped. The per-file auto-save choice is stored in shared settings
 * as a JSON list of file keys with auto-save disabled.
 */
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using OfficeSuite.BrivoVia.Data;
using QuareFen.BrivoVia.DeviceIdentification;
using QuareFen.Logging;
using QuareFen.Serialization;
using MiraLor.Cloud;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.Settings;
using MiraLor.Utils.Logger;
using OfficeSuite.Settings;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Telemetry;

namespace MiraLor.ViewModels.Collaboration
{
    internal class CollaborationViewModel : BindableBase, ICollaborationViewModel
    {
        /// <summary>
        /// Tag for the release log entries written while waiting for the proxy port.
        /// </summary>
        const string TAG = "CollaborationViewModel";
        /// <summary>
        /// Stored in InitialPendingOperations when TryConnectForFile finds an active revision; the
        /// real pending count on the server is not known.
        /// </summary>
        const int UnknownPositiveNumberOfInitialOperations = 1;

        readonly IServiceLauncher _proxyServiceLauncher;
        readonly ISharedSettingsRepository _sharedSettingsRepository;
        readonly ICollaborationUIInteractions _ui;
        readonly ITelemetry _telemetry;
        readonly UserRegistryViewModel _userRegistryViewModel;

        /// <summary>
        /// All server-side collaboration work (start, sync, close, disconnect, auto-save control)
        /// goes through this delegate.
        /// </summary>
        IDocumentCollaborationDelegate _collaborationDelegate;

        string _fileKey;
        string _userAccountId;
        string _sessionId;
        string _revision;

        int _collabModelVersion;

        ShareAccess _shareAccess;

        /// <summary>
        /// Created once by InitSyncTimer and kept afterwards; Stop uses whether it is still null to
        /// choose between closing the session and disconnecting.
        /// </summary>
        DispatcherTimer _syncTimer;
        bool _online;
        bool _pendingServerChanges;
        /// <summary>
        /// Zero means the port is not known yet; FindProxyPort fills it once, and every later proxy
        /// URL reuses it.
        /// </summary>
        int _proxyPort = 0;
        /// <summary>
        /// Non-null while collaboration is in an error state; only SetErrorState sets or clears it,
        /// and most getters consult it first.
        /// </summary>
        ICollaborationViewModel _errorVM;

        private ILogger _logger;

        /// <summary>
        /// Reset when the timer starts and after each sync that is not blocked; SyncTick compares
        /// against it to detect starved ticks.
        /// </summary>
        private DateTime lastSyncTickTime;
        private readonly TimeSpan warnSyncTickNotExecutedTimeout = TimeSpan.FromSeconds(60);
        /// <summary>
        /// Used as the account id when the constructor receives null.
        /// </summary>
        private readonly string anonymousAccountId = "AnonymousAccountFakeId";
        /// <summary>
        /// Remembered from Start so HandleNewAccessRights can stop the session when access is
        /// removed.
        /// </summary>
        ICollaborationDocumentViewModel collaborationDocumentViewModel;
        private bool _autoSaveEnabled = true;
        /// <summary>
        /// Rejects reentrant Save calls and makes HandleNewAccessRights defer rights that arrive
        /// mid-save.
        /// </summary>
        private bool _saveIsRunning = false;
        /// <summary>
        /// Access rights that arrived while a save was running; Save applies them once its flag is
        /// cleared.
        /// </summary>
        private CollaborationSyncResult.ShareAccessRights? _lateApplyNewAccessRights;
        /// <summary>
        /// Starts as a completed task so Stop and HandleNewAccessRights can await or check it even
        /// if the initial sync never ran.
        /// </summary>
        private Task _makeInitialSyncTask = Task.CompletedTask;

        IInitialCollaborationSyncProgress _initialCollaborationSyncProgress;
        /// <summary>
        /// Cancels the polling delay in MakeInitialSync; the default token never cancels.
        /// </summary>
        CancellationToken _initialCollaborationCancellationToken;

        /// <summary>
        /// A null account id becomes the anonymous placeholder. Change notifications from both the
        /// user registry and this object feed NotifyHasUsersToDisplayChanged, so HasUsersToDisplay
        /// is re-raised when an input changes. The proxy is launched if it is not running, and
        /// auto-save starts disabled only if this file key is in the stored list.
        /// </summary>
        public CollaborationViewModel(string fileKey, string userAccountId, string fileAccountId,
            IDocumentCollaborationDelegate collaborationDelegate, IServiceLauncher proxyServiceLauncher,
            ISharedSettingsRepository sharedSettingsRepository, ICollaborationUIInteractions ui,
            ITelemetry telemetry, ILogger log, IBrivoViaService brivoVia,
            Func<IProfileImages> profileImages, IDeviceIdService deviceIdService,
            IInitialCollaborationSyncProgress initialCollaborationSyncProgress = null,
            CancellationToken initialCollaborationCancellationToken = default)
        {
            _fileKey = fileKey;
            _userAccountId = userAccountId ?? anonymousAccountId;
            _collaborationDelegate = collaborationDelegate;
            _proxyServiceLauncher = proxyServiceLauncher;
            _sharedSettingsRepository = sharedSettingsRepository;
            _ui = ui;
            _telemetry = telemetry;
            _logger = log;
            _userRegistryViewModel = new UserRegistryViewModel(fileAccountId, fileKey, brivoVia, log, profileImages, deviceIdService);
            _initialCollaborationSyncProgress = initialCollaborationSyncProgress;
            _initialCollaborationCancellationToken = initialCollaborationCancellationToken;
            _userRegistryViewModel.PropertyChanged += NotifyHasUsersToDisplayChanged;
            PropertyChanged += NotifyHasUsersToDisplayChanged;

            StartCollaborationProxy();
            IsAutoSaveEnabled = !ReadFileIdsWithDisabledAutoSave().Contains(_fileKey);
        }

        /// <summary>
        /// Copies the identity, delegate and services of another instance, then, like the main
        /// constructor, ensures the proxy runs and re-reads the stored auto-save choice.
        /// </summary>
        protected CollaborationViewModel(CollaborationViewModel other)
        {
            _fileKey = other._fileKey;
            _userAccountId = other._userAccountId;

            _collaborationDelegate = other._collaborationDelegate;

            _proxyServiceLauncher = other._proxyServiceLauncher;
            _sharedSettingsRepository = other._sharedSettingsRepository;
            _ui = other._ui;
            _telemetry = other._telemetry;

            StartCollaborationProxy();
            IsAutoSaveEnabled = !ReadFileIdsWithDisabledAutoSave().Contains(_fileKey);
        }

        /// <summary>
        /// These getters report the error view model's value while one is set and fall back to true
        /// otherwise.
        /// </summary>
        public virtual bool IsCollaborationSupportedOnCurrentFile => _errorVM?.IsCollaborationSupportedOnCurrentFile ?? true;

        public bool IsSyncEnabled => _errorVM?.IsSyncEnabled ?? true;
        public string AccountId => _userAccountId;
        public string RevisionId
        {
            get => _revision;
            set => _revision = value;
        }
        public string SessionId
        {
            get => _sessionId;
            set => _sessionId = value;
        }
        public int CollabModelVersion
        {
            get => _collabModelVersion;
            set => _collabModelVersion = value;
        }

        public string FileKey => _fileKey;

        public bool IsOnline
        {
            // While _errorVM is set, the getter reports its value even though HandleResultFromSync
            // keeps updating _online through the setter.
            get => _errorVM?.IsOnline ?? _online;
            // BindableBase.SetProperty raises the change and runs the log callback only when the
            // value actually changes.
            private set => SetProperty(ref _online, value, () => _logger?.LogInfo($"CollaborationViewModel.IsOnline: {value}"));
        }

        public virtual bool IsAutoSaveEnabled
        {
            get => _errorVM?.IsAutoSaveEnabled ?? _autoSaveEnabled;
            private set => SetProperty(ref _autoSaveEnabled, value, () => _logger?.LogInfo($"CollaborationViewModel.AutoSaveEnabled: {value}"));
        }

        public bool PendingServerChanges
        {
            get => _errorVM?.PendingServerChanges ?? _pendingServerChanges;
            private set => SetProperty(ref _pendingServerChanges, value, () => _logger?.LogInfo($"CollaborationViewModel.PendingServerChanges: {value}"));
        }

        /// <summary>
        /// The setter is public; HandleNewAccessRights uses it to lower Write to Read.
        /// </summary>
        public ShareAccess ShareAccess { get => _errorVM?.ShareAccess ?? _shareAccess; set => SetProperty(ref _shareAccess, value, () => _logger?.LogInfo($"CollaborationViewModel.ShareAccess: {value}")); }

        public UserRegistryViewModel UserRegistryViewModel => _userRegistryViewModel;

        protected ICollaborationUIInteractions UI => _ui;
        protected ICollaborationViewModel ErrorVM => _errorVM;
        protected IDocumentCollaborationDelegate CollaborationDelegate => _collaborationDelegate;

        /// <summary>
        /// True only when online, auto-save is on and the registry has visible users; a null
        /// registry counts as none.
        /// </summary>
        public bool HasUsersToDisplay => IsOnline && IsAutoSaveEnabled && (UserRegistryViewModel?.HasAnyVisibleUsers ?? false);

        /// <summary>
        /// Gets or sets the number of operations that are pending on a
        /// collaboration session that is being resumed (reconnecting to a
        /// brand new or running collaboration session).
        /// </summary>
        /// <remarks>
        /// The value of 1 means that there are at least 1 operations that
        /// need to be sent before the document can be saved. This is set
        /// by the <see cref="CollaborationViewModel.TryConnectForFile"/>.
        /// </remarks>
        public int InitialPendingOperations { get; set; }

        /// <summary>
        /// Returns false whenever no collaboration server URL is configured. Cloud and shared-link
        /// keys qualify directly. A local key qualifies only if the integration's folder check
        /// returns a successful result for its path. Any other key type gives false.
        /// </summary>
        public static async Task<bool> CanCollaborateOn(FileKey fileKey, ITelreZoIntegration telreZoIntegration)
        {
            if (string.IsNullOrEmpty(AppConfiguration.CollaborationServerUrl))
                return false;
            
            bool canCollaborate = fileKey is CloudFileKey;
            canCollaborate |= fileKey is SharedLinkKey;
            if (fileKey is LocalFileKey localKey)
            {
                Result<ProfileResponce> res = await telreZoIntegration.IsFileInsideTelreZoSyncFolder(localKey.FilePath);
                canCollaborate |= res.IsSuccess;
            }

            return canCollaborate;
        }

        /// <summary>
        /// Generates a GUID only when no session id exists, so an id taken from TryConnectForFile
        /// or set through SessionId is kept.
        /// </summary>
        private void InitSessionId()
        {
            if (_sessionId == null)
            {
                _sessionId = Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// Steps run in this order: remember the document view model, ensure a session id, resolve
        /// the proxy URL (which can throw TimeoutException after waiting), start collaboration
        /// through the delegate, and feed the result through HandleResultFromSync. The initial sync
        /// loop runs only when that result is null or has no error.
        /// </summary>
        public virtual async Task Start(ICollaborationDocumentViewModel documentVM)
        {
            collaborationDocumentViewModel = documentVM;
            InitSessionId();
            _logger?.LogInfo($"Starting collaboration for fileKey: {_fileKey} revision: {_revision} sessionId: {_sessionId} modelVersion: {CollabModelVersion} accountId: {_userAccountId}");
            string proxyUrl = await ProxyUrl();
            var syncResult = await _collaborationDelegate.StartCollaboration(
                documentVM,
                _fileKey,
                _revision,
                _userAccountId,
                _sessionId,
                proxyUrl,
                CollabModelVersion);
            await HandleResultFromSync(syncResult);

            if (syncResult == null || !syncResult.HasError)
            {
                try
                {
                    _initialCollaborationSyncProgress?.BeginInitialSync();
                    // The task is stored before it is awaited so Stop and HandleNewAccessRights
                    // can observe it while it runs.
                    _makeInitialSyncTask = MakeInitialSync();
                    await _makeInitialSyncTask;
                }
                finally
                {
                    // Runs even when the initial sync throws or is canceled, so the progress
                    // reporter always sees a completion after a begin.
                    _initialCollaborationSyncProgress?.CompleteInitialSync();
                }
            }

            // The periodic timer and the auto-save mode are set up only when the start and the
            // initial sync left no error state. The delegate's auto-save is aligned with the
            // stored per-file choice.
            if (_errorVM == null)
            {
                StartSyncTimer();
                if (IsAutoSaveEnabled)
                {
                    await _collaborationDelegate.ResumeAutoSave();
                }
                else
                {
                    await _collaborationDelegate.PauseAutoSave();
                }
            }
            _collaborationDelegate.InitialSyncFinished();
        }

        /// <summary>
        /// Calls SyncWithServer every 10 ms until a non-null result reports restore completed, all
        /// operations received, an error, or a state other than Online. A null result keeps the
        /// loop going. Canceling the token makes Task.Delay throw OperationCanceledException, which
        /// propagates to Start.
        /// </summary>
        private async Task MakeInitialSync()
        {
            while (true)
            {
                CollaborationSyncResult syncResult = await SyncWithServer();
                if (syncResult != null && (syncResult.RestoreCompleted || syncResult.AllOperationsReceived
                    || syncResult.HasError || syncResult.ServerConnectionState != CollaborationSyncResult.ConnectionState.Online))
                {
                    break;
                }
                await Task.Delay(10, _initialCollaborationCancellationToken);
                _initialCollaborationCancellationToken.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// A null document returns immediately. Any running initial sync is awaited first. If the
        /// timer was never created and there is no error, the session is closed through the
        /// delegate; otherwise the timer is stopped and the document disconnected.
        /// </summary>
        public async Task Stop(ICollaborationDocumentViewModel documentVM)
        {
            if (documentVM == null)
                return;
            await _makeInitialSyncTask;
            if (_syncTimer == null && _errorVM == null)
            {
                await CloseCollaborationSessionForDocument(documentVM);
            }
            else
            {
                StopSyncTimer();
                Disconnect(documentVM);
            }
        }

        /// <summary>
        /// While in an error state, the error view model handles the save. Otherwise auto-save is
        /// resumed and SyncTick is polled every 50 ms for up to 30 seconds until the sync reaches a
        /// final outcome.
        /// </summary>
        public async Task Save()
        {
            if (_errorVM != null)
            {
                await _errorVM.Save();
                return;
            }
            if (_saveIsRunning)
                return;

            _saveIsRunning = true;

            bool fileSaved = false;
            await _collaborationDelegate.ResumeAutoSave();
            var startTime = DateTime.Now;
            var limitSaveSync = TimeSpan.FromSeconds(30);
            try
            {
                while (!fileSaved)
                {
                    var syncResult = await SyncTick();
                    if (syncResult != null)
                    {
                        // Only when operations have gone out and come back in is the document
                        // treated as saved and the pending-changes flag cleared.
                        if (syncResult.AllOperationsSentToServer && syncResult.AllOperationsReceived)
                        {
                            fileSaved = true;
                            PendingServerChanges = false;
                            _collaborationDelegate.MarkDocumentSavedOnServer();
                            break;
                        }
                        else if (syncResult.HasError || _errorVM != null)
                        {
                            break;
                        }
                        else if (syncResult.ServerConnectionState == CollaborationSyncResult.ConnectionState.Offline)
                        {
                            fileSaved = true;
                            _collaborationDelegate.MarkDocumentSavedOnServer();
                            throw new WebException();
                        }
                    }
                    // If syncs keep returning partial results, the loop logs and sends telemetry
                    // after just over 30 seconds, then exits without marking the document saved.
                    if (DateTime.Now - startTime > limitSaveSync)
                    {
                        _logger?.LogError("Collaboration save operation timeout");
                        SendTelemetryEventWithLogs("Collaboration: Save timeout", level: SeverityLevel.Error);
                        break;
                    }
                    await Task.Delay(50);
                }
            }
            finally
            {
                // Runs on every exit path, including the WebException, so auto-save is paused
                // again and later Save calls are not rejected.
                await _collaborationDelegate.PauseAutoSave();
                _saveIsRunning = false;
            }

            // Rights deferred during the save are applied now that _saveIsRunning is false.
            if (_lateApplyNewAccessRights != null)
            {
                await HandleNewAccessRights(_lateApplyNewAccessRights.Value);
            }

        }

        /// <summary>
        /// Tags the scope with the file, revision, session and account, and attaches the logs of
        /// the running proxy process.
        /// </summary>
        public void EnhanceTelemetryScope(IScope scope)
        {
            scope.SetTag("FileId", _fileKey);
            scope.SetTag("Revision", _revision);
            scope.SetTag("SessionId", _sessionId);
            scope.SetTag("AccountId", _userAccountId);

            var proxyProcessId = _proxyServiceLauncher.GetRunningServiceProccessId();
            MSLog.AttachLogsToTelemetryScope(scope, proxyProcessId);
        }

        void RestartProxy()
        {
            StartCollaborationProxy();
        }

        /// <summary>
        /// Subscribes to shared-settings notifications on the current synchronization context and
        /// completes with the first non-zero ProxyPort reported. With no such port within 15
        /// seconds, the task faults with TimeoutException.
        /// </summary>
        private async Task<int> WaitForProxy()
        {
            var taskCompletionSource = new TaskCompletionSource<int>();
            _sharedSettingsRepository.SubscribeForNotifications<ICollaborationSettings>(
                propertyNames =>
                {
                    if (propertyNames.Any(p => p == nameof(ICollaborationSettings.ProxyPort)))
                    {
                        var proxyPort = _sharedSettingsRepository.Read<ICollaborationSettings>().ProxyPort;
                        if (proxyPort != 0)
                        {
                            taskCompletionSource.TrySetResult(proxyPort);
                        }
                    }
                },
                SynchronizationContext.Current);

            // If the port arrives after 20 seconds, the delay wins, the task is already faulted,
            // and the late TrySetResult simply returns false.
            if (await Task.WhenAny(taskCompletionSource.Task, Task.Delay(15_000)) != taskCompletionSource.Task)
            {
                taskCompletionSource.TrySetException(new TimeoutException());
            }

            return await taskCompletionSource.Task;
        }

        /// <summary>
        /// The stored port is read once and waited for only if it is zero. On timeout the event is
        /// logged and reported, and the exception is rethrown; _proxyPort stays 0, so the next call
        /// tries again.
        /// </summary>
        protected virtual async Task FindProxyPort()
        {
            if (_proxyPort == 0)
            {
                int proxyPort = _sharedSettingsRepository.Read<ICollaborationSettings>().ProxyPort;
                if (proxyPort == 0)
                {
                    QuareFen.Logging.Log.WriteRelease(TAG, $"Waiting for proxy port.");

                    try
                    {
                        proxyPort = await WaitForProxy();
                    }
                    catch (TimeoutException)
                    {
                        QuareFen.Logging.Log.WriteRelease(TAG, "Waiting for proxy port timeout.");
                        SendTelemetryEventWithLogs("CollabProxyTimeout", level: SeverityLevel.Information);
                        throw;
                    }
                }

                _proxyPort = proxyPort;
            }
        }

        private async Task<string> ProxyUrl()
        {
            await FindProxyPort();
            return "tcp://127.0.0.1:" + _proxyPort;
        }

        /// <summary>
        /// Asks the delegate on a thread-pool thread for the file's active collaboration,
        /// overwriting revision, session id and model version. A non-empty revision returns true;
        /// otherwise the result is false and InitialPendingOperations is left unchanged.
        /// </summary>
        public async Task<bool> TryConnectForFile()
        {
            string proxyUrl = await ProxyUrl();
            (_revision, _sessionId, _collabModelVersion) = await Task.Run(() =>
                _collaborationDelegate.GetActiveCollaboration(_fileKey, proxyUrl));

            if (!string.IsNullOrEmpty(_revision))
            {
                // We don't know how many operations are pending on the server, so just
                // say that there is at least 1.
                InitialPendingOperations = UnknownPositiveNumberOfInitialOperations;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sync counts as blocked while any registered blocker reports Blocked; Remove drops one
        /// matching entry.
        /// </summary>
        readonly List<ISyncBlocker> _blockers = new List<ISyncBlocker>();

        public void AddSyncBlocker(ISyncBlocker blocker) { _blockers.Add(blocker); }

        public void RemoveSyncBlocker(ISyncBlocker blocker) { _blockers.Remove(blocker); }

        /// <summary>
        /// Builds a Background-priority DispatcherTimer with a one-second interval, bound to the
        /// dispatcher of the calling thread, and wires its Tick to the event overload of SyncTick.
        /// </summary>
        void InitSyncTimer()
        {
            if (_syncTimer == null)
            {
                _syncTimer = new DispatcherTimer(System.Windows.Threading.DispatcherPriority.Background);
                _syncTimer.Tick += SyncTick;
                _syncTimer.Interval = TimeSpan.FromSeconds(1);
            }
        }

        /// <summary>
        /// Resetting lastSyncTickTime makes the starvation warning measure from the start of the
        /// timer rather than from an older tick.
        /// </summary>
        private void StartSyncTimer()
        {
            InitSyncTimer();
            lastSyncTickTime = DateTime.Now;
            _syncTimer.Start();
            // Re-raised here and in StopSyncTimer for listeners of IsAutoSaveEnabled, including
            // the HasUsersToDisplay forwarding.
            RaisePropertyChanged(nameof(IsAutoSaveEnabled));
        }

        private void StopSyncTimer()
        {
            _syncTimer?.Stop();
            RaisePropertyChanged(nameof(IsAutoSaveEnabled));
        }

        private bool SyncBlocked() => _blockers.Any(b => b.Blocked);

        /// <summary>
        /// Timer adapter: the sync result is discarded, and each tick starts its own sync.
        /// </summary>
        internal async void SyncTick(object sender, EventArgs e)
        {
            await SyncTick();
        }

        /// <summary>
        /// Checks the blockers, warns when no sync has been recorded for more than 60 seconds, then
        /// syncs only if not blocked. A blocked tick returns null, which Save treats as a reason to
        /// keep polling.
        /// </summary>
        private async Task<CollaborationSyncResult> SyncTick()
        {
            var syncBlocked = SyncBlocked();

            var now = DateTime.Now;
            if (now - lastSyncTickTime > warnSyncTickNotExecutedTimeout)
            {
                // Operations not executed in a timely manner usually means
                // that SyncBlockers prevent the executions. Or there is an unhandled deadlock
                _logger?.LogWarn($"{nameof(CollaborationViewModel)}.{nameof(this.SyncTick)} was not run for more than " +
                    $"{this.warnSyncTickNotExecutedTimeout.TotalSeconds} seconds. Sync blocked is {syncBlocked}");

                // Resetting here makes the warning repeat at most once per timeout: blocked ticks
                // every second warn at about 61 s, then about 122 s.
                lastSyncTickTime = DateTime.Now;
            }
            CollaborationSyncResult result = null;

            if (!syncBlocked)
            {
                result = await SyncWithServer();

                lastSyncTickTime = DateTime.Now;
            }
            return result;
        }

        /// <summary>
        /// The local-modification flag is captured before the delegate sync, so edits made during
        /// the sync do not count. After the result is handled, the document is marked saved only
        /// when it was unmodified and the sync succeeded without a restore.
        /// </summary>
        internal async Task<CollaborationSyncResult> SyncWithServer()
        {
            var wasModified = _collaborationDelegate.IsDocumentLocalyModified();

            var syncResult = await _collaborationDelegate.SyncTick();

            await HandleResultFromSync(syncResult);

            if (!wasModified && syncResult != null && !syncResult.RestoreCompleted && !syncResult.HasError)
            {
                // document was not modified and the last change was received and executed
                _collaborationDelegate.MarkDocumentSavedOnServer();
            }
            return syncResult;
        }

        /// <summary>
        /// Does nothing without a telemetry service; the scope carries this session's tags, the
        /// proxy logs and this process's logs.
        /// </summary>
        void SendTelemetryEventWithLogs(string message, IDictionary<string, object> data = null, IDictionary<string, string> tags = null, SeverityLevel level = SeverityLevel.Information, bool sendMultiple = false)
        {
            if (_telemetry != null)
                using (_telemetry.WithScope(scope =>
                {
                    EnhanceTelemetryScope(scope);
                    MSLog.AttachLogsToTelemetryScope(scope);
                }))
                {
                    _telemetry.SendEvent(message, data, tags, level, sendMultiple);
                }
        }

        void SendTelemetryEventForError(CollaborationSyncResult.ErrorResponseCode errCode, string errMsg)
        {
            SendTelemetryEventWithLogs($"Collaboration: Stopped by error {errCode}", new Dictionary<string, object> { { "Message", errMsg } }, level: SeverityLevel.Error, sendMultiple: true);            
        }

        /// <summary>
        /// Maps error codes to reasons: a badly formed request becomes a communication exception,
        /// no collaboration on the file or version becomes NoCollaborationForTheFileException, and
        /// any other code becomes ServerErrorException carrying the code and message. The error is
        /// always shown.
        /// </summary>
        void SetErrorState(CollaborationSyncResult.ErrorResponseCode errCode, string errMsg)
        {
            Exception reason;
            switch (errCode)
            {
                case CollaborationSyncResult.ErrorResponseCode.BadFormedRequest:
                    reason = new ServerCommunicationException();
                    break;
                case CollaborationSyncResult.ErrorResponseCode.NoCollaborationOnThisFile:
                case CollaborationSyncResult.ErrorResponseCode.NoCollaborationOnThisVersion:
                    reason = new NoCollaborationForTheFileException();
                    break;
                default:
                    reason = new ServerErrorException(errCode, errMsg);
                    break;
            }
            _logger?.LogInfo($"Collaboration stopped by error: {errCode} errorMessage: {errMsg}");
            SetErrorState(reason, true);
            // A failing version generator is only reported to telemetry; every other code notifies
            // the delegate and marks the document for a full save.
            if (errCode == CollaborationSyncResult.ErrorResponseCode.VersionGeneratorFailing)
            {
                SendTelemetryEventForError(errCode, errMsg);
            }
            else
            {
                _collaborationDelegate.CollaborationStoppedByError(errCode);
                // mark document as needSave, so that at next next saveOperation the document gets completely saved
                _collaborationDelegate.MarkDocumentNeedSave();
            }
        }


        /// <summary>
        /// Server errors with VersionGeneratorFailing get a GeneratorFailedCollaboration built from
        /// this instance; every other reason gets a CollaborationDisabledViewModel. showError
        /// decides only whether it is displayed now.
        /// </summary>
        ICollaborationViewModel CreateErrorViewModelAndShow(Exception reason, bool showError)
        {
            if (reason is ServerErrorException serverError && serverError.Code == CollaborationSyncResult.ErrorResponseCode.VersionGeneratorFailing)
            {
                GeneratorFailedCollaboration generatorFailedCollaboration = new GeneratorFailedCollaboration(this);
                if (showError)
                {
                    generatorFailedCollaboration.ShowError();
                }
                return generatorFailedCollaboration;
            }
            else
            {
                var disabledViewModel = new CollaborationDisabledViewModel(reason, _ui);
                if (showError)
                {
                    disabledViewModel.ShowErrorForReason();
                }
                return disabledViewModel;
            }
        }

        // setting reason to null clears error state
        protected void SetErrorState(Exception reason, bool showError)
        {
            // Clearing restarts the timer before _errorVM is reset, so the IsAutoSaveEnabled
            // change raised by StartSyncTimer still reflects the error; ErrorVMChanged below
            // raises it again.
            if (reason == null)
            {
                StartSyncTimer();
                _errorVM = null;
                _logger?.LogInfo("Collaboration error cleared.");
            }
            else
            {
                StopSyncTimer();
                var errorVM = CreateErrorViewModelAndShow(reason, showError);
                _errorVM = errorVM;
            }


            // Bound views re-read every property whose getter switches on _errorVM.
            ErrorVMChanged();
        }

        private void ErrorVMChanged()
        {
            RaisePropertyChanged(nameof(IsCollaborationSupportedOnCurrentFile));
            RaisePropertyChanged(nameof(IsSyncEnabled));
            RaisePropertyChanged(nameof(IsOnline));
            RaisePropertyChanged(nameof(IsAutoSaveEnabled));
            RaisePropertyChanged(nameof(PendingServerChanges));
        }

        /// <summary>
        /// A null result is ignored. Otherwise the proxy is restarted if missing, errors enter the
        /// error state, and a fully sent result marks the document saved. Online state, pending
        /// server changes and new access rights are then updated in that order.
        /// </summary>
        private async Task HandleResultFromSync(CollaborationSyncResult syncResult)
        {
            if (syncResult != null)
            {
                if (syncResult.IsProxyMissing)
                {
                    RestartProxy();
                }

                if (syncResult.HasError)
                {
                    SetErrorState(syncResult.ErrorCode, syncResult.ErrorMessage);
                }
                if (syncResult.AllOperationsSentToServer)
                {
                    _collaborationDelegate.MarkDocumentSavedOnServer();
                }

                IsOnline = syncResult.ServerConnectionState == CollaborationSyncResult.ConnectionState.Online;

                // If the status has the pending flag and auto-save is off, the value becomes true
                // and stays true until Save clears it; with auto-save on, the next line forces it
                // back to false.
                PendingServerChanges |= (syncResult.Status & CollaborationSyncResult.SyncStatus.PendingServerChanges) != 0;
                PendingServerChanges &= !IsAutoSaveEnabled; //if the user had changed mode to OnDemand, we want the pendingServerChanges to be false

                if (syncResult.HasNewAccessRights)
                {
                    await HandleNewAccessRights(syncResult.NewAccessRights);
                }
            }
        }
        
        /// <summary>
        /// Ignored while in an error state and deferred while a save runs. Read and ReadFallback
        /// lower access only from Write and notify the UI once. None stops the session and enters
        /// the access-removed error state. Other values change nothing.
        /// </summary>
        private async Task HandleNewAccessRights(CollaborationSyncResult.ShareAccessRights newAccessRights)
        {
            if (_errorVM != null)
            {
                return;
            }

            if (_saveIsRunning)
            {
                _lateApplyNewAccessRights = newAccessRights;
                return;
            }
            _lateApplyNewAccessRights = null;

            switch (newAccessRights)
            {
                case CollaborationSyncResult.ShareAccessRights.Read:
                case CollaborationSyncResult.ShareAccessRights.ReadFallback:
                    if (ShareAccess == ShareAccess.Write)
                    {
                        ShareAccess = ShareAccess.Read;
                        _ui.AccessRightsBecomeReadOnly();
                    }
                    break;
                case CollaborationSyncResult.ShareAccessRights.None:
                    // Stop is called before SetErrorState. When the initial sync has already
                    // finished, Stop makes its branch choice synchronously while _errorVM is still
                    // null.
                    var stopTask = Stop(collaborationDocumentViewModel);
                    SetErrorState(new AccessToFileRemovedException(), true);
                    // During the initial sync, Stop waits for that sync to end, so it is not
                    // awaited here.
                    if (_makeInitialSyncTask.IsCompleted)
                        await stopTask;
                    break;
            }
        }

        /// <summary>
        /// True only for a disabled view model whose reason is the protected-file exception.
        /// </summary>
        private bool IsDisabledBecauseOfProtectedFile()
        {
            return _errorVM is CollaborationDisabledViewModel view && view.DisabledReason is CollaborationDisabledForProtectedFileException;
        }

        /// <summary>
        /// For a protected file, the UI is asked to remove protection. On success the error state
        /// is cleared and the toggle continues below; on failure IsAutoSaveEnabled is re-raised so
        /// a bound toggle returns to its old state. Other error states pass the toggle to the error
        /// view model. Otherwise the flag flips, the delegate follows it and the choice is stored.
        /// </summary>
        public virtual async Task ToggleAutoSave()
        {
            if (_errorVM != null)
            {
                if (IsDisabledBecauseOfProtectedFile())
                {
                    var isResolved = _ui.TryRemoveProtectionForFile();
                    if (isResolved)
                    {
                        SetErrorState(null, false);
                    }
                    else
                    {
                        RaisePropertyChanged(nameof(IsAutoSaveEnabled));
                        return;
                    }
                }
                else
                {
                    await _errorVM.ToggleAutoSave();
                    RaisePropertyChanged(nameof(IsAutoSaveEnabled));
                    return;
                }
            }

            IsAutoSaveEnabled = !IsAutoSaveEnabled;
            if (IsAutoSaveEnabled)
            {
                await _collaborationDelegate.ResumeAutoSave();
            }
            else
            {
                await _collaborationDelegate.PauseAutoSave();
            }
            SaveAutoSaveState();
        }

        public void UpdateFromCollaborationDocumentModel(ICollaborationDocumentViewModel documentVM)
        {
        }
        
        public virtual void NewRevisionSaved(ICollaborationDocumentViewModel documentVM)
        {
            // While in an error state, the error view model is told about the new revision as
            // well.
            _errorVM?.NewRevisionSaved(documentVM);
            _logger?.LogInfo($"New revision saved for fileKey: {_fileKey} revision: {_revision} sessionId: {_sessionId} modelVersion: {CollabModelVersion} accountId: {_userAccountId}");
        }

        /// <summary>
        /// Returns without contacting the proxy when any identifier is null or empty; otherwise it
        /// resolves the proxy URL and asks the delegate to close this document's session.
        /// </summary>
        async Task CloseCollaborationSessionForDocument(
            ICollaborationDocumentViewModel documentVM)
        {
            if (string.IsNullOrEmpty(_fileKey) ||
                string.IsNullOrEmpty(_revision) ||
                string.IsNullOrEmpty(_userAccountId) ||
                string.IsNullOrEmpty(_sessionId))
            {
                return;
            }
            InitSessionId();

            string proxyUrl = await ProxyUrl();
            _collaborationDelegate.CloseCollaborationSessionForDocument(
                documentVM,
                _fileKey,
                _revision,
                _userAccountId,
                _sessionId,
                proxyUrl);
            _logger?.LogInfo($"Closing collaboration for fileKey: {_fileKey} revision: {_revision} sessionId: {_sessionId} modelVersion: {CollabModelVersion} accountId: {_userAccountId}");
        }

        void Disconnect(ICollaborationDocumentViewModel documentVM)
        {
            _collaborationDelegate.Disconnect(documentVM);
            _logger?.LogInfo($"Disconnecting collaboration for fileKey: {_fileKey} revision: {_revision} sessionId: {_sessionId} modelVersion: {CollabModelVersion} accountId: {_userAccountId}");
        }

        /// <summary>
        /// Inside the repository's atomic read-write callback, writes only when the stored list
        /// disagrees with the flag. For example, turning auto-save off while the key is absent
        /// gives Contains false equal to IsAutoSaveEnabled false, so the key is added and the list
        /// is serialized back.
        /// </summary>
        private void SaveAutoSaveState()
        {
            _sharedSettingsRepository.ReadWriteAtomic((settings) =>
            {
                var fileIdsWithDisabledAutoSave = ReadFileIdsWithDisabledAutoSave(settings);
                if (fileIdsWithDisabledAutoSave.Contains(_fileKey) == IsAutoSaveEnabled)
                {
                    if (!IsAutoSaveEnabled)
                    {
                        fileIdsWithDisabledAutoSave.Add(_fileKey);
                    }
                    else
                    {
                        fileIdsWithDisabledAutoSave.Remove(_fileKey);
                    }

                    settings.FileIdsWithDisabledAutoSave = ObjectSerializer.SerializeToJson(fileIdsWithDisabledAutoSave, QuareFenJsonSourceGenerationContext.Default.ListString);
                }
            });
        }

        private void StartCollaborationProxy()
        {
            // The launcher reports -1 when no proxy process is running.
            if(_proxyServiceLauncher.GetRunningServiceProccessId() == -1) //not running
                _proxyServiceLauncher.Launch();
        }

        private List<string> ReadFileIdsWithDisabledAutoSave()
        {
            var settings = _sharedSettingsRepository.Read<ICollaborationSettings>();
            return ReadFileIdsWithDisabledAutoSave(settings);
        }
        
        /// <summary>
        /// A blank or whitespace setting yields an empty list; otherwise the JSON list is
        /// deserialized with the source-generated context.
        /// </summary>
        private List<string> ReadFileIdsWithDisabledAutoSave(ICollaborationSettings settings)
        {
            if (string.IsNullOrWhiteSpace(settings.FileIdsWithDisabledAutoSave))
            {
                return new List<string>();
            }
            return ObjectSerializer.DeserializeFromJson<List<string>>(settings.FileIdsWithDisabledAutoSave, QuareFenJsonSourceGenerationContext.Default.ListString);
        }

        /// <summary>
        /// Handles notifications from this object and from the registry. Raising HasUsersToDisplay
        /// re-enters this handler, but that name matches no case, so the handler does not loop.
        /// </summary>
        private void NotifyHasUsersToDisplayChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IsOnline):
                case nameof(IsAutoSaveEnabled):
                case nameof(UserRegistryViewModel.HasAnyVisibleUsers):
                    RaisePropertyChanged(nameof(HasUsersToDisplay));
                    break;
            }
        }
    }
}
