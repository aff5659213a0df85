using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Core.Credentials;
using OfficeSuite.Contacts.Storage;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Exchange;
using OfficeSuite.Organizer.Graph;
using OfficeSuite.Organizer.Shell;
using OfficeSuite.Organizer.Shell.Data;
using OfficeSuite.Organizer.Shell.MigrationActions;
using OfficeSuite.Organizer.Shell.Services;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using IApplicationStoreMigrationActionHandler = OfficeSuite.Organizer.Storage.IApplicationStoreMigrationActionHandler;

using Account = OfficeSuite.Organizer.Common.Data.Account;
using AccountType = OfficeSuite.Organizer.Common.Enums.AccountType;
using IAccountCredentials = OfficeSuite.Mail.Core.IAccountCredentials;
using IServiceProvider = OfficeSuite.DependencyInjection.IServiceProvider;

/// <summary>
/// The shell's registrations that the Organizer's composition root (099's DependencyConfig) calls. RegistrationExtensions.cs
/// beside this file, a later version written for other account kinds, account-store migration actions and a logger factory that no
/// part holds, stays out; this is the plainest composition of what the parts hold: the application object with its
/// facades, and for each account its own scope (its settings store, the organizer account, and the scopes that the
/// parts' registrations fill for the account's kinds).
/// </summary>
public static partial class RegistrationExtensions
{
    public static IApplicationScope AddOrganizerShellApplicationServices(this IApplicationScope scope)
    {
        IServiceCollection services = scope.Services;
        scope.AddContactsCoreApplicationServices();
        scope.AddCalendarCoreApplicationServices();
        // The DAV requests and their executor, which the calendar and contacts accounts' connections run on.
        services.RegisterCardDav();

        services.AddSingleton<OrganizerApplication>();
        services.AddTransient<IApplication>(provider => provider.GetService<OrganizerApplication>());
        services.AddTransient<IMailApplication>(provider => provider.GetService<OrganizerApplication>());
        services.AddTransient<ICalendarApplication>(provider => provider.GetService<OrganizerApplication>());
        services.AddTransient<IContactsApplication>(provider => provider.GetService<OrganizerApplication>());
        services.AddTransient<IApplicationState>(provider => provider.GetService<OrganizerApplication>());
        services.AddSingleton<IAddressBookService, AddressBookService>();
        services.AddSingleton<IMailMessageAdditionalHeadersProvider, MailMessageAdditionalHeadersProvider>();
        services.AddSingleton<IContactsAccountIntroductionMigrator, ContactsAccountIntroductionMigrator>();
        services.AddSingleton<IMailAccountResynchronizationMigrator, MailAccountResynchronizationMigrator>();
        // The application store's migration actions, each under its type name; the application hands them its store's results.
        services.AddTransient<OfficeSuite.Organizer.Storage.IMigrationResultHandler, ApplicationMigrationResultHandler>();
        services.AddTransient<IApplicationStoreMigrationActionHandler, ApplicationDefaultSignatureUpdateOfficeSuiteLinkMigrationActionHandler>(nameof(ApplicationDefaultSignatureUpdateOfficeSuiteLinkMigrationActionHandler));
        services.AddTransient<IApplicationStoreMigrationActionHandler, ApplicationFirstIntroductionOfCalendarMigrationActionHandler>(nameof(ApplicationFirstIntroductionOfCalendarMigrationActionHandler));
        services.AddTransient<IApplicationStoreMigrationActionHandler, ApplicationInsertDefaultSignatureMigrationActionHandler>(nameof(ApplicationInsertDefaultSignatureMigrationActionHandler));
        services.AddTransient<IApplicationStoreMigrationActionHandler, ApplicationUpdateDefaultSignatureMigrationActionHandler>(nameof(ApplicationUpdateDefaultSignatureMigrationActionHandler));
        services.AddTransient<IEnumerable<IApplicationStoreMigrationActionHandler>>(provider => provider.GetAllServices<IApplicationStoreMigrationActionHandler>());

        // Each account gets its scope when the application adds it; the map keeps it for the account's removal.
        services.AddSingleton<ServiceProviderMap<Account>>();
        services.AddSingleton<Func<Account, IOrganizerAccount>>(provider => account =>
        {
            IServiceProvider accountServices = scope.CreateChildScope<IOrganizerAccount>(
                organizerScope => organizerScope.AddShellOrganizerAccountServices(account));
            provider.GetService<ServiceProviderMap<Account>>()[account] = accountServices;
            return accountServices.GetService<IOrganizerAccount>();
        });
        // The account wizard's configuration is written by the configurators of the account's own scope.
        services.AddSingleton<Func<Account, IOrganizerAccountConfigurator>>(provider => account =>
            provider.GetService<ServiceProviderMap<Account>>()[account].GetService<IOrganizerAccountConfigurator>());
        services.AddSingleton<Func<Account, IAccountCredentials>>(provider => account => provider.GetService<IAccountCredentials>(DependencyOverride.With(account)));
        services.AddTransient<OfficeSuite.Calendar.Core.ServiceInterfaces.ICalendarCredentialsManager, OfficeSuite.Calendar.Core.Services.CalendarCredentialsManager>();
        services.AddTransient<ICalendarAccountCredentials, CalendarAccountCredentials>();
        services.AddSingleton<Func<Account, ICalendarAccountCredentials>>(provider => account => provider.GetService<CalendarAccountCredentials>(DependencyOverride.With(account)));

        return scope;
    }

