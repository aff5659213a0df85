/*
 * Brings the local folder table in line with the IMAP server's folder tree under the first
 * personal namespace. ExecuteInternal lists the remote folders, drops provider-excluded names,
 * builds a tree and walks it recursively. Each visited node is matched to a cached row, which is
 * created or corrected as needed. Every visited row id goes into one shared list, and afterwards
 * every non-local row missing from that list is deleted. Broken parent links are then rebuilt from
 * remote names and Dirty flags are cleared. The Idle state is reported in a finally block, so it
 * follows success, cancellation and failure alike.
 */
using MailKit;
using MailKit.Net.Imap;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Utils;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Interfaces;
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.Imap.Commands
{
	internal class SyncFolderTreeCommand : ImapCommand
	{
		/// <summary>
		/// The lambda captures every constructor argument so Clone can build an equivalent fresh
		/// command; imapConnection is an `as` cast of the inbound connection and carries all remote
		/// calls.
		/// </summary>
		public SyncFolderTreeCommand(IInboundConnection inboundConnection,
			IObserver<MailOperationStateChangedEventArgs> stateChangedObserver,
			IObserver<ActivityInfo> activityObserver,
			IMailFolderStructure folderStructure,
			ILogger logger,
			IDbContextFactory<MailAccountDbContext> accountDbContextFactory,
			IMailProviderDataService mailProviderDataService) : base(inboundConnection)
		{
			cloneFunc = () => new SyncFolderTreeCommand(inboundConnection, stateChangedObserver, activityObserver, folderStructure, logger, accountDbContextFactory, mailProviderDataService);
			this.imapConnection = inboundConnection as ImapConnection;
			this.logger = logger;
			this.activityObserver = activityObserver;
			this.folderStructure = folderStructure;

			this.stateChangedObserver = stateChangedObserver;
			this.accountDbContextFactory = accountDbContextFactory;
			this.mailProviderDataService = mailProviderDataService;
		}

		/// <summary>
		/// Cancellation takes effect at each tree node, where the recursion checks gracefulToken
		/// before touching the server.
		/// </summary>
		public override bool CanBeCancelled => true;

		public override ISpoolerCommand Clone()
		{
			return cloneFunc();
		}

		public override object ExecuteInternal(CancellationToken gracefulToken, CancellationToken shutdownToken)
		{
			// This runs outside the try, so if it throws, neither the SyncingFolders nor the Idle
			// state is published.
			this.folderStructure.EnsureLocalFolders();

			try
			{
				this.stateChangedObserver.OnNext(new MailOperationStateChangedEventArgs { State = MailOperationState.SyncingFolders });

				// remoteFoldersSynchronized contains all folders, locally and remotely synchronized
				IList<KeyValuePair<int /* cacheFolderId */, IMailFolder>> remoteFoldersSynchronized = new List<KeyValuePair<int, IMailFolder>>();

				Folder rootModelFolder;
				// Only the first personal namespace is synchronized, and the indexer throws if the
				// server reports none.
				var rootNamespace = this.imapConnection.PersonalNamespaces[0];
				var rootRemoteFolder = this.imapConnection.GetFolder(rootNamespace);
				FetchRemoteFolderStatus(rootRemoteFolder);

				IList<IMailFolder> remoteFolders = null;
				// Status items are not requested here; each folder's status is fetched one by one
				// during the recursion.
				remoteFolders = this.imapConnection.GetFolders(rootNamespace, StatusItems.None, false);

				using (MailAccountDbContext context = accountDbContextFactory.Create())
				{
					// Exactly one account-root row is expected, because SingleOrDefault throws
					// when several match.
					rootModelFolder = context.Folders.Where(EntityExpressions.IsAccountRoot).SingleOrDefault();
					rootModelFolder.RemoteName = rootRemoteFolder.FullName;
					context.Folders.Update(rootModelFolder);
				}

				MailProviderData mailProviderData = this.mailProviderDataService.GetMailProviderData();
				// Excluded folders never reach the tree, so their non-local rows are removed by
				// the cleanup below.
				remoteFolders = FilterFolders(remoteFolders, mailProviderData);

				var folderTreeBuilder = new FoldersTreeBuilder();
				FolderNode serverRootFolder = folderTreeBuilder.FromList(rootRemoteFolder, remoteFolders);

				// The recursion starts with the root as parent and records the root node itself in
				// remoteFoldersSynchronized.
				SynchronizeFoldersServerToClientRecursive(rootModelFolder.Id, rootNamespace, serverRootFolder, remoteFoldersSynchronized, gracefulToken, shutdownToken);

				using (MailAccountDbContext context = accountDbContextFactory.Create())
				{
					// remove same folders not present remotely anymore, which are remain locally
					var folderIdsSynchronized = remoteFoldersSynchronized.Select(f => f.Key);
					// Local rows are always kept; any non-local row whose id was not recorded
					// during the walk is deleted, including rows for excluded folders and for
					// folders whose UidValidity changed.
					context.Folders.Where(f => !f.Local && folderIdsSynchronized.Contains(f.Id) == false).Delete();

					// here restore client side parent folders id, for some reason the synchronization doesn't take the right parent folder id
					var localFolders = context.Folders.Get(Query.All<Folder>());
					var localFoldersIds = new HashSet<int>(localFolders.Select(f => f.Id));

					var nonLocalFolders = localFolders.Where(f => !f.Local).ToList();
					// ToDictionary throws if two non-local rows share a RemoteName or if one is
					// null.
					Dictionary<string, int> remoteMapping = nonLocalFolders.ToDictionary(keyValue => keyValue.RemoteName, partialFolder => partialFolder.Id);
					foreach (var remoteMappingFolder in nonLocalFolders)
					{
						if (remoteMappingFolder.ParentFolderId.HasValue)
						{
							// Only rows whose parent id points at a row that no longer exists are
							// repaired.
							if (!localFoldersIds.Contains(remoteMappingFolder.ParentFolderId.Value))
							{
								// The parent name is the remote name minus its last segment, e.g.
								// with '/' "Work/Projects/Q1" splits into three parts and rejoins
								// as "Work/Projects"; a top-level "Inbox" yields "".
								string[] splitStrings = remoteMappingFolder.RemoteName.Split(new[] { rootNamespace.DirectorySeparator.ToString() }, StringSplitOptions.None);
								string concatRemoteName = string.Join(rootNamespace.DirectorySeparator.ToString(), splitStrings.Take(splitStrings.Count() - 1));
								if (remoteMapping.ContainsKey(concatRemoteName))
								{
									int parentFolderId = remoteMapping[concatRemoteName];
									remoteMappingFolder.ParentFolderId = parentFolderId;
									context.Folders.Update(remoteMappingFolder);
								}
								else
								{
									this.logger.Log(LogType.Error, $"HierarchicalImapAccountSynchronizator: Failed to find parent folder for folder: '{remoteMappingFolder.RemoteName}'.");
								}
							}
						}

						// Dirty is cleared on every non-local row, repaired or not, and the next
						// Update saves it.
						remoteMappingFolder.ClearFolderFlags(FolderFlags.Dirty);
						context.Folders.Update(remoteMappingFolder);
					}
				}

				// Special folders are resolved only once the tree and its parent links are final.
				this.folderStructure.EnsureSpecialFolders();
				return null;
			}
			finally
			{
				this.stateChangedObserver.OnNext(new MailOperationStateChangedEventArgs { State = MailOperationState.Idle });
			}
		}

		/// <summary>
		/// Matches one tree node to a cached row, records the row id, then recurses into the
		/// children with that row as their parent.
		/// </summary>
		private void SynchronizeFoldersServerToClientRecursive(int rootCachedFolderId, FolderNamespace @namespace, FolderNode folderNode,
			IList<KeyValuePair<int, IMailFolder>> remoteFoldersSynchronized,
			CancellationToken gracefulToken = default(CancellationToken), CancellationToken shutdownToken = default(CancellationToken))
		{
			gracefulToken.ThrowIfCancellationRequested();

			Folder cacheFolder = null;
			IMailFolder remoteFolder = this.imapConnection.GetFolder(folderNode.FolderFullName, shutdownToken);
			if (remoteFolder.IsOpen)
			{
				remoteFolder.Close();
			}

			FetchRemoteFolderStatus(remoteFolder, shutdownToken);

			using (MailAccountDbContext context = accountDbContextFactory.Create())
			{
				bool isRemoteFolderNonExistent = remoteFolder.Attributes.HasFlag(FolderAttributes.NonExistent);
				// A row matches on remote name plus equal UidValidity, so a changed UidValidity
				// inserts a new row and leaves the old one to the cleanup. NonExistent folders
				// skip the UidValidity test because their status is never fetched.
				cacheFolder = context.Folders.Where(f => f.RemoteName == remoteFolder.FullName && (f.UidValidity == remoteFolder.UidValidity || isRemoteFolderNonExistent)).SingleOrDefault();

				if (cacheFolder == null)
				{
					// A new row is parented to rootCachedFolderId, which is the caller's row id
					// and is the account root only at the top level.
					cacheFolder = ImapEntityFactory.CreateFolder(rootCachedFolderId, remoteFolder);
					cacheFolder.IsExpanded = remoteFolder.Attributes.HasFlag(FolderAttributes.HasChildren);
					context.Folders.Insert(cacheFolder);
				}

				// Update client with server folder data, in case of inconsistency
				if (cacheFolder.IsNamespace != remoteFolder.IsNamespace ||
					cacheFolder.UidValidity != remoteFolder.UidValidity ||
					cacheFolder.FolderAttributes != remoteFolder.Attributes)
				{
					cacheFolder.UidValidity = remoteFolder.UidValidity;
					cacheFolder.IsNamespace = remoteFolder.IsNamespace;
					this.folderStructure.SetFolderAttributesWithSpecialFolderCheck(cacheFolder, remoteFolder.Attributes);
					context.Folders.Update(cacheFolder);
				}

				// A NonExistent folder keeps its row as a tree placeholder but loses all its
				// message summaries.
				if (remoteFolder.Attributes.HasFlag(FolderAttributes.NonExistent))
				{
					context.MailMessageSummaries.Delete(new Query<MailMessageSummary>().Where(m => m.FolderId == cacheFolder.Id));
				}
			}

			// Recording the id is what saves this row from the cleanup delete in ExecuteInternal.
			remoteFoldersSynchronized.Add(new KeyValuePair<int, IMailFolder>(cacheFolder.Id, remoteFolder));

			// && binds tighter than ||, so children are visited when the folder has children and
			// allows inferiors, or when it is NonExistent, or when its name is empty.
			if (remoteFolder.Attributes.HasFlag(FolderAttributes.HasChildren) &&
				!remoteFolder.Attributes.HasFlag(FolderAttributes.NoInferiors) ||
				remoteFolder.Attributes.HasFlag(FolderAttributes.NonExistent) ||
				string.IsNullOrEmpty(remoteFolder.Name))
			{
				foreach (var childNode in folderNode.Children)
				{
					// Recursive calls pass both tokens, so remote calls at every level observe
					// shutdown.
					SynchronizeFoldersServerToClientRecursive(cacheFolder?.Id ?? rootCachedFolderId, @namespace, childNode, remoteFoldersSynchronized, gracefulToken, shutdownToken);
				}
			}
		}

		/// <summary>
		/// Fetches UidValidity and HighestModSeq for selectable folders. A CommandException is
		/// logged and sent as an error activity, not rethrown, so the sync continues with the
		/// folder's current values; other exceptions propagate.
		/// </summary>
		private void FetchRemoteFolderStatus(IMailFolder remoteFolder, CancellationToken shutdownToken = default(CancellationToken))
		{
			try
			{
				if (!IsPlaceholder(remoteFolder))
				{
					remoteFolder.Status(StatusItems.UidValidity | StatusItems.HighestModSeq, shutdownToken);
				}
			}
			catch (CommandException e)
			{
				this.logger.Log(LogType.Warning, $"remoteFolder.Status: {e?.Message}");
				this.activityObserver.OnNext(new ActivityInfo(Activity.Idle, ActivityType.Error, new[] { remoteFolder?.Name ?? "" }, e.Message ?? ""));
			}
		}

		/// <summary>
		/// A folder counts as a placeholder if it is NoSelect, NonExistent or has an empty name,
		/// and such folders never get a Status call.
		/// </summary>
		private bool IsPlaceholder(IMailFolder remoteFolder)
		{
			return remoteFolder.Attributes.HasFlag(FolderAttributes.NoSelect) || remoteFolder.Attributes.HasFlag(FolderAttributes.NonExistent) || string.IsNullOrEmpty(remoteFolder.Name);
		}

		/// <summary>
		/// Exclusion is an exact FullName match. Null provider data or an empty exclude list
		/// returns the same list instance unchanged.
		/// </summary>
		private IList<IMailFolder> FilterFolders(IList<IMailFolder> remoteFolders, MailProviderData mailProviderData)
		{
			IList<IMailFolder> filteredRemoteFolders = remoteFolders;
			if (mailProviderData != null && mailProviderData.ExcludeFolders.Count() > 0)
			{
				filteredRemoteFolders = filteredRemoteFolders.Where(f => !mailProviderData.ExcludeFolders.Contains(f.FullName)).ToList();
			}
			return filteredRemoteFolders;
		}

		private readonly ILogger logger;
		private readonly IObserver<ActivityInfo> activityObserver;
		private readonly ImapConnection imapConnection;
		private readonly IObserver<MailOperationStateChangedEventArgs> stateChangedObserver;
		private readonly IMailFolderStructure folderStructure;
		private readonly Func<IMailCommand> cloneFunc;
		private readonly IDbContextFactory<MailAccountDbContext> accountDbContextFactory;
		private readonly IMailProviderDataService mailProviderDataService;
	}
}
