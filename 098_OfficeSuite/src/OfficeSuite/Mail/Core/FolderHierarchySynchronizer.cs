/*
 * Mirrors the IMAP server's folder tree for the first personal namespace into the account's local
 * folder table. SynchronizeAsync lists and filters the remote folders and queries each one's
 * UidValidity and HighestModSeq. It then walks the folders shortest path first, so that
 * GetCacheFolder can match or create a row and AssignParent can link it to a parent that is
 * already stored, creating placeholder rows for any gaps. The remotePathToCacheFolder map is
 * filled along the way and records the rows kept in this pass. Non-local rows missing from it are
 * deleted at the end, and local folders are ensured before the walk and special folders after it.
 */
using MailKit;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Imap;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;
using System.Text;

namespace OfficeSuite.Mail.Core;

internal class FolderHierarchySynchronizer : IFolderHierarchySynchronizer<Folder>
{
    /// <summary>
    /// Maps a remote full path, compared case-insensitively, to the row chosen for it.
    /// AssignParent, GetCacheFolder and the root handling in SynchronizeAsync fill it.
    /// DeleteCacheFoldersNotPresentOnTheServer reads its values to decide which rows survive.
    /// </summary>
    private readonly IDictionary<string, Folder> remotePathToCacheFolder = new Dictionary<string, Folder>(StringComparer.OrdinalIgnoreCase);
    private readonly ILogger logger;
    private readonly IObserver<ActivityInfo> activityObserver;
    private readonly IMailAccountDbContext accountDbContext;
    private readonly IMailFolderStructure folderStructure;
    private readonly IImapClient imapClient;
    private readonly IMailProviderDataService mailProviderDataService;
    private readonly IAccountSettingsService accountSettingsService;

    public FolderHierarchySynchronizer(ILogger logger,
                                       IObserver<ActivityInfo> activityObserver,
                                       IMailAccountDbContext accountDbContext,
                                       IMailFolderStructure folderStructure,
                                       IImapClient imapClient,
                                       IMailProviderDataService mailProviderDataService,
                                       IAccountSettingsService accountSettingsService)
    {
        this.logger = logger;
        this.activityObserver = activityObserver;
        this.accountDbContext = accountDbContext;
        this.folderStructure = folderStructure;
        this.imapClient = imapClient;
        this.mailProviderDataService = mailProviderDataService;
        this.accountSettingsService = accountSettingsService;
    }

    /// <summary>
    /// Static, so it is shared by every instance and lasts for the process; the folder listing for
    /// a given mail address is logged at most once.
    /// </summary>
    private static readonly HashSet<string> loggedMailAddressesFolders = [];
    private static void LogRemoteFolderInfoOnce(
        ILogger logger,
        IList<IMailFolder> remoteFolders,
        IAccountSettingsService accountSettingsService)
    {
        // Failures here only produce an error log entry, so a logging problem never stops the
        // synchronization.
        try
        {
            var address = accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.MailAddress);
            if (!loggedMailAddressesFolders.Contains(address))
            {
                var remoteFolderInfo = new StringBuilder();
                remoteFolderInfo.Append("Remote folder info returned from server:");
                // Sorting by name length lists parents ahead of their children, which makes the
                // logged tree easier to read.
                foreach (var folder in remoteFolders.OrderBy(f => f.FullName.Length))
                {
                    remoteFolderInfo.Append(Environment.NewLine);
                    remoteFolderInfo.Append(folder.FullName);
                    remoteFolderInfo.Append(" ");
                    remoteFolderInfo.Append(folder.Attributes);
                }
                logger.LogInfo(remoteFolderInfo.ToString());

                // The address is recorded only after a successful log call, so an exception above
                // lets the next run try again.
                loggedMailAddressesFolders.Add(address);
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }
    }

