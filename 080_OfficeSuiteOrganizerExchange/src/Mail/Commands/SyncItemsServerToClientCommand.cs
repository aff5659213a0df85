using System.Collections.Generic;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Organizer.Exchange.Mail.Commands;

/// <summary>
/// Brings the server's new, updated and deleted items of one folder, whose ids a notification gave, into the store.
/// </summary>
internal class SyncItemsServerToClientCommand : FolderCommand
{
    public SyncItemsServerToClientCommand(Folder folder, IEnumerable<string> newItemIds, IEnumerable<string> updatedItemIds, IEnumerable<string> deletedItemIds)
        : base((int)folder.Id)
    {
        Folder = folder;
        NewItemIds = newItemIds;
        UpdatedItemIds = updatedItemIds;
        DeletedItemIds = deletedItemIds;
    }

    public Folder Folder { get; }

    public IEnumerable<string> NewItemIds { get; }

    public IEnumerable<string> UpdatedItemIds { get; }

    public IEnumerable<string> DeletedItemIds { get; }
}
