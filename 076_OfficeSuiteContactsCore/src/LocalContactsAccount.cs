/*
 * Defines the contacts account variant that reports no sync protocol and otherwise reuses all of
 * ContactsAccount. Its constructor takes the base class's dependencies and forwards them
 * unchanged, in the same order. The type therefore adds no state of its own, and overriding
 * ProtocolType is the only change it makes to the base account's behaviour.
 */
using OfficeSuite.Contacts.Core.DataProviders;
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
using System;

namespace OfficeSuite.Contacts.Core;

/// <summary>
/// Internal, so instances can be created only from within this assembly.
/// </summary>
internal class LocalContactsAccount : ContactsAccount
{
    /// <summary>
    /// Arguments go to the base constructor positionally, so this parameter list must mirror
    /// ContactsAccount's constructor. Adding, removing or reordering a dependency there needs the
    /// same change here. Two parameters of the same interface type would otherwise be swapped
    /// silently, without a compile error. The three IObservable parameters and the two database
    /// contexts are the cases most exposed to that.
    /// </summary>
    public LocalContactsAccount(ILogger logger,
        IDispatcher mainThreadDispatcher,
        IGlobalSettings settings,
        Account account,
        IAccountSettingsService accountSettingsService,
        IPollingService pollingService,
        IContactsSpooler spooler,
        IContactsService contacts,
        IGroupsDataService groups,
        IContactsFolderStructure folderStructure,
        IContactsFolderDataService contactsFolderDataService,
        System.IObservable<EventArguments.ContactEventArgs> contactsObservable,
        System.IObservable<EventArguments.GroupEventArgs> groupsObservable,
        IContactsEmailService contactsEmailService,
        Credentials.IContactsAccountCredentials contactsAccountCredentials,
        IAuthenticationProvider authenticationProvider,
        IEmailContactService emailContactService,
        IContactsCommandsExecutor contactsCommandsExecutor,
        ISearchService searchService,
        IContactsAccountDbContext dbContext,
        IContactsAccountIndexDbContext indexDbContext,
        System.IObservable<EventArguments.SynchronizationCompletedEventArgs> synchronizationCompletedObservable,
        IContactsAccountSettings contactsAccountSettings,
        IContactsDeserializer contactsDeserializer,
        IContactsIndexer contactsIndexer,
        IEventsBuffer eventsBuffer,
        IAccountRemoteItemIdMapProvider remoteItemIdMapProvider)
        : base(logger,
            mainThreadDispatcher,
            settings,
            account,
            accountSettingsService,
            pollingService,
            spooler,
            contacts,
            groups,
            folderStructure,
            contactsFolderDataService,
            contactsObservable,
            groupsObservable,
            contactsEmailService,
            contactsAccountCredentials,
            authenticationProvider,
            emailContactService,
            contactsCommandsExecutor,
            searchService,
            dbContext,
            indexDbContext,
            synchronizationCompletedObservable,
            contactsAccountSettings,
            contactsDeserializer,
            contactsIndexer,
            eventsBuffer,
            remoteItemIdMapProvider)
    {
    }

    /// <summary>
    /// Returns a constant None on every call; this value is what sets this account apart from other
    /// ContactsAccount subclasses.
    /// </summary>
    public override ProtocolType ProtocolType => ProtocolType.None;
}
