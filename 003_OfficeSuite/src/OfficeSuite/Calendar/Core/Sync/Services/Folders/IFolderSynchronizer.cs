/*
 * Declares a cancellable async sync of one folder, given its id and its FolderFlags.
 */
using OfficeSuite.Organizer.Common.Enums;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Services.Folders
{
    public interface IFolderSynchronizer
    {
        Task Synchronize(ulong folderId, FolderFlags folderFlags, CancellationToken cancellationToken);
    }
}