    private void AssignParent(IEnumerable<Folder> allFolders,
                              Folder root,
                              Folder cacheFolder,
                              string remotePath,
                              string directorySeparator)
    {

        // The parent path is everything before the last separator, so "A/B/C" with "/" gives
        // "A/B". A path with no separator keeps the account root as its parent.
        var lastDirSeparatorExclusive = remotePath.LastIndexOf(directorySeparator);
        Folder parentFolder = root;
        if (lastDirSeparatorExclusive >= 0)
        {
            var parentPath = remotePath[..lastDirSeparatorExclusive];
            // The map is checked first because rows created or matched earlier in this pass,
            // including placeholders, may not be in allFolders yet.
            remotePathToCacheFolder.TryGetValue(parentPath, out var cachedFolder);
            if (cachedFolder is not null)
            {
                parentFolder = cachedFolder;
            }
            else
            {
                parentFolder = allFolders
                    .Where(f => f.RemoteName == parentPath)
                    .SingleOrDefault();

                if (parentFolder == null)
                {
                    var lastSepInParentPath = parentPath.LastIndexOf(directorySeparator);
                    // A placeholder is created for any missing, non-empty parent path. For
                    // "A/B/C", the missing parent "A/B" gets a placeholder, and so does a missing
                    // "A".
                    if (parentPath.Length > 0)
                    {
                        parentFolder = new Folder();
                        parentFolder.Name = parentPath[(lastSepInParentPath + 1)..];
                        parentFolder.RemoteName = parentPath;
                        parentFolder.FolderAttributes = MailFolderAttributes.NonExistent;

                        // The recursion runs before Insert, so the placeholder's own missing
                        // ancestors are inserted first and already have ids when its
                        // ParentFolderId is set.
                        AssignParent(allFolders, root, parentFolder, parentPath, directorySeparator);

                        // we need to insert the new folder in the database before to know its id
                        accountDbContext.Folders.Insert(parentFolder);
                    }
                }

                // The parent is registered so later siblings find it in the map, and so the final
                // delete pass keeps it.
                remotePathToCacheFolder.Add(parentFolder.RemoteName, parentFolder);
            }
        }


        // Because SynchronizeAsync handles shorter paths first, a parent listed by the server has
        // already been inserted and has its Id by the time its child reaches this line.
        cacheFolder.ParentFolderId = parentFolder.Id;
    }

    private IList<IMailFolder> FilterFolders(IList<IMailFolder> remoteFolders, MailProviderData? mailProviderData)
    {
        // When nothing is excluded, the caller gets the same list instance back.
        IList<IMailFolder> result = remoteFolders;
        if (mailProviderData != null && mailProviderData.ExcludeFolders.Count() > 0)
        {
            // A folder is dropped when its full name appears in the provider's exclusion list.
            result = [.. remoteFolders.Where(f => !mailProviderData.ExcludeFolders.Contains(f.FullName))];
        }
        return result;
    }

