/*
 * Defines a kind of contacts account that declares no members of its own, so all of its behaviour
 * comes from ContactsAccount. Its one constructor takes the 27 services, observables and stores
 * that the base class needs and passes each of them straight through.
 */
using QuareFen.Reactive;
using OfficeSuite.Contacts.Core.Credentials;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.CommandExecutor;
using OfficeSuite.Contacts.Core.Sync.Dispatching;
using OfficeSuite.Contacts.Storage.EventArgs;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Protocols.Http.Contracts;
using System;

namespace OfficeSuite.Contacts.Core
{
	/// <summary>
	/// Internal, so only code in this assembly can create it. It overrides nothing, so every call
	/// on it runs the ContactsAccount implementation.
	/// </summary>
	internal class CardDavAccount : ContactsAccount
	{
		/// <summary>
		/// Each argument goes to the base constructor by position, in the order it is declared
		/// here. Adding, removing or reordering a dependency in ContactsAccount needs the same
		/// change in both lists. Two same-typed parameters swapped by mistake would still compile.
		/// </summary>
		public CardDavAccount(
			ILogger logger,
			IDispatcher mainThreadDispatcher,
			IGlobalSettings settings,
			Account account,
			IAccountSettingsService accountSettingsService,
			PollingService pollingService,
			IContactsCommandDispatcher dispatcher,
			IContactsService contacts,
			IGroupsDataService groups,
			IContactsFolderStructure folderStructure,
			IContactsFolderDataService contactsFolderDataService,
			IObservable<ContactEventArgs> contactsObservable,
			IObservable<GroupEventArgs> groupsObservable,
			IContactsEmailService contactsEmailService,
			IObservable<FoldersEventArgs> foldersObservable,
			IContactsAccountCredentials contactsAccountCredentials,
			IAuthenticationProvider authenticationProvider,
			IEmailContactService emailContactService,
			IContactsCommandsExecutor contactsCommandsExecutor,
			ISearchService searchService,
			IContactsAccountDbContext dbContext,
			IContactsAccountIndexDbContext indexDbContext,
			IObservable<SynchronizationCompletedEventArgs> synchronizationCompletedObservable,
			IContactsAccountSettings contactsAccountSettings,
			IContactsDeserializer contactsDeserializer,
			IContactsIndexer contactsIndexer,
			IEventsBuffer eventsBuffer)
			: base(
					logger,
					mainThreadDispatcher,
					settings,
					account,
					accountSettingsService,
					pollingService,
					dispatcher,
					contacts,
					groups,
					folderStructure,
					contactsFolderDataService,
					contactsObservable,
					groupsObservable,
					contactsEmailService,
					foldersObservable,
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
					eventsBuffer)
		{
		}
	}
}
