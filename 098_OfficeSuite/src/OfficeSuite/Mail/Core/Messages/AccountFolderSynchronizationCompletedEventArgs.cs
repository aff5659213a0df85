/*
 * Folder-synchronization-completed event data that also names the account whose folders were
 * synchronized.
 */
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.Core.Messages
{
    public class AccountFolderSynchronizationCompletedEventArgs : FolderSynchronizationCompletedEventArgs
    {
        public Account Account { get; set; }
    }
}
