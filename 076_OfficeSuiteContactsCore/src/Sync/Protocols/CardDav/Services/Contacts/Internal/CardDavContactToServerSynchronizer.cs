/*
 * Sends one local contact to a CardDAV server: a PUT for create or update and a DELETE for delete.
 * The resource address is the contact's RemoteId. If that is empty, an identifier is generated
 * from the contact's component id and its folder's RemoteId. Each request runs through the
 * operation executor, and its state, address and ETag become the returned
 * SyncContactToServerResult. When no address can be found, no request is sent and Success is
 * returned.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Core.Adapters;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.Data;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Organizer.Core.Sync.Interfaces;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.Delete;
using OfficeSuite.Protocols.Http.Dav.Communication.Put;

using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services.Contacts.Internal;

/// <summary>
/// Performs client-to-server synchronization of contacts
/// over protocol CardDav.
/// </summary>
internal class CardDavContactToServerSynchronizer : ICardDavContactToServerSynchronizer
{

    private readonly ISynchronizationOperationExecutor operationExecutor;
    private readonly IContactsAddressService addressService;
    private readonly IContactsUniqueIdentifierService uniqueIdentifierService;
    private readonly IAccountSettingsService accountSettingsService;
    private readonly IHttpRequestExecutor requestExecutor;
    private readonly IContactsFolderDataService folderDataService;
    private readonly ILogger logger;

    public CardDavContactToServerSynchronizer(ISynchronizationOperationExecutor operationExecutor, IContactsAddressService addressService, IContactsUniqueIdentifierService uniqueIdentifierService, IAccountSettingsService accountSettingsService, IHttpRequestExecutor requestExecutor, IContactsFolderDataService folderDataService, ILogger logger)
    {
        this.operationExecutor = operationExecutor;
        this.addressService = addressService;
        this.uniqueIdentifierService = uniqueIdentifierService;
        this.accountSettingsService = accountSettingsService;
        this.requestExecutor = requestExecutor;
        this.folderDataService = folderDataService;
        this.logger = logger;
    }

    public async Task<SyncContactToServerResult> Synchronize(Contact contact, CancellationToken shutdownToken, SyncToServerOperationType operationType)
    {
        SyncContactToServerResult result;
        logger.LogInfo($"ContactCommandHandler.SyncToServer: Syncing contact {contact.ComponentIdentifier} with DisplayName \"{contact.DisplayName}\" in Folder {contact.FolderId} with remoteId {contact.RemoteId} to server");

        var resourceAddress = contact.RemoteId;


        // A contact that has not yet reached the server has no RemoteId, so one is generated.
        // Generation needs the folder, because the folder's RemoteId is part of the input.
        if (String.IsNullOrEmpty(resourceAddress))
        {
            var folder = folderDataService.GetFolder(contact.FolderId);
            if (folder != null)
            {
                resourceAddress = uniqueIdentifierService.GenerateUniqueIdentifier(contact.ComponentIdentifier, folder.RemoteId);
            }
            else
            {
                // The address stays empty here, so the contact is skipped below instead of being
                // sent without a folder.
                logger.LogInfo($"ContactCommandHandler.SyncToServer: Contact {contact.ComponentIdentifier} in folder {contact.FolderId} with remoteId {contact.RemoteId} could not be synchronized to the server because its folder no longer exists");
            }
        }

        // This is the default when no address exists: the caller gets Success with no
        // ResourceAddress or ETag.
        result = new SyncContactToServerResult() { OperationResult = SyncOperationState.Success};
        if (!string.IsNullOrEmpty(resourceAddress))
        {
            var resourceAddressUri = addressService.BuildResourceUri(resourceAddress);
            switch (operationType)
            {
                // Create and Update send the same PUT. Its body is the vCard built from the
                // contact together with the account settings.
                case SyncToServerOperationType.Create or SyncToServerOperationType.Update:
                    var vCardContent = new ContactToVCardAdapter(contact, accountSettingsService);
                    var putRequest = new ContactPutRequest(resourceAddressUri, vCardContent.Content);
                    var putResult = await operationExecutor.ExecuteAsync(() => requestExecutor.ExecuteAsync(putRequest, shutdownToken));
                    // The server may report a different Uri for the stored resource, and that Uri
                    // then wins. For example, with an empty RemoteId and no Uri in the response,
                    // the generated address is returned, so the caller can record where the
                    // contact now lives.
                    var finalAddress = putResult?.Data?.Uri ?? resourceAddress;
                    result = new SyncContactToServerResult() { OperationResult = putResult.State, ResourceAddress = finalAddress };
                    // The ETag comes only from the response and is null when the response has
                    // none.
                    result.ETag = putResult?.Data?.ETag;
                    break;
                case SyncToServerOperationType.Delete:
                    var deleteRequest = new DeleteRequest(resourceAddressUri);
                    Func<Task> deleteOperation = () => requestExecutor.ExecuteAsync(deleteRequest, shutdownToken);
                    var deleteResult = await operationExecutor.ExecuteAsync(deleteOperation);
                    // A delete has no response data, so the result carries the executor's state
                    // and the address that was requested.
                    result = new SyncContactToServerResult() { OperationResult = deleteResult, ResourceAddress = resourceAddress };
                    break;
                default:
                    // Any other operation type throws before a request is built.
                    throw new NotSupportedException($"Sync operation type {operationType} is not yet supported.");
            }

        }


        return result;
    }


}
