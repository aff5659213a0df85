/*
 * Registers a contacts account whose protocol is reported as CardDav. It defines no behaviour or
 * state of its own: the constructor forwards every dependency to the ContactsAccount base class,
 * and the only member it overrides is ProtocolType.
 */
using OfficeSuite.Contacts.Core.Credentials;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Dispatching;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Protocols.Http.Contracts;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav;

internal class CardDavContactsAccount : ContactsAccount
{
    /// <summary>
    /// Each argument is passed to the base constructor unchanged and in the same order. A
    /// dependency added to ContactsAccount therefore has to be added here as well, in the matching
    /// position.
    /// </summary>
    public CardDavContactsAccount(ILogger logger, IDispatcher mainThreadDispatcher, IGlobalSettings settings,
        Account account, IAccountSettingsService accountSettingsService, IPollingService pollingService,
        IContactsSpooler spooler, IContactsService contacts,
        IGroupsDataService groups, IContactsFolderStructure folderStructure, IContactsFolderDataService contactsFolderDataService,
        IObservable<ContactEventArgs> contactsObservable, IObservable<GroupEventArgs> groupsObservable,
        IContactsEmailService contactsEmailService,
        IContactsAccountCredentials contactsAccountCredentials, IAuthenticationProvider authenticationProvider,
        IEmailContactService emailContactService, IContactsCommandsExecutor contactsCommandsExecutor, ISearchService searchService,
        IContactsAccountDbContext dbContext,
        IContactsAccountIndexDbContext indexDbContext,
        IObservable<SynchronizationCompletedEventArgs> synchronizationCompletedObservable,
        IContactsAccountSettings contactsAccountSettings,
        IContactsDeserializer contactsDeserializer,
        IContactsIndexer contactsIndexer,
        IEventsBuffer eventsBuffer,
        IAccountRemoteItemIdMapProvider remoteItemIdMapProvider)
        : base(logger, mainThreadDispatcher, settings, account, accountSettingsService, pollingService, spooler,
            contacts, groups, folderStructure, contactsFolderDataService, contactsObservable, groupsObservable,
            contactsEmailService, contactsAccountCredentials, authenticationProvider, emailContactService,
            contactsCommandsExecutor, searchService, dbContext, indexDbContext, synchronizationCompletedObservable,
            contactsAccountSettings, contactsDeserializer, contactsIndexer, eventsBuffer, remoteItemIdMapProvider)
    {
    }

    /// <summary>
    /// This is the only value that separates this account type from its base class. It always
    /// returns ProtocolType.CardDav.
    /// </summary>
    public override ProtocolType ProtocolType => ProtocolType.CardDav;
}
