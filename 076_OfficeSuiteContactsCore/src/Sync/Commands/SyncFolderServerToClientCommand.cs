/*
 * Command carrying one folder id, fixed at construction, for a server-to-client sync of that
 * folder.
 */
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Contacts.Core.Sync.Commands;

public class SyncFolderServerToClientCommand : ICommand
{
    public SyncFolderServerToClientCommand(ulong folderId)
    {
        FolderId = folderId;
    }

    public ulong FolderId { get; }
}
