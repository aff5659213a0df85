/*
 * Registers the contacts services for the application and for each account's service scope, and
 * builds the account object for an account. The per-account helpers branch on the type carried by
 * ContactsAccountScopeRegistrationContext: Local gets a local spooler, synchronizator, client data
 * service and folder structure with a null poller, CardDav additionally gets its whole
 * synchronizer chain and HTTP executor, and Exchange or Graph get the remote synchronizator and
 * poller but none of the CardDAV registrations. AddContactsCoreAccountServices chains the private
 * helpers, and AddContactsCredentialComponents registers the authentication provider that the
 * CardDAV HTTP executor is built from.
 */
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core.Adapters;
using OfficeSuite.Contacts.Core.Credentials;
using OfficeSuite.Contacts.Core.DataProviders;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Helpers;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Local;
using OfficeSuite.Contacts.Core.Services;
using OfficeSuite.Contacts.Core.Sync.Protocols.CardDav;
using OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.CommandHandlers;
using OfficeSuite.Contacts.Core.Sync.Commands;
using OfficeSuite.Contacts.Core.Sync;
using OfficeSuite.Contacts.Core.Sync.Dispatching;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Dispatching;
using OfficeSuite.Contacts.Core.Sync.Services.ClientToServer;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Data.Functions;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Calendar.Core.Services;

namespace OfficeSuite.Contacts.Core;

public static partial class RegistrationExtensions
{
	/// <summary>
	/// Reads the account type from the account settings and resolves the matching account, passing
	/// appAccount as a dependency override so the constructed account gets it. CardDav and Local
	/// resolve their concrete classes, while Exchange and Graph resolve IContactsAccount registered
	/// under the names "Exchange" and "Graph". Any other value, such as None, throws
	/// InvalidOperationException.
	/// </summary>
	public static IContactsAccount CreateContactsAccount(this OfficeSuite.DependencyInjection.IServiceProvider accountServices, Account appAccount)
	{
		var accTypeSetting = accountServices.GetService<IAccountSettingsService>().GetValue<ContactsAccountType>(ContactsAccountSettingsDefinitions.ContactsAccountType);

		if (accTypeSetting == ContactsAccountType.CardDav)
		{
			return accountServices.GetService<CardDavContactsAccount>(
				DependencyOverride.With(appAccount));
		}
		if (accTypeSetting == ContactsAccountType.Exchange)
		{
			return accountServices.GetService<IContactsAccount>(
				"Exchange",
				DependencyOverride.With(appAccount));
		}
		if (accTypeSetting == ContactsAccountType.Graph)
		{
			return accountServices.GetService<IContactsAccount>(
				"Graph",
				DependencyOverride.With(appAccount));
		}
		if (accTypeSetting == ContactsAccountType.Local)
		{
			return accountServices.GetService<LocalContactsAccount>(
				DependencyOverride.With(appAccount));
		}
		throw new InvalidOperationException("Unsupported ContactsAccountType");
	}

	/// <summary>
	/// Entry point on the application scope: registers into scope.Services and returns the same
	/// scope so calls can be chained.
	/// </summary>
	public static IApplicationScope AddContactsCoreApplicationServices(
		this IApplicationScope scope)
	{
		AddContactsCoreApplicationServices(scope.Services);
		return scope;
	}

	private static IServiceCollection AddContactsCoreApplicationServices(
		this IServiceCollection services)
	{
		services.AddTransient<IContactsCredentialsManager, ContactsCredentialsManager>();
		services.AddTransient<IContactsAccountCredentials, ContactsAccountCredentials>();
		// A factory for credentials of any account: each call resolves a new transient credentials
		// object with the given Account supplied as an override.
		services.AddTransient<Func<Account, IContactsAccountCredentials>>(provider => account =>
			provider.GetService<IContactsAccountCredentials>(DependencyOverride.With(account)));
		services.AddTransient<IContactsHostDataService>(provider =>
		{
			// The resource provider is resolved with its "key" constructor parameter set to
			// "CoreResources", and that instance is then handed to ContactsHostDataService in
			// place of what the container would otherwise inject.
			var resources = provider.GetService<IResourceProvider>(
				ConstructorParameterOverride.With("key", "CoreResources"));
			return provider.GetService<ContactsHostDataService>(
				DependencyOverride.With(resources));
		});
		services.AddTransient<IContactsConnectionTester, ContactsConnectionTester>();

		return services;
	}

