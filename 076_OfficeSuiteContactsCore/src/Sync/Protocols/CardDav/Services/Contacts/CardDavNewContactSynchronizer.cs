/*
 * Creates a locally new contact on the CardDav server and then reads it back. The upload state
 * decides the outcome. On success, the server's resource address and ETag are stored in local
 * storage and on the entity, and the contact is then synchronized from the server. A failed upload
 * or a failed read-back deletes the local contact, and any other state leaves it untouched.
 */
namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services.Contacts;

using Framework;
using Protocols.Abstractions.Contacts;
using Internal;
using Sync.Services.Contacts;
using Sync.Services.ServerToClient;
using Organizer.Core.Sync.Enums;
using Storage.Entities;

internal class CardDavNewContactSynchronizer : INewContactSynchronizer
{
    private readonly IServerContactsDataService contactsDataService;
    private readonly ICardDavContactFromServerSynchronizer fromServerSynchronizer;
    private readonly ICardDavContactToServerSynchronizer toServerSynchronizer;
    private readonly ILogger logger;
    
    public CardDavNewContactSynchronizer(IServerContactsDataService contactsDataService,
        ICardDavContactFromServerSynchronizer fromServerSynchronizer,
        ICardDavContactToServerSynchronizer toServerSynchronizer, ILogger logger)
    {
        this.contactsDataService = contactsDataService;
        this.fromServerSynchronizer = fromServerSynchronizer;
        this.toServerSynchronizer = toServerSynchronizer;
        this.logger = logger;
    }

    public async Task Synchronize(Contact contact, Folder folder, CancellationToken cancellationToken)
    {
        // Uploads with the Create operation; the result carries the state and, on success, the
        // resource address and ETag used below.
        var toResult = await toServerSynchronizer.Synchronize(contact, cancellationToken, SyncToServerOperationType.Create);
        // An unsuccessful upload is checked before anything is recorded locally. A successful one
        // first stores its remote id and ETag, so a cancelled run does not upload the contact again.
        if (toResult.OperationResult != SyncOperationState.Success)
        {
            cancellationToken.ThrowIfCancellationRequested();
        }
        
        if (toResult.OperationResult == SyncOperationState.Success)
        {
            // Both the stored record and the in-memory entity get the new address and ETag,
            // because the read-back below is given this same entity.
            contactsDataService.TrySetRemoteIdAndETag(contact.ComponentIdentifier, contact.FolderId, toResult.ResourceAddress, toResult.ETag);
            contact.RemoteId = toResult.ResourceAddress;
            contact.RemoteVersionId = toResult.ETag;
            cancellationToken.ThrowIfCancellationRequested();
            logger.LogInfo($"{nameof(ContactSynchronizer)}.CreateContactAsync: contact {contact.ComponentIdentifier} in folder {contact.FolderId} with remoteId {contact.RemoteId} successfully synced TO server.");
            
            // Reads the created contact back. Only the Failure state deletes it; any other state
            // keeps the uploaded contact with its stored remote id.
            var fromResult = await fromServerSynchronizer.Synchronize(contact, cancellationToken, true, true);
            if (fromResult == SyncOperationState.Failure)
            {
                logger.LogInfo($"{nameof(ContactSynchronizer)}.CreateContactAsync: contact {contact.ComponentIdentifier} in folder {contact.FolderId} with remoteId {contact.RemoteId} could not be synced FROM the server. Contact will be deleted.");
                contactsDataService.Delete(contact);
            }
        }
        else if (toResult.OperationResult == SyncOperationState.Failure)
        {
            logger.LogInfo($"{nameof(ContactSynchronizer)}.CreateContactAsync: contact {contact.ComponentIdentifier} in folder {contact.FolderId} with remoteId {contact.RemoteId} failed to sync TO server. Contact will be deleted.");

            contactsDataService.Delete(contact);
        }
        else
        {
            // Neither success nor failure, which the log treats as a timeout: nothing is stored or
            // deleted, and the contact keeps no remote id.
            logger.LogInfo($"{nameof(ContactSynchronizer)}: Failed to create contact {contact.ComponentIdentifier} in folder {contact.FolderId} with remoteId {contact.RemoteId} due to timeout. Will try again later.");
        }
    }
}
