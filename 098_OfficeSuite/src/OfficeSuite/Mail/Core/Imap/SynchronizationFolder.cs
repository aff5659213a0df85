/*
 * Keeps a per-folder priority queue of IMAP commands and either drains it through a spool worker
 * or runs an IDLE command on the folder. Enqueue inserts a task and then disturbs whatever is
 * running: it stops an active idle, or asks the current worker whether its running command should
 * be cancelled for the new one. DoWorkAsync records the worker, runs the supported commands one
 * after another until none are left, and on cancellation requeues a clone of the interrupted task
 * or cancels it. StartIdleAsync, StopIdle and Dispose share idleTask and the idle cancellation
 * source, and a non-null idleTask is what marks the folder as idling.
 */
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using OfficeSuite.Organizer.Core.Sync.Priority;
using OfficeSuite.Framework;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Mail.Core.Imap;

internal class SynchronizationFolder : IDisposable
{
    /// <summary>
    /// Created in the constructor with the command metadata and disposed in Dispose; it decides
    /// ordering and which commands a worker may take.
    /// </summary>
    private ImapPriorityQueue queue;
    private readonly ILogger logger;
    private readonly IImapCommandMetadata imapCommandMetadata;
    /// <summary>
    /// Non-null only while DoWorkAsync is running, so Enqueue can ask the active worker to preempt
    /// its current command.
    /// </summary>
    private IImapSpoolWorker worker;
    /// <summary>
    /// Holds the worker's Execute task for the IDLE command from its start until the finally block
    /// of StartIdleAsync.
    /// </summary>
    private Task idleTask;
    private readonly IImapSpoolerThreadIdentity imapSpoolerThreadIdentity;
    /// <summary>
    /// A new source is made for each idle; StopIdle and Dispose cancel it to end the idle early.
    /// </summary>
    private CancellationTokenSource cancelIdleCancellationTokenSource;
    private readonly int folderId;
    private bool disposed;

    public SynchronizationFolder(
        int folderId,
        ILogger logger,
        IImapCommandMetadata imapCommandMetadata,
        IImapSpoolerThreadIdentity imapSpoolerThreadIdentity)
    {
        // The check runs before any state is created, so a folder can only be built on the spooler
        // thread.
        imapSpoolerThreadIdentity.VerifyAccess();

        this.queue = new ImapPriorityQueue(imapCommandMetadata);

        this.logger = logger;
        this.imapCommandMetadata = imapCommandMetadata;
        this.imapSpoolerThreadIdentity = imapSpoolerThreadIdentity;
        this.folderId = folderId;
    }

    public int FolderId
    {
        get
        {
            imapSpoolerThreadIdentity.VerifyAccess();

            return this.folderId;
        }
    }

    private bool IsInIdle => this.idleTask != null;

    public HashSet<ImapCommandTypes> CommandTypes => this.queue.CommandTypes;

    public bool HasCommands => !this.queue.IsEmpty;

    public void Enqueue(
        IBaseCommandTask<IFolderCommand> task,
        ExecutionPriority priority)
    {
        CheckDisposed();

        imapSpoolerThreadIdentity.VerifyAccess();

        // Interactive tasks jump to the head of the queue; all others take the position the
        // queue's own ordering gives them.
        if (task.Priority == ExecutionPriority.Interactive)
        {
            this.queue.InsertFirst(task);
        }
        else
        {
            this.queue.Enqueue(task);
        }

        // While idling the worker is held by the IDLE command, so new work first ends the idle;
        // StopIdle is started without being awaited so Enqueue returns at once.
        if (this.IsInIdle)
        {
            TaskExtensions.Forget(
                StopIdle(),
                this.logger);
        }
        else if (this.worker != null && this.worker.RequestCancelIfNecessary(this.imapCommandMetadata, task, priority))
        {
            // The worker decides from the metadata, the task and the priority whether its running
            // command should yield; here a true result is only logged.
            this.logger.LogDebug($"SynchronizationFolder with {nameof(this.FolderId)}={this.FolderId}: Request for cancelling current command with priority {this.worker.ExecutingCommandPriority} was sent, because command with higher priority {priority} was queued.");
        }
    }

