/*
 * Builds the dependency-injection registrations for the application shell and for each account's
 * organizer scope. The organizer scope registers the app account and some shared account services.
 * Depending on the mail account type, it also adds Exchange or Graph organizer services, then
 * passes configure callbacks for mail, calendar and contacts accounts to AddAccountRegistrations.
 * Mail and contacts scopes each get a command handler map provider chosen by account type, and
 * unsupported types throw during registration. The shell adds migrators and named migration action
 * handlers, and registers the single OrganizerApplication under several interfaces. It also
 * registers an account-removal delegate, which clears the per-account settings services that
 * GetAccountSettingsServicesInternal creates lazily and caches in a shared dictionary.
 */
using QuareFen.Configuration;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Common.Data;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Data;
using OfficeSuite.Calendar.Core.Services;
using OfficeSuite.Calendar.Core.Sync;
using OfficeSuite.Calendar.Storage.Caching.Realm;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Common.Data;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Core.Data;
using OfficeSuite.Contacts.Core.Services;
using OfficeSuite.Contacts.Core.Sync;
using OfficeSuite.Contacts.Storage;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Diagnostics;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Common.MailKit.Proxy;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Data;
using OfficeSuite.Mail.Core.Services;
using OfficeSuite.Mail.Core.Sync;
using OfficeSuite.Mail.Storage;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Exchange;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Mail.Sync;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Sync.Exchange;
using OfficeSuite.Organizer.Core.Validation.Data;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Exchange;
using OfficeSuite.Organizer.Exchange.Services;
using OfficeSuite.Organizer.Graph.Base;
using OfficeSuite.Organizer.Shell;
using OfficeSuite.Organizer.Shell.Core;
using OfficeSuite.Organizer.Shell.Data;
using OfficeSuite.Organizer.Shell.MigrationActions;
using OfficeSuite.Organizer.Shell.Services;
using OfficeSuite.Organizer.Shell.Threading;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Caching;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Validation.Data;
using OfficeSuite.OAuth2.Data;
using OfficeSuite.Organizer.Shell.Sync;
using System;
using System.Collections.Generic;

using Account = OfficeSuite.Organizer.Common.Data.Account;
using Calendar = OfficeSuite.Calendar.Common.Data.Calendar;
using IServiceProvider = OfficeSuite.DependencyInjection.IServiceProvider;

public static partial class RegistrationExtensions
{
    /// <summary>
    /// Hands this same scope to RegisterAccountServices as an argument and returns it, so the call
    /// can sit in a fluent chain of scope setup.
    /// </summary>
    private static IServiceScope<IOrganizerAccount> AddAccountsRegistrations(
        this IServiceScope<IOrganizerAccount> organizerScope,
        Account appAccount
    )
    {
        organizerScope.Services.RegisterAccountServices(appAccount, organizerScope);
        return organizerScope;
    }

    /// <summary>
    /// Builds one command handler map per mail account scope. Exchange, OAuth2, ExOAuth2 and Graph
    /// each add their own mappings. ImapSmtp and Yahoo add nothing and still get a provider. Any
    /// other type throws before anything is registered.
    /// </summary>
    private static void RegisterMailCommandHandlerMappings(
        this IServiceScope<IMailAccount> serviceScope,
        MailAccountScopeRegistrationContext context
    )
    {
        IServiceCollection services = serviceScope.Services;

        CommandHandlerMapRegistrator mappingsBuilder = new();

        // Example: ImapSmtp misses every equality test, and the final pattern test is false for
        // it, so nothing throws and BuildProvider runs on a registrator that none of the Register
        // calls touched.
        if (context.MailAccountType == MailAccountType.Exchange)
            mappingsBuilder.RegisterMailExchangeCommandHandlerMappings();
        else if (context.MailAccountType == MailAccountType.OAuth2)
            mappingsBuilder.RegisterMailOAuth2CommandHandlerMappings();
        else if (context.MailAccountType == MailAccountType.ExOAuth2)
            mappingsBuilder.RegisterMailExOAuth2CommandHandlerMappings();
        else if (context.MailAccountType == MailAccountType.Graph)
            mappingsBuilder.RegisterMailGraphCommandHandlerMappings();
        else if (context.MailAccountType is not (MailAccountType.ImapSmtp or MailAccountType.Yahoo))
            throw new Exception(
                $"Service {nameof(ICommandHandlerMapProvider)} has no mapping for mail account of type {context.MailAccountType}"
            );

        // Registered as a ready-built instance in this mail scope's own collection, so the
        // provider is built once here per scope rather than on resolution.
        services
            .AddSingleton<ICommandHandlerMapProvider>(mappingsBuilder.BuildProvider());
    }