	/// <summary>
	/// The account's spooler, synchronizator and poller, and the commands executor and client data service on them:
	/// a local account runs no commands and polls nothing.
	/// </summary>
	private static IServiceCollection AddSynchronizationServices(
		this IServiceCollection services,
		ContactsAccountScopeRegistrationContext context)
	{
		// The executor and email service are registered for every account type, Local included.
		services.AddSingleton<IContactsCommandsExecutor, ContactsCommandExecutor>();
		services.AddSingleton<IContactsEmailService, ContactsEmailService>();
		if (context.ContactsAccountType == ContactsAccountType.Local)
		{
			// Local gets its own spooler here; apart from this, only the CardDav branch below
			// registers an IContactsSpooler, through AddSpooler.
			services.AddSingleton<IContactsSpooler, LocalContactsSpooler>();
			services.AddSingleton<ISynchronizator, LocalContactsSynchronizator>();
			services.AddSingleton<IPollingService, NullPollingService>();
			services.AddSingleton<IClientContactsDataService, LocalClientContactsDataService>();
		}
		else
		{
			// CardDav, Exchange and Graph share this synchronizator, poller and client data
			// service; the CardDAV-specific parts come from the branch below.
			services.AddSingleton<ISynchronizator, ContactsSynchronizator>();
			services.AddSingleton<IPollingService, PollingService>();
			services.AddSingleton<IClientContactsDataService, ClientContactsDataService>();
		}

		// A CardDAV account's spooler authenticates through its connection tester, on the account's own login.
		if (context.ContactsAccountType == ContactsAccountType.CardDav)
		{
			services.AddTransient<OfficeSuite.Organizer.Core.Sync.Execution.ICommandBus, OfficeSuite.Organizer.Core.Sync.Execution.CommandBus>();
			// Registers CardDavContactsSpooler as the account's IContactsSpooler under the name
			// "CardDav".
			services.AddSpooler<IContactsSpooler, Sync.Protocols.CardDav.Dispatching.CardDavContactsSpooler>("CardDav");
			services.AddSingleton<IStatelessConnectionTester, Sync.Protocols.CardDav.Services.CardDavStatelessConnectionTester>();
			// The HTTP executor is a singleton, built once per account scope by applying the
			// registered executor factory to this scope's IAuthenticationProvider, which
			// AddContactsCredentialComponents registers.
			services.AddSingleton<IHttpRequestExecutor>(sp => sp.GetService<Func<IAuthenticationProvider, IHttpRequestExecutor>>()(sp.GetService<IAuthenticationProvider>()));
			services.AddTransient<Sync.Protocols.Abstractions.Folders.IFolderTreeSynchronizer, Sync.Protocols.CardDav.Services.Folders.CardDavFolderTreeSynchronizer>();
			// The client-to-server pass that the mapped SyncClientToServerCommandHandler runs: each changed folder and contact
			// goes to the server through the CardDAV synchronizers, and the server's copy is read back.
			services.AddTransient<Sync.Services.IClientToServerSynchronizer, Sync.Services.ClientToServerSynchronizer>();
			services.AddTransient<Sync.Services.Folders.IFolderSynchronizer, Sync.Protocols.CardDav.Services.Folders.CardDavFolderSynchronizer>();
			services.AddTransient<Sync.Protocols.Abstractions.Folders.INewFolderSynchronizer, Sync.Protocols.CardDav.Services.Folders.CardDavNewFolderSynchronizer>();
			services.AddTransient<Sync.Protocols.Abstractions.Folders.IUpdatedFolderSynchronizer, Sync.Protocols.CardDav.Services.Folders.CardDavUpdatedFolderSynchronizer>();
			services.AddTransient<Sync.Protocols.Abstractions.Folders.IRemovedFolderSynchronizer, Sync.Protocols.CardDav.Services.Folders.CardDavRemovedFolderSynchronizer>();
			// The server-to-client pass of one address book, which the mapped SyncFolderServerToClientCommandHandler runs.
			services.AddTransient<Sync.Protocols.Abstractions.Folders.IFolderServerToClientSynchronizer, Sync.Protocols.CardDav.Services.Folders.CardDavFolderServerToClientSynchronizer>();
			// Contact-level synchronizers follow the same split as the folder ones: new, updated
			// and removed contacts each get their own CardDAV implementation.
			services.AddTransient<Sync.Services.Contacts.IContactSynchronizer, Sync.Protocols.CardDav.Services.Contacts.CardDavContactSynchronizer>();
			services.AddTransient<Sync.Protocols.Abstractions.Contacts.INewContactSynchronizer, Sync.Protocols.CardDav.Services.Contacts.CardDavNewContactSynchronizer>();
			services.AddTransient<Sync.Protocols.Abstractions.Contacts.IUpdatedContactSynchronizer, Sync.Protocols.CardDav.Services.Contacts.CardDavUpdatedContactSynchronizer>();
			services.AddTransient<Sync.Protocols.Abstractions.Contacts.IRemovedContactSynchronizer, Sync.Protocols.CardDav.Services.Contacts.CardDavRemovedContactSynchronizer>();
			services.AddTransient<Sync.Protocols.CardDav.Services.Contacts.Internal.ICardDavContactToServerSynchronizer, Sync.Protocols.CardDav.Services.Contacts.Internal.CardDavContactToServerSynchronizer>();
			services.AddTransient<Sync.Protocols.CardDav.Services.Contacts.Internal.ICardDavContactFromServerSynchronizer, Sync.Protocols.CardDav.Services.Contacts.Internal.CardDavContactFromServerSynchronizer>();
			services.AddTransient<Sync.Protocols.CardDav.Services.Contacts.Internal.ICardDavContactDownloader, Sync.Protocols.CardDav.Services.Contacts.Internal.CardDavContactDownloader>();
			// The server data service and address service are singletons, so every transient
			// synchronizer in the scope shares one instance of each.
			services.AddSingleton<Sync.Services.ServerToClient.IServerContactsDataService, Sync.Services.ServerToClient.ServerContactsDataService>();
			services.AddSingleton<IContactsAddressService, Services.ContactsAddressService>();
		}

		return services;
	}

