/*
 * Pushes local changes to the server in two phases. First it handles folders flagged New, Deleted
 * or Modified, then the contacts the data service reports as unsynchronized. Folders are fully
 * processed before contacts start, so folder changes reach the server ahead of contact changes in
 * the same pass. Items are handled one at a time, each awaited before the next. Nothing catches
 * exceptions here, so a failure on one item stops the rest of the pass and surfaces to the caller.
 */
using OfficeSuite.Contacts.Core.Sync.Services.Contacts;
using OfficeSuite.Contacts.Core.Sync.Services.ClientToServer;
using OfficeSuite.Contacts.Core.Sync.Services.Folders;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Contacts.Core.Sync.Services;

internal class ClientToServerSynchronizer : IClientToServerSynchronizer
{
    private readonly IContactsAccountDbContext dbContext;
    private readonly IContactSynchronizer contactSynchronizer;
    private readonly IClientContactsDataService contactsDataService;
    private readonly ILogger logger;
    private readonly IFolderSynchronizer folderSynchronizer;

    public ClientToServerSynchronizer(IContactsAccountDbContext dbContext,
        IContactSynchronizer clientToServerSynchronizer,
        IClientContactsDataService contactsContactsDataService,
        ILogger logger,
        IFolderSynchronizer folderSynchronizer)
    {
        this.dbContext = dbContext;
        this.contactSynchronizer = clientToServerSynchronizer;
        this.contactsDataService = contactsContactsDataService;
        this.logger = logger;
        this.folderSynchronizer = folderSynchronizer;
    }

    public async Task Synchronize(CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        await SyncFolders(gracefulCancellationToken, shutdownCancellationToken);
        await SyncContacts(gracefulCancellationToken, shutdownCancellationToken);
    }

    private async Task SyncFolders(CancellationToken cancellationToken, CancellationToken shutdownToken)
    {
        // The mask names all three change states. FolderSynchronizer then picks exactly one action
        // per folder by precedence.
        var folders = dbContext.Folders.FindByFolderFlags(FolderFlags.New | FolderFlags.Deleted | FolderFlags.Modified);

        foreach (var folder in folders)
        {
            var folderFlags = folder.FolderFlags;

            await folderSynchronizer.Synchronize(folder.Id, folderFlags, cancellationToken);
        }
    }

    private async Task SyncContacts(CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        IReadOnlyList<Storage.Entities.Contact> contacts = contactsDataService.GetUnsynchronizedContacts();
        foreach (Storage.Entities.Contact contact in contacts)
        {
            // The value from GetCleanSyncFlag, not the raw contact.SyncFlag, is what the contact
            // synchronizer receives.
            SyncFlag cleanSyncFlag = contact.GetCleanSyncFlag();
            // A contact is identified by its component identifier plus folder id.
            // ServerContactsDataService uses the same pair to find the row when it later records
            // the RemoteId and ETag or clears flags.
            await contactSynchronizer.Synchronize(contact.ComponentIdentifier, contact.FolderId, cleanSyncFlag, gracefulCancellationToken, shutdownCancellationToken);
        }
    }
}
