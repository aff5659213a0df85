/*
 * Declares a cancellable async sync step for a new folder, given its id.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders
{
    public interface INewFolderSynchronizer
    {
        Task Synchronize(ulong folderId, CancellationToken cancellationToken);
    }
}