    /// <summary>
    /// Same scheme for contacts scopes. ExchangeOnline accounts get the Graph mappings, InMemory
    /// gets no type-specific mappings but still a provider, and every other type throws.
    /// </summary>
    private static void RegisterContactsCommandHandlerMappings(
        this IServiceScope<IContactsAccount> serviceScope,
        ContactsAccountScopeRegistrationContext context
    )
    {
        IServiceCollection services = serviceScope.Services;

        CommandHandlerMapRegistrator mappings = new();

        if (context.ContactsAccountType == ContactsAccountType.OAuth2)
            mappings.RegisterContactsOAuth2CommandHandlerMappings();
        else if (context.ContactsAccountType == ContactsAccountType.ExOAuth2)
            mappings.RegisterContactsExOAuth2CommandHandlerMappings();
        else if (context.ContactsAccountType == ContactsAccountType.ExchangeOnline)
            mappings.RegisterContactsGraphCommandHandlerMappings();
        else if (context.ContactsAccountType != ContactsAccountType.InMemory)
            throw new Exception(
                $"Service {nameof(ICommandHandlerMapProvider)} has no mapping for calendar account of type {context.ContactsAccountType}"
            );

        // One provider instance per contacts scope, built at registration time.
        services
            .AddSingleton<ICommandHandlerMapProvider>(mappings.BuildProvider());
    }

    /// <summary>
    /// Mail-scope overload: registers the Graph services that depend on the registration context
    /// first, then the Graph account services, always in that order.
    /// </summary>
    private static void RegisterGraphServices(IServiceScope<IMailAccount> scope, MailAccountScopeRegistrationContext context)
    {
        scope.RegisterGraphServices(context);
        scope.RegisterGraphAccountServices();
    }

    /// <summary>
    /// Calendar-scope overload with the same two steps in the same order as the mail overload.
    /// </summary>
    private static void RegisterGraphServices(IServiceScope<ICalendarAccount> scope, CalendarAccountScopeRegistrationContext context)
    {
        scope.RegisterGraphServices(context);
        scope.RegisterGraphAccountServices();
    }

    /// <summary>
    /// Contacts-scope overload with the same two steps in the same order.
    /// </summary>
    private static void RegisterGraphServices(IServiceScope<IContactsAccount> scope, ContactsAccountScopeRegistrationContext context)
    {
        scope.RegisterGraphServices(context);
        scope.RegisterGraphAccountServices();
    }

    /// <summary>
    /// Organizer-level overload: it takes no context and only registers the organizer Graph account
    /// services.
    /// </summary>
    private static void RegisterGraphServices(IServiceScope<IOrganizerAccount> organizerScope)
    {
        organizerScope.RegisterOrganizerGraphAccountServices();
    }

    /// <summary>
    /// Fills the organizer scope for one app account and returns the scope for chaining.
    /// Organizer-level Exchange or Graph services depend only on the mail account type, so for
    /// example an ImapSmtp mail account gets neither.
    /// </summary>
    private static IServiceScope<IOrganizerAccount> AddShellOrganizerAccountServices(
        this IServiceScope<IOrganizerAccount> organizerScope,
        Account appAccount,
        MailAccountType mailAccountType,
        CalendarAccountType calendarAccountType,
        ContactsAccountType contactsAccountType
    )
    {
        IServiceCollection services = organizerScope.Services;

        // Registers the Account instance itself, so services in this scope can resolve the account
        // they belong to.
        services.AddSingleton(appAccount);

        services.AddSingleton<IAccountEmailAddressService, AccountEmailAddressService>();

        // Resolved as a singleton within this organizer scope, so every consumer in the scope
        // shares one map keyed by AccountType.
        services.AddSingleton<ServiceProviderMap<AccountType>>();

        // Only ExOAuth2 selects the Exchange services and only Graph selects the Graph services.
        // The plain Exchange and OAuth2 mail types get neither at this level.
        if (mailAccountType == MailAccountType.ExOAuth2)
            RegisterExchangeServices(organizerScope);
        else if (mailAccountType == MailAccountType.Graph)
            RegisterGraphServices(organizerScope);

        // Hands the mail, calendar and contacts configure callbacks to AddAccountRegistrations, in
        // that order, one call per account kind.
        services
            .AddAccountRegistrations<IMailAccount>(ConfigureMailAccountScope);

        services
            .AddAccountRegistrations<ICalendarAccount>(ConfigureCalendarAccountScope);

        services
            .AddAccountRegistrations<IContactsAccount>(ConfigureContactsAccountScope);

        services
            .AddSingleton<IAccessToken, AccessTokenSource>();

        return organizerScope;
    }

