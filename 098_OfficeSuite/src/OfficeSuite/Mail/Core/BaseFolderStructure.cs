using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// What the account folder structures share: the account's store, the root folder that each finds in its own way,
    /// the hidden local folders under it, and the rule that a special folder role (inbox, sent, drafts, trash, junk,
    /// archive) belongs to one folder of the account only.
    /// </summary>
    internal abstract class BaseFolderStructure
    {
        private const MailFolderAttributes SpecialFolderAttributes = MailFolderAttributes.Inbox | MailFolderAttributes.Sent |
            MailFolderAttributes.Drafts | MailFolderAttributes.Trash | MailFolderAttributes.Junk | MailFolderAttributes.Archive;

        protected BaseFolderStructure(ILogger logger, IMailAccountDbContext mailAccountDbContext)
        {
            Logger = logger;
            MailAccountDbContext = mailAccountDbContext;
        }

        protected ILogger Logger { get; }

        protected IMailAccountDbContext MailAccountDbContext { get; }

        public abstract ulong GetRootFolderId(IEnumerable<Folder> allFolders);

        /// <summary>
        /// A folder that lives in this store only, under the given parent.
        /// </summary>
        public virtual ulong CreateNewFolder(string folderName, ulong parentFolderId)
        {
            var folder = new Folder { Name = folderName, Local = true, ParentFolderId = parentFolderId };
            MailAccountDbContext.Folders.Insert(folder);
            return folder.Id;
        }

        /// <summary>
        /// Once the server's folders and their attributes are stored: the account's outbox and its hidden local
        /// folders are made under the root where they are missing.
        /// </summary>
        public virtual void EnsureSpecialFolders()
        {
            using var transaction = MailAccountDbContext.BeginTransaction();
            var allFolders = MailAccountDbContext.Folders.AsEnumerable().ToArray();
            var rootFolderId = GetRootFolderId(allFolders);

            if (!allFolders.Any(f => f.IsOutbox()))
            {
                MailAccountDbContext.Folders.Insert(new Folder { Name = "Outbox", Local = true, ParentFolderId = rootFolderId, FolderFlags = FolderFlags.Outbox });
            }

            CreateStorageTempFolderIfMissing(allFolders, rootFolderId);
            CreateCompositionFolderIfMissing(allFolders, rootFolderId);
            transaction.Commit();
        }

        /// <summary>
        /// Gives the folder the attributes; a special folder role that another folder of the account already holds is
        /// left out, so the first folder to take a role keeps it.
        /// </summary>
        public virtual void SetFolderAttributesWithSpecialFolderCheck(Folder cacheFolder, MailFolderAttributes newAttributes)
        {
            var takenRoles = MailAccountDbContext.Folders.AsEnumerable()
                .Where(f => f.Id != cacheFolder.Id)
                .Aggregate(MailFolderAttributes.None, (roles, f) => roles | (f.FolderAttributes & SpecialFolderAttributes));

            cacheFolder.FolderAttributes = newAttributes & ~(takenRoles & SpecialFolderAttributes);
        }

        /// <summary>
        /// The hidden folder where messages wait while they are being downloaded.
        /// </summary>
        protected void CreateStorageTempFolderIfMissing(IEnumerable<Folder> allFolders, ulong rootFolderId)
        {
            if (!allFolders.Any(f => f.IsTempFolder()))
            {
                MailAccountDbContext.Folders.Insert(new Folder { Name = "Temp", Local = true, ParentFolderId = rootFolderId, FolderFlags = FolderFlags.Temp });
            }
        }

        /// <summary>
        /// The hidden folder that holds the messages being written.
        /// </summary>
        protected void CreateCompositionFolderIfMissing(IEnumerable<Folder> allFolders, ulong rootFolderId)
        {
            if (!allFolders.Any(f => f.IsCompositionFolder()))
            {
                MailAccountDbContext.Folders.Insert(new Folder { Name = "Composition", Local = true, ParentFolderId = rootFolderId, FolderFlags = FolderFlags.Composition });
            }
        }
    }
}
