using OfficeSuite.Organizer.Core.EventArguments;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.Messages
{
    /// <summary>
    /// Adds the unseen count and new message IDs to the base folder result. oldSyncDate marks the
    /// point after which messages count as new.
    /// </summary>
    public class MailFolderSynchronizationCompleted : FolderSynchronizationCompleted
    {
        public MailFolderSynchronizationCompleted(ulong folderId, DateTime? oldSyncDate, long unseenMessagesCount, IEnumerable<ulong> newMailMessageIds) :
            base(folderId, oldSyncDate)
        {
            // Passed unchanged into the account-level event.
            this.UnseenMessagesCount = unseenMessagesCount;
            this.NewMailMessageIds = newMailMessageIds;
        }

        public long UnseenMessagesCount
        {
            get;
        }

        /// <summary>
        /// Messages IDs that have arrived since last synchronization date. IDs might not be stroed in database. Use single query to check
        /// </summary>
        public IEnumerable<ulong> NewMailMessageIds
        {
            get;
        }
    }
}
