/*
 * Synchronizes one folder, given by its numeric id, from server to client; the call can be
 * cancelled.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;

public interface IFolderServerToClientSynchronizer
{
    Task Synchronize(ulong folderId, CancellationToken cancellationToken);
}
