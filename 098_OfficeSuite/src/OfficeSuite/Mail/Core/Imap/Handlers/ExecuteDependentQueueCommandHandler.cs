/*
 * Replays queued offline mail operations against the IMAP server one at a time, then reconciles
 * local message folder ids once nothing is left to replay. Each pass peeks the head operation,
 * maps its type to a folder or message command, and runs it synchronously through the command bus
 * with the same context and tokens. An operation is removed after it succeeds or fails with a
 * non-network error, while network failures and cancellation leave it at the head and rethrow,
 * ending the replay. Folder ids are reset only after the loop drains normally.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MailKit;
using MailKit.Net.Imap;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Enums;
using OfficeSuite.Mail.Storage.Events;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Core.Sync.Execution;
using System.Linq;

namespace OfficeSuite.Mail.Core.Imap.Handlers;

internal class ExecuteDependentQueueCommandHandler : ICommandHandler<ExecuteDependentQueueCommand, ImapCommandExecutionContext>
{
	private readonly ILogger logger;
	private readonly IMailOperations mailOperationQueue;
	private readonly IObserver<ActivityInfo> activityObserver;
	private readonly IMailAccountDbContext mailAccountDbContext;
	private readonly ICommandBus commandBus;
	private readonly IObserver<MailMessagesEventArgs> mailMessagesObserver;

	public ExecuteDependentQueueCommandHandler(
		IObserver<ActivityInfo> activityObserver,
		ILogger logger,
		IMailOperations mailOperationQueue,
		IMailAccountDbContext mailAccountDbContext,
		ICommandBus commandBus,
		IObserver<MailMessagesEventArgs> mailMessagesObserver)
	{
		this.logger = logger;
		this.mailOperationQueue = mailOperationQueue;
		this.activityObserver = activityObserver;
		this.mailAccountDbContext = mailAccountDbContext;
		this.commandBus = commandBus;
		this.mailMessagesObserver = mailMessagesObserver;
	}

	public Task Execute(ExecuteDependentQueueCommand command,
		ImapCommandExecutionContext context,
		CancellationToken gracefulCancellationToken,
		CancellationToken shutdownCancellationToken)
	{
		// Peek leaves the operation queued; only the finally block below removes it, so an aborted
		// replay finds it again at the head next time.
		var mailOp = mailOperationQueue.Peek();

		while (mailOp is not null)
		{
			var operationException = false;

			try
			{
				// Operation types without a case fall to default and are then removed without any
				// command being run.
				switch (mailOp.OperationType)
				{
					case OperationTypes.FolderCreate:
						// GetAwaiter().GetResult() blocks so operations run strictly in queue
						// order, and surfaces the original exception rather than an
						// AggregateException, so the typed catch filters below can match it.
						commandBus.Execute<CreateFolderCommand, ImapCommandExecutionContext>(
							new CreateFolderCommand(mailOp), context, gracefulCancellationToken, shutdownCancellationToken).GetAwaiter().GetResult();
						break;

					case OperationTypes.FolderRenameMove:
						commandBus.Execute<RenameOrMoveFolderCommand, ImapCommandExecutionContext>(
							new RenameOrMoveFolderCommand(mailOp), context, gracefulCancellationToken, shutdownCancellationToken).GetAwaiter().GetResult();
						break;

					case OperationTypes.FolderDelete:
						commandBus.Execute<DeleteFolderCommand, ImapCommandExecutionContext>(
							new DeleteFolderCommand(mailOp), context, gracefulCancellationToken, shutdownCancellationToken).GetAwaiter().GetResult();
						break;

					case OperationTypes.MessageMove:
						commandBus.Execute<MoveMessageCommand, ImapCommandExecutionContext>(
							new MoveMessageCommand(mailOp), context, gracefulCancellationToken, shutdownCancellationToken).GetAwaiter().GetResult();
						break;

					case OperationTypes.MessageCopy:
						commandBus.Execute<CopyMessageCommand, ImapCommandExecutionContext>(
							new CopyMessageCommand(mailOp), context, gracefulCancellationToken, shutdownCancellationToken).GetAwaiter().GetResult();
						break;

					default:
						break;
				}
			}
			catch (Exception e) when (e is ServiceNotConnectedException ||
									  e is System.IO.IOException ||
									  e is System.Net.Sockets.SocketException)
			{
				// The flag keeps the operation queued, and the rethrow stops the loop so later
				// operations are not replayed ahead of it.
				operationException = true;
				logger.LogError(e);
				activityObserver?.OnNext(new ActivityInfo(Activity.OperationFailedBecauseOfNetworkError, ActivityType.Error, e.Message));
				throw;
			}
			// A cancelled replay keeps its operation queued, to be replayed on the next run.
			catch (OperationCanceledException)
			{
				operationException = true;
				throw;
			}
			catch (Exception e)
			{
				// Any other error is only logged; the flag stays false, so the operation is
				// removed and the loop moves on instead of retrying it forever.
				logger.LogError(e);
			}
			finally
			{
				if (!operationException)
					mailOperationQueue.Remove(mailOp);
			}

			// The loop ends when Peek returns null.
			mailOp = mailOperationQueue.Peek();
		}

		// Reached only when the loop finishes without a rethrow.
		ResetMessageFolderIdsToRemote();

		return Task.CompletedTask;
	}

	private void ResetMessageFolderIdsToRemote()
	{
		using (var t = mailAccountDbContext.BeginTransaction())
		{
			// Rechecks inside the transaction that the stored operations table is empty; if any
			// operation remains, nothing is changed and Commit is never called.
			if (mailAccountDbContext.MailOperations.AsEnumerable().ToList().OrderBy(op => op.Id).FirstOrDefault() is null)
			{
				// Both updates are committed together by the single Commit below.
				mailAccountDbContext.MailMessageSummaries.ResetMessageFolderIdsToRemote();
				mailAccountDbContext.MailMessageSummaries.DeleteCopiedMessagesWithoutUniqueId();

				t.Commit();
			}
		}
	}
}
