/*
 * Creates a locally added contact on the Exchange server and writes the server identity back to
 * the local store. Synchronize builds a new EWS contact and lets IExchangeContactUpdater copy the
 * local fields onto it. It then saves the contact into the folder named by RemoteId, stores the
 * new item's UniqueId and ChangeKey, and clears the New flag. All of this runs synchronously, and
 * a completed task is returned.
 */
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Contacts;
using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Exchange.Contacts.Services.Contacts.Internal;
using OfficeSuite.Organizer.Exchange.Helpers;
using System.Threading;
using System.Threading.Tasks;
using Contact = OfficeSuite.Contacts.Storage.Entities.Contact;
using Folder = OfficeSuite.Contacts.Storage.Entities.Folder;

namespace OfficeSuite.Organizer.Exchange.Contacts.Services.Contacts;

internal class ExchangeNewContactSynchronizer : INewContactSynchronizer
{
    private readonly IServerContactsDataService contactsDataService;
    private readonly IExchangeContactUpdater contactUpdater;
    private readonly ExchangeService exchangeService;
    private readonly ILogger logger;

    public ExchangeNewContactSynchronizer(
        IServerContactsDataService contactsDataService,
        IExchangeContactUpdater contactUpdater,
        ExchangeService exchangeService,
        ILogger logger)
    {
        this.contactsDataService = contactsDataService;
        this.contactUpdater = contactUpdater;
        this.exchangeService = exchangeService;
        this.logger = logger;
    }

    public Task Synchronize(Contact contact, Folder folder, CancellationToken cancellationToken)
    {
        var newRemoteContact = new Microsoft.Exchange.WebServices.Data.Contact(exchangeService);

        // The fields must be copied before Save, because Save sends the item's current properties
        // to the server.
        contactUpdater.Update(newRemoteContact, contact);

        newRemoteContact.Save(new FolderId(folder.RemoteId), cancellationToken);

        // The item's Id is available only after Save, so this step must follow it. The ChangeKey
        // is passed as the ETag value.
        if (!contactsDataService.TrySetRemoteIdAndETag(
            contact.ComponentIdentifier,
            contact.FolderId,
            newRemoteContact.Id.UniqueId,
            newRemoteContact.Id.ChangeKey))
        {
            // If the ids could not be stored, the method returns here and the contact keeps its
            // New flag.
            return Task.CompletedTask;
        }

        contactsDataService.TryClearFlag(
            contact.ComponentIdentifier,
            contact.FolderId,
            Organizer.Common.Enums.SyncFlag.New);

        return Task.CompletedTask;
    }
}
