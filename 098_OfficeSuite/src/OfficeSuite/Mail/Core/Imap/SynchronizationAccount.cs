/*
 * Holds one account's queue of IMAP command tasks and hands them to spool workers. Enqueue adds a
 * task and may ask the worker currently running this account's command to cancel, so the new task
 * can run sooner. TryProcessCommandAsync dequeues a task the worker supports and records that
 * worker while it executes. On cancellation it either puts a clone back at the front of the queue
 * or cancels the task.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using OfficeSuite.Organizer.Core.Sync.Priority;

namespace OfficeSuite.Mail.Core.Imap;

internal class SynchronizationAccount : ISynchronizationAccount
{
	private readonly ImapPriorityQueue accountCommandsQueue;
	private readonly ILogger logger;
	private readonly IImapCommandMetadata imapCommandMetadata;
	private readonly IImapSpoolerDispatcher imapSpoolerDispatcher;

	/// <summary>
	/// Set only while TryProcessCommandAsync is executing a task, so Enqueue can preempt it; null
	/// otherwise.
	/// </summary>
	private IImapSpoolWorker? accountCommandWorker;
	private bool isDisposed = false;

	public SynchronizationAccount(ILogger logger, IImapCommandMetadata imapCommandMetadata, IImapSpoolerDispatcher imapSpoolerDispatcher)
	{
		accountCommandsQueue = new ImapPriorityQueue(imapCommandMetadata);
		this.logger = logger;
		this.imapCommandMetadata = imapCommandMetadata;
		this.imapSpoolerDispatcher = imapSpoolerDispatcher;
	}

	public HashSet<ImapCommandTypes> CommandTypes => this.accountCommandsQueue.CommandTypes;

	public void Enqueue(IBaseCommandTask<ICommand> task)
	{
		CheckDisposed();

		accountCommandsQueue.Enqueue(task);

		this.accountCommandWorker.RequestCancelIfNecessary(this.imapCommandMetadata, task, task.Priority);
	}

	private void CheckDisposed()
	{
		if (isDisposed)
		{
			throw new ObjectDisposedException(nameof(SynchronizationAccount));
		}
	}

	/// <summary>
	/// Returns false only when no supported task was queued; a dequeued task counts as processed
	/// even if it failed or was cancelled.
	/// </summary>
	public async Task<bool> TryProcessCommandAsync(IImapSpoolWorker worker, CancellationToken gracefullToken, CancellationToken shutdownToken)
	{
		CheckDisposed();

		IBaseCommandTask<ICommand>? task = null;
		var isTaskProcessed = false;
		try
		{
			task = accountCommandsQueue.Dequeue(worker.SupportedCommands);
			if (task == null)
			{
				return isTaskProcessed;
			}

			this.accountCommandWorker = worker;
			isTaskProcessed = true;
			await worker.Execute(task, gracefullToken, shutdownToken).ConfigureAwait(false);
		}
		catch (OperationCanceledException ex)
		{
			this.imapSpoolerDispatcher.VerifyAccess();
			logger.LogInfo($"SynchronizationAccount: Command cancelled.");
			if (task != null)
			{
				// A task preempted by higher-priority work is requeued as a clone at its
				// cancellation priority.
				if (task.IsCancelledByPriority)
				{
					accountCommandsQueue.PrependDeprioritized(task.Clone() as ICommandTask<ICommand>, task.CancellationPriority);
					logger.LogDebug($"Task Deprioritized.");
				}
				else if (worker.LastStopReason == WorkerStopReason.SelectedFolderRequiresWorker)
				{
					// When the task was cancelled because its selected folder needs the worker,
					// the clone keeps the task's own priority.
					accountCommandsQueue.PrependDeprioritized(task.Clone() as IBaseCommandTask<ICommand>, task.Priority);
					logger.LogDebug($"{ex.GetType()} Task Deprioritized.");
				}
				else
				{
					task.TrySetCanceled(ex.CancellationToken);
				}
			}
		}
		catch (Exception ex)
		{
			// The failure reaches the task wrapped in a SpoolerException.
			task?.TrySetException(new SpoolerException("An error occurred while executing command", ex));
			logger.LogError(ex);
		}
		finally
		{
			this.accountCommandWorker = null;
		}

		return isTaskProcessed;
	}

	public void Dispose()
	{
		if (!isDisposed)
		{
			isDisposed = true;
			this.accountCommandsQueue.Dispose();
		}
	}
}
