/*
 * Immutable folder id and previous sync date, which may be null, for a completed folder sync.
 */
using System;
namespace OfficeSuite.Organizer.Core.EventArguments;

public class FolderSynchronizationCompleted(ulong folderId, DateTime? oldSyncDate) : EventArgs
{
    public ulong FolderId { get; } = folderId;

    public DateTime? OldSyncDate { get; } = oldSyncDate;
}
