/*
 * Registers the services that each calendar account scope and the application need with the
 * dependency injection container. Most choices hang on CalendarAccountType: the private Add*
 * helpers pick an implementation per type, and unmapped types throw while the container is being
 * built. AddCoreCalendarAccountServices chains those helpers for one account scope.
 * CreateCalendarAccount later reads the persisted type back from account settings to resolve the
 * matching account object. The CalDav methods add protocol services and command-handler mappings,
 * and the organizer and application methods register database functions, calendar factories and
 * scope-independent services.
 */
namespace OfficeSuite.Calendar.Core;

using System.Reactive.Subjects;
using Calendar.Common;
using Calendar.Common.Enums;
using Calendar.Core.Functions;
using Calendar.Core.Interfaces;
using Calendar.Core.Local;
using Calendar.Core.ServiceInterfaces;
using Calendar.Core.Services;
using Calendar.Core.Serialization;
using Calendar.Core.Sync.Commands;
using Calendar.Core.Sync.Data;
using Calendar.Core.Sync.Protocols.Abstractions;
using Calendar.Core.Sync.Protocols.Abstractions.Events;
using Calendar.Core.Sync.Protocols.Abstractions.Folders;
using Calendar.Core.Sync.Protocols.CalDav;
using Calendar.Core.Sync.Protocols.CalDav.CommandHandlers;
using Calendar.Core.Sync.Protocols.CalDav.Services;
using Calendar.Core.Sync.Protocols.CalDav.Services.Events;
using Calendar.Core.Sync.Protocols.CalDav.Services.Folders;
using Calendar.Core.Sync.Protocols.CalDav.Services.Events.Internal;
using Calendar.RecurrenceCalculations;
using OfficeSuite.Calendar.Storage.Events;
using OfficeSuite.DependencyInjection;
using Organizer.Core;
using Organizer.Core.Extensions;
using Organizer.Core.ServiceInterfaces;
using Organizer.Core.Sync.CommandHandlers;
using Organizer.Core.Sync.Commands;
using Organizer.Core.Sync.Data;
using Organizer.Data.Functions;

using Calendar.Core.Adapters.ToReccurrenceCalculations;
using Calendar.Core.EventArguments;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v2;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Protocols.Http.Contracts;

using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.Extensions;

using Account = OfficeSuite.Organizer.Common.Data.Account;
using IStatelessConnectionTester = OfficeSuite.Organizer.Core.ServiceInterfaces.IStatelessConnectionTester;
using ICalendarFactory = OfficeSuite.Organizer.Core.Interfaces.ICalendarFactory;
public static partial class RegistrationExtensions
{
    /// <summary>
    /// One Subject instance is exposed both as an observer and as an observable, so anything that
    /// pushes EventDatasetArgs into the observer reaches every subscriber of the observable in the
    /// same scope.
    /// </summary>
    private static IServiceCollection AddEventArguments(this IServiceCollection services,
        CalendarAccountScopeRegistrationContext context)
    {
        // The concrete Subject must be registered first, because the two factories below resolve
        // it and hand back that same singleton under each interface.
        services.AddSingleton<Subject<EventDatasetArgs>>();
        services.AddSingleton<IObserver<EventDatasetArgs>>(sp => sp.GetService<Subject<EventDatasetArgs>>());
        services.AddSingleton<IObservable<EventDatasetArgs>>(sp => sp.GetService<Subject<EventDatasetArgs>>());
        return services;
    }