    /// <summary>
    /// Registers the application-wide shell services and returns the collection for chaining.
    /// </summary>
    private static IServiceCollection AddShellComponents(this IServiceCollection services)
    {
        services.AddSingleton<IApplicationThreadPoolDispatcher, ApplicationThreadPoolDispatcher>();

        services.AddTransient<IMigrationResultHandler, ApplicationMigrationResultHandler>();

        services.AddSingleton<IContactsAccountIntroductionMigrator, ContactsAccountIntroductionMigrator>();

        services.AddSingleton<IMailAccountResynchronizationMigrator, MailAccountResynchronizationMigrator>();


        // The calendar and contacts interfaces are transient factories that resolve
        // OrganizerApplication, which is registered as a singleton further down. Every interface
        // therefore hands out that one instance. The factory runs at resolve time, so registering
        // OrganizerApplication later in this method does not matter.
        services
            .AddTransient<ICalendarApplication>(provider => provider.GetService<OrganizerApplication>()
            );

        services
            .AddTransient<IContactsApplication>(provider => provider.GetService<OrganizerApplication>()
            );

        // Each account-store migration handler is registered under its class name as a key, so
        // several implementations of one interface can be registered side by side.
        services
            .AddTransient<IAccountStoreMigrationActionHandler, CalendarInitialMigrationActionHandler>(nameof(CalendarInitialMigrationActionHandler));

        services
            .AddTransient<IAccountStoreMigrationActionHandler, MailAccountSignatureToAppStoreMigrationActionHandler>(nameof(MailAccountSignatureToAppStoreMigrationActionHandler));

        services
            .AddTransient<IAccountStoreMigrationActionHandler, ContactsInitialMigrationActionHandler>(nameof(ContactsInitialMigrationActionHandler));

        services
            .AddTransient<IAccountStoreMigrationActionHandler, MailFolderAttributesMailKitUpdateMigrationActionHandler>(nameof(MailFolderAttributesMailKitUpdateMigrationActionHandler));

        services
            .AddTransient<IAccountStoreMigrationActionHandler, ContactsNewRepositoryMigrationActionHandler>(nameof(ContactsNewRepositoryMigrationActionHandler));

        services
            .AddTransient<IAccountStoreMigrationActionHandler, CalendarNewRepositoryMigrationActionHandler>(nameof(CalendarNewRepositoryMigrationActionHandler));

        services
            .AddTransient<IAccountStoreMigrationActionHandler, MailNewRepositoryMigrationActionHandler>(nameof(MailNewRepositoryMigrationActionHandler));

        services
            .AddTransient<IAccountStoreMigrationActionHandler, MailIsOAuthSettingMigrationActionHandler>(nameof(MailIsOAuthSettingMigrationActionHandler));

        // Exposes all keyed account-store handlers as one sequence through GetAllServices, so a
        // consumer can take them all without naming each key.
        services
            .AddTransient<IEnumerable<IAccountStoreMigrationActionHandler>>(
                provider => provider.GetAllServices<IAccountStoreMigrationActionHandler>()
            );

        // Application-store handlers follow the same keyed pattern, separate from the
        // account-store ones.
        services
            .AddTransient<IApplicationStoreMigrationActionHandler, ApplicationDefaultSignatureUpdateOfficeSuiteLinkMigrationActionHandler >(nameof(ApplicationDefaultSignatureUpdateOfficeSuiteLinkMigrationActionHandler));

        services
            .AddTransient<IApplicationStoreMigrationActionHandler, ApplicationFirstIntroductionOfCalendarMigrationActionHandler >(nameof(ApplicationFirstIntroductionOfCalendarMigrationActionHandler));

        services
            .AddTransient<IApplicationStoreMigrationActionHandler, ApplicationInsertDefaultSignatureMigrationActionHandler>(nameof(ApplicationInsertDefaultSignatureMigrationActionHandler));

        services
            .AddTransient<IApplicationStoreMigrationActionHandler, ApplicationUpdateDefaultSignatureMigrationActionHandler>(nameof(ApplicationUpdateDefaultSignatureMigrationActionHandler));

        // Gathers every keyed application-store handler into one resolvable sequence.
        services
            .AddTransient<IEnumerable<IApplicationStoreMigrationActionHandler>>(
                provider => provider.GetAllServices<IApplicationStoreMigrationActionHandler>()
            );

        // The one concrete application object; the interface registrations around it only forward
        // to this singleton.
        services
            .AddSingleton<OrganizerApplication>();

        services.AddTransient<IApplication>(
            provider => provider.GetService<OrganizerApplication>()
        );

        services.AddTransient<IMailApplication>(
            provider => provider.GetService<OrganizerApplication>()
        );

        services.AddTransient<IApplicationState>(
            provider => provider.GetService<OrganizerApplication>()
        );

        // Registers a delegate that removes an account from the running application. It returns
        // true only when the account had a service provider entry and Remove succeeded. The cached
        // settings services entry is dropped either way. Example: for an account with no provider
        // entry the result is false, but any cached settings services are still removed.
        services
            .AddTransient<Func<Account, bool>>
                (provider =>
                (appAccount) =>
                {
                    bool accountHaveScopeRemovedFromApplication = false;

                    ServiceProviderMap<Account>? serviceProviders =
                        provider.GetService<ServiceProviderMap<Account>>();

                    if (serviceProviders.ContainsKey(appAccount))
                    {
                        // Teardown runs while the entry is still in the map, and only after that
                        // is the entry removed.
                        serviceProviders[appAccount].Teardown();
                        accountHaveScopeRemovedFromApplication = serviceProviders.Remove(appAccount);
                    }

                    Dictionary<Account, AccountInitializationServices> servicesDictionary =
                        provider.GetService<Dictionary<Account, AccountInitializationServices>>();

                    // Removing a key that is not present leaves the dictionary unchanged and does
                    // not throw.
                    servicesDictionary.Remove(appAccount);

                    return accountHaveScopeRemovedFromApplication;
                });

        // The logger is created once from LoggerFactory on first resolution and then shared.
        services
            .AddSingleton<ILogger>(
                (provider) => provider.GetService<LoggerFactory>().Create()
            );

        services
            .AddSingleton<IAddressBookService, AddressBookService>();

        return
            services;
    }

