/*
 * Routes one changed folder to a single server-side handler based on its flags. The checks run in
 * fixed precedence: Deleted before New, New before Modified, so at most one handler runs per call.
 * Example: flags New | Deleted call only the removal handler, and New | Modified calls only the
 * new-folder handler. A folder with none of the three flags is left untouched.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Contacts.Core.Sync.Services.Folders;

internal class FolderSynchronizer : IFolderSynchronizer
{
    private readonly INewFolderSynchronizer newFolderSynchronizer;
    private readonly IUpdatedFolderSynchronizer updatedFolderSynchronizer;
    private readonly IRemovedFolderSynchronizer removedFolderSynchronizer;

    public FolderSynchronizer(INewFolderSynchronizer newFolderSynchronizer,
        IUpdatedFolderSynchronizer updatedFolderSynchronizer,
        IRemovedFolderSynchronizer removedFolderSynchronizer)
    {
        this.newFolderSynchronizer = newFolderSynchronizer;
        this.updatedFolderSynchronizer = updatedFolderSynchronizer;
        this.removedFolderSynchronizer = removedFolderSynchronizer;
    }

    /// <summary>
    /// Virtual, so a subclass can replace this routing.
    /// </summary>
    public virtual async Task Synchronize(ulong folderId, FolderFlags folderFlags, CancellationToken cancellationToken)
    {
        if (folderFlags.HasFlag(FolderFlags.Deleted))
        {
            await removedFolderSynchronizer.Synchronize(folderId, cancellationToken);
        }
        else if (folderFlags.HasFlag(FolderFlags.New))
        {
            await newFolderSynchronizer.Synchronize(folderId, cancellationToken);
        }
        else if (folderFlags.HasFlag(FolderFlags.Modified))
        {
            await updatedFolderSynchronizer.Synchronize(folderId, cancellationToken);
        }
    }
}