    /// <summary>
    /// Picks the appointment indexer for the scope. This is the only helper here with a branch for
    /// None, which gets a null implementation; the other four types share AppointmentsIndexer.
    /// </summary>
    private static IServiceCollection AddLocalServices(this IServiceCollection services,
        CalendarAccountScopeRegistrationContext context)
    {
        if (context.CalendarAccountType == CalendarAccountType.CalDav)
        {
            services.AddSingleton<IAppointmentIndexer, AppointmentsIndexer>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.Exchange)
        {
            services.AddSingleton<IAppointmentIndexer, AppointmentsIndexer>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.Graph)
        {
            services.AddSingleton<IAppointmentIndexer, AppointmentsIndexer>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.Local)
        {
            services.AddSingleton<IAppointmentIndexer, AppointmentsIndexer>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.None)
        {
            services.AddSingleton<IAppointmentIndexer, NullAppointmentsIndexer>();
        }
        else
        {
            // The throw fires while the scope is registered, not at first resolve, so an enum
            // value with no branch stops the whole account scope from being built.
            throw new Exception($"Service {nameof(IAppointmentIndexer)} has no mapping for calendar account of type {context.CalendarAccountType}");
        }
        return services;
    }

    /// <summary>
    /// Registers data services for one account scope. Server-backed types (CalDav, Exchange, Graph)
    /// get the shared implementations, Local gets the Local* variants, and any other type,
    /// including None, throws on the first switch. Because of that, None accounts cannot go through
    /// this method even though AddLocalServices accepts them.
    /// </summary>
    private static IServiceCollection AddDataServices(this IServiceCollection services,
        CalendarAccountScopeRegistrationContext context)
    {
        // These four registrations and the dataset services below do not depend on the account
        // type and are added before any type check can throw.
        services.AddSingleton<IDatasetProvider, DatasetProvider>();
        services.AddSingleton<IDatasetRecurrenceService, DatasetRecurrenceService>();
        services.AddSingleton<IRemindersService, RemindersService>();
        services.AddSingleton<IAppointmentLightDataService, AppointmentLightDataService>();
        // The dataset services: the user's edits (to be sent to the server), the invitations read from the inbox, and the
        // server's changes; the crystallization reads what an edit changed for the invitation mails.
        services.AddSingleton<Sync.Services.Data.ClientToServer.IClientDatasetService, Sync.Services.Data.ClientToServer.ClientDatasetService>();
        services.AddSingleton<Sync.Services.Data.InboxToClient.IInboxDatasetService, Sync.Services.Data.InboxToClient.InboxDatasetService>();
        services.AddSingleton<Sync.Services.Data.ServerToClient.IServerDatasetService, Sync.Services.Data.ServerToClient.ServerDatasetService>();
        services.AddSingleton<Sync.Services.Data.IDatasetCrystallizationService, Sync.Services.Data.DatasetCrystallizationService>();
        // The invitation, reply and cancellation mails that the invitations service sends for the account's events.
        services.AddSingleton<IEmailDataProvider, EmailDataProvider>();
        // First of four per-type choices that follow one pattern. For example, an Exchange account
        // gets InvitationsService, FolderDataService, EventDataService and FreeBusyDataService,
        // while a Local account gets the four Local* classes instead.
        if (context.CalendarAccountType == CalendarAccountType.CalDav)
        {
            services.AddSingleton<IInvitationsService, InvitationsService>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.Exchange)
        {
            services.AddSingleton<IInvitationsService, InvitationsService>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.Graph)
        {
            services.AddSingleton<IInvitationsService, InvitationsService>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.Local)
        {
            services.AddSingleton<IInvitationsService, LocalInvitationsService>();
        }
        else
        {
            throw new Exception($"Service {nameof(IInvitationsService)} has no mapping for calendar account of type {context.CalendarAccountType}");
        }
        if (context.CalendarAccountType == CalendarAccountType.CalDav)
        {
            services.AddSingleton<IFolderDataService, FolderDataService>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.Exchange)
        {
            services.AddSingleton<IFolderDataService, FolderDataService>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.Graph)
        {
            services.AddSingleton<IFolderDataService, FolderDataService>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.Local)
        {
            services.AddSingleton<IFolderDataService, LocalFolderDataService>();
        }
        else
        {
            throw new Exception($"Service {nameof(IFolderDataService)} has no mapping for calendar account of type {context.CalendarAccountType}");
        }
        if (context.CalendarAccountType == CalendarAccountType.CalDav)
        {
            services.AddSingleton<IEventDataService, EventDataService>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.Exchange)
        {
            services.AddSingleton<IEventDataService, EventDataService>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.Graph)
        {
            services.AddSingleton<IEventDataService, EventDataService>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.Local)
        {
            services.AddSingleton<IEventDataService, LocalEventDataService>();
        }
        else
        {
            throw new Exception($"Service {nameof(IEventDataService)} has no mapping for calendar account of type {context.CalendarAccountType}");
        }
        if (context.CalendarAccountType == CalendarAccountType.CalDav)
        {
            services.AddSingleton<IFreeBusyDataService, FreeBusyDataService>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.Exchange)
        {
            services.AddSingleton<IFreeBusyDataService, FreeBusyDataService>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.Graph)
        {
            services.AddSingleton<IFreeBusyDataService, FreeBusyDataService>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.Local)
        {
            services.AddSingleton<IFreeBusyDataService, LocalFreeBusyDataService>();
        }
        else
        {
            throw new Exception($"Service {nameof(IFreeBusyDataService)} has no mapping for calendar account of type {context.CalendarAccountType}");
        }
        // Registered after all four type checks, so it is added only when every check has passed.
        services.AddSingleton<IOccurrencesDataService, OccurrencesDataService>();
        return services;
    }

