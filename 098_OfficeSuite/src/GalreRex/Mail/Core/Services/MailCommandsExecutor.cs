/*
 * Turns requests to sync folders, refresh the folder tree and download messages or message parts
 * into mail commands, and posts them to an inbound spooler at a chosen execution priority. The
 * commands come from injected factory delegates keyed by a CommandType plus a folder id, a set of
 * part ids, or a message id with a file name. The public async methods catch
 * OperationCanceledException, so a cancelled post ends quietly instead of faulting the caller.
 * SyncDirtyFoldersClientToServerAsync reads dirty folder ids from a read-only account database
 * context, posts one client-to-server command per folder next to the dependent-queue command, and
 * awaits them together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Storage;
using OfficeSuite.Storage.Interfaces;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Storage.Data;


namespace OfficeSuite.Mail.Core.Services
{
	public class MailCommandsExecutor : IMailCommandsExecutor
	{
		private readonly IInboundSpooler mailTaskDispatcher;
		/// <summary>
		/// Builds a command for a single folder id; it serves open, both sync directions and the
		/// no-token client-to-server overload.
		/// </summary>
		private readonly Func<CommandType, int, IMailCommand> folderCommandFactory;
		private readonly Func<CommandType, IMailCommand> mailCommandFactory;
		/// <summary>
		/// Builds a command over a collection of message part ids; this class only passes it a
		/// one-element array.
		/// </summary>
		private readonly Func<CommandType, IEnumerable<int>, IMailCommand> downloadMessagePartCommandFactory;
		/// <summary>
		/// Builds a download command from a message id and a target file name.
		/// </summary>
		private readonly Func<CommandType, int, string, IMailCommand> downloadMessageCommandFactory;
		private readonly ILogger logger;
		private readonly IDbContextFactory<MailAccountDbContext> accountDbContextFactory;

		public MailCommandsExecutor(
			ILogger logger,
			IDbContextFactory<MailAccountDbContext> accountDbContextFactory,
			IInboundSpooler mailTaskDispatcher
			, Func<CommandType, IMailCommand> mailCommandFactory
			, Func<CommandType, int, IMailCommand> folderCommandFactory
			, Func<CommandType, IEnumerable<int>, IMailCommand> downloadMessagePartCommandFactory
			, Func<CommandType, int, string, IMailCommand> downloadMessageCommandFactory)
		{
			this.mailTaskDispatcher = mailTaskDispatcher;
			this.folderCommandFactory = folderCommandFactory;
			this.mailCommandFactory = mailCommandFactory;
			this.downloadMessagePartCommandFactory = downloadMessagePartCommandFactory;
			this.logger = logger;
			this.accountDbContextFactory = accountDbContextFactory;
			this.downloadMessageCommandFactory = downloadMessageCommandFactory;
		}

		/// <summary>
		/// Posts the same command, at the same Normal priority, as
		/// ExecuteSyncFolderClientToServerAsync with backgroundPriority left false.
		/// </summary>
		public async Task ExecuteFolderCommandsAsync(int folderId, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var command = folderCommandFactory(CommandType.SyncFolderClientToServer, folderId);
				await mailTaskDispatcher.PostAsync(command, ExecutionPriority.Normal, cancellationToken);
			}
			catch (OperationCanceledException ex)
			{
			}
		}

		public async Task ExecuteOpenFolderAsync(int folderId, CancellationToken cancellationToken)
		{
			try
			{
				var command = folderCommandFactory(CommandType.OpenFolder, folderId);
				// Opening a folder is posted at High, as are both download requests, while syncs
				// use Normal or Background.
				await mailTaskDispatcher.PostAsync(command, ExecutionPriority.High, cancellationToken);
			}
			catch (OperationCanceledException ex)
			{
			}
		}

		public async Task ExecuteSyncFolderServerToClientAsync(int folderId, CancellationToken cancellationToken = default(CancellationToken), bool backgroundPriority = false)
		{
			try
			{
				// backgroundPriority true gives Background and false gives Normal, so a sync
				// posted here is never High.
				var priority = backgroundPriority ? ExecutionPriority.Background : ExecutionPriority.Normal;
				var command = folderCommandFactory(CommandType.SyncFolderServerToClient, folderId);
				await mailTaskDispatcher.PostAsync(command, priority, cancellationToken);
			}
			catch (OperationCanceledException ex)
			{
			}
		}

		public async Task ExecuteSyncFolderClientToServerAsync(int folderId, CancellationToken cancellationToken = default(CancellationToken), bool backgroundPriority = false)
		{
			try
			{
				var priority = backgroundPriority ? ExecutionPriority.Background : ExecutionPriority.Normal;
				var command = folderCommandFactory(CommandType.SyncFolderClientToServer, folderId);
				await mailTaskDispatcher.PostAsync(command, priority, cancellationToken);
			}
			catch (OperationCanceledException ex)
			{
			}
		}

		public async Task SyncClientToServerAsync(CancellationToken cancellationToken = default(CancellationToken), bool backgroundPriority = false)
		{
			try
			{
				var priority = backgroundPriority ? ExecutionPriority.Background : ExecutionPriority.Normal;
				// The dependent-queue command is built from its type alone, with no folder id.
				var command = mailCommandFactory(CommandType.ExecuteDependentQueue);
				await mailTaskDispatcher.PostAsync(command, priority, cancellationToken);
			}
			catch (OperationCanceledException ex)
			{
			}
		}

		/// <summary>
		/// Overload with no token: a continuation logs the post's exception only when it faults. If
		/// the post succeeds, that OnlyOnFaulted continuation is cancelled, so awaiting it throws
		/// TaskCanceledException, which the catch below absorbs. A faulted post is logged and not
		/// rethrown.
		/// </summary>
		public async Task ExecuteFolderCommandsAsync(int folderId)
		{
			try
			{
				var command = folderCommandFactory(CommandType.SyncFolderClientToServer, folderId);
				await mailTaskDispatcher.PostAsync(command, ExecutionPriority.Normal).ContinueWith(t =>
				{
					logger.LogException(t.Exception);
				}, TaskContinuationOptions.OnlyOnFaulted);
			}
			catch (OperationCanceledException ex)
			{
			}
		}

		/// <summary>
		/// Same logging pattern as the overload above, for the dependent queue;
		/// SyncDirtyFoldersClientToServerAsync is its only caller here.
		/// </summary>
		private async Task ExecuteDependentCommands()
		{
			try
			{
				var command = mailCommandFactory(CommandType.ExecuteDependentQueue);
				await mailTaskDispatcher.PostAsync(command, ExecutionPriority.Normal).ContinueWith(t =>
				{
					logger.LogException(t.Exception);
				}, TaskContinuationOptions.OnlyOnFaulted);
			}
			catch (OperationCanceledException ex)
			{
			}
		}

		public async Task SyncClientToServerAsync(int folderId, CancellationToken cancellationToken = default(CancellationToken))
		{
			// Both posts start at once and share the token. Each swallows cancellation, so the
			// combined task does not fault on a cancelled token.
			await Task.WhenAll(SyncClientToServerAsync(cancellationToken), ExecuteFolderCommandsAsync(folderId, cancellationToken));
		}

		public async Task SyncFolderTreeAsync(ExecutionPriority executionPriority, bool allowReprioritization, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				// With allowReprioritization the ordinary tree-sync command is used, otherwise the
				// non-cancellable variant; the caller chooses the priority in both cases.
				var command = allowReprioritization ? mailCommandFactory(CommandType.SyncFolderTreeCommand)
					: mailCommandFactory(CommandType.SyncFolderTreeNonCancellable);

				await mailTaskDispatcher.PostAsync(command, executionPriority, cancellationToken);
			}
			catch (OperationCanceledException ex)
			{
			}
		}

		public async Task ExecuteDownloadMessagePartContentAsync(int messagePartId, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				// The factory takes a collection, so the single id is wrapped in a one-element
				// array.
				var command = downloadMessagePartCommandFactory(CommandType.DownloadMessagePartContent, new[] { messagePartId });
				await mailTaskDispatcher.PostAsync(command, ExecutionPriority.High, cancellationToken);
			}
			catch (OperationCanceledException ex)
			{
			}
		}

		public async Task SyncDirtyFoldersClientToServerAsync()
		{
			var runningTasks = new List<Task>();
			// The dependent-queue post starts before the database read, so it runs while the dirty
			// ids are fetched.
			runningTasks.Add(ExecuteDependentCommands());

			var dirtyFoldersIds = Enumerable.Empty<int>();
			// A read-only context with default connection parameters is opened only for the query
			// and disposed before any folder is posted.
			using (var accountDbContext = accountDbContextFactory.CreateReadOnly(default(DbConnectionParams)))
			{
				dirtyFoldersIds = accountDbContext.GetDirtyFoldersIds();
			}

			foreach (var dirtyFolder in dirtyFoldersIds)
			{
				// Uses the no-token overload, so a failing folder post is logged, not thrown. With
				// no dirty folders, only the dependent-queue task is awaited.
				runningTasks.Add(ExecuteFolderCommandsAsync(dirtyFolder));
			}

			await Task.WhenAll(runningTasks);
		}

		public async Task ExecuteDownloadMessageAsync(int messageId, string fileName, CancellationToken cancellationToken)
		{
			// This source completes when the token is cancelled, so the wait below can end even if
			// the posted command never observes the token.
			var cancelTask = new TaskCompletionSource<bool>();
			var registration = cancellationToken.Register(s => ((TaskCompletionSource<bool>)s).SetResult(true), cancelTask);
			var isCancelled = cancelTask.Task;
			
			try
			{
				var command = downloadMessageCommandFactory(CommandType.DownloadMessage, messageId, fileName);
				var commandTask = mailTaskDispatcher.PostAsync(command, ExecutionPriority.High, cancellationToken);
				// Returns on whichever comes first; awaiting the finished task rethrows a command
				// fault.
				var finished = await Task.WhenAny(commandTask, isCancelled);
				await finished;
			}
			catch (OperationCanceledException ex)
			{
			}
			finally
			{
				// Removes the callback so the token no longer holds the completion source after
				// this call.
				registration.Dispose();
			}
		}

		public void ExecuteDownloadMessage(int messageId, string fileName, CancellationToken cancellationToken)
		{
			// Synchronous form: the command is posted first and cancellation is checked only
			// afterwards, so a cancelled token still leaves the command queued before the
			// exception.
			var command = downloadMessageCommandFactory(CommandType.DownloadMessage, messageId, fileName);
			mailTaskDispatcher.Post(command, ExecutionPriority.High, cancellationToken);
			cancellationToken.ThrowIfCancellationRequested();
		}
	}
}
