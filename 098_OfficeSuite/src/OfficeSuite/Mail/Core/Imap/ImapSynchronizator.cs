/*
 * Runs one full IMAP synchronization pass for an account by handing work to the remote service.
 * Local folders are ensured and the outbox is sent first. High-priority UI commands and
 * client-to-server syncs for dirty folders then start without being awaited. The remote folder
 * tree is synced next, after which each folder with a positive UidValidity gets a server-to-client
 * sync, and all started tasks are awaited together. Cancellation ends the pass quietly, and other
 * errors are logged rather than rethrown.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.Enums;
using ExecutionPriority = OfficeSuite.Organizer.Core.Enums.ExecutionPriority;

namespace OfficeSuite.Mail.Core.Imap;

internal class ImapSynchronizator : IMailSynchronizator
{
	private readonly ILogger logger;
	private readonly IMailFolderStructure folderStructure;
	private readonly IRemoteService remoteService;
	private readonly IMailAccountDbContext mailAccountDbContext;

	public ImapSynchronizator(ILogger logger, IRemoteService remoteService, IMailFolderStructure folderStructure, IMailAccountDbContext mailAccountDbContext)
	{
		this.logger = logger;
		this.folderStructure = folderStructure;
		this.remoteService = remoteService;
		this.mailAccountDbContext = mailAccountDbContext;
	}

	public async Task SynchronizeAsync(CancellationToken cancellationToken = default)
	{
		try
		{
			this.folderStructure.EnsureLocalFolders();
			await remoteService.SendOutboxMessagesAsync(cancellationToken).ConfigureAwait(false);
			cancellationToken.ThrowIfCancellationRequested();

			// Collects tasks started in parallel; none of them is awaited until the final WhenAll.
			var syncFolderTasks = new List<Task>();

			// Execute UI high priority commands
			syncFolderTasks.Add(remoteService.ExecuteCommandsQueueAsync(ExecutionPriority.HighUI, cancellationToken));

			// Sync dirty folders from client to server
			var dirtyLocalFolderIds = mailAccountDbContext.MailMessageSummaries.GetDirtyFolderIds();
			var dirtyLocalFolders = mailAccountDbContext.Folders.Find(dirtyLocalFolderIds);

			logger.LogInfo($"SynchronizeMessagesClientToServer: {dirtyLocalFolders.Count()} dirty folders found.");

			foreach (var localFolder in dirtyLocalFolders)
			{
				// Root and placeholder folders get no client-to-server sync.
				if (localFolder.IsRoot || localFolder.IsPlaceholder())
				{
					continue;
				}

				syncFolderTasks.Add(remoteService.SyncFolderClientToServerAsync(localFolder.Id, ExecutionPriority.HighUI, cancellationToken));
			}

			// Sync the remote folders tree.
			await remoteService.SyncFolderTreeAsync(ExecutionPriority.HighUI, true, cancellationToken).ConfigureAwait(false);
			cancellationToken.ThrowIfCancellationRequested();

			// Sync all already synchronised folders to see if they must be synchronized. 
			var folders = mailAccountDbContext.Folders.AsEnumerable().ToArray().Where(f => f.UidValidity > 0);
			// The folder list is read only after the tree sync has finished; folders whose
			// UidValidity is 0 or less get no server-to-client sync here.
			foreach (var folder in folders)
			{
				syncFolderTasks.Add(remoteService.SyncFolderServerToClientAsync(folder.Id, ExecutionPriority.HighUI, cancellationToken));
			}

			await Task.WhenAll(syncFolderTasks).ConfigureAwait(false);
		}
		catch (OperationCanceledException)
		{
			// Ignored
		}
		catch (Exception ex)
		{
			logger.LogError(ex);
		}
	}
}