    /// <summary>
    /// Builds the concrete account object from the persisted CalendarAccountType setting, passing
    /// the app account as a dependency override. CalDav and Local resolve concrete types,
    /// while Exchange and Graph resolve ICalendarAccount by the names "Exchange" and "Graph", so
    /// those named registrations must exist in the provider. An unknown or None type throws
    /// InvalidOperationException.
    /// </summary>
    public static ICalendarAccount CreateCalendarAccount(this IServiceProvider mailAccountServices, Account appAccount)
    {
        // The type comes from the account's stored setting, not from a registration context, so
        // the account object matches whatever was last persisted for this mail account.
        CalendarAccountType calendarAccountType = mailAccountServices.GetService<IAccountSettingsService>().GetValue<CalendarAccountType>(CalendarAccountSettingsDefinitions.CalendarAccountType);

        if (calendarAccountType == CalendarAccountType.CalDav)
        {
            // CalDav and Local are requested by concrete class, so each class must be resolvable
            // from this provider under its own type.
            return mailAccountServices.GetService<Core.Sync.Protocols.CalDav.CalDavCalendarAccount>(DependencyOverride.With(appAccount));
        }
        else if (calendarAccountType == CalendarAccountType.Local)
        {
            return mailAccountServices.GetService<LocalCalendarAccount>(DependencyOverride.With(appAccount));
        }
        else if (calendarAccountType == CalendarAccountType.Exchange)
        {
            return mailAccountServices.GetService<ICalendarAccount>("Exchange", DependencyOverride.With(appAccount));
        }
        else if (calendarAccountType == CalendarAccountType.Graph)
        {
            return mailAccountServices.GetService<ICalendarAccount>("Graph", DependencyOverride.With(appAccount));
        }
        else
        {
            throw new InvalidOperationException("Unsupported CalendarAccountType");
        }
    }

