/*
 * Synchronizes the whole folder tree and takes only a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;

public interface IFolderTreeSynchronizer
{
    Task Synchronize(CancellationToken cancellationToken);
}
