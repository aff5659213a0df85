/*
 * Routes one folder's pending local change to at most one of three injected synchronizers, chosen
 * from its flags; the caller passes each folder carrying New, Deleted or Modified flags.
 */
namespace OfficeSuite.Calendar.Core.Sync.Services.Folders;

using Calendar.Core.Sync.Protocols.Abstractions.Folders;
using Organizer.Common.Enums;

internal class FolderSynchronizer : IFolderSynchronizer {
    private readonly INewFolderSynchronizer newFolderSynchronizer;
    private readonly IUpdatedFolderSynchronizer updatedFolderSynchronizer;
    private readonly IRemovedFolderSynchronizer removedFolderSynchronizer;

    public FolderSynchronizer(
        INewFolderSynchronizer newFolderSynchronizer,
        IUpdatedFolderSynchronizer updatedFolderSynchronizer,
        IRemovedFolderSynchronizer removedFolderSynchronizer) {
        this.newFolderSynchronizer = newFolderSynchronizer;
        this.updatedFolderSynchronizer = updatedFolderSynchronizer;
        this.removedFolderSynchronizer = removedFolderSynchronizer;
    }

    /// <summary>
    /// Deleted is checked before New, and New before Modified, so a folder flagged New | Deleted
    /// goes only to the removed-folder synchronizer and New | Modified only to the new-folder one;
    /// a folder with none of these flags triggers no call.
    /// </summary>
    public virtual async Task Synchronize(ulong folderId, FolderFlags folderFlags, CancellationToken cancellationToken) {
        // the order of FolderFlags checks matters
        if (folderFlags.HasFlag(FolderFlags.Deleted)) {
            await removedFolderSynchronizer.Synchronize(folderId, cancellationToken);
        }
        else if (folderFlags.HasFlag(FolderFlags.New)) {
            await newFolderSynchronizer.Synchronize(folderId, cancellationToken);
        }
        else if (folderFlags.HasFlag(FolderFlags.Modified)) {
            await updatedFolderSynchronizer.Synchronize(folderId, cancellationToken);
        }
    }
}