    /// <summary>
    /// All work runs synchronously and a completed task is returned. gracefulToken is checked
    /// between folders, and shutdownToken is passed to each status query.
    /// </summary>
    public Task SynchronizeAsync(
        CancellationToken gracefulToken,
        CancellationToken shutdownToken)
    {

        folderStructure.EnsureLocalFolders();

        // Only the first personal namespace is synchronized.
        FolderNamespace ns = imapClient.PersonalNamespaces[0];
        IMailFolder root = imapClient.GetFolder(ns);

        var remoteFolders = imapClient.GetFolders(ns, StatusItems.None, false);
        LogRemoteFolderInfoOnce(logger, remoteFolders, accountSettingsService);

        var mailProviderData = mailProviderDataService.GetMailProviderData();

        remoteFolders = FilterFolders(remoteFolders, mailProviderData);

        // Special roles are taken from the filtered list, so an excluded folder cannot claim a
        // role.
        var specialFolders = new SpecialFolders(remoteFolders);
        FetchRemoteFolderStatus(root, shutdownToken);


        var allFolders = accountDbContext.Folders
                                         .AsEnumerable()
                                         .ToList();
        var rootFolder = allFolders
                            .Where(f => f.IsAccountRoot())
                            .SingleOrDefault();

        // A namespace root with an empty name is bound to the existing account root row and mapped
        // under that name. Otherwise the root is appended and processed like any other remote
        // folder.
        if (String.IsNullOrEmpty(root.FullName))
        {
            rootFolder.RemoteName = root.FullName;
            rootFolder.IsNamespace = root.IsNamespace;

            accountDbContext.Folders.Update(rootFolder);
            if (remotePathToCacheFolder.ContainsKey(root.FullName))
            {
                remotePathToCacheFolder[root.FullName] = rootFolder;
            }
            else
            {
                remotePathToCacheFolder.Add(root.FullName, rootFolder);
            }
        }
        else
        {
            remoteFolders = [.. remoteFolders, root];
        }

        // First delete pass: rows whose RemoteName the server no longer lists, except rows still
        // without a UidValidity and local rows.
        var remoteFolderFullNames = remoteFolders.Select(f => f.FullName);
        //we are sure that any folders that don't exist remotely from cache anymore have no child folders
        var foldersForDelete = allFolders.Where(f => !remoteFolderFullNames.Contains(f.RemoteName) &&
                                                     f.UidValidity != 0 && !f.Local).ToArray(); //do not remove folders without UidValidity and local folders because they are newly created (no need to create better condition because if we delete folder with cascade the child folders will be also deleted)
        accountDbContext.Folders.Delete(foldersForDelete);
        // Removing the deleted rows from allFolders keeps GetCacheFolder and AssignParent from
        // matching them again.
        allFolders = allFolders.Except(foldersForDelete).ToList();

        // Sorting by length guarantees that "A" is handled before "A/B", since a parent path is
        // always shorter than its child's.
        foreach (var remoteFolder in remoteFolders.OrderBy(f => f.FullName.Length)) //server does not guaranty the list is sorted when it is requested.
        {
            gracefulToken.ThrowIfCancellationRequested();

            if (remoteFolder.IsOpen)
            {
                remoteFolder.Close(false);
            }
            FetchRemoteFolderStatus(remoteFolder, shutdownToken);

            var cacheFolder = GetCacheFolder(allFolders, remoteFolder, specialFolders);

            // The parent is resolved before Insert or Update, so the stored row carries its
            // ParentFolderId.
            AssignParent(allFolders, rootFolder, cacheFolder, remoteFolder.FullName, remoteFolder.DirectorySeparator.ToString());

            if (cacheFolder.IsNew)
            {
                accountDbContext.Folders.Insert(cacheFolder);
            }
            else
            {
                accountDbContext.Folders.Update(cacheFolder);
            }

            //if folder does not exist on the server reseting its summaries
            if (remoteFolder.Attributes.HasFlag(FolderAttributes.NonExistent))
            {
                // Summaries are looked up by the row's Id, which is set at this point because the
                // row was just inserted or updated.
                var foldersSummaries = accountDbContext.MailMessageSummaries.Find(
                    MailMessageSummaryColumn.FolderId,
                    cacheFolder.Id);

                accountDbContext.MailMessageSummaries.Delete(foldersSummaries);
            }

        }

        // Second delete pass: any remaining non-local row that was not mapped during this run,
        // such as an old row whose UidValidity changed.
        var deletedFolders = DeleteCacheFoldersNotPresentOnTheServer(allFolders, remoteFolders);
        allFolders = allFolders.Except(deletedFolders).ToList();

        // Runs last, after the remote roles have been written into FolderAttributes.
        folderStructure.EnsureSpecialFolders();

        return Task.CompletedTask;
    }

    //this method check if the full remote path (with all sub folders) of the folders are the same as the stored path in the local (cache) db
    private IEnumerable<Folder> DeleteCacheFoldersNotPresentOnTheServer(
                                    IEnumerable<Folder> allFolders,
                                    IEnumerable<IMailFolder> remoteFolders)
    {
        // The ids are read after the loop, so rows inserted in this pass already carry their ids.
        var folderIdsSynchronized = remotePathToCacheFolder.Select(pair => pair.Value.Id).ToArray();
        var foldersForDelete = allFolders.Where(f => !folderIdsSynchronized.Contains(f.Id) && !f.Local).ToArray(); //do not remove local folders because they are newly created (no need to create better condition because if we delete folder with cascade the child folders will be also deleted)

        accountDbContext.Folders.Delete(foldersForDelete);
        return foldersForDelete;
    }

    bool TryAssignParentForSpecialFolder(Folder root, Folder folder)
    {
        var isAssigned = false;
        // The cast to int lets one mask test all six roles at once. Any single role flag being set
        // makes the folder a direct child of the account root.
        if (((int)folder.FolderAttributes & (int)(MailFolderAttributes.Sent |
                                                  MailFolderAttributes.Inbox |
                                                  MailFolderAttributes.Trash |
                                                  MailFolderAttributes.Archive |
                                                  MailFolderAttributes.Drafts |
                                                  MailFolderAttributes.Junk)) > 0)
        {
            folder.ParentFolderId = root.Id;
            isAssigned = true;
        }
        return isAssigned;
    }