    public async Task<IImapSpoolWorker> DoWorkAsync(
        IImapSpoolWorker imapSpoolWorker,
        CancellationToken gracefulCancellationToken,
        CancellationToken shutdownCancellationToken)
    {
        CheckDisposed();

        this.imapSpoolerThreadIdentity.VerifyAccess();

        // Set before the loop so a concurrent Enqueue can preempt, and cleared in the finally
        // block whatever the outcome.
        this.worker = imapSpoolWorker;

        // Declared outside the try so the catch blocks know which task was running when the
        // exception was thrown.
        ICommandTask syncTask = null;

        try
        {
            while (true)
            {
                // Call CheckDisposed everytime so we will stop faster in case we reached during this await
                CheckDisposed();

                // Only commands the worker supports are taken; null means nothing runnable
                // remains, which ends the loop and hands the worker back.
                syncTask = this.queue.Dequeue(imapSpoolWorker.SupportedCommands);

                if (syncTask == null)
                {
                    break;
                }

                // Each command is awaited before the next dequeue, so a folder runs at most one
                // command at a time in this loop.
                await imapSpoolWorker.Execute(syncTask, gracefulCancellationToken, shutdownCancellationToken);
            }
        }
        catch (OperationCanceledException ex)
        {
            imapSpoolerThreadIdentity.VerifyAccess();
            this.logger.LogInfo(
                $"{nameof(SynchronizationFolder)} " +
                $"{nameof(this.FolderId)}={this.FolderId}" +
                ": Command cancelled.");

            // When the shutdown token has fired, the interrupted task is neither requeued nor
            // cancelled here.
            if (syncTask != null)
            {
                if (!shutdownCancellationToken.IsCancellationRequested)
                {
                    // A task preempted by a higher priority goes back into the queue as a clone at
                    // its cancellation priority, so it runs again later.
                    if (syncTask.IsCancelledByPriority)
                    {
                        this.queue.PrependDeprioritized(
                            syncTask.Clone() as IBaseCommandTask<ICommand>,
                            syncTask.CancellationPriority);

                        this.logger.LogDebug($"{ex.GetType()} Task Deprioritized.");
                    }
                    else if (imapSpoolWorker.LastStopReason == WorkerStopReason.SelectedFolderRequiresWorker)
                    {
                        this.queue.PrependDeprioritized(
                            syncTask.Clone() as IBaseCommandTask<ICommand>,
                            syncTask.Priority);

                        this.logger.LogDebug($"{ex.GetType()} Task Deprioritized.");
                    }
                    else
                    {
                        // Any other cancellation completes the task as cancelled with the token
                        // carried by the exception.
                        syncTask?.TrySetCanceled(ex.CancellationToken);
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Any other failure faults the running task with a SpoolerException and ends the loop;
            // commands still queued stay for a later call.
            syncTask?.TrySetException(
                new SpoolerException(
                    "An error occurred while executing command",
                    e));

            this.logger.LogError(e);
        }
        finally
        {
            this.worker = null;
        }

        return imapSpoolWorker;
    }

    public async Task StartIdleAsync(
        IImapSpoolWorker imapSpoolWorker,
        CancellationToken gracefullCancellationToken,
        CancellationToken shutdownCancellationToken)
    {
        CheckDisposed();

        // Only one idle per folder is allowed; a second call while one is running throws.
        if (this.IsInIdle)
        {
            throw new InvalidOperationException();
        }

        try
        {
            this.cancelIdleCancellationTokenSource = new CancellationTokenSource();
            // The linked token ends the idle on a graceful stop or on StopIdle; the shutdown token
            // is passed to the command and to Execute separately.
            using var combinedCts = CancellationTokenSource.CreateLinkedTokenSource(
                gracefullCancellationToken,
                this.cancelIdleCancellationTokenSource.Token);

            // The keep-alive timer is paused for the whole idle and restarted in the finally
            // block.
            imapSpoolWorker.StopKeepAliveTimer();

            var command = new CommandTask<IdleCommand>(
                new IdleCommand(this.FolderId),
                ExecutionPriority.Background,
                combinedCts.Token,
                shutdownCancellationToken);

            this.logger.LogInfo($"Imap Idle starting on {nameof(this.FolderId)}={this.FolderId}");

            // idleTask is stored before the await so Enqueue and StopIdle can see the idle while
            // it runs.
            this.idleTask = imapSpoolWorker.Execute(
                command,
                combinedCts.Token,
                shutdownCancellationToken);

            await this.idleTask;
        }
        catch (OperationCanceledException)
        {
            this.logger.LogInfo(
                $"{nameof(SynchronizationFolder)} " +
                $"{nameof(this.FolderId)}={this.FolderId}" +
                ": Idle cancelled.");
        }
        catch (Exception ex)
        {
            this.logger.LogError(ex);
        }
        finally
        {
            // Cleared in every outcome so IsInIdle turns false and a later StartIdleAsync is
            // allowed.
            this.idleTask = null;
            this.cancelIdleCancellationTokenSource?.Dispose();
            this.cancelIdleCancellationTokenSource = null;
            imapSpoolWorker.StartKeepAliveTimer();
        }
    }

    public async Task StopIdle()
    {
        // Cancels the idle and then waits for it to finish; any exception is ignored because
        // StartIdleAsync already handles it.
        this.cancelIdleCancellationTokenSource?.Cancel();

        try
        {
            if (this.idleTask != null)
            {
                await this.idleTask;
            }
        }
        catch (Exception)
        {
        }
    }

    private void CheckDisposed()
    {
        if (this.disposed)
        {
            throw new ObjectDisposedException(GetType().ToString());
        }
    }

    /// <summary>
    /// Repeated calls do nothing; a running idle is cancelled but not awaited before the queue is
    /// disposed.
    /// </summary>
    public void Dispose()
    {
        imapSpoolerThreadIdentity.VerifyAccess();

        if (!this.disposed)
        {
            this.cancelIdleCancellationTokenSource?.Cancel();
            this.cancelIdleCancellationTokenSource?.Dispose();
            this.cancelIdleCancellationTokenSource = null;

            this.queue.Dispose();

            this.disposed = true;
        }
    }
}
