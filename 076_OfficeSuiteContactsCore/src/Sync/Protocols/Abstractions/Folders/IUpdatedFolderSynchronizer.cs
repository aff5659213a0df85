/*
 * Synchronizes an updated folder given its numeric id; the call can be cancelled.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;

public interface IUpdatedFolderSynchronizer
{
    Task Synchronize(ulong folderId, CancellationToken cancellationToken);
}