    /// <summary>
    /// A cached folder is reused only when the remote path matches and UidValidity matches or is
    /// unknown (0 on a folder that is not a placeholder, when the status query failed). A changed
    /// UidValidity yields a new folder, and the old row is not put into the path map. The final
    /// delete pass then removes it.
    /// </summary>
    Folder GetCacheFolder(List<Folder> allFolders,
                          IMailFolder remoteFolder,
                          FolderHierarchySynchronizer.SpecialFolders specialFolders)
    {
        Folder cacheFolder = null;
        var foldersForDelete = new List<Folder>();
        // Example: a selectable folder whose Status call failed reports 0 and is treated as
        // unknown. A NoSelect folder with 0 is not, because its status is never queried.
        var uidValidityUnknown = remoteFolder.UidValidity == 0 && !IsPlaceholder(remoteFolder);

        var possibleFolders = allFolders.Where(f => f.RemoteName == remoteFolder.FullName).ToList();

        if (possibleFolders.Count() > 0)
        {

            if (possibleFolders.Count() > 1)
            {
                // With several rows on one path, the first row whose UidValidity matches is kept
                // (or the first row at all when UidValidity is unknown). All the others are queued
                // for deletion, and so are all of them when none matches.
                cacheFolder = possibleFolders.Where(f => f.UidValidity == remoteFolder.UidValidity || uidValidityUnknown).FirstOrDefault(); //get the first valid
                foldersForDelete.AddRange(possibleFolders.Except(new[] { cacheFolder })); //add the other to be removed
            }
            else
            {
                var cached = possibleFolders.First();
                //has changed the uidvalidity then it is recreated. This is due to the fact that one folder path could have multiple uidvalidty on different moments in time.
                if (cached.UidValidity == remoteFolder.UidValidity || uidValidityUnknown)
                {
                    cacheFolder = cached;
                }
            }

        }

        if (foldersForDelete.Count() > 0)
        {
            var foldersForDeleteIds = foldersForDelete.Select(d => d.Id);
            // When no row matched, 0 is used as the id to exclude, so every queued duplicate is
            // deleted.
            var cacheFolderId = cacheFolder?.Id ?? 0;
            var foldersForDeleteInCache = allFolders.Where(f => f.Id != cacheFolderId && foldersForDeleteIds.Contains(f.Id)).ToArray();
            accountDbContext.Folders.Delete(foldersForDeleteInCache);

            foreach (var folder in foldersForDeleteInCache)
            {
                // The duplicates are also removed from the caller's list, so AssignParent and the
                // final pass no longer see them.
                allFolders.Remove(folder);
            }
        }

        if (cacheFolder == null)
        {
            cacheFolder = new Folder();
            // Only a new Inbox row starts expanded; existing rows keep their expansion state.
            cacheFolder.IsExpanded = remoteFolder.Attributes.HasFlag(MailKit.FolderAttributes.Inbox);
        }

        cacheFolder.Local = false;
        cacheFolder.Name = remoteFolder.Name;
        cacheFolder.FolderAttributes = ComputeMailFolderAttributes(
            cacheFolder.FolderAttributes,
            remoteFolder,
            specialFolders);
        // An unknown UidValidity leaves the stored value in place, so the next successful status
        // query can still match the row.
        if (!uidValidityUnknown)
        {
            cacheFolder.UidValidity = remoteFolder.UidValidity;
        }
        cacheFolder.RemoteName = remoteFolder.FullName;
        cacheFolder.IsNamespace = remoteFolder.IsNamespace;
        cacheFolder.ClearFolderFlags(FolderFlags.SyncFailed);

        // A path that is already mapped, for example the root bound in SynchronizeAsync, keeps its
        // first mapping.
        if (!remotePathToCacheFolder.ContainsKey(remoteFolder.FullName))
        {
            remotePathToCacheFolder.Add(remoteFolder.FullName, cacheFolder);
        }

        return cacheFolder;
    }

