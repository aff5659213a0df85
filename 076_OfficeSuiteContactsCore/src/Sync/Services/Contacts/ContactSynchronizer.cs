/*
 * Sends one local contact change to the server. It looks up the contact by component id and
 * folder, checks that its folder still exists, and then hands it to the new, updated or removed
 * synchronizer depending on the sync flag. A missing contact or a missing folder is logged and
 * skipped without an exception; a flag with none of the three bits set throws.
 */
using System.Diagnostics.CodeAnalysis;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Contacts.Core.DataProviders;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Contacts;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Framework;
using ILogger = OfficeSuite.Framework.ILogger;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Contacts.Core.Sync.Services.Contacts;

public class ContactSynchronizer : IContactSynchronizer
{
    /// <summary>
    /// Protected so that subclasses overriding SynchronizeInternal can log and reuse the same
    /// lookups.
    /// </summary>
    protected readonly ILogger logger;
    protected readonly IContactsProvider contactsProvider;
    protected readonly IContactsFolderDataService folderDataService;

    /// <summary>
    /// Exactly one of these three synchronizers handles each call, chosen by the sync flag.
    /// </summary>
    private readonly INewContactSynchronizer newContactSynchronizer;
    private readonly IUpdatedContactSynchronizer updatedContactSynchronizer;
    private readonly IRemovedContactSynchronizer removedContactSynchronizer;

    public ContactSynchronizer(
        ILogger logger,
        IContactsProvider contactsProvider,
        IContactsFolderDataService folderDataService,
        INewContactSynchronizer newContactSynchronizer,
        IUpdatedContactSynchronizer updatedContactSynchronizer,
        IRemovedContactSynchronizer removedContactSynchronizer)
    {
        this.logger = logger;
        this.contactsProvider = contactsProvider;
        this.folderDataService = folderDataService;

        this.newContactSynchronizer = newContactSynchronizer;
        this.updatedContactSynchronizer = updatedContactSynchronizer;
        this.removedContactSynchronizer = removedContactSynchronizer;
    }

    public async Task Synchronize(string contactComponentId, ulong folderId,
        SyncFlag syncFlag, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        // The contact may have been deleted locally after the change was queued. In that case
        // nothing is sent and the call returns normally.
        if (!TryGetContact(contactComponentId, folderId, out Contact? contact))
        {
            logger.LogInfo("Can't create a contact that no longer exists in the database.");
            return;
        }

        await SynchronizeInternal(contact, syncFlag, gracefulCancellationToken, shutdownCancellationToken);
    }

    /// <summary>
    /// Only gracefulCancellationToken is forwarded to the sub-synchronizers.
    /// shutdownCancellationToken is passed in but not used in this method.
    /// </summary>
    protected virtual async Task SynchronizeInternal(Contact contact, SyncFlag syncFlag,
        CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        logger.LogInfo($"ClientToServerSynchronizer.SyncToServer: Syncing contact {contact.ComponentIdentifier} with DisplayName \"{contact.DisplayName}\" in Folder {contact.FolderId} with remoteId {contact.RemoteId} to server");

        // The folder is required for every flag, including Removed, even though only the
        // new-contact path uses it.
        Folder? folder = folderDataService.GetFolder(contact.FolderId);
        if (folder is not null)
        {
            // The checks are ordered by priority: Removed, then New, then Updated. For example,
            // New|Removed goes to the removed synchronizer, and New|Updated goes only to the
            // new-contact synchronizer.
            if (syncFlag.HasFlag(SyncFlag.Removed))
            {
                await removedContactSynchronizer.Synchronize(contact, gracefulCancellationToken);
            }
            else if (syncFlag.HasFlag(SyncFlag.New))
            {
                await newContactSynchronizer.Synchronize(contact, folder, gracefulCancellationToken);
            }
            else if (syncFlag.HasFlag(SyncFlag.Updated))
            {
                await updatedContactSynchronizer.Synchronize(contact, gracefulCancellationToken);
            }
            else
            {
                // Reached when syncFlag has none of Removed, New or Updated, for example a zero
                // value. The exception reaches the caller of Synchronize.
                throw new InvalidOperationException($"Unsupported sync flag: {syncFlag}");
            }
        }
        else
        {
            // A missing folder only logs the contact and returns, so the change is not sent and no
            // error is raised.
            logger.LogInfo($"ClientToServerSynchronizer.SyncToServer: Contact {contact.ComponentIdentifier} in folder {contact.FolderId} with remoteId {contact.RemoteId} could not be synchronized to the server because its folder no longer exists");
        }
    }

    /// <summary>
    /// The NotNullWhen attribute lets callers use contact without a null check once this returns
    /// true. On a miss it logs a warning and returns false.
    /// </summary>
    protected bool TryGetContact(string contactComponentId, ulong folderId, [NotNullWhen(true)] out Contact? contact)
    {
        contact = contactsProvider.GetByComponentIdAndFolder(contactComponentId, folderId);
        if (contact is null)
        {
            logger.LogWarn($"No contact was found with Protocol Id: {contactComponentId} in Folder {folderId}");
            return false;
        }

        return true;
    }
}
