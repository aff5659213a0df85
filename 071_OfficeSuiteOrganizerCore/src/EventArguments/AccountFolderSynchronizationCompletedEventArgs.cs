/*
 * Event data for a finished folder sync on an account; the folder id and previous sync date are
 * copied from the completion record.
 */
using System;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Organizer.Core.EventArguments;

public class AccountFolderSynchronizationCompletedEventArgs : EventArgs
{
    public AccountFolderSynchronizationCompletedEventArgs(Account account, FolderSynchronizationCompleted folderSynchronizationCompleted)
    {
        Account = account;
        FolderId = folderSynchronizationCompleted.FolderId;
        OldSyncDate = folderSynchronizationCompleted.OldSyncDate;
    }

    public Account Account { get; }
    public ulong FolderId { get; }
    public DateTime? OldSyncDate { get; }
    /// <summary>
    /// A null previous sync date is treated as the folder's first synchronization.
    /// </summary>
    public bool IsFirstSynchronization => !OldSyncDate.HasValue;
}