	private static IServiceCollection AddDataServices(
		this IServiceCollection services,
		ContactsAccountScopeRegistrationContext context)
	{
		// These data services are registered the same way for every account type, as singletons of
		// the account scope.
		services.AddSingleton<IContactsProvider, ContactsProvider>();
		services.AddSingleton<IContactsService, ContactsService>();
		services.AddSingleton<IGroupsDataService, GroupsDataService>();
		services.AddSingleton<IEmailContactService, EmailContactService>();
		services.AddSingleton<IContactsFolderDataService, ContactsFolderDataService>();
		services.AddSingleton<ISearchService, Services.SearchService>();

		return services;
	}

	public static IServiceScope<IContactsAccount> AddContactsCoreAccountServices(
		this IServiceScope<IContactsAccount> serviceScope,
		ContactsAccountScopeRegistrationContext context)
	{
		// Each of these five event argument types gets its own singleton subject registration in
		// the account scope.
		serviceScope.Services.AddSingletonObservableSubjectRegistration<ContactsOperationSuccessfullyExecutedEventArgs>();
		serviceScope.Services.AddSingletonObservableSubjectRegistration<ContactsSynchronizationCompletedEventArgs>();
		serviceScope.Services.AddSingletonObservableSubjectRegistration<SynchronizationCompletedEventArgs>();
		serviceScope.Services.AddSingletonObservableSubjectRegistration<ContactEventArgs>();
		serviceScope.Services.AddSingletonObservableSubjectRegistration<GroupEventArgs>();

		// The account type itself becomes injectable; it is read from the account settings when
		// first resolved, whereas the chained helpers below branch on the type carried by context.
		serviceScope.Services
			.AddSingleton(sp => sp.GetService<IAccountSettingsService>().GetValue<ContactsAccountType>(ContactsAccountSettingsDefinitions.ContactsAccountType))
			.AddSingleton<IContactsUniqueIdentifierService, ContactsUniqueIdentifierService>()
			.AddSingleton<IContactsComponentIdentifierService, ContactsComponentIdentifierService>()
			.AddSingleton<IContactsAccountSettings, ContactsAccountSettings>()
			.AddSynchronizationServices(context)
			.AddDataServices(context)
			.AddLocalServices(context)
			.AddContactsFolderServices(context);
		
		// Exposes all registered IDbFunction services as one singleton IEnumerable, gathered from
		// the scope on first resolution.
		serviceScope.Services
			.AddSingleton<IEnumerable<IDbFunction>>(sp => sp.GetAllServices<IDbFunction>());
		serviceScope.Services
			.AddSingleton<IVCardToContactFactory, VCardToContactFactory>();
		serviceScope.Services
			.AddSingleton<IContactsDeserializer, ContactsDeserializer>();

		serviceScope.Services.AddSingleton<IAccountRemoteItemIdMapProvider, ContactsAccountItemIdMapService>();

		return serviceScope;
	}

