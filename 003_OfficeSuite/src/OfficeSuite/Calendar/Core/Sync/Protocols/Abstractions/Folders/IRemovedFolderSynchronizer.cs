/*
 * Declares a cancellable async sync step for a removed folder, given its id.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders
{
    public interface IRemovedFolderSynchronizer
    {
        Task Synchronize(ulong folderId, CancellationToken cancellationToken);
    }
}
