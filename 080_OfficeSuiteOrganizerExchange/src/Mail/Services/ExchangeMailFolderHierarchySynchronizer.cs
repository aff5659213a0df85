/*
 * Supplies the mail-specific steps of the shared Exchange folder hierarchy sync: the server root
 * to start from, the folder classes and property set to request, and the reads and writes against
 * the local Folder table. GetCacheFolder pairs each server folder with the cached row that has the
 * same remote id, or with a new row. It then overwrites that row's server-derived fields and
 * derives mail attributes from the well-known folder name. SaveChanges inserts or updates the row
 * depending on IsNew, and the local root is the single folder with no parent.
 */
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.Helpers;
using OfficeSuite.Organizer.Exchange.Synchronization;
using Folder = OfficeSuite.Mail.Storage.Entities.Folder;

namespace OfficeSuite.Organizer.Exchange.Mail.Services;

internal class ExchangeMailFolderHierarchySynchronizer : ExchangeFolderHierarchySynchronizer<Folder>
{
    private readonly IMailAccountDbContext accountDbContext;
    /// <summary>
    /// Folders of either class name are synchronized as mail folders; the array is created once and
    /// returned by FolderClassNames.
    /// </summary>
    private readonly string[] folderClassNames = [ExchangeHelper.MailFolderClassName, ExchangeHelper.MailImapFolderClassName];

    public ExchangeMailFolderHierarchySynchronizer(
        IMailAccountDbContext accountDbContext,
        IMailFolderStructure folderStructure,
        ExchangeService exchangeService,
        ILogger logger
    )
        : base(folderStructure, exchangeService, logger)
    {
        this.accountDbContext = accountDbContext;
    }

    protected override WellKnownFolderName RootWellKnownFolderName { get => WellKnownFolderName.MsgFolderRoot; }
    protected override string[] FolderClassNames { get => folderClassNames; }

    protected override PropertySet GetPropertySet()
    {
        return ExchangeHelper.MailFolderPropertySet;
    }

    protected override IReadOnlyList<Folder> GetAllFolders()
    {
        // Loads every cached folder into one in-memory list.
        return this.accountDbContext.Folders.AsEnumerable().ToList();
    }

    protected override void DeleteFolders(IReadOnlyList<Folder> folders)
    {
        this.accountDbContext.Folders.Delete(folders);
    }

    protected override void SaveChanges(Folder cacheFolder)
    {
        if (cacheFolder.IsNew)
        {
            this.accountDbContext.Folders.Insert([cacheFolder]);
        }
        else
        {
            this.accountDbContext.Folders.Update([cacheFolder]);
        }
    }

    protected override Folder GetRootFolder()
    {
        // SingleOrDefault returns null when no folder lacks a parent, and throws when more than
        // one does.
        return this.accountDbContext.Folders.Find(FolderColumn.ParentFolderId, null).SingleOrDefault();
    }

    protected override Folder GetFolder(string uniqueId)
    {
        // Looks up by server unique id; null means the folder is not cached yet.
        return this.accountDbContext.Folders.Find(FolderColumn.RemoteId, uniqueId).FirstOrDefault();
    }

    protected override Folder GetCacheFolder(Microsoft.Exchange.WebServices.Data.Folder remoteFolder)
    {
        var folder = this.GetFolder(remoteFolder.Id.UniqueId);
        if (folder is null)
        {
            // A new folder starts expanded only when it is the Inbox. A cached folder keeps its
            // current IsExpanded.
            folder = new();

            if (!String.IsNullOrEmpty(remoteFolder.WellKnownFolderNameAsString))
            {
                folder.IsExpanded = remoteFolder.WellKnownFolderName == WellKnownFolderName.Inbox;
            }
        }

        // These fields are rewritten on every sync, so local changes to them are overwritten, and
        // AllowDelete is cleared each time.
        folder.Local = false;
        folder.Name = remoteFolder.DisplayName;
        // The current attributes are passed in so that folders which are not well-known keep them.
        folder.FolderAttributes = this.ComputeMailFolderAttributes(folder.FolderAttributes, remoteFolder);
        folder.RemoteId = remoteFolder.Id.UniqueId;
        folder.RemoteName = remoteFolder.GetRemotePath();
        folder.IsNamespace = false;
        folder.ClearFolderFlags(FolderFlags.AllowDelete);

        if (!String.IsNullOrEmpty(remoteFolder.WellKnownFolderNameAsString))
        {
            if (remoteFolder.WellKnownFolderName == WellKnownFolderName.Outbox)
            {
                // The flag is only ever added, never cleared, so an Outbox keeps it across syncs; the
                // outbox sender finds the folder by it.
                folder.FolderFlags |= FolderFlags.Outbox;
            }
        }

        return folder;
    }

    /// <summary>
    /// Assigns a single attribute for six well-known folders, replacing any earlier value; for
    /// example, DeletedItems becomes Trash. Every other folder, Outbox included, keeps its existing
    /// attributes.
    /// </summary>
    private MailFolderAttributes ComputeMailFolderAttributes(MailFolderAttributes existing, Microsoft.Exchange.WebServices.Data.Folder remoteFolder)
    {
        MailFolderAttributes attributes = existing;

        if (!String.IsNullOrEmpty(remoteFolder.WellKnownFolderNameAsString))
        {
            if (remoteFolder.WellKnownFolderName == WellKnownFolderName.SentItems)
            {
                attributes = MailFolderAttributes.Sent;
            }
            else if (remoteFolder.WellKnownFolderName == WellKnownFolderName.ArchiveInbox)
            {
                attributes = MailFolderAttributes.Archive;
            }
            else if (remoteFolder.WellKnownFolderName == WellKnownFolderName.Inbox)
            {
                attributes = MailFolderAttributes.Inbox;
            }
            else if (remoteFolder.WellKnownFolderName == WellKnownFolderName.DeletedItems)
            {
                attributes = MailFolderAttributes.Trash;
            }
            else if (remoteFolder.WellKnownFolderName == WellKnownFolderName.Drafts)
            {
                attributes = MailFolderAttributes.Drafts;
            }
            else if (remoteFolder.WellKnownFolderName == WellKnownFolderName.JunkEmail)
            {
                attributes = MailFolderAttributes.Junk;
            }
        }

        return attributes;
    }

    protected override void UpdateRootFolder(Microsoft.Exchange.WebServices.Data.Folder remoteRootFolder)
    {
        // Requires a cached root folder: if GetRootFolder returns null, the assignment below
        // throws NullReferenceException. The root's ChangeKey is stored as its RemoteVersionId.
        var dbRootFolder = this.GetRootFolder();

        dbRootFolder.RemoteId = remoteRootFolder.Id.UniqueId;
        dbRootFolder.RemoteVersionId = remoteRootFolder.Id.ChangeKey;

        this.accountDbContext.Folders.Update(dbRootFolder);
    }
}