    /// <summary>
    /// Adds the CalDav protocol services to an account scope. Nearly all are transient, so each
    /// resolution builds a fresh instance. The unique identifier service is the one singleton in
    /// this list and is shared for the scope's lifetime.
    /// </summary>
    public static IServiceScope<ICalendarAccount> RegisterCalDavServices(this IServiceScope<ICalendarAccount> scope)
    {
        IServiceCollection service = scope.Services;
        service.AddTransient<ICalDavEventBackSlashEscapingService, CalDavEventBackSlashEscapingService>();
        service.AddTransient<ICalDavEventDataDownloader, CalDavEventDataDownloader>();
        service.AddSingleton<ICalDavUniqueIdentifierService, CalDavUniqueIdentifierService>();
        service.AddTransient<ICalendarAddressService, Services.CalendarAddressService>();
        service.AddTransient<IDatasetDownloader, CalDavDatasetDownloader>();
        service.AddTransient<IDatasetFromServerProtocolSynchronizer, CalDavDatasetFromServerSynchronizer>();
        service.AddTransient<IDatasetToServerProtocolSynchronizer, CalDavDatasetToServerSynchronizer>();
        service.AddTransient<IDatasetToServerProtocolSynchronizer, CalDavDatasetToServerSynchronizer>();
        // The top-level dataset synchronizer is the CalDav class, while its collaborators
        // registered below come from the protocol-neutral Sync.Services.Events namespace.
        service.AddTransient<Calendar.Core.Sync.Services.Events.IDatasetSynchronizer, CalDavDatasetSynchronizer>();
        // What the dataset synchronizer hands a new, an edited and a removed series to, and what those push and pull them through.
        service.AddTransient<Calendar.Core.Sync.Services.Events.INewDatasetSynchronizer, Calendar.Core.Sync.Services.Events.NewDatasetSynchronizer>();
        service.AddTransient<Calendar.Core.Sync.Services.Events.IUpdatedDatasetSynchronizer, Calendar.Core.Sync.Services.Events.UpdatedDatasetSynchronizer>();
        service.AddTransient<Calendar.Core.Sync.Services.Events.IRemovedDatasetSynchronizer, Calendar.Core.Sync.Services.Events.RemovedDatasetSynchronizer>();
        service.AddTransient<Calendar.Core.Sync.Services.Events.IDatasetToServerSynchronizer, Calendar.Core.Sync.Services.Events.DatasetToServerSynchronizer>();
        service.AddTransient<Calendar.Core.Sync.Services.Events.IDatasetFromServerSynchronizer, Calendar.Core.Sync.Services.Events.DatasetFromServerSynchronizer>();
        service.AddTransient<Calendar.Core.Sync.Services.Events.ISynchronizableDatasetProvider, Calendar.Core.Sync.Services.Events.SynchronizableDatasetProvider>();
        service.AddTransient<Calendar.Core.Sync.Services.Events.IClientOnlyDeletedOccurrencesProvider, Calendar.Core.Sync.Services.Events.ClientOnlyDeletedOccurrencesProvider>();
        service.AddTransient<Calendar.Core.Sync.Services.Events.IStaleInboxDatasetChecker, Calendar.Core.Sync.Services.Events.StaleInboxDatasetChecker>();
        service.AddTransient<Calendar.Core.Sync.Services.Events.IDatasetSequenceUpdater, Calendar.Core.Sync.Services.Events.DatasetSequenceUpdater>();
        service.AddTransient<Calendar.Core.Sync.Services.Events.IClientDatasetToServerDatasetComparer, Calendar.Core.Sync.Services.Events.ClientDatasetToServerDatasetComparer>();
        // Folder synchronization for the tree and for new, removed and updated folders uses
        // CalDav-specific classes throughout.
        service.AddTransient<IFolderServerToClientSynchronizer, CalDavFolderServerToClientSynchronizer>();
        service.AddTransient<IFolderTreeSynchronizer, CalDavFolderTreeSynchronizer>();
        service.AddTransient<INewFolderSynchronizer, CalDavNewFolderSynchronizer>();
        service.AddTransient<IRemovedFolderSynchronizer, CalDavRemovedFolderSynchronizer>();
        service.AddTransient<IUpdatedFolderSynchronizer, CalDavUpdatedFolderSynchronizer>();
        service.AddTransient<IFreeBusyDataProvider, CalDavFreeBusyDataProvider>();
        service.AddTransient<IStatelessConnectionTester, CalDavStatelessConnectionTester>();
        service.AddTransient<Calendar.Core.Sync.Services.Folders.IFolderSynchronizer, CalDavFolderSynchronizer>();
        // Client-to-server synchronization is registered last, as one transient protocol-neutral
        // synchronizer.
        service.AddTransient<Calendar.Core.Sync.Services.IClientToServerSynchronizer, Calendar.Core.Sync.Services.ClientToServerSynchronizer>();
        return scope;
    }