    private MailFolderAttributes ComputeMailFolderAttributes(MailFolderAttributes existing,
                                                             IMailFolder remoteFolder,
                                                             SpecialFolders specialFolders)
    {
        var additional = MailFolderAttributes.None;

        // At most one stored role is carried over, tested in the order Sent, Archive, Inbox,
        // Trash, Drafts, Junk. A role is carried only when no remote folder advertises it.
        // Example: a row stored as Sent on a server with no Sent folder gets the remote attributes
        // plus Sent. If the server has a Sent folder elsewhere, the stored Sent flag is dropped.
        if (existing.HasFlag(MailFolderAttributes.Sent) && specialFolders.Sent == null)
        {
            additional = MailFolderAttributes.Sent;
        }
        else if (existing.HasFlag(MailFolderAttributes.Archive) && specialFolders.Archive == null)
        {
            additional = MailFolderAttributes.Archive;
        }
        else if (existing.HasFlag(MailFolderAttributes.Inbox) && specialFolders.Inbox == null)
        {
            additional = MailFolderAttributes.Inbox;
        }
        else if (existing.HasFlag(MailFolderAttributes.Trash) && specialFolders.Trash == null)
        {
            additional = MailFolderAttributes.Trash;
        }
        else if (existing.HasFlag(MailFolderAttributes.Drafts) && specialFolders.Drafts == null)
        {
            additional = MailFolderAttributes.Drafts;
        }
        else if (existing.HasFlag(MailFolderAttributes.Junk) && specialFolders.Junk == null)
        {
            additional = MailFolderAttributes.Junk;
        }

        // Except for the one carried role, the result starts from the remote attributes alone, so
        // other stored flags are not kept.
        return (MailFolderAttributes)remoteFolder.Attributes | additional;
    }

    void FetchRemoteFolderStatus(IMailFolder remoteFolder, CancellationToken shutdownToken = default)
    {
        try
        {
            //important: this call to status set the status for message summaries
            if (!IsPlaceholder(remoteFolder))
            {
                remoteFolder.Status(StatusItems.UidValidity | StatusItems.HighestModSeq, shutdownToken);
            }
        }
        //For some folders that have no messages some user, password or host errors.
        //The status value are the default ones. MustHighestModSeq and UidValidity will be 0.
        catch (CommandException ex)
        {
            // When the query fails, UidValidity and HighestModSeq stay at 0, which GetCacheFolder
            // treats as an unknown UidValidity. The failure is also reported to the activity
            // observer as a warning.
            logger.LogInfo($"remoteFolder.Status: {ex?.Message}");
            activityObserver.OnNext(new ActivityInfo(
                Activity.FolderFetchStatusFailed,
                ActivityType.Warning,
                [remoteFolder?.Name ?? ""],
                ex.Message ?? ""));
        }
    }

    /// <summary>
    /// NoSelect or NonExistent folders and folders with an empty name, such as a namespace root,
    /// cannot be queried for status.
    /// </summary>
    bool IsPlaceholder(IMailFolder remoteFolder) =>
        remoteFolder.Attributes.HasFlag(FolderAttributes.NoSelect) ||
        remoteFolder.Attributes.HasFlag(FolderAttributes.NonExistent) ||
        string.IsNullOrEmpty(remoteFolder.Name);

    private class SpecialFolders
    {
        public SpecialFolders(IEnumerable<IMailFolder> remoteFolders)
        {
            // Each folder fills only the first role it matches, in the order shown. When several
            // folders share a role, the last one listed wins.
            foreach (var item in remoteFolders)
            {
                if (item.Attributes.HasFlag(FolderAttributes.Sent))
                {
                    Sent = item;
                }
                else if (item.Attributes.HasFlag(FolderAttributes.Archive))
                {
                    Archive = item;
                }
                else if (item.Attributes.HasFlag(FolderAttributes.Inbox))
                {
                    Inbox = item;
                }
                else if (item.Attributes.HasFlag(FolderAttributes.Trash))
                {
                    Trash = item;
                }
                else if (item.Attributes.HasFlag(FolderAttributes.Drafts))
                {
                    Drafts = item;
                }
                else if (item.Attributes.HasFlag(FolderAttributes.Junk))
                {
                    Junk = item;
                }
            }
        }

        public IMailFolder Sent { get; }
        public IMailFolder Archive { get; }
        public IMailFolder Inbox { get; }
        public IMailFolder Trash { get; }
        public IMailFolder Drafts { get; }
        public IMailFolder Junk { get; }
    }
}
