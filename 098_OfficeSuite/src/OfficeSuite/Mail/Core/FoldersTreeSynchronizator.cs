/*
 * Mirrors an IMAP account's MailKit folder tree into the Folder rows of the account database.
 * Build first ensures the local folders and classifies the special folders. It then settles the
 * namespace root and deletes cached non-local rows whose path is gone from the server. Next it
 * walks the remote folders shortest path first, reusing or creating a row for each, linking it to
 * its parent and saving it. Finally it deletes every non-local row not synced in the run and
 * ensures the special folders. remotePathToCacheFolder is the state shared across these steps: it
 * maps each remote path to the row synced for it and is never cleared. Each database step opens
 * its own context.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Storage;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Utils;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FolderAttributes = MailKit.FolderAttributes;
using IMailFolder = MailKit.IMailFolder;

namespace OfficeSuite.Mail.Core
{
    internal class FoldersTreeSynchronizator
    {
        /// <summary>
        /// Remote full path to the Folder row synced for it. It lets AssignParent find parents
        /// without a query, and DeleteCacheFoldersNotPresentOnTheServer keeps exactly the rows
        /// whose ids it holds.
        /// </summary>
        private readonly IDictionary<string, Folder> remotePathToCacheFolder;
        private readonly ILogger logger;
        private readonly IObserver<ActivityInfo> activityObserver;
        private readonly IDbContextFactory<MailAccountDbContext> accountDbContextFactory;
        private readonly IMailFolderStructure folderStructure;

        public FoldersTreeSynchronizator(ILogger logger, IObserver<ActivityInfo> activityObserver, IDbContextFactory<MailAccountDbContext> accountDbContextFactory, IMailFolderStructure folderStructure)
        {
            this.remotePathToCacheFolder = new Dictionary<string, Folder>();
            this.logger = logger;
            this.activityObserver = activityObserver;
            this.accountDbContextFactory = accountDbContextFactory;
            this.folderStructure = folderStructure;
        }

        /// <summary>
        /// Picks one remote folder per role from the MailKit attributes. A folder with several role
        /// flags counts only for the first role in the order Sent, Archive, Inbox, Trash, Drafts,
        /// Junk. When several folders share a role, the last one seen wins. A role with no folder
        /// stays null, which ComputeMailFolderAttributes reads as that role being lost on the
        /// server.
        /// </summary>
        private class SpecialFolders
        {
            public SpecialFolders(IEnumerable<IMailFolder> remoteFolders)
            {
                foreach (var remoteFolder in remoteFolders)
                {
                    if (remoteFolder.Attributes.HasFlag(FolderAttributes.Sent))
                        Sent = remoteFolder;
                    else if (remoteFolder.Attributes.HasFlag(FolderAttributes.Archive))
                        Archive = remoteFolder;
                    else if (remoteFolder.Attributes.HasFlag(FolderAttributes.Inbox))
                        Inbox = remoteFolder;
                    else if (remoteFolder.Attributes.HasFlag(FolderAttributes.Trash))
                        Trash = remoteFolder;
                    else if (remoteFolder.Attributes.HasFlag(FolderAttributes.Drafts))
                        Drafts = remoteFolder;
                    else if (remoteFolder.Attributes.HasFlag(FolderAttributes.Junk))
                        Junk = remoteFolder;
                }
            }

            public IMailFolder Sent { get; }
            public IMailFolder Archive { get; }
            public IMailFolder Inbox { get; }
            public IMailFolder Trash { get; }
            public IMailFolder Drafts { get; }
            public IMailFolder Junk { get; }
        }

        /// <summary>
        /// Finds the parent by cutting the path at its last separator, so "INBOX/Work/Reports" with
        /// "/" has the parent path "INBOX/Work". A path with no separator is linked to the account
        /// root. The parent is looked up in the map first, then in the database by RemoteName. If
        /// it is not found, a NonExistent placeholder row is created for it.
        /// </summary>
        private void AssignParent(Folder root, Folder cacheFolder, string remotePath, string directorySeparator)
        {
            var subLength = remotePath.LastIndexOf(directorySeparator);
            var parent = root;

            if (subLength >= 0)
            {
                var parentPath = remotePath.Substring(0, subLength);

                // A map hit avoids a query; because Build walks shorter paths first, a parent
                // synced in this run is normally already mapped.
                remotePathToCacheFolder.TryGetValue(parentPath, out var parentFolder);

                if (parentFolder != null)
                {
                    parent = parentFolder;
                }
                else
                {
                    using (var dbContext = accountDbContextFactory.Create())
                    {
                        // SingleOrDefault throws if two rows share the parent path.
                        parent = dbContext.Folders.Where(f => f.RemoteName == parentPath).SingleOrDefault();

                        if (parent == null)
                        {
                            // create other subfolder

                            var pathLength = parentPath.LastIndexOf(directorySeparator);

                            // A missing level, top level included, is created as a NonExistent
                            // placeholder and its own parent resolved recursively.
                            if (parentPath.Length > 0)
                            {
                                // The placeholder is named after the last path segment, so
                                // "INBOX/Work" gives "Work".
                                parent = new Folder() { Name = parentPath.Substring(pathLength + 1, parentPath.Length - pathLength - 1), RemoteName = parentPath, FolderAttributes = MailFolderAttributes.NonExistent };
                                // The placeholder's own parent is resolved recursively before the
                                // row is inserted, so every missing level up to the top gets a
                                // placeholder and the chain is linked.
                                AssignParent(root, parent, parentPath, directorySeparator);
                                dbContext.Folders.Insert(parent);
                            }
                        }

                        // Caches the parent under its path so sibling folders reuse it without
                        // another query; the key cannot already be present, since the lookup above
                        // missed.
                        remotePathToCacheFolder.Add(parent.RemoteName, parent);
                    }
                }
            }
            // For a placeholder this reads the Id after its insert above.
            cacheFolder.ParentFolderId = parent.Id;
        }

        /// <summary>
        /// shutdownToken is passed to the server status queries, while gracefulToken is only
        /// checked between folders.
        /// </summary>
        public void Build(IMailFolder namespaceRootFolder, IEnumerable<IMailFolder> remoteFolders, CancellationToken gracefulToken, CancellationToken shutdownToken)
        {
            // get special folders
            folderStructure.EnsureLocalFolders();
            var specialFolders = new SpecialFolders(remoteFolders);
            var root = default(Folder);
            // The namespace root's status is fetched before its row is touched, so a failed query
            // is reported just as for other folders.
            FetchRemoteFolderStatus(namespaceRootFolder, shutdownToken);

            using (var dbContext = accountDbContextFactory.Create())
            {
                // The account root row is the parent for top-level folders and for paths with no
                // separator.
                root = dbContext.Folders.Where(EntityExpressions.IsAccountRoot).SingleOrDefault();

                // When the namespace root has an empty name, the account root row stands for it
                // and is mapped under that name. Otherwise the namespace folder is added to the
                // list and synced like any other folder.
                if (string.IsNullOrEmpty(namespaceRootFolder.FullName))
                {
                    root.RemoteName = namespaceRootFolder.FullName;
                    root.IsNamespace = namespaceRootFolder.IsNamespace;
                    dbContext.Folders.Update(root);

                    if (remotePathToCacheFolder.ContainsKey(namespaceRootFolder.FullName))
                    {
                        remotePathToCacheFolder[namespaceRootFolder.FullName] = root;

                    }
                    else
                    {
                        remotePathToCacheFolder.Add(namespaceRootFolder.FullName, root);
                    }
                }
                else
                {
                    // treat as specific folder
                    remoteFolders = new List<IMailFolder>(remoteFolders) { namespaceRootFolder };
                }
            }

            // delete cached folders which don't exist on the server.

            var remoteFolderFullNames = remoteFolders.Select(f => f.FullName);

            using (var dbContext = accountDbContextFactory.Create())
            {
#pragma warning disable CA1849 // Call async methods when in an async method
                // Removes non-local rows whose path the server no longer lists, but only those
                // with a non-zero UidValidity. Rows with 0, such as placeholders and folders whose
                // status failed, survive here, and the final deletion pass decides their fate.
                dbContext.Folders.Delete(new Query<Folder>().Where(f => remoteFolderFullNames.Contains(f.RemoteName) == false && f.UidValidity != 0 && f.Local == false));
#pragma warning restore CA1849 // Call async methods when in an async method
            }

            // sync cached folders
            foreach (var remoteFolder in remoteFolders.OrderBy(f => f.FullName.Length))
            {
                // The loop runs shortest path first, so a parent path, being a shorter prefix, is
                // synced before its children. Cancellation stops between folders: folders already
                // saved stay saved, but the final deletion pass and EnsureSpecialFolders are
                // skipped.
                gracefulToken.ThrowIfCancellationRequested();

                // An open folder is closed without expunging before its status is queried, so
                // messages flagged as deleted are not removed by this sync.
                if (remoteFolder.IsOpen) remoteFolder.Close(expunge: false);

                FetchRemoteFolderStatus(remoteFolder, shutdownToken);
                var cacheFolder = GetCacheFolder(remoteFolder, specialFolders);

                AssignParent(root, cacheFolder, remoteFolder.FullName, remoteFolder.DirectorySeparator.ToString());

                using (var dbContext = accountDbContextFactory.Create())
                {
                    // IsNew decides between insert and update: rows reused by GetCacheFolder are
                    // updated, fresh ones inserted.
                    if (cacheFolder.IsNew)
                    {
                        dbContext.Folders.Insert(cacheFolder);
                    }
                    else
                    {
                        dbContext.Folders.Update(cacheFolder);
                    }

                    // delete messages of folders that are NonExistent
                    if (remoteFolder.Attributes.HasFlag(FolderAttributes.NonExistent))
                    {
#pragma warning disable CA1849 // Call async methods when in an async method
                        // A remote folder marked NonExistent keeps its row, for the tree
                        // structure, but all of its cached message summaries are removed.
                        dbContext.MailMessageSummaries.Delete(new Query<MailMessageSummary>().Where(m => m.FolderId == cacheFolder.Id));
#pragma warning restore CA1849 // Call async methods when in an async method
                    }
                }

            }

            // Runs only after the loop has mapped every synced row, since anything missing from
            // the map is deleted.
            DeleteCacheFoldersNotPresentOnTheServer(remoteFolders);
            folderStructure.EnsureSpecialFolders();
        }

        /// <summary>
        /// Deletes every non-local row whose Id is not among the mapped rows. This includes rows
        /// replaced in GetCacheFolder after a UidValidity change, because the map now points at the
        /// new row for that path. Since the map is never cleared, rows mapped in earlier Build
        /// calls on the same instance are also kept.
        /// </summary>
        private void DeleteCacheFoldersNotPresentOnTheServer(IEnumerable<IMailFolder> remoteFolders)
        {
            int[] folderIdsSynchronized = remotePathToCacheFolder.Select(pair => pair.Value.Id).ToArray();

            using (var dbContext = accountDbContextFactory.Create())
            {
#pragma warning disable CA1849 // Call async methods when in an async method
                dbContext.Folders.Delete(new Query<Folder>().Where(f => !folderIdsSynchronized.Contains(f.Id) && f.Local == false));
#pragma warning restore CA1849 // Call async methods when in an async method
            }

        }

        /// <summary>
        /// Moves a folder under the account root when it carries any of the six role flags, and
        /// reports whether it did so.
        /// </summary>
        private bool TryAssignParentForSpecialFolder(Folder root, Folder folder)
        {
            bool result = false;

            // are you the a special folder?
            if (((int)folder.FolderAttributes & (int)(MailFolderAttributes.Sent | MailFolderAttributes.Archive | MailFolderAttributes.Inbox | MailFolderAttributes.Trash | MailFolderAttributes.Drafts | MailFolderAttributes.Junk)) > 0)
            {
                folder.ParentFolderId = root.Id;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Reuses a cached row only when the UidValidity matches or is unknown (0 on a folder that is
        /// not a placeholder, when its status query failed); otherwise a fresh folder is made, so a
        /// path whose UidValidity changed starts empty.
        /// </summary>
        private Folder GetCacheFolder(IMailFolder remoteFolder, SpecialFolders specialFolders)
        {
            // Result stays null unless an existing row can be reused; a null result leads to a
            // fresh Folder below.
            Folder result = null;
            bool remoteFolderIsCurrent;
            // Unknown UidValidity means 0 on a selectable folder, for example one whose status
            // query failed. A placeholder with 0 is not unknown, so it only matches rows whose
            // UidValidity is also 0.
            var uidValidityUnknown = remoteFolder.UidValidity == 0 && !IsPlaceholder(remoteFolder);

            using (var dbContext = accountDbContextFactory.Create())
            {
                remoteFolderIsCurrent = remoteFolder.Attributes.HasFlag(FolderAttributes.NonExistent) == false;

                var cachedFolders = Enumerable.Empty<Folder>();
                var deadFolders = new List<Folder>();
                // Collects every row already stored under this remote path.
                cachedFolders = dbContext.Folders.Where(f => f.RemoteName == remoteFolder.FullName).ToList();

                if (cachedFolders.Count() > 0)
                {
                    // With several rows on one path, the first whose UidValidity matches (or any
                    // row, when it is unknown) is kept and the rest are marked dead. If none
                    // match, result is null, Except removes nothing, and all of them are dead.
                    if (cachedFolders.Count() > 1)
                    {
                        // case: imap path was changed but our folder identifiers remain the same
                        result = cachedFolders.Where(f => f.UidValidity == remoteFolder.UidValidity || uidValidityUnknown).FirstOrDefault();
                        deadFolders.AddRange(cachedFolders.Except(new[] { result }));
                    }
                    else
                    {
                        // With one row, it is reused only on a matching or unknown UidValidity.
                        // Otherwise it is left in place here and a new row is made; the old one is
                        // then removed by the final deletion pass, because the map no longer
                        // points to it.
                        var cacheFolder = cachedFolders.First();

                        // case: imap backup  and restore inside the same folder == remoteFolder.IsOpen becomes false; set isCurrent to false
                        // case: remote folder was deleted and readded with the same path

                        // if the peek check does not pass then the cache folder has been invalidated 
                        if (cacheFolder.UidValidity == remoteFolder.UidValidity || uidValidityUnknown)
                        {
                            result = cacheFolder;
                        }
                    }
                }

                // the folder was invalidated so the cache folder it's not actual anymore and has to be deleted 
                if (deadFolders.Count() > 0)
                {
                    var foldersForDeleteIds = deadFolders.Select(d => d.Id);
                    // Id 0 when nothing was kept, so the filter cannot spare a row; otherwise the
                    // kept row is excluded from the delete.
                    var cacheFolderId = result?.Id ?? 0;

                    dbContext.Folders.Delete(new Query<Folder>().Where(f => f.Id != cacheFolderId && foldersForDeleteIds.Contains(f.Id)));
                }
            }

            if (result == null)
            {
                result = new Folder();
                // Only a new Inbox starts expanded; reused rows keep their expanded state.
                result.IsExpanded = remoteFolder.Attributes.HasFlag(FolderAttributes.Inbox);
            }

            result.Local = false;
            result.Name = remoteFolder.Name;
            // Uses the row's previous attributes so that a role the server no longer reports can
            // be carried over.
            result.FolderAttributes = ComputeMailFolderAttributes(result.FolderAttributes, remoteFolder, specialFolders);
            // An unknown UidValidity leaves the stored value alone, so a failed status query does
            // not overwrite a known value with 0.
            if (!uidValidityUnknown)
            {
                result.UidValidity = remoteFolder.UidValidity;
            }
            result.RemoteName = remoteFolder.FullName;
            result.IsNamespace = remoteFolder.IsNamespace;
            // Clears the ApplySyncDateForUnseen flag on every synced folder, whether reused or
            // new.
            result.ClearFolderFlags(Organizer.Common.Enums.FolderFlags.ApplySyncDateForUnseen);

            // maps the path to the folder synced in this run, replacing any earlier mapping
            remotePathToCacheFolder[remoteFolder.FullName] = result;

            return result;
        }

        /// <summary>
        /// Returns the remote MailKit attribute bits as MailFolderAttributes, combined with at most
        /// one role kept from the existing row. A role is kept only when the row had it and no
        /// remote folder now holds that role. For example, if the existing flags are Sent and Trash
        /// and neither role is on the server, only Sent is kept, because the branches stop at the
        /// first match.
        /// </summary>
        private MailFolderAttributes ComputeMailFolderAttributes(MailFolderAttributes existing, IMailFolder remoteFolder, SpecialFolders specialFolders)
        {
            var computed = (MailFolderAttributes)0;

            // ensures that special folders that were there but were dropped from the new synced folder are handled properly
            // what happens when remote special folder is lost
            if (existing.HasFlag(MailFolderAttributes.Sent) && specialFolders.Sent == null)
            {
                computed = MailFolderAttributes.Sent;
            }
            else if (existing.HasFlag(MailFolderAttributes.Archive) && specialFolders.Archive == null)
            {
                computed = MailFolderAttributes.Archive;
            }
            else if (existing.HasFlag(MailFolderAttributes.Inbox) && specialFolders.Inbox == null)
            {
                computed = MailFolderAttributes.Inbox;
            }
            else if (existing.HasFlag(MailFolderAttributes.Trash) && specialFolders.Trash == null)
            {
                computed = MailFolderAttributes.Trash;
            }
            else if (existing.HasFlag(MailFolderAttributes.Drafts) && specialFolders.Drafts == null)
            {
                computed = MailFolderAttributes.Drafts;
            }
            else if (existing.HasFlag(MailFolderAttributes.Junk) && specialFolders.Junk == null)
            {
                computed = MailFolderAttributes.Junk;
            }

            return (MailFolderAttributes)((int)remoteFolder.Attributes | (int)computed);
        }

        /// <summary>
        /// Chooses one row to keep and returns the others for deletion. It keeps a row with the
        /// same path and UidValidity, else one with the same UidValidity, else the first row. The
        /// fallback First throws when the sequence is empty.
        /// </summary>
        private IEnumerable<Folder> FindDuplicatesForDelete(IMailFolder remoteFolder, IEnumerable<Folder> cacheFolders)
        {
            logger.Log(LogType.Warn, $"Folder duplicates found for FullName: {remoteFolder?.FullName}. Deleting them...");

            var cacheFolder = cacheFolders.FirstOrDefault(f => f.RemoteName == remoteFolder.FullName && f.UidValidity == remoteFolder.UidValidity);

            if (cacheFolder == null)
            {
                cacheFolder = cacheFolders.FirstOrDefault(f => f.UidValidity == remoteFolder.UidValidity);
            }

            if (cacheFolder == null)
            {
                cacheFolder = cacheFolders.First();
            }

            var foldersForDelete = cacheFolders.Except(new[] { cacheFolder });

            return foldersForDelete;
        }


        /// <summary>
        /// Asks the server only for UidValidity and HighestModSeq, and only for selectable folders.
        /// A CommandException is logged and reported to the activity observer as an error without
        /// being rethrown, which leaves UidValidity at 0 so GetCacheFolder treats it as unknown.
        /// Other exceptions propagate.
        /// </summary>
        private void FetchRemoteFolderStatus(IMailFolder remoteFolder, CancellationToken shutdownToken = default)
        {
            try
            {
                if (!IsPlaceholder(remoteFolder))
                    remoteFolder.Status(MailKit.StatusItems.UidValidity | MailKit.StatusItems.HighestModSeq, shutdownToken);
            }
            catch (MailKit.CommandException e)
            {
                this.logger.Log(LogType.Info, $"remoteFolder.Status: {e?.Message}");
                this.activityObserver.OnNext(new ActivityInfo(Organizer.Core.Enums.Activity.Error, Organizer.Core.Enums.ActivityType.Loc, new[] { remoteFolder?.Name ?? "" }, e.Message ?? ""));
            }
        }

        /// <summary>
        /// A folder counts as a placeholder when it cannot be selected, does not exist, or has an
        /// empty name; such folders are never asked for their status.
        /// </summary>
        private bool IsPlaceholder(IMailFolder remoteFolder)
        {
            return remoteFolder.Attributes.HasFlag(FolderAttributes.NoSelect) || remoteFolder.Attributes.HasFlag(FolderAttributes.NonExistent) || string.IsNullOrEmpty(remoteFolder.Name);
        }
    }
}
