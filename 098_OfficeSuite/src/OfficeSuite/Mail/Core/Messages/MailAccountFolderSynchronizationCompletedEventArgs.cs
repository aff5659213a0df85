using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.EventArguments;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.Messages
{
    /// <summary>
    /// Copies the unseen count and new message IDs from the folder result, so account-level
    /// handlers can read them directly.
    /// </summary>
    public class MailAccountFolderSynchronizationCompletedEventArgs :
        Organizer.Core.EventArguments.AccountFolderSynchronizationCompletedEventArgs
    {
        public MailAccountFolderSynchronizationCompletedEventArgs(
            Account account,
            MailFolderSynchronizationCompleted folderSynchronizationCompleted) :
            base(account, folderSynchronizationCompleted)
        {
            this.UnseenMessagesCount = folderSynchronizationCompleted.UnseenMessagesCount;
            // The sequence reference is stored as given and is not materialised here.
            this.NewMailMessageIds = folderSynchronizationCompleted.NewMailMessageIds;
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
