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

using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Core.Services;

namespace OfficeSuite.Organizer.Graph.Contacts;

/// <summary>
/// A Microsoft 365 account's contacts: the contacts core's account, on the Graph protocol (by which the PST import tells it).
/// </summary>
internal class GraphContactsAccount : ContactsAccount
{
    public GraphContactsAccount(ILogger logger, IDispatcher mainThreadDispatcher, IGlobalSettings settings,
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

    public override ProtocolType ProtocolType => ProtocolType.Graph;
}