    /// <summary>
    /// Each Map call ties a command type to the handler type that processes it and returns the
    /// registrator, so the chain adds all six mappings in order. Authentication uses the
    /// organizer-level command and handler rather than a calendar-specific one.
    /// </summary>
    public static ICommandHandlerMapRegistrator RegisterCalDavCommandHandlerMappings(
        this ICommandHandlerMapRegistrator mappingRegistrator) =>
        mappingRegistrator
            .Map<MigrateLocalAccountCommand, MigrateLocalAccountCommandHandler>()
            .Map<QueryFreeBusyCommand, QueryFreeBusyCommandHandler>()
            .Map<SyncClientToServerCommand, SyncClientToServerCommandHandler>()
            .Map<SyncFolderServerToClientCommand, SyncFolderServerToClientCommandHandler>()
            .Map<SyncFolderTreeCommand, SyncFolderTreeCommandHandler>()
            .Map<OfficeSuite.Organizer.Core.Sync.Commands.AuthenticateCommand, OfficeSuite.Organizer.Core.Sync.CommandHandlers.AuthenticateCommandHandler>()
    ;

    /// <summary>
    /// Server-backed types share CalendarBaseFolderStructure, and Local gets its own folder
    /// structure. Any other type, None included, throws.
    /// </summary>
    private static IServiceCollection AddCalendarFolderServices(this IServiceCollection services,
        CalendarAccountScopeRegistrationContext context)
    {
        if (context.CalendarAccountType == CalendarAccountType.CalDav)
        {
            services.AddSingleton<ICalendarFolderStructure, CalendarBaseFolderStructure>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.Exchange)
        {
            services.AddSingleton<ICalendarFolderStructure, CalendarBaseFolderStructure>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.Graph)
        {
            services.AddSingleton<ICalendarFolderStructure, CalendarBaseFolderStructure>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.Local)
        {
            services.AddSingleton<ICalendarFolderStructure, LocalAccountFolderStructure>();
        }
        else
        {
            throw new Exception($"Service {nameof(ICalendarFolderStructure)} has no mapping for calendar account of type {context.CalendarAccountType}");
        }
        return services;
    }

    /// <summary>
    /// Builds one account scope. The chain registers in this order: alarms, the stored account
    /// type, settings, search, synchronization, data, local, folder and event-argument services. A
    /// throw in any helper ends registration before the connection tester and later services are
    /// added.
    /// </summary>
    public static IServiceScope<ICalendarAccount> AddCoreCalendarAccountServices(this IServiceScope<ICalendarAccount> serviceScope,
        CalendarAccountScopeRegistrationContext context)
    {
        // The account type is also registered as a singleton value read from settings at first
        // resolution, so services can take CalendarAccountType as a dependency. The branches in
        // this method use context.CalendarAccountType instead.
        serviceScope.Services
            .AddSingleton<IAlarmsService, AlarmsService>()
            .AddSingleton<IAlarmsCalculatorService, AlarmsCalculatorService>()
            .AddSingleton(sp => sp.GetService<IAccountSettingsService>().GetValue<CalendarAccountType>(CalendarAccountSettingsDefinitions.CalendarAccountType))
            .AddSingleton<ICalendarAccountSettings, CalendarAccountSettings>()
            .AddSingleton<ISearchService, SearchService>()
            .AddSynchronizationServices(context)
            .AddDataServices(context)
            .AddLocalServices(context)
            .AddCalendarFolderServices(context)
            .AddEventArguments(context)
            ;

        // Exchange and Graph add no connection tester here. CalDav uses the CalDav tester, and
        // every other type, including Local, gets the offline tester.
        if (context.CalendarAccountType == CalendarAccountType.CalDav)
        {
            // The tester type is fully qualified here, so it does not depend on which using
            // directives are in scope.
            serviceScope.Services.AddSingleton<IStatelessConnectionTester, Sync.Protocols.CalDav.Services.CalDavStatelessConnectionTester>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.Exchange)
        {
        }
        else if (context.CalendarAccountType == CalendarAccountType.Graph)
        {
        }
        else
        {
            // In practice only Local reaches this branch. For None, AddDataServices in the chain
            // above throws before execution gets here.
            serviceScope.Services.AddSingleton<IStatelessConnectionTester, OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services.OfflineConnectionTester>();
        }

        serviceScope.Services.AddSingleton<Interfaces.ICalendarAccountAlarmScheduler, CalendarAccountAlarmScheduler>();
        // Each event-args type below gets its own singleton observable registration through the
        // same extension.
        serviceScope.Services
            .AddSingletonObservableSubjectRegistration<CalendarOperationSuccessfullyExecutedEventArgs>()
            .AddSingletonObservableSubjectRegistration<CancelInvitationEventArgs>()
            .AddSingletonObservableSubjectRegistration<UpdateInvitationEventArgs>()
            .AddSingletonObservableSubjectRegistration<RequestInvitationEventArgs>()
            .AddSingletonObservableSubjectRegistration<EventSynchronizationCompletedEventArgs>()
            .AddSingletonObservableSubjectRegistration<SynchronizationCompletedEventArgs>();

        // The scope's remote item id map provider is the calendar implementation, registered once
        // per account scope.
        serviceScope.Services.AddSingleton<IAccountRemoteItemIdMapProvider, CalendarAccountItemIdProvider>();

        return serviceScope;
    }

