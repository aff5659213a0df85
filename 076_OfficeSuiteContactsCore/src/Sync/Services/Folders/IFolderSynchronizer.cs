/*
 * Synchronizes one folder by id, given its folder flags; the call can be cancelled.
 */
using System.Threading;
using System.Threading.Tasks;

using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Contacts.Core.Sync.Services.Folders;

public interface IFolderSynchronizer
{
    Task Synchronize(ulong folderId, FolderFlags folderFlags, CancellationToken cancellationToken);
}
