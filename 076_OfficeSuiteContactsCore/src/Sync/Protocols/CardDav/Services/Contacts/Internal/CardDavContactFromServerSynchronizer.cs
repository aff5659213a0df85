/*
 * Fetches the server's current copy of one contact over CardDAV and writes it to local storage.
 * Synchronize runs SyncFromServer through the operation executor and returns the
 * SyncOperationState that the executor yields. SyncFromServer downloads the resource and parses
 * its vCard. It builds a new Contact that keeps the original's folder and local-only properties,
 * stores it through Update, and notifies the completion observer. An empty download throws, while
 * a vCard that fails to load returns without storing or notifying.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Organizer.Core.Sync.Interfaces;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient;
using OfficeSuite.Contacts.Core.Helpers;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services.Contacts.Internal;

/// <summary>
/// Performs server-to-client synchronization of contacts
/// over the CardDAV protocol.
/// </summary>
internal class CardDavContactFromServerSynchronizer : ICardDavContactFromServerSynchronizer
{
    /// <summary>
    /// Runs SyncFromServer and supplies the SyncOperationState that Synchronize returns.
    /// </summary>
    private readonly ISynchronizationOperationExecutor operationExecutor;
    private readonly IVCardToContactFactory vCardToContactFactory;
    private readonly IContactsAddressService addressService;
    private readonly IServerContactsDataService contactsDataService;
    private readonly IHttpRequestExecutor requestExecutor;
    private readonly ICardDavContactDownloader contactDownloader;

    /// <summary>
    /// Receives one event for each contact whose vCard loaded, whether or not Update accepted the
    /// change.
    /// </summary>
    private readonly IObserver<ContactsSynchronizationCompletedEventArgs> contactsSynchronizationCompletedObserver;
    private readonly ILogger logger;

    public CardDavContactFromServerSynchronizer(IObserver<ContactsSynchronizationCompletedEventArgs> contactsSynchronizationCompletedObserver, ISynchronizationOperationExecutor operationExecutor, IVCardToContactFactory vCardToContactFactory, IContactsAddressService addressService,
        IServerContactsDataService contactsDataService, IHttpRequestExecutor requestExecutor, ILogger logger, ICardDavContactDownloader contactDownloader)
    {
        this.contactsSynchronizationCompletedObserver = contactsSynchronizationCompletedObserver;
        this.operationExecutor = operationExecutor;
        this.vCardToContactFactory = vCardToContactFactory;
        this.addressService = addressService;
        this.contactsDataService = contactsDataService;
        this.requestExecutor = requestExecutor;
        this.logger = logger;
        this.contactDownloader = contactDownloader;

    }

    public Task<SyncOperationState> Synchronize(Storage.Entities.Contact originalContact, CancellationToken shutdownToken, bool persistOnlyIfUnchanged, bool removeNewFlag)
    {
        // persistOnlyIfUnchanged and removeNewFlag pass through to Update, while shutdownToken
        // reaches only the download.
        return operationExecutor.ExecuteAsync((() => SyncFromServer(originalContact, shutdownToken, persistOnlyIfUnchanged, removeNewFlag)));
    }

    /// <summary>
    /// Executes server-to-client synchronization for a single contact.
    /// </summary>
    protected async Task SyncFromServer(Contact originalContact, CancellationToken shutdownToken, bool persistOnlyIfUnchanged, bool removeNewFlag)
    {
        // A null result means the server returned nothing, and the else branch treats that as a
        // failure.
        var contactData = await contactDownloader.Download(originalContact, shutdownToken);
        if (contactData != null)
        {
            var returnedVCard = VCardHelper.LoadVCard(contactData.AddressData, logger);
            // When the address data does not load, the method ends quietly: nothing is stored and
            // no event is raised.
            if (returnedVCard != null)
            {
                // The new entity takes its ETag and Uri from the response but its FolderId from
                // the local contact. Properties the server does not hold are then copied across,
                // so saving does not drop them.
                var updatedContact = vCardToContactFactory.Create(returnedVCard, contactData.ETag, contactData.Uri, originalContact.FolderId);
                CardDavHelper.CopyNonSynchronizableProperties(originalContact, updatedContact);
                // The out result is not read afterwards. The event below is raised even when a
                // conditional update was refused.
                Update(originalContact, updatedContact, out var result, persistOnlyIfUnchanged, removeNewFlag);

                contactsSynchronizationCompletedObserver.OnNext(new ContactsSynchronizationCompletedEventArgs()
                {
                    SyncDate = DateTime.UtcNow, ComponentId = updatedContact.ComponentIdentifier, FolderId = updatedContact.FolderId
                });
            }
        }
        else
        {
            logger.LogError($"Something went wrong. There's an empty response from the server for contact {originalContact.RemoteId} in folder {originalContact.FolderId}");
            // After logging, the error is thrown so the failure propagates to the operation
            // executor rather than being silently dropped.
            throw new InvalidOperationException($"Synchronization from server failed for contact: {originalContact.RemoteId} in folder {originalContact.FolderId}");
        }
    }

    /// <summary>
    /// With persistOnlyIfUnchanged set, the stored copy is replaced only if UpdateIfUnchanged
    /// accepts it. When it returns false and removeNewFlag is set, the New sync flag is cleared on
    /// the original instead. Without persistOnlyIfUnchanged, Update is unconditional and
    /// removeNewFlag has no effect.
    /// </summary>
    private void Update(Storage.Entities.Contact original, Storage.Entities.Contact updated, out Storage.Entities.Contact result, bool persistOnlyIfUnchanged, bool removeNewFlag)
    {
        if (persistOnlyIfUnchanged)
        {
            if (!contactsDataService.UpdateIfUnchanged(original, updated, out result))
            {
                if (removeNewFlag)
                {
                    contactsDataService.TryClearFlag(original.ComponentIdentifier, original.FolderId, SyncFlag.New);                    
                }
            }
        }
        else
        {
            contactsDataService.Update(updated, out result);
        }

    }
}