    /// <summary>
    /// Registers the account credentials and an authentication provider whose kind is decided from
    /// the account settings when the provider is first resolved.
    /// </summary>
    public static IServiceScope<ICalendarAccount> AddCalendarCredentialComponents(this IServiceScope<ICalendarAccount> serviceScope, CalendarAccountScopeRegistrationContext context)
    {
        serviceScope.Services
           .AddSingleton<ICalendarAccountCredentials, CalendarAccountCredentials>()
           .AddSingleton<AuthenticationProviderBuilder>()
           .AddSingleton<ICalendarAccountCredentials, CalendarAccountCredentials>()
           .AddSingleton<IAuthenticationProvider>(sp =>
           {
               // Credentials and builder are resolved from the same scope as the provider, so the
               // username and password belong to this account.
               ICalendarAccountCredentials credentials = sp.GetService<ICalendarAccountCredentials>();
               AuthenticationProviderBuilder builder = sp.GetService<AuthenticationProviderBuilder>();

               // A non-empty stored access token selects OAuth. If the token is null or an empty
               // string, the check fails and basic authentication with the stored username and
               // password is used.
               if (string.IsNullOrEmpty(sp.GetService<IAccountSettingsService>().GetValue<string>(OfficeSuite.Organizer.Common.AccountSettingsDefinitions.AccessToken)) == false)
               {
                   builder.WithOAuthAuthentication(sp.GetService<IAccountSettingsService>().GetValue<string>(OfficeSuite.Organizer.Common.AccountSettingsDefinitions.AccessToken));
               }
               else
               {
                   builder.WithBasicAuthentication(credentials.Username, credentials.Password);
               }

               // The builder is configured with only one scheme before Build is called, since
               // exactly one branch above runs.
               return builder.Build();
           })
              ;

        return serviceScope;
    }