    /// <summary>
    /// The organizer account's scope: the account, its settings store, the parts' organizer-account services and one
    /// scope a kind, made when the organizer account loads the kinds that its settings name, with 003's iCalendar factory
    /// and database functions (AddCalendarCoreOrganizerAccountServices).
    /// </summary>
    private static IServiceScope<IOrganizerAccount> AddShellOrganizerAccountServices(this IServiceScope<IOrganizerAccount> organizerScope, Account appAccount)
    {
        IServiceCollection services = organizerScope.Services;
        IServiceProvider parent = organizerScope.ParentProvider;
        ILogger logger = parent.GetService<ILogger>();

        var accountSettingsDbContext = new AccountSettingsDbContext(
            new DataSource(parent.GetService<IStorageFileProvider>().GetAccountStoreFileName(appAccount, DbContextType.AccountSettingsStore, "main"), nameof(DbContextType.AccountSettingsStore)),
            DataConnectionOptions.Blocking, logger);
        var accountSettingsService = new AccountSettingsService(logger, accountSettingsDbContext);

        services.AddSingleton(appAccount);
        services.AddSingleton<IAccountSettingsDbContext>(accountSettingsDbContext);
        services.AddSingleton<IAccountSettingsService>(accountSettingsService);
        services.AddSingleton<IAccountEmailAddressService, AccountEmailAddressService>();
        services.AddSingleton<ServiceProviderMap<AccountType>>();
        services.AddSingleton<IAccessToken, AccessTokenSource>();
        services.AddSingleton<IOrganizerAccount, OrganizerAccount>();
        services.AddSingleton(provider => new Dictionary<AccountType, IAccountConfigurator>
        {
            [AccountType.Mail] = provider.GetService<OfficeSuite.Mail.Core.Services.MailAccountConfigurator>(),
            [AccountType.Contacts] = provider.GetService<OfficeSuite.Contacts.Core.Services.ContactsAccountConfigurator>(),
            [AccountType.Calendar] = provider.GetService<OfficeSuite.Calendar.Core.Services.CalendarAccountConfigurator>(),
        });

        // An Exchange account's sync operations run on the Exchange executor and its server services, as the mail kind's
        // settings name it.
        bool isExchange = accountSettingsService.GetValue(MailAccountSettingsDefinitions.MailAccountType) == MailAccountType.Exchange;
        organizerScope.AddOrganizerCoreOrganizerAccountServices(isExchange);
        if (isExchange)
            organizerScope.RegisterOrganizerExchangeAccountServices();
        organizerScope.AddMailStorageOrganizerAccountServices();
        organizerScope.AddCalendarStorageOrganizerAccountServices();
        organizerScope.AddContactsStorageOrganizerAccountServices();
        organizerScope.AddCalendarCoreOrganizerAccountServices(accountSettingsService.GetValue<OfficeSuite.Calendar.Common.Enums.CalendarAccountType>(OfficeSuite.Calendar.Common.CalendarAccountSettingsDefinitions.CalendarAccountType));

        services.RegisterAccountServices(appAccount, organizerScope);
        services.AddAccountRegistrations<IMailAccount>(ConfigureMailAccountScope);
        services.AddAccountRegistrations<OfficeSuite.Calendar.Core.ICalendarAccount>(ConfigureCalendarAccountScope);
        services.AddAccountRegistrations<IContactsAccount>(ConfigureContactsAccountScope);

        return organizerScope;
    }

