/*
 * Declares a cancellable async sync step for an updated folder, given its id.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders
{
    public interface IUpdatedFolderSynchronizer
    {
        Task Synchronize(ulong folderId, CancellationToken cancellationToken);
    }
}