    /// <summary>
    /// Registers the database functions and the calendar factory for an organizer account scope.
    /// Unlike the calendar-scope helpers, this method takes the account type as a plain argument.
    /// </summary>
    public static IServiceScope<IOrganizerAccount> AddCalendarCoreOrganizerAccountServices(this IServiceScope<IOrganizerAccount> serviceScope, CalendarAccountType calendarAccountType)
    {
        // Each function is registered under its class name through nameof, so a lookup by that
        // name resolves the matching implementation.
        serviceScope.Services.AddSingleton<IDbFunction, IsRecurrenceBetweenFunction>(
            nameof(IsRecurrenceBetweenFunction));

        serviceScope.Services.AddSingleton<IDbFunction, IsRecurrenceStartBetweenFunction>(
            nameof(IsRecurrenceStartBetweenFunction));

        serviceScope.Services.AddSingleton<IDbFunction, IsRecurrenceEndBetweenFunction>(
            nameof(IsRecurrenceEndBetweenFunction));

        serviceScope.Services.AddSingleton<IDbFunction, GetOccurrencesFunction>(
            nameof(GetOccurrencesFunction));

        // The enumerable gathers every IDbFunction registration, so a consumer can take all four
        // functions as one dependency instead of resolving each by name.
        serviceScope.Services.AddSingleton<IEnumerable<IDbFunction>>(sp => sp.GetAllServices<IDbFunction>());

        // Only Exchange and Graph get their own factories. CalDav, Local, None and any other value
        // fall through to OsmCalendarFactory, so this method never throws.
        if (calendarAccountType == CalendarAccountType.Exchange)
        {
            serviceScope.Services.AddTransient<ICalendarFactory, OsmExchangeCalendarFactory>();
        }
        else if (calendarAccountType == CalendarAccountType.Graph)
        {
            serviceScope.Services.AddTransient<ICalendarFactory, OsmGraphCalendarFactory>();
        }
        else
        {
            serviceScope.Services.AddTransient<ICalendarFactory, OsmCalendarFactory>();
        }

        return serviceScope;
    }

    /// <summary>
    /// Registers services that live outside any single account scope: credentials factories, host
    /// data, formatting, serialization and the recurrence calculation chain.
    /// </summary>
    private static IServiceCollection AddCalendarCoreApplicationServices(this IServiceCollection services)
    {
        services.AddTransient<ICalendarAccountCredentials, CalendarAccountCredentials>(); // creates a new instance out of the scope of a specific account
        // The delegate lets callers build credentials for any account on demand. Each call
        // resolves a new transient instance with the given account passed as an override.
        services.AddTransient<Func<Account, ICalendarAccountCredentials>>(provider => (account) => provider.GetService<ICalendarAccountCredentials>(DependencyOverride.With(account)));
        // The host data service receives a resource provider built with its constructor parameter
        // "key" set to "CoreResources", and the result is exposed through the interface.
        services.AddTransient<ICalendarHostDataService>(provider => provider.GetService<CalendarHostDataService>(DependencyOverride.With(provider.GetService<IResourceProvider>(ConstructorParameterOverride.With("key", "CoreResources")))));

        services.AddTransient<ICalendarConnectionTester, CalendarConnectionTester>();
        // The same formatter class serves both the general and the CalNet formatter interfaces,
        // through two separate singleton registrations.
        services.AddSingleton<IEventDescriptionFormatter, EventDescriptionFormatter>();
        services.AddSingleton<ICalNetDescriptionFormatter, EventDescriptionFormatter>();
        services.AddSingleton<IEventPriorityService, EventPriorityService>();
        services.AddTransient<IDatasetSerializer, OfficeSuite.Calendar.Core.Serialization.DatasetSerializer>();
        services.AddTransient<IEventToRecurrenceFactory, EventToRecurrenceFactory>();
        services.AddTransient<IOccurrenceToAlarmFactory, OccurrenceToAlarmFactory>();
        services.AddTransient<IRecurrenceService, RecurrenceService>();

        // Registered by concrete class, so consumers depend on AppointmentLightFactory itself
        // rather than on an interface.
        services.AddSingleton<AppointmentLightFactory>();
        services.AddTransient<ICalendarLoader, CalendarLoader>();
        services.AddTransient<IOverlappingOccurrencesService, OverlappingOccurrencesService>();

        // These three registrations make up the recurrence calculation services: recurrence
        // creation, recurrence information and interval calculation, all transient.
        services.AddTransient<IRecurrenceFactory, RecurrenceFactory>();
        services.AddTransient<IRecurrenceInformationProvider, RecurrenceInformationProvider>();
        services.AddTransient<IRecurringIntervalCalculator, RecurringIntervalCalculator>();
        return services;
    }
}
