/*
 * Synchronizes a newly added folder given its numeric id; the call can be cancelled.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;

public interface INewFolderSynchronizer
{
    Task Synchronize(ulong folderId, CancellationToken cancellationToken);
}