    /// <summary>
    /// Returns the settings context and settings service for an account. They are created on first
    /// request and stored in the shared dictionary, so repeated calls for the same account return
    /// the same pair until the removal delegate drops the entry.
    /// </summary>
    private static (AccountSettingsDbContext, AccountSettingsService) GetAccountSettingsServicesInternal(
        IServiceProvider provider,
        Account account
    )
    {
        Dictionary<Account, AccountInitializationServices> initServices =
            provider.GetService<Dictionary<Account, AccountInitializationServices>>();

        // A cache miss creates the services and stores them under the account before they are
        // returned.
        if (initServices.TryGetValue(account, out AccountInitializationServices services) == false)
        {
            services = CreateAccountInitializationServices(provider, account);
            initServices[account] = services;
        }

        (
            AccountSettingsDbContext accountSettingsDbContext,
            AccountSettingsService accountSettingsService
        ) = services;

        // The pair is unpacked with the record's positional deconstruction and returned as a
        // tuple.
        return (accountSettingsDbContext, accountSettingsService);
    }

    /// <summary>
    /// Opens the account's settings store. The storage provider supplies the file name for
    /// DbContextType.AccountSettings and "main", the data source is named after
    /// AccountSettingsStore, and cached connection options are used. The service is built on this
    /// same context instance, and both share the application logger.
    /// </summary>
    private static AccountInitializationServices CreateAccountInitializationServices(
        IServiceProvider provider,
        Account account
    )
    {
        ILogger logger = provider.GetService<ILogger>();

        IStorageFileProvider storageFileProvider = provider.GetService<IStorageFileProvider>();

        IDataSource source =
            new DataSource(storageFileProvider.GetAccountStoreFileName(account, DbContextType.AccountSettings, "main"), nameof(AccountSettingsStore));

        AccountSettingsDbContext accountSettingsDbContext = new (source, DataConnectionOptions.Cached, logger);

        AccountSettingsService accountSettingsService = new (logger, accountSettingsDbContext);

        return new (accountSettingsDbContext, accountSettingsService);
    }

    /// <summary>
    /// Positional record holding the per-account settings pair; its generated Deconstruct is what
    /// unpacks it above.
    /// </summary>
    private record AccountInitializationServices(
        AccountSettingsDbContext AccountSettingsDbContext,
        AccountSettingsService AccountSettingsService
    );
}
