/*
 * Pushes local edits of an existing contact to its Exchange item. Synchronize binds the server
 * contact by RemoteId using ExchangeHelper.ContactPropertySet. IExchangeContactUpdater then copies
 * the local fields onto it, the item is written back, and the local Updated flag is cleared.
 * Nothing is caught here, so a failed bind or update propagates the exception and leaves the flag
 * set.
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

namespace OfficeSuite.Organizer.Exchange.Contacts.Services.Contacts;

internal class ExchangeUpdatedContactSynchronizer : IUpdatedContactSynchronizer
{
    private readonly IServerContactsDataService contactsDataService;
    private readonly IExchangeContactUpdater contactUpdater;
    private readonly ExchangeService exchangeService;
    private readonly ILogger logger;

    public ExchangeUpdatedContactSynchronizer(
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

    public Task Synchronize(Contact contact, CancellationToken cancellationToken)
    {
        var serverContactItem = Item.Bind(exchangeService, new ItemId(contact.RemoteId), ExchangeHelper.ContactPropertySet, cancellationToken) as Microsoft.Exchange.WebServices.Data.Contact;

        contactUpdater.Update(serverContactItem, contact);

        // AlwaysOverwrite writes the local values even if the server item has changed since it was
        // bound, so server-side edits to those fields are replaced.
        serverContactItem.Update(ConflictResolutionMode.AlwaysOverwrite, cancellationToken);

        // The flag is cleared only after the server update has returned without an exception.
        contactsDataService.TryClearFlag(
            contact.ComponentIdentifier,
            contact.FolderId,
            Organizer.Common.Enums.SyncFlag.Updated);

        return Task.CompletedTask;
    }
}
