/*
 * Reusable filter predicates, written as expression trees so a query provider can translate them
 * instead of running them in memory. Each property read or method call returns a new expression.
 */
using System;
using System.Linq.Expressions;
using OfficeSuite.Calendar.Storage.Entities;
using GalreRex.Dav.Domain.Enums;

namespace OfficeSuite.Calendar.Storage.Utils
{
    public static class EntityExpressions
    {
        public static Expression<Func<Folder, bool>> IsRoot =>
            f => f.ParentFolderId == null;

        /// <summary>
        /// A legacy inbox has the Inbox resource flag and a null RemoteId. A flagged folder with a
        /// RemoteId does not match.
        /// </summary>
        public static Expression<Func<Folder, bool>> IsLegacyInbox =>
            f => f.ResourceTypes.HasFlag((ResourceTypes)ResourceTypes.Inbox) && f.RemoteId == null;

        public static Expression<Func<Folder, bool>> IsLegacyOutbox =>
            f => f.ResourceTypes.HasFlag((ResourceTypes)ResourceTypes.Outbox) && f.RemoteId == null;

        /// <summary>
        /// The folderId argument is captured in the expression, so each call yields a predicate for
        /// one folder.
        /// </summary>
        public static Expression<Func<CalendarEvent, bool>> EventBelongsToFolder(int folderId) =>
            c => c.FolderId == folderId;

        /// <summary>
        /// A root folder has a null ParentFolderId, so it never matches this equality.
        /// </summary>
        public static Expression<Func<Folder, bool>> IsSubFolderOf(int parentId) =>
            f => f.ParentFolderId == parentId;
    }
}
