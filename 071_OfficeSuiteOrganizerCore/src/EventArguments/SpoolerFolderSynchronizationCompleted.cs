/*
 * Same folder id and previous sync date pair as the folder sync record, but not an EventArgs
 * subclass.
 */
using System;
namespace OfficeSuite.Organizer.Core.EventArguments;

public class SpoolerFolderSynchronizationCompleted(ulong folderId, DateTime? oldSyncDate)
{
    public ulong FolderId { get; } = folderId;

    public DateTime? OldSyncDate { get; } = oldSyncDate;
}