	private static IServiceCollection AddLocalServices(
		this IServiceCollection services,
		ContactsAccountScopeRegistrationContext context)
	{
		// CardDav, Exchange, Graph and Local all get ContactsIndexer, None gets
		// NullContactsIndexer, and any other value throws at registration time.
		if (context.ContactsAccountType == ContactsAccountType.CardDav)
		{
			services.AddSingleton<IContactsIndexer, ContactsIndexer>();
		}
		else if (context.ContactsAccountType == ContactsAccountType.Exchange)
		{
			services.AddSingleton<IContactsIndexer, ContactsIndexer>();
		}
		else if (context.ContactsAccountType == ContactsAccountType.Graph)
		{
			services.AddSingleton<IContactsIndexer, ContactsIndexer>();
		}
		else if (context.ContactsAccountType == ContactsAccountType.Local)
		{
			services.AddSingleton<IContactsIndexer, ContactsIndexer>();
		}
		else if (context.ContactsAccountType == ContactsAccountType.None)
		{
			services.AddSingleton<IContactsIndexer, NullContactsIndexer>();
		}
		else
		{
			throw new Exception($"Service {nameof(IContactsIndexer)} has no mapping for contacts account of type {context.ContactsAccountType}");
		}

		return services;
	}
	
	/// <summary>
	/// Binds each of the four CardDAV sync commands to its handler and returns the registrator for
	/// further chaining.
	/// </summary>
	public static ICommandHandlerMapRegistrator RegisterCardDavCommandHandlerMappings(
		this ICommandHandlerMapRegistrator mappingRegistrator)
	{
		return mappingRegistrator
			.Map<SyncFolderTreeCommand, SyncFolderTreeCommandHandler>()
			.Map<SyncFolderServerToClientCommand, SyncFolderServerToClientCommandHandler>()
			.Map<SyncClientToServerCommand, SyncClientToServerCommandHandler>()
			.Map<AuthenticateCommand, AuthenticateCommandHandler>();
	}

	/// <summary>
	/// Local gets its own folder structure and the three remote types share
	/// ContactsFolderStructure; None has no branch here, so a None context throws in this method
	/// even though AddLocalServices accepts it.
	/// </summary>
	private static IServiceCollection AddContactsFolderServices(
		this IServiceCollection services,
		ContactsAccountScopeRegistrationContext context)
	{
		if (context.ContactsAccountType == ContactsAccountType.CardDav)
		{
			services.AddSingleton<IContactsFolderStructure, ContactsFolderStructure>();
		}
		else if (context.ContactsAccountType == ContactsAccountType.Exchange)
		{
			services.AddSingleton<IContactsFolderStructure, ContactsFolderStructure>();
		}
		else if (context.ContactsAccountType == ContactsAccountType.Graph)
		{
			services.AddSingleton<IContactsFolderStructure, ContactsFolderStructure>();
		}
		else if (context.ContactsAccountType == ContactsAccountType.Local)
		{
			services.AddSingleton<IContactsFolderStructure, LocalContactsAccountFolderStructure>();
		}
		else
		{
			throw new Exception($"Service {nameof(IContactsFolderStructure)} has no mapping for contacts account of type {context.ContactsAccountType}");
		}

		return services;
	}

	public static IServiceScope<IContactsAccount> AddContactsCredentialComponents(
		this IServiceScope<IContactsAccount> serviceScope,
		ContactsAccountScopeRegistrationContext context)
	{
		// Credentials are a singleton in the account scope, unlike the transient application-level
		// registration, so every service in one scope shares one credentials object.
		serviceScope.Services.AddSingleton<AuthenticationProviderBuilder, AuthenticationProviderBuilder>();
		serviceScope.Services.AddSingleton<IContactsAccountCredentials, ContactsAccountCredentials>();
		
		// Built once per account scope on first resolution: a non-empty AccessToken setting
		// selects OAuth with that token, otherwise basic authentication uses the credentials'
		// username and password. Because the provider is a singleton, a token saved after that
		// first resolution does not change this instance.
		serviceScope.Services.AddSingleton<IAuthenticationProvider>(sp =>
		{
			var credentials = sp.GetService<IContactsAccountCredentials>();
			var builder = sp.GetService<AuthenticationProviderBuilder>();

			if (!String.IsNullOrEmpty(sp.GetService<IAccountSettingsService>()
				    .GetValue<String>(AccountSettingsDefinitions.AccessToken)))
			{
				builder.WithOAuthAuthentication(sp.GetService<IAccountSettingsService>().GetValue<String>(AccountSettingsDefinitions.AccessToken));
			}
			else
			{
				builder.WithBasicAuthentication(credentials.Username, credentials.Password);
			}

			return builder.Build();
		});
		
		return serviceScope;
	}
}
