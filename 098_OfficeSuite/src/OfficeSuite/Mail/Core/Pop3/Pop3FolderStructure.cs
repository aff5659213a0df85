/*
 * Builds and maintains the local folder tree of a POP3 account in the mail account database.
 * EnsureLocalFolders reads every stored folder once inside a transaction and finds or creates the
 * account root folder, named after the configured mail address. It then does the same for each
 * special folder directly under that root, and for the base class's temp and composition folders,
 * before committing. CreateNewFolder adds a user folder under any parent. GetRootFolderId picks
 * the root out of a folder list.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Core.Pop3;

internal class Pop3FolderStructure : BaseFolderStructure, IMailFolderStructure
{
    /// <summary>
    /// Read only for the mail address, which becomes the name of a newly created root folder.
    /// </summary>
    private readonly IAccountSettingsService accountSettingsService;

    public Pop3FolderStructure(ILogger logger, IAccountSettingsService accountSettingsService, IMailAccountDbContext mailAccountDbContext)
        : base(logger, mailAccountDbContext)
    {
        this.accountSettingsService = accountSettingsService;
    }

    public void EnsureLocalFolders()
    {
        // Every insert below shares this transaction and is committed together at the end; an
        // exception before Commit leaves them uncommitted.
        using var transaction = MailAccountDbContext.BeginTransaction();

        // The snapshot is taken once, so folders inserted later in this method never appear in it.
        // If the root is new, no child here can match its Id, and every special folder is created.
        var allLocalFolders = MailAccountDbContext.Folders.AsEnumerable().ToArray();

        //create structure of existed folders
        //create root folder
        var rootFolder = allLocalFolders.Where(f => f.IsAccountRoot()).SingleOrDefault();
        var email = accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.MailAddress);

        if (rootFolder is null)
        {
            rootFolder = new Folder
                {
                    Name = email,
                    Local = true,
                    IsExpanded = true,
                };

            MailAccountDbContext.Folders.Insert(rootFolder);
        }

        // Only folders whose parent is the root count, so an inbox nested elsewhere does not stop
        // a new one being made. SingleOrDefault throws if two inboxes sit under the root. The same
        // rule holds for each special folder below.
        var inbox = allLocalFolders.Where(f => f.IsInbox()).Where(f => f.ParentFolderId == rootFolder.Id).SingleOrDefault();
        if (inbox is null)
        {
            inbox = new Folder
            {
                Name = "INBOX",
                Local = true,
                ParentFolderId = rootFolder.Id,
                FolderAttributes = MailFolderAttributes.Inbox
            };

            MailAccountDbContext.Folders.Insert(inbox);
        }

        var trash = allLocalFolders.Where(f => f.IsTrash()).Where(f => f.ParentFolderId == rootFolder.Id).SingleOrDefault();
        if (trash is null)
        {
            trash = new Folder
                {
                    Name = "Trash",
                    Local = true,
                    ParentFolderId = rootFolder.Id,
                    FolderAttributes = MailFolderAttributes.Trash
                };

            MailAccountDbContext.Folders.Insert(trash);
        }

        // Unlike the other special folders, the outbox is recognised and marked through
        // FolderFlags rather than FolderAttributes.
        var outbox = allLocalFolders.Where(f => f.IsOutbox()).Where(f => f.ParentFolderId == rootFolder.Id).SingleOrDefault();
        if (outbox is null)
        {
            outbox = new Folder
                {
                    Name = "Outbox",
                    Local = true,
                    ParentFolderId = rootFolder.Id,
                    FolderFlags = FolderFlags.Outbox
                };

            MailAccountDbContext.Folders.Insert(outbox);
        }

        var sent = allLocalFolders.Where(f => f.IsSent()).Where(f => f.ParentFolderId == rootFolder.Id).SingleOrDefault();
        if (sent is null)
        {
            sent = new Folder
                {
                    Name = "Sent",
                    Local = true,
                    ParentFolderId = rootFolder.Id,
                    FolderAttributes = MailFolderAttributes.Sent
                };

            MailAccountDbContext.Folders.Insert(sent);
        }

        var drafts = allLocalFolders.Where(f => f.IsDrafts()).Where(f => f.ParentFolderId == rootFolder.Id).SingleOrDefault();

        if (drafts is null)
        {
            drafts = new Folder
                {
                    Name = "Drafts",
                    Local = true,
                    ParentFolderId = rootFolder.Id,
                    FolderAttributes = MailFolderAttributes.Drafts
                };

            MailAccountDbContext.Folders.Insert(drafts);
        }

        var archive = allLocalFolders.Where(f => f.IsArchiveFolder()).Where(f => f.ParentFolderId == rootFolder.Id).SingleOrDefault();
        if (archive is null)
        {
            archive = new Folder
                {
                    Name = "Archive",
                    Local = true,
                    ParentFolderId = rootFolder.Id,
                    FolderAttributes = MailFolderAttributes.Archive
                };

            MailAccountDbContext.Folders.Insert(archive);
        }

        var spam = allLocalFolders.Where(f => f.IsJunkFolder()).Where(f => f.ParentFolderId == rootFolder.Id).SingleOrDefault();
        if (spam is null)
        {
            spam = new Folder
                {
                    Name = "Spam",
                    Local = true,
                    ParentFolderId = rootFolder.Id,
                    FolderAttributes = MailFolderAttributes.Junk
                };

            MailAccountDbContext.Folders.Insert(spam);
        }

        //ensure also temp and composition folders
        CreateStorageTempFolderIfMissing(allLocalFolders, rootFolder.Id);
        // The base class helpers get the same pre-insert snapshot and root Id, so they follow the
        // same find-or-create rule.
        CreateCompositionFolderIfMissing(allLocalFolders, rootFolder.Id);

        // Only here do the root, the special folders and the helper folders become durable
        // together.
        transaction.Commit();
    }

    /// <summary>
    /// Runs outside any transaction and does not check for an existing folder of the same name. The
    /// returned Id is read from the entity after Insert.
    /// </summary>
    public override ulong CreateNewFolder(string folderName, ulong parentFolderId)
    {
        var newFolder = new Folder { Name = folderName, Local = true, ParentFolderId = parentFolderId };
        MailAccountDbContext.Folders.Insert(newFolder);

        return newFolder.Id;
    }

    public override ulong GetRootFolderId(IEnumerable<Folder> allFolders)
    {
        // First throws InvalidOperationException when the sequence holds no root folder, for
        // example before EnsureLocalFolders has run. If there are several roots, the first in
        // enumeration order wins.
        return allFolders.Where(f => f.IsAccountRoot()).Select(f => f.Id).First();
    }
}
