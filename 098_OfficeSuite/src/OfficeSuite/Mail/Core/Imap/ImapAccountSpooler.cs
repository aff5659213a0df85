/*
 * Runs one mail account's IMAP traffic over a fixed pool of workers and feeds them queued commands
 * from a single signal-driven loop. AddCommandToQueue puts each command into either the account
 * queue or the folder queue and calls Signal, which wakes StartProcessingCommands. Each loop pass
 * either runs exclusive account commands on one worker after stopping the rest, or offers account
 * commands, folder commands and an IMAP idle slot to idle workers. When a worker goes fully Online
 * or Offline, all workers are stopped, the authenticated list and behavior are rebuilt, and the
 * loop is signalled. StartAsync must create the workers first, since the loop only dispatches to
 * authenticated workers, and DestroyAsync disposes the queues, destroys the workers and detaches
 * handlers.
 */
using MailKit;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using QuareFen.Threading;
using QuareFen.Threading.Tasks;
using Newtonsoft.Json;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Mail.Core.Imap.ImapSpoolWorkersBehavior;
using OfficeSuite.Mail.Storage;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using OfficeSuite.Organizer.Data;
using System.Reactive.Disposables;
using System.Threading;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Mail.Core.Imap
{
    class ImapAccountSpooler : IImapAccountSpooler
    {
        //"Keep a long connection and without too many network operations: Typically if you set this to 10 minutes, every 10 minutes, the Exchange server will check the validity of the current connection. Don't try smaller numbers, this is relatively not a problem, the time is in ms.

        const int keepAliveTimerInterval = 9 * 60 * 1000;

        private readonly ITelemetry telemetry;

        /// <summary>
        /// Subset of allSpoolWorkers that were Online at the last role assignment; every command
        /// and idle dispatch picks from this list, never from allSpoolWorkers.
        /// </summary>
        private List<IImapSpoolWorker> authenticatedWorkers = new List<IImapSpoolWorker>();

        /// <summary>
        /// Pool of spool workers. The actual number of spool workers in use may be less when
        /// authentication fails for one or more workers, but the maximum number of workers is fixed.
        /// </summary>
        private List<IImapSpoolWorker> allSpoolWorkers = new List<IImapSpoolWorker>();
        /// <summary>
        /// How many workers StartAsync creates; the pool never grows or shrinks afterwards.
        /// </summary>
        private readonly int numberOfWorkers;
        private readonly ILogger logger;
        private readonly IImapCommandMetadata imapCommandMetadata;
        private readonly CancellationToken shutdownToken;
        /// <summary>
        /// While true, a loop pass dispatches nothing and only waits for the next signal.
        /// </summary>
        private bool processingExclusiveCommands;
        /// <summary>
        /// Built by the behavior factory from the authenticated workers and asked which workers to
        /// stop on each normal loop pass; null until some worker has been Online during a role
        /// assignment.
        /// </summary>
        private IImapSpoolWorkersBehavior spoolWorkersBehavior;
        /// <summary>
        /// Reentrancy guard for OnWorkerConnectedOrDisconnected, whose stop step awaits and can let
        /// further status changes arrive.
        /// </summary>
        private bool assigningRoles;
        private string className;

        /// <summary>
        /// Context thread of the spooler; its VerifyAccess calls guard the worker lists and the
        /// folder id properties.
        /// </summary>
        private readonly IImapSpoolerContextThread imapSpoolerDispatcher;
        private readonly ISynchronizationAccount synchronizationAccount;
        private IAccountSettingsService accountSettingsService;
        private Func<IReadOnlyList<IImapSpoolWorker>, IImapSpoolWorkersBehavior> spoolWorkerBehaviorFactory;
        /// <summary>
        /// Takes a worker label and the keep-alive interval in ms.
        /// </summary>
        private Func<string, int, IImapSpoolWorker> spoolWorkerFactory;
        private OperationStatus operationStatus;
        private NetworkStatus spoolState;
        private int selectedFolderId;
        private int inboxFolderId;
        /// <summary>
        /// Guards operationStatus and spoolState, whose public getters may be read from other
        /// threads.
        /// </summary>
        private readonly object statusLock = new object();
        /// <summary>
        /// Auto-reset, so several Set calls before the loop waits collapse into one wakeup; each
        /// pass therefore rechecks all queues instead of counting signals.
        /// </summary>
        private readonly AsyncAutoResetEvent loopEvent = new();
        public event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;
        public event EventHandler<CertificateValidationErrorEventArgs> CertificateValidationError;
        public event EventHandler<EventArgs> NetworkStatusChanged;
        public event EventHandler<EventArgs> OperationStatusChanged;

        /// <summary>
        /// Only stores dependencies and subscribes to folder status; no worker exists until
        /// StartAsync runs.
        /// </summary>
        public ImapAccountSpooler(int numberOfWorkers,
            ITelemetry telemetry,
            ILogger logger,
            IImapCommandMetadata imapCommandMetadata,
            CancellationToken shutdownToken,
            IImapSpoolerContextThread imapSpoolerDispatcher,
            ISynchronizationFolders synchronizationFolders,
            ISynchronizationAccount synchronizationAccount,
            IAccountSettingsService accountSettingsService,
            Func<IReadOnlyList<IImapSpoolWorker>, IImapSpoolWorkersBehavior> spoolWorkerBehaviorFactory,
            Func<string, int, IImapSpoolWorker> spoolWorkerFactory)
        {
            this.telemetry = telemetry;
            this.numberOfWorkers = numberOfWorkers;
            this.logger = logger;
            this.imapCommandMetadata = imapCommandMetadata;
            this.shutdownToken = shutdownToken;
            this.imapSpoolerDispatcher = imapSpoolerDispatcher;
            this.synchronizationAccount = synchronizationAccount;
            this.accountSettingsService = accountSettingsService;
            this.spoolWorkerBehaviorFactory = spoolWorkerBehaviorFactory;
            this.spoolWorkerFactory = spoolWorkerFactory;
            this.synchronizationFolders = synchronizationFolders;
            // The spooler's operation status mirrors the folder synchronizer's, not the workers'.
            this.synchronizationFolders.OperationStatusChanged += SynchronizationFolders_OperationStatusChanged;
            className = nameof(ImapAccountSpooler);
        }


        private void SynchronizationFolders_OperationStatusChanged(object sender, EventArgs e)
        {
            OperationStatus = synchronizationFolders.OperationStatus;
        }

        /// <summary>
        /// Creates numberOfWorkers workers, wires their events to this spooler and starts them all
        /// concurrently.
        /// </summary>
        public async Task StartAsync()
        {
            // The address is used only to build worker labels.
            string emailAddress = accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.MailAddress);

            var tasks = new List<Task>();
            for (int i = 0; i < numberOfWorkers; i++)
            {
                // With three workers the labels end in ID=0, ID=1 and ID=2.
                var worker = spoolWorkerFactory($"{emailAddress} ID={i}", keepAliveTimerInterval);
                worker.NetworkStatusChanged += Worker_NetworkStatusChanged;
                worker.OperationStatusChanged += Worker_OperationStatusChanged;
                worker.AuthenticationError += Worker_AuthenticationError;
                worker.CertificateValidationError += Worker_CertificateValidationError;
                tasks.Add(worker.StartAsync());
                allSpoolWorkers.Add(worker);
            }
            // Completes once every start task has finished; if any fails, the exception surfaces
            // after all have completed.
            await Task.WhenAll(tasks);
        }

        private void Worker_CertificateValidationError(object sender, CertificateValidationErrorEventArgs e)
        {
            // The error is passed on only when no worker in the pool is Online, so a certificate
            // failure on one connection while another works is dropped.
            if (!allSpoolWorkers.Any(w => w.NetworkStatus == OfficeSuite.Organizer.Common.NetworkStatus.Online))
            {
                telemetry.SendMessage("CertificateValidationError", SeverityLevel.Information, false);
                CertificateValidationError?.Invoke(this, e);
            }
        }

        private void Worker_AuthenticationError(object sender, AuthenticationErrorEventArgs e)
        {
            // As with certificate errors, an authentication failure is reported only if every
            // worker is offline.
            var anyConnected = allSpoolWorkers.Any(w => w.NetworkStatus == OfficeSuite.Organizer.Common.NetworkStatus.Online);

            if (!anyConnected)
            {
                AuthenticationError?.Invoke(this, e);
            }
        }


        private void Worker_NetworkStatusChanged(object sender, EventArgs e)
        {
            var imapSpoolWorker = sender as IImapSpoolWorker;
            // The async handler is not awaited; the event returns at once and a failure is handed
            // to the logger.
            OnNetworkStatusChangedAsync(imapSpoolWorker).Forget(logger);
        }

        private void Worker_OperationStatusChanged(object sender, EventArgs e)
        {
            //General operation status comes from folders, but workers control their own status
        }

        private async Task OnNetworkStatusChangedAsync(IImapSpoolWorker imapSpoolWorker)
        {
            // Must run on the spooler context thread, because the worker lists read and rebuilt
            // below are not locked.
            imapSpoolerDispatcher.VerifyAccess();

            var connectedWorkersCount = allSpoolWorkers.Count(w => w.NetworkStatus == OfficeSuite.Organizer.Common.NetworkStatus.Online);

            // Spooler status follows the first worker up and the last worker down. With three
            // workers, the first to reach Online makes the count 1 and sets the spooler Online;
            // the second and third give counts 2 and 3 and change nothing. Going down, only the
            // worker whose change leaves the count at 0 passes its status on.
            if (connectedWorkersCount == 1 && imapSpoolWorker.NetworkStatus == OfficeSuite.Organizer.Common.NetworkStatus.Online
                || connectedWorkersCount == 0 && imapSpoolWorker.NetworkStatus != OfficeSuite.Organizer.Common.NetworkStatus.Online)
            {
                NetworkStatus = imapSpoolWorker.NetworkStatus;
            }

            // Intermediate statuses update nothing further; only reaching Online or Offline
            // triggers a full role reassignment.
            if (imapSpoolWorker.NetworkStatus == OfficeSuite.Organizer.Common.NetworkStatus.Online ||
                imapSpoolWorker.NetworkStatus == OfficeSuite.Organizer.Common.NetworkStatus.Offline)
            {
                await OnWorkerConnectedOrDisconnected(imapSpoolWorker);
            }
        }


        /// <summary>
        /// Rebuilds worker roles: stops every worker, resets their command sets, collects the
        /// Online ones and recreates the behavior.
        /// </summary>
        private async Task OnWorkerConnectedOrDisconnected(IImapSpoolWorker spoolWorker)
        {
            imapSpoolerDispatcher.VerifyAccess();

            //No need to stop and reassign if another roles assignment is in progress already.
            //This may happen, for example if a specialized command is processed on a given worker
            //causing it to disconnect and then connect.
            if (assigningRoles)
                return;

            try
            {
                // Set before the first await, so status changes raised while workers stop return
                // early instead of starting a second reassignment.
                assigningRoles = true;

                // Emptied first so loop passes that run during the awaits below dispatch nothing.
                authenticatedWorkers.Clear();
                logger.LogInfo($"ImapSpoolWorkerPool: Worker IsReadyChanged changed. Waiting for all workers to complete");

                //In all cases, stop workers, reassign Ids, restart 
                await Task.WhenAll(allSpoolWorkers.Select(w => w.StopAsync(WorkerStopReason.NotSpecified)));

                logger.LogInfo($"ImapSpoolWorkerPool: All workers completed.");

                foreach (var worker in allSpoolWorkers)
                {
                    // An empty set makes GetFreeWorker skip this worker until its supported
                    // commands are filled again.
                    worker.SupportedCommands = new HashSet<ImapCommandTypes>();

                    if (worker.NetworkStatus == OfficeSuite.Organizer.Common.NetworkStatus.Online)
                        authenticatedWorkers.Add(worker);
                }

                // Local count of authenticated workers, shadowing the pool size field.
                int numberOfWorkers = authenticatedWorkers.Count;

                // With no authenticated worker the previous behavior is kept, not replaced.
                if (numberOfWorkers > 0)
                    spoolWorkersBehavior = spoolWorkerBehaviorFactory(authenticatedWorkers);

                logger.LogInfo($"Total number of authenticated workers={numberOfWorkers}");

                // Wakes the loop so queued commands reach the rebuilt worker set.
                Signal();
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
            finally
            {
                // Cleared even after a failure, so a later status change can still reassign roles.
                assigningRoles = false;
            }
        }

        private IImapSpoolWorker GetFreeWorker(ImapCommandTypes type)
        {
            // Returns the first authenticated worker, in list order, that supports the type and is
            // idle, or null if none does.
            return authenticatedWorkers.Where(w => w.SupportedCommands.Contains(type) && !w.IsWorking).FirstOrDefault();
        }

        private async Task StopAllWorkersAsync(CancellationToken cancellationToken)
        {
            using (var cancellationTokenTaskSource = new CancellationTokenTaskSource(cancellationToken))
            {
                // Waits for the authenticated workers to stop or for cancellation, whichever comes
                // first; on cancellation it returns without waiting, and the stop tasks keep
                // running.
                await Task.WhenAny(Task.WhenAll(authenticatedWorkers.Select(w => w.StopAsync(WorkerStopReason.NotSpecified))), cancellationTokenTaskSource.Task);
            }
        }



        private Task StopWorkerIfNecessary(WorkerCancellationContext context, CancellationToken cancellationToken)
        {
            // Delegates to the behavior, which decides from queue state which workers to stop.
            return spoolWorkersBehavior.StopWorkerIfNecessary(context, cancellationToken);
        }

        public OperationStatus OperationStatus
        {
            get
            {
                lock (statusLock)
                {
                    return operationStatus;
                }
            }

            private set
            {
                var changed = false;

                lock (statusLock)
                {
                    // The event is raised after the lock is released, so subscribers that read the
                    // status do not run while the lock is held.
                    if (!operationStatus.Equals(value))
                    {
                        changed = true;
                        operationStatus = value;
                    }
                }

                if (changed)
                {
                    OperationStatusChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public NetworkStatus NetworkStatus
        {
            get
            {
                lock (statusLock)
                {
                    return spoolState;
                }
            }

            private set
            {
                var changed = false;

                lock (statusLock)
                {
                    // Same pattern as OperationStatus: compare and store under the lock, notify
                    // outside it, and only on a real change.
                    if (spoolState != value)
                    {
                        changed = true;
                        spoolState = value;
                    }
                }

                if (changed)
                {
                    NetworkStatusChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The selected folder is the one currently seen and can be modified, and for this folder we want to be in continuous idle.
        /// We do not automatically modify the status of messages when viewing them. The modified status can only be changed by a user action.
        /// </summary>
        public int SelectedFolderId
        {
            private get
            {
                // Readable only inside the spooler and only on its context thread.
                imapSpoolerDispatcher.VerifyAccess();

                return selectedFolderId;
            }
            set
            {
                imapSpoolerDispatcher.VerifyAccess();

                // Assigning the current id is a no-op, so no folder update and no loop wakeup
                // happen.
                if (selectedFolderId != value)
                {
                    selectedFolderId = value;
                    OnSelectedFolderChanged();
                }
            }
        }

        /// <summary>
        /// The inbox folder is the one for which we try to start an immediate idle thread, if there is a free thread available,
        /// meaning that we are fast and ready to process new messages.
        /// </summary>
        public int InboxFolderId
        {
            private get
            {
                imapSpoolerDispatcher.VerifyAccess();

                return inboxFolderId;
            }
            set
            {
                imapSpoolerDispatcher.VerifyAccess();

                if (inboxFolderId != value)
                {
                    inboxFolderId = value;
                    OnInboxFolderChanged();
                }
            }
        }

        private void OnInboxFolderChanged()
        {
            imapSpoolerDispatcher.VerifyAccess();

            // Forwards the id to the folder synchronizer and wakes the loop so idle and folder
            // work can be reconsidered.
            synchronizationFolders.InboxFolderId = InboxFolderId;
            Signal();
        }

        private void OnSelectedFolderChanged()
        {
            imapSpoolerDispatcher.VerifyAccess();

            synchronizationFolders.SelectedFolderId = SelectedFolderId;
            Signal();
        }


        /// <summary>
        /// The loop runs until the passed token is cancelled; waits and worker calls use the
        /// constructor's shutdown token instead. Errors within a pass are logged and sent to
        /// telemetry, and the loop goes on.
        /// </summary>
        public async Task StartProcessingCommands(CancellationToken shutdownToken)
        {
            while (!shutdownToken.IsCancellationRequested)
            {
                if (!processingExclusiveCommands)
                {
                    try
                    {
                        // An exclusive account command takes priority over all other work in this
                        // pass.
                        if (synchronizationAccount.CommandTypes.Contains(ImapCommandTypes.Exclusive))
                        {
                            logger.LogDebug($"Preparing to execute account commands. Stopping working workers...");

                            // Returns early if shutdown is requested during the stop.
                            await StopAllWorkersAsync(shutdownToken);

                            logger.LogDebug("Workers stoppped");

                            if (!shutdownToken.IsCancellationRequested && authenticatedWorkers.Count() > 0)
                            {
                                // The exclusive work goes to one worker that supports Exclusive;
                                // if none does, the pass ends and the command stays queued.
                                var accountCommandWorker = GetFreeWorker(ImapCommandTypes.Exclusive);

                                if (accountCommandWorker != null)
                                {
                                    logger.LogDebug($"Start exclusive processing account commands");

                                    try
                                    {
                                        bool done = false;

                                        while (!shutdownToken.IsCancellationRequested && !done)
                                        {
                                            // Runs account commands one after another on the same
                                            // worker until a call processes nothing. With three
                                            // queued commands this makes four calls, the last
                                            // returning false.
                                            done = !await TryProcessAccountCommandAsync(accountCommandWorker);
                                        }
                                    }
                                    finally
                                    {
                                        processingExclusiveCommands = false;
                                    }
                                    logger.LogDebug($"Done exclusive processing account commands");
                                }
                            }
                        }
                        else
                        {
                            if (authenticatedWorkers.Count() > 0)
                            {
                                // The behavior may stop workers; this call is not awaited, so the
                                // dispatch below goes on at once.
                                StopWorkerIfNecessary(new WorkerCancellationContext(synchronizationAccount, synchronizationFolders), shutdownToken).Forget(logger);

                                if (synchronizationAccount.CommandTypes.Count > 0)
                                {
                                    // Each currently idle worker is offered an account command;
                                    // the calls are not awaited.
                                    foreach (var worker in authenticatedWorkers.Where(w => !w.IsWorking).ToArray())
                                    {
                                        TryProcessAccountCommandAsync(worker).Forget(logger);
                                    }
                                }

                                imapSpoolerDispatcher.VerifyAccess();

                                // The idle list is taken again, and each worker found idle is
                                // offered a folder command.
                                foreach (var worker in authenticatedWorkers.Where(w => !w.IsWorking).ToArray())
                                {
                                    TryProcessCommandAsync(worker).Forget(logger);
                                }

                                // Last, a free worker that supports ModifyIndex, if any, is
                                // offered IMAP idle.
                                TryStartImapIdleFolders();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        telemetry.SendException(ex, false);
                        logger.LogError(ex);
                    }
                }

                // Returns on Signal or shutdown; cancellation is swallowed there, so the while
                // condition ends the loop.
                await WaitForSignal();
            }
        }

        private void TryStartImapIdleFolders()
        {
            // Only one idle attempt is made per loop pass.
            var worker = GetFreeWorker(ImapCommandTypes.ModifyIndex);
            if (worker != null)
                TryStartImapIdle(worker).Forget(logger);
        }


        private async Task TryStartImapIdle(IImapSpoolWorker worker, CancellationToken gracefullCancellationToken = default)
        {
            bool imapIdleStarted = false;
            try
            {
                // The graceful token is default from the only shown caller, so only shutdown can
                // cancel the start; cancellation is swallowed and other failures are logged.
                imapIdleStarted = await synchronizationFolders.TryStartImapIdleAsync(worker, gracefullCancellationToken, shutdownToken);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
            finally
            {
                // The loop is woken only when idle actually started, so it can dispatch to the
                // workers that are still free.
                if (imapIdleStarted)
                {
                    Signal();
                }
            }
        }

        private async Task WaitForSignal()
        {
            try
            {
                await loopEvent.WaitAsync(shutdownToken);
                // The next loop pass resumes asynchronously on the current context instead of
                // running inline after the wait completes.
                await Task.Yield();
            }
            catch (OperationCanceledException)
            {
            }
        }

        private async Task TryProcessCommandAsync(IImapSpoolWorker worker)
        {
            bool folderProcessed = false;

            try
            {
                // A failure is logged and leaves folderProcessed false, so no wakeup follows.
                folderProcessed = await synchronizationFolders.TryProcessFolderAsync(worker, default, shutdownToken);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
            finally
            {
                // After a folder command the loop is woken to look for more work.
                if (folderProcessed)
                {
                    Signal();
                }
            }
        }

        private async Task<bool> TryProcessAccountCommandAsync(IImapSpoolWorker worker)
        {
            // Unlike the folder path, exceptions are not caught here; from the loop's awaited
            // exclusive path they reach its catch, and from the not-awaited calls they go to the
            // logger.
            bool accountCommandProcessed = await synchronizationAccount.TryProcessCommandAsync(worker, shutdownToken, shutdownToken);

            if (accountCommandProcessed)
            {
                Signal();
            }

            return accountCommandProcessed;
        }

        private readonly ISynchronizationFolders synchronizationFolders;

        /// <summary>
        /// The loop's only wakeup source; every enqueue and every successful piece of work calls
        /// it.
        /// </summary>
        private void Signal()
        {
            loopEvent.Set();
        }

        public Task AddCommandToQueue<TCommand>(TCommand command, ExecutionPriority priority, CancellationToken uiCancellationToken)
            where TCommand : class, ICommand
        {
            // Ignored commands complete at once and never reach a queue.
            if (this.IsIgnoredCommand(command))
            {
                return Task.CompletedTask;
            }

            // The folder check comes first, so a command that is also an account command goes to
            // the folder queue.
            if (command is IFolderCommand folderCommand)
            {
                return this.AddFolderCommandToQueue<TCommand>(folderCommand, priority, uiCancellationToken);
            }

            if ((imapCommandMetadata.IsAccountCommand(command)))
            {
                return this.AddAccountCommandToQueue<TCommand>(command, priority, uiCancellationToken);
            }

            // Any command that is neither folder nor account throws synchronously, before a task
            // is returned.
            throw new NotImplementedException("Unsupported command type");
        }

        public Task<TResult> AddCommandToQueue<TCommand, TResult>(TCommand command, ExecutionPriority priority, CancellationToken uiCancellationToken)
            where TCommand : class, ICommand<TResult>
        {
            if (this.IsIgnoredCommand(command))
            {
                // Ignored commands complete with the result type's default value.
                return Task.FromResult((TResult)default);
            }

            if (command is IFolderCommand folderCommand)
            {
                return this.AddFolderCommandToQueue<TCommand, TResult>(folderCommand, priority, uiCancellationToken);
            }

            if ((imapCommandMetadata.IsAccountCommand(command)))
            {
                return this.AddAccountCommandToQueue<TCommand, TResult>(command, priority, uiCancellationToken);
            }

            throw new NotImplementedException("Unsupported command type");
        }

        private Task AddAccountCommandToQueue<TCommand>(TCommand command, ExecutionPriority priority, CancellationToken uiCancellationToken)
            where TCommand : class, ICommand
        {
            // The command task carries both the caller's UI token and the spooler's shutdown
            // token; the caller receives its Task while the command sits in the account queue.
            var commandTask = new CommandTask<TCommand>(command, priority, uiCancellationToken, shutdownToken);
            synchronizationAccount.Enqueue(commandTask);
            Signal();
            return commandTask.Task;
        }

        private Task<TResult> AddAccountCommandToQueue<TCommand, TResult>(TCommand command, ExecutionPriority priority, CancellationToken uiCancellationToken)
            where TCommand : class, ICommand<TResult>
        {
            var commandTask = new CommandTask<TCommand, TResult>(command, priority, uiCancellationToken, shutdownToken);
            synchronizationAccount.Enqueue(commandTask);
            Signal();
            return commandTask.Task;
        }

        private Task AddFolderCommandToQueue<TCommand>(IFolderCommand command, ExecutionPriority priority, CancellationToken uiCancellationToken)
           where TCommand : class, ICommand
        {
            // The as cast to TCommand succeeds when called from AddCommandToQueue, since the
            // folder command there is that same TCommand instance.
            var commandTask = new CommandTask<TCommand>(command as TCommand, priority, uiCancellationToken, shutdownToken);
            synchronizationFolders.Enqueue(commandTask as IBaseCommandTask<IFolderCommand>);
            Signal();
            return commandTask.Task;
        }

        private Task<TResult> AddFolderCommandToQueue<TCommand, TResult>(IFolderCommand command, ExecutionPriority priority, CancellationToken uiCancellationToken)
            where TCommand : class, ICommand<TResult>
        {
            // Same as the untyped overload, but the returned task carries a result.
            var commandTask = new CommandTask<TCommand, TResult>(command as TCommand, priority, uiCancellationToken, shutdownToken);
            synchronizationFolders.Enqueue(commandTask as IBaseCommandTask<IFolderCommand>);
            Signal();
            return commandTask.Task;
        }

        private bool IsIgnoredCommand<TCommand>(TCommand command)
        {
            bool ignored = false;

            // An exact type match; subclasses of this command are not ignored.
            if (command.GetType() == typeof(OfficeSuite.Mail.Core.Commands.SearchMailAddressesCommand))
            {
                ignored = true;
            }

            return ignored;
        }


        /// <summary>
        /// Tears the spooler down: disposes both queues, destroys all workers in parallel, then
        /// detaches handlers.
        /// </summary>
        public async Task DestroyAsync()
        {
            // Queues are disposed before the workers are destroyed.
            synchronizationAccount.Dispose();
            synchronizationFolders.Dispose();

            var tasks = new List<Task>();

            foreach (var spoolWorker in allSpoolWorkers)
            {
                tasks.Add(spoolWorker.DestroyAsync());
            }

            try
            {
                logger.LogDebug($"{className} Waiting for all workers to complete");
                // A failure from any worker is logged, and the handlers below are still detached.
                await Task.WhenAll(tasks);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }

            foreach (var spoolWorker in allSpoolWorkers)
            {
                // Handlers stay attached until every worker is destroyed, so status events raised
                // during destruction still reach the spooler.
                spoolWorker.NetworkStatusChanged -= Worker_NetworkStatusChanged;
                spoolWorker.OperationStatusChanged -= Worker_OperationStatusChanged;
                spoolWorker.AuthenticationError -= Worker_AuthenticationError;
                spoolWorker.CertificateValidationError -= Worker_CertificateValidationError;
            }
        }
    }
}