    private static void ConfigureMailAccountScope(IServiceScope<IMailAccount> mailScope)
    {
        var context = new MailAccountScopeRegistrationContext(
            mailScope.ParentProvider.GetService<IAccountSettingsService>().GetValue(MailAccountSettingsDefinitions.MailAccountType));
        mailScope.AddCoreMailAccountServices(context);

        var mappings = new CommandHandlerMapRegistrator();
        if (context.MailAccountType == MailAccountType.Imap)
            mappings.RegisterImapCommandHandlerMappings();
        else if (context.MailAccountType == MailAccountType.Pop3)
            mappings.RegisterPop3CommandHandlerMappings();
        else if (context.MailAccountType == MailAccountType.Exchange)
        {
            mappings.RegisterMailExchangeCommandHandlerMappings();
            mailScope.RegisterExchangeAccountServices();
        }
        else if (context.MailAccountType == MailAccountType.Graph)
        {
            mappings.RegisterMailGraphCommandHandlerMappings();
            mailScope.RegisterGraphAccountServices();
        }
        mailScope.Services.AddSingleton(mappings.BuildProvider());
        // The mail store's migration action that the account's migration result handler runs on the account's results.
        mailScope.Services.AddTransient<OfficeSuite.Organizer.Storage.IMigrationActionHandler, CalendarInitialMigrationActionHandler>(nameof(CalendarInitialMigrationActionHandler));
        mailScope.Services.AddSingleton<IMailAccount>(sp => sp.CreateMailAccount(sp.GetService<Account>()));
    }

    private static void ConfigureCalendarAccountScope(IServiceScope<OfficeSuite.Calendar.Core.ICalendarAccount> calendarScope)
    {
        var context = new CalendarAccountScopeRegistrationContext(
            calendarScope.ParentProvider.GetService<IAccountSettingsService>().GetValue<OfficeSuite.Calendar.Common.Enums.CalendarAccountType>(OfficeSuite.Calendar.Common.CalendarAccountSettingsDefinitions.CalendarAccountType));
        calendarScope.AddCoreCalendarAccountServices(context).AddCalendarCredentialComponents(context);

        var mappings = new CommandHandlerMapRegistrator();
        if (context.CalendarAccountType == OfficeSuite.Calendar.Common.Enums.CalendarAccountType.CalDav)
        {
            mappings.RegisterCalDavCommandHandlerMappings();
            calendarScope.RegisterCalDavServices();
        }
        else if (context.CalendarAccountType == OfficeSuite.Calendar.Common.Enums.CalendarAccountType.Exchange)
        {
            mappings.RegisterCalendarExchangeCommandHandlerMappings();
            calendarScope.RegisterExchangeAccountServices();
        }
        else if (context.CalendarAccountType == OfficeSuite.Calendar.Common.Enums.CalendarAccountType.Graph)
        {
            mappings.RegisterCalendarGraphCommandHandlerMappings();
            calendarScope.RegisterGraphAccountServices();
        }
        calendarScope.Services.AddSingleton(mappings.BuildProvider());
        calendarScope.Services.AddSingleton<OfficeSuite.Calendar.Core.ICalendarAccount>(sp => sp.CreateCalendarAccount(sp.GetService<Account>()));
    }

    private static void ConfigureContactsAccountScope(IServiceScope<IContactsAccount> contactsScope)
    {
        var context = new ContactsAccountScopeRegistrationContext(
            contactsScope.ParentProvider.GetService<IAccountSettingsService>().GetValue<ContactsAccountType>(ContactsAccountSettingsDefinitions.ContactsAccountType));
        contactsScope.AddContactsCoreAccountServices(context).AddContactsCredentialComponents(context);

        var mappings = new CommandHandlerMapRegistrator();
        if (context.ContactsAccountType == ContactsAccountType.CardDav)
            mappings.RegisterCardDavCommandHandlerMappings();
        else if (context.ContactsAccountType == ContactsAccountType.Exchange)
        {
            mappings.RegisterContactsExchangeCommandHandlerMappings();
            contactsScope.RegisterExchangeAccountServices();
        }
        else if (context.ContactsAccountType == ContactsAccountType.Graph)
        {
            mappings.RegisterContactsGraphCommandHandlerMappings();
            contactsScope.RegisterGraphAccountServices();
        }
        contactsScope.Services.AddSingleton(mappings.BuildProvider());
        contactsScope.Services.AddSingleton<IContactsAccount>(sp => sp.CreateContactsAccount(sp.GetService<Account>()));
    }
}
