/*
 * Pushes a local deletion to the CardDav server for contacts flagged Removed. A Delete request is
 * sent, and on either success or failure the contact is then deleted from local storage. Any other
 * result keeps the local contact with its Removed flag.
 */
namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services.Contacts;

using Framework;
using Protocols.Abstractions.Contacts;
using Internal;
using Sync.Services.Contacts;
using Organizer.Common.Enums;
using Sync.Services.ServerToClient;
using Organizer.Core.Sync.Enums;
using Storage.Entities;

internal class CardDavRemovedContactSynchronizer : IRemovedContactSynchronizer
{
    private readonly IServerContactsDataService contactsDataService;
    private readonly ICardDavContactToServerSynchronizer toServerSynchronizer;
    private readonly ILogger logger;

    public CardDavRemovedContactSynchronizer(IServerContactsDataService contactsDataService,
        ICardDavContactToServerSynchronizer toServerSynchronizer, ILogger logger)
    {
        this.contactsDataService = contactsDataService;
        this.toServerSynchronizer = toServerSynchronizer;
        this.logger = logger;
    }

    /// <summary>
    /// Contacts without the Removed flag are left as they are.
    /// </summary>
    public async Task Synchronize(Contact contact, CancellationToken cancellationToken)
    {
        // HasFlag counts the Removed bit even when other flags are set alongside it.
        if (contact.SyncFlag.HasFlag(SyncFlag.Removed))
        {
            var result = await toServerSynchronizer.Synchronize(contact, cancellationToken, SyncToServerOperationType.Delete);
            if (result.OperationResult == SyncOperationState.Success)
            {
                logger.LogInfo($"{nameof(ContactSynchronizer)}.DeleteContactAsync: contact {contact.ComponentIdentifier} in folder {contact.FolderId} with remoteId {contact.RemoteId} successfully synced TO server as Deleted.");
                contactsDataService.Delete(contact);
            }
            else if (result.OperationResult == SyncOperationState.Failure)
            {
                logger.LogInfo($"{nameof(ContactSynchronizer)}.DeleteContactAsync: contact {contact.ComponentIdentifier} in folder {contact.FolderId} with remoteId {contact.RemoteId} failed to sync TO server as Deleted.");
                // A failed delete still removes the local copy, the same as a success, so this
                // contact is not sent to the server again.
                contactsDataService.Delete(contact);
            }
        }
    }
}
