/*
 * Synchronizes a removed folder given its numeric id; the call can be cancelled.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;

public interface IRemovedFolderSynchronizer
{
    Task Synchronize(ulong folderId, CancellationToken cancellationToken);
}
