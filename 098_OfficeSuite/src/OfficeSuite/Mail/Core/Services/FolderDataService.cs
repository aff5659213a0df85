/*
 * Keeps a mail account's local folder table and its queue of pending server folder operations in
 * step. Every create, move, rename and delete changes Folder rows through mailAccountDbContext and
 * enqueues a MailOperation that records the change, including the old name and parent where there
 * is one. Lookups and the well-known folder properties read straight from the context's Folders
 * set. Deletion only marks data: folders get FolderForDelete, and their message summaries get the
 * Deleted flag inside a transaction before the observer is told. Moving to trash renames clashing
 * names with a numeric suffix, and UpdateFolderAsync runs its read-modify-write on the folder
 * dispatcher.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Enums;
using OfficeSuite.Mail.Storage.Events;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Threading;
using OfficeSuite.Organizer.Data;
using System.Linq;

namespace OfficeSuite.Mail.Core.Services
{
	#region FolderDataService

	/// <summary>
	/// Holds no folder state of its own; every call reads or writes through the shared db context,
	/// so the results reflect whatever is in storage at that moment.
	/// </summary>
	internal class FolderDataService : IFolderDataService
	{
		#region members
		private readonly IMailAccountDbContext mailAccountDbContext;
		private readonly IMailOperations mailOperationQueue;
		private readonly ILogger logger;
		private readonly IMailFolderActionThreadPoolDispatcher folderThreadPoolDispatcher;
		private readonly IObserver<MailMessagesEventArgs> mailMessagesObserver;
		#endregion

		#region constructors

		public FolderDataService(
			IMailAccountDbContext mailAccountDbContext,
			IMailOperations mailOperationQueue,
			ILogger logger,
			IMailFolderActionThreadPoolDispatcher folderThreadPoolDispatcher,
			IObserver<MailMessagesEventArgs> mailMessagesObserver)
		{
			this.mailAccountDbContext = mailAccountDbContext;
			this.mailOperationQueue = mailOperationQueue;
			this.folderThreadPoolDispatcher = folderThreadPoolDispatcher;
			this.logger = logger;
			this.mailMessagesObserver = mailMessagesObserver;
		}

		#endregion

		#region IFolderDataService

		public IEnumerable<Folder> GetFolders(IEnumerable<ulong> folderIds)
		{
			// Looks up the given ids in one call to Find.
			return mailAccountDbContext.Folders.Find(folderIds.ToArray());
		}

		public IEnumerable<Folder> GetAllFolders()
		{
			// ToArray materializes a snapshot, so later changes to the table do not alter the
			// returned sequence.
			return mailAccountDbContext.Folders.AsEnumerable().ToArray();
		}

		/// <summary>
		/// New mail messages will be downloaded in 'NewMessagesStagingFolder' folder. When the download is complete, each message will be moved in inbox.
		/// New Messages is a temporary staging folder for storing all messages during the mail synchronization.
		/// </summary>
		public Folder MessageDownloadFolder
			=> mailAccountDbContext.Folders.NewMessagesStagingFolder;

		public Folder RootFolder
			=> mailAccountDbContext.Folders.RootFolder;

		public Folder CompositionFolder
			=> mailAccountDbContext.Folders.CompositionFolder;

		public Folder TempFolder
			=> mailAccountDbContext.Folders.TempFolder;

		public Folder OutboxFolder
			=> mailAccountDbContext.Folders.OutboxFolder;

		public Folder InboxFolder
			=> mailAccountDbContext.Folders.InboxFolder;

		public Folder ArchiveFolder
			=> mailAccountDbContext.Folders.ArchiveFolder;

		public Folder DraftsFolder
			=> mailAccountDbContext.Folders.DraftsFolder;

		public Folder JunkFolder
			=> mailAccountDbContext.Folders.JunkFolder;

		public Folder SentFolder
			=> mailAccountDbContext.Folders.SentFolder;

		public Folder TrashFolder
			=> mailAccountDbContext.Folders.TrashFolder;

		/// <summary>
		/// Not recursive.
		/// </summary>
		public IEnumerable<Folder> GetSubFolders(ulong folderId)
		{
			// Matches on ParentFolderId, so only direct children are returned.
			return mailAccountDbContext.Folders.Find(FolderColumn.ParentFolderId, folderId);
		}

		public IEnumerable<Folder> GetSubFoldersRecursive(ulong folderId)
		{
			return GetSubFolders(folderId, true);
		}

		/// <summary>
		/// Builds a depth-first pre-order list in which each child is followed directly by its own
		/// descendants. For example, with children B (which has child D) and C, the result is [B,
		/// D, C].
		/// </summary>
		private IEnumerable<Folder> GetSubFolders(ulong folderId, bool recursive)
		{
			List<Folder> resultFolders = new List<Folder>();
			var folders = GetSubFolders(folderId);
			foreach (var item in folders)
			{
				resultFolders.Add(item);
				if (recursive)
				{
					resultFolders.AddRange(GetSubFolders(item.Id, recursive));
				}
			}
			return resultFolders;
		}

		public void MoveFolders(ulong newParentFolderId, IEnumerable<ulong> foldersIdsForMove)
		{
			var foldersForMove = mailAccountDbContext.Folders
				.Find(foldersIdsForMove.ToList().Select(x => x).ToList());

			foreach (var folder in foldersForMove)
			{
				// The old parent and name are captured before they are overwritten, so the queued
				// operation can tell the server where the folder came from.
				var parentFolderId = folder.ParentFolderId;
				var folderName = folder.Name;
				folder.ParentFolderId = newParentFolderId;
				mailAccountDbContext.Folders.Update(folder);
				mailOperationQueue.Enqueue(new MailOperation
				{
					FolderId = folder.Id,
					OperationType = OperationTypes.FolderRenameMove,
					DestinationFolderId = newParentFolderId,
					OldName = folderName,
					OldParentId = parentFolderId
				});
			}
		}

		/// <summary>
		/// The Server will move this folder to the trsah folder on the server. As a result of this action,
		/// the folder will continue to live, just with a new location - the trash folder. To permanenntly delete the folder
		/// we need to execute delete operation, which will mark the folder as deleted.
		/// </summary>
		/// <param name="foldersIdsForMove"></param>
		public ulong? MoveFoldersToTrash(IEnumerable<ulong> foldersIdsForMove)
		{
			// A single snapshot of all folders serves both to pick the folders to move and to find
			// names already taken under trash.
			var allFolders = mailAccountDbContext.Folders.AsEnumerable().ToArray();
			var trashFolder = TrashFolder;
			// Without a trash folder nothing is moved or queued, and the method returns null.
			if (trashFolder == null)
			{
				logger.LogWarn("MoveFoldersToTrash: Trash folder is missing. Move operation aborted");

				// it the case that trash folder is not found, move operation will simply be aborted
			}
			else
			{
				var foldersForMove = allFolders.Where(f => foldersIdsForMove.Contains(f.Id)).ToList();

				// Names already in use under trash, not counting folders marked for delete or
				// public folders. This list is the set that a moved folder's name must not clash
				// with.
				var folders = new List<Folder>(allFolders.Where(f => f.IsSubFolderOf(trashFolder.Id) && !f.FolderFlags.HasFlag(FolderFlags.FolderForDelete) && !f.FolderFlags.HasFlag(FolderFlags.Public)));
				foreach (var folder in foldersForMove)
				{
					folder.ParentFolderId = trashFolder.Id;
					// The names are compared with ==, so the match is case-sensitive. A clash
					// leads to a combined rename and move, while a free name leads to a plain
					// move.
					if (folders.Any(f => f.Name == folder.Name))
					{
						// rename folder
						var uniqueName = GenerateUniqueFolderName(folder.Name, folders.Select(f => f.Name));
						RenameAndMoveFolder(folder.Id, trashFolder.Id, uniqueName);
					}
					else
					{
						MoveFolders(trashFolder.Id, new[] { folder.Id });
					}

					// The moved folder joins the taken set, so later folders in the same batch are
					// checked against it too.
					folders.Add(folder);
				}
			}
			// Returns the trash folder's id when the move ran, otherwise null.
			return trashFolder?.Id;
		}

		public Folder GetFolder(ulong folderId)
		{
			return mailAccountDbContext.Folders.Find(folderId);
		}

		/// <summary>
		/// Strips a trailing "_&lt;integer&gt;" from the name, then tries base_0, base_1 and so on
		/// until a candidate is not in folderNames. A suffix is always appended. For example,
		/// "Report_3" with "Report_0" taken gives base "Report": "Report_0" is taken, so the result
		/// is "Report_1".
		/// </summary>
		private string GenerateUniqueFolderName(string folderName, IEnumerable<string> folderNames)
		{
			var delimiter = '_';

			var originalFolderName = folderName;

			// if folder already contains number to the end, split that number
			var folderNameSplit = folderName.Split(delimiter).ToList();
			if (folderNameSplit.Count() > 1)
			{
				var lastSplit = folderNameSplit.Last();
				if (int.TryParse(lastSplit, out int result))
				{
					folderNameSplit.Remove(lastSplit);
					originalFolderName = string.Join(delimiter.ToString(), folderNameSplit.ToArray());
				}
			}

			// generate unique name
			bool uniqueFolderName = false;
			// This start value is always replaced, because the loop runs at least once.
			string uniqueName = folderName;
			int i = 0;
			while (!uniqueFolderName)
			{
				uniqueName = $"{originalFolderName}{delimiter}{i}";
				uniqueFolderName = folderNames.Any(name => name == uniqueName) == false;
				i++;
			}

			return uniqueName;
		}

		/// <summary>
		/// Works like MoveFolders, but also sets the new name and puts it in the operation, so the
		/// server applies the rename and the move together.
		/// </summary>
		private void RenameAndMoveFolder(ulong folderId, ulong destinationFolderId, string newName)
		{
			var folder = mailAccountDbContext.Folders.Find(folderId);
			var parentFolderId = folder.ParentFolderId;
			var folderName = folder.Name;
			folder.Name = newName;
			folder.ParentFolderId = destinationFolderId;
			mailAccountDbContext.Folders.Update(folder);
			mailOperationQueue.Enqueue(new MailOperation
			{
				FolderId = folder.Id,
				OperationType = OperationTypes.FolderRenameMove,
				Name = newName,
				DestinationFolderId = destinationFolderId,
				OldName = folderName,
				OldParentId = parentFolderId
			});
		}

		/// <summary>
		/// The FolderForCreate flag is set before the duplicate check. A row is inserted only when
		/// no sibling has the same name case-insensitively, ignoring folders marked for delete and
		/// public folders. The create operation is queued in both cases.
		/// </summary>
		public void CreateNewFolder(Folder folder)
		{
			folder.FolderFlags |= FolderFlags.FolderForCreate;
			if (!mailAccountDbContext.Folders.Find(FolderColumn.ParentFolderId, folder.ParentFolderId)
				.Where(f => f.Name.Equals(folder.Name.ToLower(), StringComparison.OrdinalIgnoreCase) && !f.FolderFlags.HasFlag(FolderFlags.FolderForDelete) && !f.FolderFlags.HasFlag(FolderFlags.Public)).Any())
			{
				mailAccountDbContext.Folders.Insert(folder);
			}

			mailOperationQueue.Enqueue(new MailOperation
			{
				FolderId = folder.Id,
				DestinationFolderId = folder.ParentFolderId,
				Name = folder.Name,
				OperationType = OperationTypes.FolderCreate,
			});
		}

		/// <summary>
		/// Returns newFolder.Id as it stands once CreateNewFolder has run.
		/// </summary>
		public ulong CreateNewFolder(string folderName, ulong parentFolderId)
		{
			var newFolder = new Folder
			{
				ParentFolderId = parentFolderId,
				Name = folderName,
				FolderFlags = FolderFlags.FolderForCreate
			};
			CreateNewFolder(newFolder);
			return newFolder.Id;
		}

		/// <summary>
		/// Achieve this in following way:
		/// All descentents of the root folder will be instructed to self delete.
		/// As a result of this we will have completely clean account as it existed before
		/// it has been synchronized.
		/// </summary>
		public void MarkDescendantFoldersAsDeleted(ulong folderId)
		{
			// Passing false leaves the starting folder itself untouched and marks only its
			// descendants.
			MarkFolderAndAllSubFoldersAsDeleted(folderId, false);
		}

		public void MarkFolderAndDescendantFoldersAsDeleted(ulong folderId)
		{
			MarkFolderAndAllSubFoldersAsDeleted(folderId, true);
		}

		/// <summary>
		/// For each folder, its messages are flagged first and then the folder is flagged, updated
		/// and queued. A parent's delete operation is queued before its children's, so deletes
		/// reach the queue top-down.
		/// </summary>
		private void MarkFolderAndAllSubFoldersAsDeleted(ulong folderId, bool includeStartingFolder)
		{
			if (includeStartingFolder)
			{
				var folder = mailAccountDbContext.Folders.Find(folderId);
				// A missing starting folder is skipped, but its descendants are still processed.
				if (folder != null)
				{
					MarkAllMessagesAsDeleted(folder.Id);
					folder.SetFolderFlags(FolderFlags.FolderForDelete);
					mailAccountDbContext.Folders.Update(folder);

					mailOperationQueue.Enqueue(new MailOperation
					{
						FolderId = folder.Id,
						OperationType = OperationTypes.FolderDelete
					});
				}
			}

			MarkSubFoldersAsDeletedRecursive(folderId);
		}

		/// <summary>
		/// Flagged folders stay in the table, so the ParentFolderId lookup still finds each level
		/// as the recursion goes down.
		/// </summary>
		private void MarkSubFoldersAsDeletedRecursive(ulong folderId)
		{
			foreach (var folder in mailAccountDbContext.Folders.Find(FolderColumn.ParentFolderId, folderId))
			{
				MarkAllMessagesAsDeleted(folder.Id);
				folder.SetFolderFlags(FolderFlags.FolderForDelete);
				mailAccountDbContext.Folders.Update(folder);

				mailOperationQueue.Enqueue(new MailOperation
				{
					FolderId = folder.Id,
					OperationType = OperationTypes.FolderDelete
				});

				MarkSubFoldersAsDeletedRecursive(folder.Id);
			}
		}

		/// <summary>
		/// Note: This method updates all messages in folder. It can be performance hit.
		/// </summary>
		/// <param name="folderId"></param>
		private void MarkAllMessagesAsDeleted(ulong folderId)
		{
			IReadOnlyList<MailMessageSummary> messages;
			// The lookup and the flag update happen in one transaction, so all summaries in the
			// folder are committed together.
			using (var transaction = mailAccountDbContext.BeginTransaction())
			{
				messages = mailAccountDbContext
					.MailMessageSummaries
					.Find(MailMessageSummaryColumn.FolderId, folderId);

				messages.ForEach(message => message.SetFlags(MailMessageFlags.Deleted));

				mailAccountDbContext
					.MailMessageSummaries
					.Update(messages);

				transaction.Commit();
			}

			// Observers are notified only after the commit, and only when at least one message was
			// flagged.
			if (messages.Any())
			{
				mailMessagesObserver.OnNext(new MailMessagesEventArgs
				{
					EventType = MailMessageEventType.Deleted,
					Messages = messages
				});
			}
		}

		/// <summary>
		/// Returns false when the folder is missing or the name is unchanged, using a
		/// case-sensitive comparison. Both DestinationFolderId and OldParentId are set to the
		/// current parent, which makes the queued operation a pure rename.
		/// </summary>
		public bool RenameFolder(ulong folderId, string newName)
		{
			var folder = mailAccountDbContext.Folders.Find(folderId);
			if (folder != null && folder.Name != newName)
			{
				// in case folder is just renamed, we'll use existing operation RenameFolder
				var oldName = folder.Name;
				folder.Name = newName;
				mailOperationQueue.Enqueue(new MailOperation
				{
					FolderId = folder.Id,
					OperationType = OperationTypes.FolderRenameMove,
					DestinationFolderId = folder.ParentFolderId,
					Name = newName,
					OldParentId = folder.ParentFolderId,
					OldName = oldName,
				});
				mailAccountDbContext.Folders.Update(folder);

				return true;
			}

			return false;
		}

		public void UpdateFolder(Folder folder)
		{
			mailAccountDbContext.Folders.Update(folder);
		}

		/// <summary>
		/// Not recursive.
		/// </summary>
		public Task UpdateFolderAsync(ulong folderId, Action<Folder> action)
		{
			// The work runs on the folder dispatcher. The token is checked once, before the read.
			// The action changes the fetched folder, which is then written back through
			// UpdateFolder.
			return folderThreadPoolDispatcher.PostAsync((token) =>
			{
				token.ThrowIfCancellationRequested();

				var folder = GetFolder(folderId);

				action.Invoke(folder);

				UpdateFolder(folder);
			});
		}

		/// <summary>
		/// Returns the same value as the RootFolder property.
		/// </summary>
		public Folder GetRootFolder()
		{
			return mailAccountDbContext.Folders.RootFolder;
		}

		#endregion
	}

	#endregion
}
