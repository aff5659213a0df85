/*
 * Pushes a locally updated contact to a CardDav server, then reconciles it with the server's copy.
 * A successful push stores the returned resource address and ETag in storage and on the contact,
 * then pulls the server copy so that it overwrites local data. A failed push pulls with
 * persistOnlyIfUnchanged set to true. In both branches a pull that fails deletes the local
 * contact, and any other push state is logged as a timeout for a later run.
 */
using QuareFen.Core.Contracts;
using OfficeSuite.Contacts.Core.Sync.Data;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Contacts;
using OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services.Contacts.Internal;
using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient;
using OfficeSuite.Contacts.Core.Sync.Services.Contacts;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Sync.Enums;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services.Contacts;

internal class CardDavUpdatedContactSynchronizer(
    IServerContactsDataService contactsDataService,
    ICardDavContactFromServerSynchronizer fromServerSynchronizer,
    ICardDavContactToServerSynchronizer toServerSynchronizer,
    ILogger logger)
    : IUpdatedContactSynchronizer
{
    public async Task Synchronize(Contact contact, CancellationToken cancellationToken)
    {
        // The Update operation type marks this as a change to an existing contact; ResourceAddress
        // and ETag on the result are only read when the state is Success.
        var result = await toServerSynchronizer
            .Synchronize(contact, cancellationToken, SyncToServerOperationType.Update)
            .ConfigureAwait(false);

        // Cancellation is checked after the push returns; a successful push first stores its
        // remote id and ETag below.
        if (result.OperationResult != SyncOperationState.Success)
        {
            cancellationToken.ThrowIfCancellationRequested();
        }

        if (result.OperationResult == SyncOperationState.Success)
        {
            // Stored by component identifier and folder, then copied onto the in-memory contact so
            // the pull below and the log lines see the new remote id and version.
            contactsDataService.TrySetRemoteIdAndETag(contact.ComponentIdentifier, contact.FolderId, result.ResourceAddress, result.ETag);
            contact.RemoteId = result.ResourceAddress;
            contact.RemoteVersionId = result.ETag;
            logger.LogInfo($"{nameof(ContactSynchronizer)}.UpdateContactAsync: contact {contact.ComponentIdentifier} in folder {contact.FolderId} with remoteId {contact.RemoteId} successfully synced TO server.");
            cancellationToken.ThrowIfCancellationRequested();
            // persistOnlyIfUnchanged is false, so the pulled server copy may overwrite local data;
            // removeNewFlag is false in both pulls.
            var syncFromServerResult = await fromServerSynchronizer
                .Synchronize(contact, cancellationToken, persistOnlyIfUnchanged: false, removeNewFlag: false)
                .ConfigureAwait(false);

            if (syncFromServerResult == SyncOperationState.Success)
            {
                logger.LogInfo($"{nameof(ContactSynchronizer)}.UpdateContactAsync: contact {contact.ComponentIdentifier} in folder {contact.FolderId} with remoteId {contact.RemoteId} successfully synced FROM server.");
            }
            else if (syncFromServerResult == SyncOperationState.Failure)
            {
                logger.LogInfo($"{nameof(ContactSynchronizer)}.UpdateContactAsync: contact {contact.ComponentIdentifier} in folder {contact.FolderId} with remoteId {contact.RemoteId} failed to sync FROM server. Contact will be deleted.");
                contactsDataService.Delete(contact);
            }
        }
        else if (result.OperationResult == SyncOperationState.Failure)
        {
            logger.LogInfo($"{nameof(ContactSynchronizer)}.UpdateContactAsync: contact {contact.ComponentIdentifier} in folder {contact.FolderId} with remoteId {contact.RemoteId} failed to sync TO server.");
            // After a failed push, the pull passes persistOnlyIfUnchanged as true; unlike the
            // success branch, a successful pull here is not logged.
            var syncFromServerResult = await fromServerSynchronizer
                .Synchronize(contact, cancellationToken, persistOnlyIfUnchanged: true, removeNewFlag: false)
                .ConfigureAwait(false);

            // Only Failure deletes the contact; any other pull state keeps the local contact as it
            // is.
            if (syncFromServerResult == SyncOperationState.Failure)
            {
                logger.LogInfo($"{nameof(ContactSynchronizer)}.UpdateContactAsync: contact {contact.ComponentIdentifier} in folder {contact.FolderId} with remoteId {contact.RemoteId} failed to sync FROM server. Contact will be deleted.");
                contactsDataService.Delete(contact);
            }
        }
        else
        {
            // Reached for any push state other than Success or Failure; nothing is stored or
            // deleted, and the earlier cancellation check has already thrown if cancellation was
            // requested.
            logger.LogInfo($"{nameof(ContactSynchronizer)}: Failed to Update contact {contact.ComponentIdentifier} in folder {contact.FolderId} with remoteId {contact.RemoteId} due to timeout. Will try again later.");
        }
    }
}
