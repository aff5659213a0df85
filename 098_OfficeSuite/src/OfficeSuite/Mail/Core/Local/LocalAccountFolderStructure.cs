/*
 * Makes sure a local mail account has a root folder and its standard child folders, inside one
 * database transaction. The current folders are read once into a snapshot. Each missing folder
 * (root, INBOX, Trash, Outbox, Sent, Drafts, Archive, Spam, plus storage-temp and composition
 * folders from the base class) is then inserted. Running it again on a complete tree inserts
 * nothing. The root folder id reported to callers is fixed at 1.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Services;

namespace OfficeSuite.Mail.Core.Local;

internal class LocalAccountFolderStructure : BaseFolderStructure, IMailFolderStructure
{
    private readonly IAccountSettingsService accountSettingsService;

    public LocalAccountFolderStructure(
        ILogger logger,
        IMailAccountDbContext mailAccountDbContext,
        IAccountSettingsService accountSettingsService) : base(logger, mailAccountDbContext)
    {
        this.accountSettingsService = accountSettingsService;
    }

    public void EnsureLocalFolders()
    {
        // All checks and inserts share this transaction, and Commit at the end is reached only if
        // every step succeeds.
        using (var transaction = MailAccountDbContext.BeginTransaction())
        {
            // Snapshot taken before any insert, so folders inserted below are not in this array. A
            // second run sees them and skips them.
            var folders = MailAccountDbContext.Folders.AsEnumerable().ToArray();
            // SingleOrDefault throws if more than one folder counts as the account root.
            var rootFolder = folders.Where(f => f.IsAccountRoot()).SingleOrDefault();

            // Read on every call, but used only as the name of a newly created root.
            var mailAddress = accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.MailAddress);
            if (rootFolder == null)
            {
                // New roots take no ParentFolderId. Children below take rootFolder.Id as it stands
                // after Insert.
                rootFolder = new Folder { Name = mailAddress, Local = true, IsExpanded = true };

                MailAccountDbContext.Folders.Insert(rootFolder);
            }

            // A special folder counts only as a direct child of the root. An inbox nested deeper
            // does not stop a new one being created, and two inboxes under the root make
            // SingleOrDefault throw.
            var inboxFolder = folders.Where(f => f.IsInbox()).Where(f => f.ParentFolderId == rootFolder.Id).SingleOrDefault();
            if (inboxFolder == null)
            {
                inboxFolder = new Folder
                {
                    Name = $"INBOX",
                    Local = true,
                    ParentFolderId = rootFolder.Id,
                    FolderAttributes = MailFolderAttributes.Inbox
                };

                MailAccountDbContext.Folders.Insert(inboxFolder);
            }

            var trashFolder = folders.Where(f => f.IsTrash()).Where(f => f.ParentFolderId == rootFolder.Id).SingleOrDefault();
            if (trashFolder == null)
            {
                trashFolder = new Folder
                {
                    Name = $"Trash",
                    Local = true,
                    ParentFolderId = rootFolder.Id,
                    FolderAttributes = MailFolderAttributes.Trash
                };

                MailAccountDbContext.Folders.Insert(trashFolder);
            }

            var outboxFolder = folders.Where(f => f.IsOutbox()).Where(f => f.ParentFolderId == rootFolder.Id).SingleOrDefault();
            if (outboxFolder == null)
            {
                // Outbox is marked through FolderFlags rather than FolderAttributes, unlike the
                // other special folders.
                outboxFolder = new Folder
                {
                    Name = $"Outbox",
                    Local = true,
                    ParentFolderId = rootFolder.Id,
                    FolderFlags = Organizer.Common.Enums.FolderFlags.Outbox
                };

                MailAccountDbContext.Folders.Insert(outboxFolder);
            }

            var sentFolder = folders.Where(f => f.IsSent()).Where(f => f.ParentFolderId == rootFolder.Id).SingleOrDefault();
            if (sentFolder == null)
            {
                sentFolder = new Folder
                {
                    Name = $"Sent",
                    Local = true,
                    ParentFolderId = rootFolder.Id,
                    FolderAttributes = MailFolderAttributes.Sent
                };

                MailAccountDbContext.Folders.Insert(sentFolder);
            }

            var draftsFolder = folders.Where(f => f.IsDrafts()).Where(f => f.ParentFolderId == rootFolder.Id).SingleOrDefault();
            if (draftsFolder == null)
            {
                draftsFolder = new Folder
                {
                    Name = $"Drafts",
                    Local = true,
                    ParentFolderId = rootFolder.Id,
                    FolderAttributes = MailFolderAttributes.Drafts
                };

                MailAccountDbContext.Folders.Insert(draftsFolder);
            }

            var archiveFolder = folders.Where(f => f.IsArchiveFolder()).Where(f => f.ParentFolderId == rootFolder.Id).SingleOrDefault();
            if (archiveFolder == null)
            {
                archiveFolder = new Folder
                {
                    Name = $"Archive",
                    Local = true,
                    ParentFolderId = rootFolder.Id,
                    FolderAttributes = MailFolderAttributes.Archive
                };

                MailAccountDbContext.Folders.Insert(archiveFolder);
            }

            var junkFolder = folders.Where(f => f.IsJunkFolder()).Where(f => f.ParentFolderId == rootFolder.Id).SingleOrDefault();
            if (junkFolder == null)
            {
                junkFolder = new Folder
                {
                    Name = $"Spam",
                    Local = true,
                    ParentFolderId = rootFolder.Id,
                    FolderAttributes = MailFolderAttributes.Junk
                };

                MailAccountDbContext.Folders.Insert(junkFolder);
            }

            // The base class makes its own folders under the same root and from the same snapshot
            // before the commit.
            CreateStorageTempFolderIfMissing(folders, rootFolder.Id);
            CreateCompositionFolderIfMissing(folders, rootFolder.Id);

            transaction.Commit();
        }
    }

    /// <summary>
    /// Ignores allFolders and always answers 1, whatever ids the folder table holds.
    /// </summary>
    public override ulong GetRootFolderId(IEnumerable<Folder> allFolders)
    {
        return 1;
    }

}
