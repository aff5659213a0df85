/*
 * Declares a cancellable async sync of the whole folder tree, with no folder argument.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders
{
    public interface IFolderTreeSynchronizer
    {
        Task Synchronize(CancellationToken cancellationToken);
    }
}
