/*
 * Static factory of LINQ predicates over folders and message summaries, returned as expression
 * trees that a LINQ provider can inspect or compile. The parameterised methods capture their
 * argument in a closure, while the property-based ones build a new expression on every access.
 * Folder predicates test attribute or flag bits, parent links and the local marker. Message
 * predicates test folder membership, unique id and deletion state.
 */
using System;
using System.Linq.Expressions;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Mail.Storage.Utils
{
    public static class EntityExpressions
    {
        public static Expression<Func<Folder, bool>> NameEqualTo(string name)
        {
            return f => f.Name == name;
        }

        public static Expression<Func<Folder, bool>> IsSubFolderOf(int parentId)
        {
            return f => f.ParentFolderId == parentId;
        }

        public static Expression<Func<MailMessageSummary, bool>> MessageBelongToRemoteFolder(int folderId)
        {
            return m => m.RemoteFolderId == folderId;
        }

        public static Expression<Func<MailMessageSummary, bool>> MessageBelongToFolder(int folderId)
        {
            return m => m.FolderId == folderId;
        }

        public static Expression<Func<MailMessageSummaryLight, bool>> MessageLightBelongToFolder(int folderId)
        {
            return m => m.FolderId == folderId;
        }

        public static Expression<Func<Folder, bool>> IsTrashFolder => f => 
            (f.FolderAttributes & MailFolderAttributes.Trash) > 0;

        public static Expression<Func<Folder, bool>> IsArchiveFolder => f => 
            f.FolderAttributes.HasFlag(MailFolderAttributes.Archive);

        public static Expression<Func<Folder, bool>> IsInbox => f => 
            (f.FolderAttributes & MailFolderAttributes.Inbox) > 0;

        public static Expression<Func<Folder, bool>> IsJunkFolder => f => 
            (f.FolderAttributes & MailFolderAttributes.Junk) > 0;

        public static Expression<Func<Folder, bool>> IsDraftsFolder => f => 
            (f.FolderAttributes & MailFolderAttributes.Drafts) > 0;

        /// <summary>
        /// UniqueId above zero counts as remote and exactly zero as local, so a summary matches at
        /// most one of RemoteMessage and LocalMessage.
        /// </summary>
        public static Expression<Func<MailMessageSummary, bool>> RemoteMessage => m => m.UniqueId > 0;

        public static Expression<Func<MailMessageSummary, bool>> LocalMessage => m => m.UniqueId == 0;

        /// <summary>
        /// Root means the parent id is null. A parent id of 0 does not count as root.
        /// </summary>
        public static Expression<Func<Folder, bool>> IsAccountRoot => f => f.ParentFolderId == null;

        /// <summary>
        /// A message passes if Deleted is set in neither OriginalFlags nor ModifiedFlagsBits, or if
        /// MarkAsRead is set in ModifiedFlagsBits regardless of deletion. For example, an original
        /// Deleted flag with a modified MarkAsRead bit still passes.
        /// </summary>
        public static Expression<Func<MailMessageSummary, bool>> MessageIsNotDeleted => m =>
            ((m.OriginalFlags & MailMessageFlags.Deleted) == 0 && (m.ModifiedFlagsBits & (long)MailMessageFlags.Deleted) == 0)
            || (m.ModifiedFlagsBits & (long)MailMessageFlags.MarkAsRead) > 0;

        /// <summary>
        /// Requires the FolderForDelete bit and Local false, so a local folder carrying the bit is
        /// excluded. FolderForCreate below follows the same pattern.
        /// </summary>
        public static Expression<Func<Folder, bool>> FolderForDelete => f => 
            (f.FolderFlags & FolderFlags.FolderForDelete) > 0 && f.Local == false;

        public static Expression<Func<Folder, bool>> FolderForCreate => f =>
            (f.FolderFlags & FolderFlags.FolderForCreate) > 0 && f.Local == false;

        public static Expression<Func<Folder, bool>> IsNamespace => f => 
            f.IsNamespace;

        public static Expression<Func<Folder, bool>> IsLocalFolder => f => 
            f.Local == true;

        public static Expression<Func<Folder, bool>> IsHiddenFolder => f =>
            f.FolderFlags.HasFlag(FolderFlags.Hidden) == true;

        /// <summary>
        /// HasFlag with a combined mask requires both Hidden and Synchronized to be set, so every
        /// folder matching this also matches IsHiddenFolder.
        /// </summary>
        public static Expression<Func<Folder, bool>> IsTempFolder => f => 
            f.FolderFlags.HasFlag(FolderFlags.Hidden | FolderFlags.Synchronized) == true;

        public static Expression<Func<Folder, bool>> IsOutbox => f =>
            f.FolderFlags.HasFlag(FolderFlags.Outbox) == true;

        public static Expression<Func<Folder, bool>> IsSentFolder => f =>
            f.FolderAttributes.HasFlag(MailFolderAttributes.Sent) == true;

        /// <summary>
        /// Requires both Hidden and Synchronize to be set, so these folders also match
        /// IsHiddenFolder.
        /// </summary>
        public static Expression<Func<Folder, bool>> IsCompositionFolder => f => 
            f.FolderFlags.HasFlag(FolderFlags.Hidden | FolderFlags.Synchronize) == true;
    }
}
