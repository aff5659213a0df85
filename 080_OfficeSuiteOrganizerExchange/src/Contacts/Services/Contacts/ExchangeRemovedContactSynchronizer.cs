/*
 * Deletes a contact from the Exchange server and then from the local store. When the contact has a
 * RemoteId, the server item is bound and hard-deleted. The local record is removed afterwards only
 * if no exception escaped. The single catch clause rethrows what it accepts, and any other
 * exception is not caught at all.
 */
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Contacts;
using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Exchange.Helpers;
using System;
using System.Threading;
using System.Threading.Tasks;
using Contact = OfficeSuite.Contacts.Storage.Entities.Contact;

namespace OfficeSuite.Organizer.Exchange.Contacts.Services.Contacts;

internal class ExchangeRemovedContactSynchronizer : IRemovedContactSynchronizer
{
    private readonly IServerContactsDataService contactsDataService;
    private readonly ExchangeService exchangeService;
    private readonly ILogger logger;

    public ExchangeRemovedContactSynchronizer(
        IServerContactsDataService contactsDataService,
        ExchangeService exchangeService,
        ILogger logger)
    {
        this.contactsDataService = contactsDataService;
        this.exchangeService = exchangeService;
        this.logger = logger;
    }

    public Task Synchronize(Contact contact, CancellationToken cancellationToken)
    {
        try
        {
            // With no RemoteId there is nothing to bind on the server, so only the local record is
            // deleted.
            if (!string.IsNullOrEmpty(contact.RemoteId))
            {
                // Only the id is requested, since nothing else is needed to delete the item.
                var serverContactItem = Microsoft.Exchange.WebServices.Data.Item
                    .Bind(exchangeService, new ItemId(contact.RemoteId), new PropertySet(BasePropertySet.IdOnly), cancellationToken) as Microsoft.Exchange.WebServices.Data.Contact;

                // HardDelete removes the item permanently instead of moving it to Deleted Items.
                serverContactItem.Delete(DeleteMode.HardDelete, cancellationToken);
            }
        }
        catch (Exception ex) when (ServiceExceptionHelper.IsSpoolerHandledException(ex))
        {
            throw;
        }

        contactsDataService.Delete(contact);
        return Task.CompletedTask;
    }
}
