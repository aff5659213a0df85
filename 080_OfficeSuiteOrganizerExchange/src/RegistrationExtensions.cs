/*
 * Registers the Exchange (EWS) implementations of the suite's mail, calendar and contacts services
 * in the dependency injection container. Command handler maps route each sync command type to an
 * Exchange handler, and three account-scope overloads add each kind's account, spooler and
 * synchronizers. Many of those are factories that take an ExchangeService, so a handler builds its
 * synchronizer on the service it was given. A shared internal routine adds throttling,
 * notifications, connection testing and the ExchangeService factory to an organizer account scope
 * or to an application scope. String keys tie the parts together: each kind's scope finds its
 * StreamingNotificator under its SubscriptionType name.
 */
using System;
using System.Collections.Generic;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Calendar.Core.Sync.Services;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Contacts.Core.Sync.Services;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.Configuration;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Mail.Core.Smtp.Commands;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Sync.Interfaces;
using OfficeSuite.Organizer.Core.Sync.Protocols.Dav.Services;
using OfficeSuite.Organizer.Exchange.AutoDiscover;
using OfficeSuite.Organizer.Exchange.Calendar;
using OfficeSuite.Organizer.Exchange.Calendar.Dispatching;
using OfficeSuite.Organizer.Exchange.Calendar.Handlers;
using OfficeSuite.Organizer.Exchange.Calendar.Services;
using OfficeSuite.Organizer.Exchange.Calendar.Services.Events.Internal;
using OfficeSuite.Organizer.Exchange.Contacts;
using OfficeSuite.Organizer.Exchange.Contacts.Dispatching;
using OfficeSuite.Organizer.Exchange.Contacts.Handlers;
using OfficeSuite.Organizer.Exchange.Contacts.Services;
using OfficeSuite.Organizer.Exchange.ConnectionTesting;
using OfficeSuite.Organizer.Exchange.Data;
using OfficeSuite.Organizer.Exchange.EntityFactories;
using OfficeSuite.Organizer.Exchange.Mail;
using OfficeSuite.Organizer.Exchange.Mail.Commands;
using OfficeSuite.Organizer.Exchange.Mail.Dispatching;
using OfficeSuite.Organizer.Exchange.Mail.Handlers;
using OfficeSuite.Organizer.Exchange.Mail.Mime;
using OfficeSuite.Organizer.Exchange.Mail.Services;
using OfficeSuite.Organizer.Exchange.Notifications;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Exchange.Synchronization;
using OfficeSuite.Organizer.Exchange.Threading;

using CalendarEvents = OfficeSuite.Calendar.Core.Sync.Services.Events;
using CalendarFolders = OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders;
using CalendarProtocol = OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Events;

namespace OfficeSuite.Organizer.Exchange;

    /// <summary>
    /// This class register dependency injection in the container.
    /// </summary>
    public static class RegistrationExtensions
    {
        /// <summary>
        /// Key under which the connection test client and the connection tester are registered, so
        /// a caller that picks a tester by account kind finds the Exchange one under this name.
        /// </summary>
        private const string ExchangeRegistrationKeyName = "Exchange";

    #region RegisterCommonExchangeServices

    /// <summary>
    /// Adds a factory that turns an ExchangeService into a pull notification client. The client
    /// itself is transient, so each call of the factory resolves a new one.
    /// </summary>
    private static IServiceCollection RegisterCommonExchangeServices(this IServiceCollection services)
    {
        // The factory is a singleton, but it resolves a new transient client on each call,
        // overriding the client's ExchangeService with the argument and its IAuthenticationInfo
        // with the registered ExchangeAuthenticationInfo.
        services
            .AddTransient<IPullNotificationClient, PullNotificationClient>()
            .AddSingleton<Func<ExchangeService, IPullNotificationClient>>(provider => { return (exchangeService) => provider.GetService<IPullNotificationClient>(DependencyOverride.With(exchangeService), DependencyOverride.With<IAuthenticationInfo>(provider.GetService<ExchangeAuthenticationInfo>())); });

        // Returns the same collection so the call can be chained.
        return services;
    }
    #endregion

    #region RegisterMailExchangeCommandHandlerMappings
    /// <summary>
    /// Maps each mail sync command to the Exchange handler that runs it, so the command bus can
    /// find a handler for every mail command an Exchange account is sent.
    /// </summary>
    public static void RegisterMailExchangeCommandHandlerMappings(this ICommandHandlerMapRegistrator registrator)
    {
        // IdleCommand, DownloadMessagePartContentCommand and CheckForAccountChangesCommand go to
        // NullCommandHandler, so these commands still resolve to a handler on an Exchange account.
        registrator
            .Map<OpenFolderCommand, OpenFolderCommandHandler>()
            .Map<SyncFolderTreeCommand, Mail.Handlers.SyncFolderTreeCommandHandler>()
            .Map<SyncFolderServerToClientCommand, Mail.Handlers.SyncFolderServerToClientCommandHandler>()
            .Map<IdleCommand, NullCommandHandler<IdleCommand>>()
            .Map<SyncFolderClientToServerCommand, SyncFolderClientToServerCommandHandler>()
            .Map<ExecuteDependentQueueCommand, ExecuteDependentQueueCommandHandler>()
            .Map<DownloadMessageCommand, DownloadMessageCommandHandler>()
            .Map<DownloadMessagePartContentCommand, NullCommandHandler<DownloadMessagePartContentCommand>>()
            .Map<GetQuotaCommand, GetQuotaCommandHandler>()
            .Map<CopyMessageCommand, CopyMessageCommandHandler>()
            .Map<MoveMessageCommand, MoveMessageCommandHandler>()
            .Map<CreateFolderCommand, CreateFolderCommandHandler>()
            .Map<DeleteFolderCommand, DeleteFolderCommandHandler>()
            .Map<RenameOrMoveFolderCommand, RenameOrMoveFolderCommandHandler>()
            .Map<CheckForAccountChangesCommand, NullCommandHandler<CheckForAccountChangesCommand>>()
            .Map<SendOutboxMessagesCommand, SendOutboxMessagesCommandHandler>()
            .Map<SearchMailAddressesCommand, SearchMailAddressesCommandHandler>()
            .Map<SyncItemsServerToClientCommand, SyncItemsServerToClientCommandHandler>()
            .Map<AuthenticateCommand, AuthenticateCommandHandler>();
    }
    #endregion

    #region RegisterCalendarExchangeCommandHandlerMappings
    /// <summary>
    /// Maps the calendar sync commands, plus the shared AuthenticateCommand, to their Exchange
    /// calendar handlers.
    /// </summary>
    public static void RegisterCalendarExchangeCommandHandlerMappings(this ICommandHandlerMapRegistrator registrator)
    {
        // The command and handler types are written out in full because the mail, calendar and
        // contacts namespaces each declare classes named SyncFolderTreeCommand and
        // SyncFolderServerToClientCommand.
        registrator
            .Map<OfficeSuite.Calendar.Core.Sync.Commands.SyncFolderTreeCommand, Calendar.Handlers.SyncFolderTreeCommandHandler>()
            .Map<OfficeSuite.Calendar.Core.Sync.Commands.SyncFolderServerToClientCommand, Calendar.Handlers.SyncFolderServerToClientCommandHandler>()
            .Map<OfficeSuite.Calendar.Core.Sync.Commands.QueryFreeBusyCommand, QueryFreeBusyCommandHandler>()
            .Map<OfficeSuite.Calendar.Core.Sync.Commands.SyncClientToServerCommand, Calendar.Handlers.SyncClientToServerCommandHandler>()
            .Map<AuthenticateCommand, AuthenticateCommandHandler>();
    }
    #endregion

    #region RegisterContactsExchangeCommandHandlerMappings
    /// <summary>
    /// Maps the contacts sync commands, plus the shared AuthenticateCommand, to the Exchange
    /// contacts handlers. As in the calendar map, the names are written out in full to tell them
    /// from the mail commands of the same name.
    /// </summary>
    public static void RegisterContactsExchangeCommandHandlerMappings(this ICommandHandlerMapRegistrator registrator)
    {
        registrator
            .Map<OfficeSuite.Contacts.Core.Sync.Commands.SyncFolderTreeCommand, Contacts.Handlers.SyncFolderTreeCommandHandler>()
            .Map<OfficeSuite.Contacts.Core.Sync.Commands.SyncFolderServerToClientCommand, Contacts.Handlers.SyncFolderServerToClientCommandHandler>()
            .Map<OfficeSuite.Contacts.Core.Sync.Commands.SyncClientToServerCommand, Contacts.Handlers.SyncClientToServerCommandHandler>()
            .Map<AuthenticateCommand, AuthenticateCommandHandler>();
    }
    #endregion

    #region RegisterExchangeAccountServices
    /// <summary>
    /// Adds the Exchange mail registrations to a mail account's scope and returns that scope for
    /// chaining; the calendar and contacts overloads below do the same for their kinds.
    /// </summary>
    public static IServiceScope<IMailAccount> RegisterExchangeAccountServices(this IServiceScope<IMailAccount> accountScope)
    {
        // Binds the mail scope's IStreamingNotifications to the StreamingNotificator keyed "Mail".
        // The key must match the name used in RegisterOrganizerAccountExchangeServicesInternal, or
        // the lookup will not find that registration.
        accountScope.Services.AddSingleton<IStreamingNotifications>(provider => provider.GetService<StreamingNotificator>(SubscriptionType.Mail.ToString()));
        // The Exchange mail account, its synchronizator, folder structure and one spooler for both directions, which the mail
        // core resolves by its kind's name, and the mail folders' content and tree synchronizers that the server-to-client and
        // folder-tree handlers make for their service.
        accountScope.Services
            .AddTransient<IMailAccount, ExchangeMailAccount>(nameof(OfficeSuite.Mail.Common.Enums.MailAccountType.Exchange))
            .AddTransient<IMailSynchronizator, ExchangeMailSynchronizator>(nameof(OfficeSuite.Mail.Common.Enums.MailAccountType.Exchange))
            .AddSingleton<IMailFolderStructure, ExchangeFolderStructure>(nameof(OfficeSuite.Mail.Common.Enums.MailAccountType.Exchange))
            .AddSpooler<IExchangeMailSpooler, ExchangeMailSpooler>("Exchange")
            .AddSingleton<IInboundSpooler>(provider => provider.GetService<IExchangeMailSpooler>(), nameof(OfficeSuite.Mail.Common.Enums.MailAccountType.Exchange))
            .AddSingleton<IOutboundSpooler>(provider => provider.GetService<IExchangeMailSpooler>(), nameof(OfficeSuite.Mail.Common.Enums.MailAccountType.Exchange))
            .AddTransient<Func<EmailMessage, IMimeEntityData>>(provider => emailMessage => provider.GetService<ExchangeMimeEntityData>(DependencyOverride.With(emailMessage)))
            .AddTransient<IMailMessageFactory<EmailMessage>, ExchangeMailMessageFactory>()
            .AddTransient<IMailMessageUpdater<EmailMessage>, ExchangeMailMessageFactory>()
            .AddTransient<Func<ExchangeService, IExchangeFolderContentSynchronizer<OfficeSuite.Mail.Storage.Entities.Folder>>>(provider => exchangeService =>
                provider.GetService<ExchangeMailFolderContentSynchronizer>(DependencyOverride.With(exchangeService)))
            .AddTransient<Func<ExchangeService, IFolderHierarchySynchronizer<OfficeSuite.Mail.Storage.Entities.Folder>>>(provider => exchangeService =>
                provider.GetService<ExchangeMailFolderHierarchySynchronizer>(DependencyOverride.With(exchangeService)));

        // Returns the scope it was given, so registrations can be chained.
        return accountScope;
    }
    /// <summary>
    /// Calendar overload: it adds the account, spooler and synchronizer registrations, and then the
    /// dataset services that take part in sending local changes to the server.
    /// </summary>
    public static IServiceScope<ICalendarAccount> RegisterExchangeAccountServices(this IServiceScope<ICalendarAccount> accountScope)
    {
        // Binds the calendar scope's IStreamingNotifications to the StreamingNotificator keyed
        // "Calendar".
        accountScope.Services.AddSingleton<IStreamingNotifications>(provider => provider.GetService<StreamingNotificator>(SubscriptionType.Calendar.ToString()));
        // The Exchange calendar account, which the calendar core resolves by its kind's name, on its spooler and the calendar's
        // synchronizator (as a CalDAV account's); the server's notifications and the spooler's own check stand for the poller.
        // The free/busy handler that the calendar map names makes its provider for the spooler's service.
        accountScope.Services
            .AddTransient<ICalendarAccount, ExchangeCalendarAccount>(nameof(OfficeSuite.Calendar.Common.Enums.CalendarAccountType.Exchange))
            .AddTransient<Func<ExchangeService, IFreeBusyDataProvider>>(provider => exchangeService => provider.GetService<ExchangeFreeBusyDataProvider>(DependencyOverride.With(exchangeService)))
            .AddTransient<OfficeSuite.Organizer.Core.Sync.Execution.ICommandBus, OfficeSuite.Organizer.Core.Sync.Execution.CommandBus>()
            .AddSpooler<OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Dispatching.ICalendarSpooler, ExchangeCalendarSpooler>("Exchange")
            .AddSingleton<OfficeSuite.Organizer.Core.Services.IPollingService, OfficeSuite.Organizer.Core.Services.NullPollingService>()
            .AddSingleton<ISynchronizator, OfficeSuite.Calendar.Core.Sync.Services.CalendarSynchronizator>();
        // The calendars' tree and content synchronizers that the folder-tree and server-to-client handlers make for their
        // service, with the appointment downloader and the event and dataset factories that the content synchronizer takes.
        accountScope.Services
            .AddTransient<Func<ExchangeService, IFolderHierarchySynchronizer<OfficeSuite.Calendar.Storage.Entities.Folder>>>(provider => exchangeService =>
                provider.GetService<ExchangeCalendarFolderHierarchySynchronizer>(DependencyOverride.With(exchangeService)))
            .AddTransient<Func<ExchangeService, IExchangeFolderContentSynchronizer<OfficeSuite.Calendar.Storage.Entities.Folder>>>(provider => exchangeService =>
                provider.GetService<ExchangeCalendarFolderContentSynchronizer>(DependencyOverride.With(exchangeService)))
            .AddTransient<OfficeSuite.Organizer.Exchange.Calendar.Services.Events.IExchangeAppointmentSetDownloader, OfficeSuite.Organizer.Exchange.Calendar.Services.Events.ExchangeAppointmentSetDownloader>()
            .AddTransient<IExchangeEventDatasetFactory, ExchangeEventDatasetFactory>()
            .AddTransient<IExchangeCalendarEventFactory, ExchangeCalendarEventFactory>();
        // The client-to-server handler's synchronizer for the spooler's service: the calendar core's calendar and event passes
        // (as a CalDAV account's) on the Exchange folder and dataset synchronizers, which write to that service, and the calendar
        // address service that the dataset downloader takes, as a CalDAV account's.
        accountScope.Services
            .AddTransient<Func<ExchangeService, OfficeSuite.Calendar.Core.Sync.Services.IClientToServerSynchronizer>>(provider => exchangeService =>
                provider.GetService<OfficeSuite.Calendar.Core.Sync.Services.ClientToServerSynchronizer>(DependencyOverride.With(exchangeService)))
            .AddTransient<OfficeSuite.Calendar.Core.Sync.Services.Folders.IFolderSynchronizer, Calendar.Services.Folders.ExchangeFolderSynchronizer>()
            .AddTransient<CalendarFolders.INewFolderSynchronizer, Calendar.Services.Folders.ExchangeNewFolderSynchronizer>()
            .AddTransient<CalendarFolders.IUpdatedFolderSynchronizer, Calendar.Services.Folders.ExchangeUpdatedFolderSynchronizer>()
            .AddTransient<CalendarFolders.IRemovedFolderSynchronizer, Calendar.Services.Folders.ExchangeRemovedFolderSynchronizer>()
            .AddTransient<CalendarEvents.IDatasetSynchronizer, Calendar.Services.Events.ExchangeDatasetSynchronizer>()
            .AddTransient<CalendarEvents.INewDatasetSynchronizer, CalendarEvents.NewDatasetSynchronizer>()
            .AddTransient<CalendarEvents.IUpdatedDatasetSynchronizer, CalendarEvents.UpdatedDatasetSynchronizer>()
            .AddTransient<CalendarEvents.IRemovedDatasetSynchronizer, CalendarEvents.RemovedDatasetSynchronizer>()
            .AddTransient<CalendarEvents.IDatasetToServerSynchronizer, CalendarEvents.DatasetToServerSynchronizer>()
            .AddTransient<CalendarEvents.IDatasetFromServerSynchronizer, CalendarEvents.DatasetFromServerSynchronizer>()
            .AddTransient<CalendarEvents.ISynchronizableDatasetProvider, CalendarEvents.SynchronizableDatasetProvider>()
            .AddTransient<CalendarEvents.IClientOnlyDeletedOccurrencesProvider, CalendarEvents.ClientOnlyDeletedOccurrencesProvider>()
            .AddTransient<CalendarEvents.IStaleInboxDatasetChecker, CalendarEvents.StaleInboxDatasetChecker>()
            .AddTransient<CalendarEvents.IDatasetSequenceUpdater, CalendarEvents.DatasetSequenceUpdater>()
            .AddTransient<CalendarEvents.IClientDatasetToServerDatasetComparer, CalendarEvents.ClientDatasetToServerDatasetComparer>()
            .AddTransient<CalendarProtocol.IDatasetToServerProtocolSynchronizer, Calendar.Services.Events.ExchangeDatasetToServerSynchronizer>()
            .AddTransient<CalendarProtocol.IDatasetFromServerProtocolSynchronizer, Calendar.Services.Events.ExchangeDatasetFromServerSynchronizer>()
            .AddTransient<CalendarProtocol.IDatasetDownloader, Calendar.Services.Events.ExchangeDatasetDownloader>()
            .AddTransient<OfficeSuite.Calendar.Core.ServiceInterfaces.ICalendarAddressService, OfficeSuite.Calendar.Core.Services.CalendarAddressService>()
            .AddTransient<IExchangeAppointmentUpdater, ExchangeAppointmentUpdater>()
            .AddTransient<IExchangeOccurrenceNumberCalculator, ExchangeOccurrenceNumberCalculator>()
            .AddTransient<IExchangeRecurrenceFactory, ExchangeRecurrenceFactory>()
            .AddTransient<IEqualityComparer<Recurrence>, RecurrenceComparer>();

        // Returns the scope it was given, so registrations can be chained.
        return accountScope;
    }
    /// <summary>
    /// Contacts overload: it adds the account, spooler and content synchronizer, then the folder
    /// and contact synchronizers that send local changes to the server.
    /// </summary>
    public static IServiceScope<IContactsAccount> RegisterExchangeAccountServices(this IServiceScope<IContactsAccount> accountScope)
    {
        // Binds the contacts scope's IStreamingNotifications to the StreamingNotificator keyed
        // "Contacts".
        accountScope.Services.AddSingleton<IStreamingNotifications>(provider => provider.GetService<StreamingNotificator>(SubscriptionType.Contacts.ToString()));
        // The Exchange contacts account, which the contacts core resolves by its kind's name, on its spooler, and the address
        // books' content synchronizer that the server-to-client handler makes for its service, on the server data service that
        // the contacts core registers for a CardDAV account.
        accountScope.Services
            .AddTransient<IContactsAccount, ExchangeContactsAccount>(nameof(OfficeSuite.Contacts.Common.ContactsAccountType.Exchange))
            .AddTransient<OfficeSuite.Organizer.Core.Sync.Execution.ICommandBus, OfficeSuite.Organizer.Core.Sync.Execution.CommandBus>()
            .AddSpooler<OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Dispatching.IContactsSpooler, ExchangeContactsSpooler>("Exchange")
            .AddTransient<IExchangeContactFactory, ExchangeContactFactory>()
            .AddSingleton<OfficeSuite.Contacts.Core.Sync.Services.ServerToClient.IServerContactsDataService, OfficeSuite.Contacts.Core.Sync.Services.ServerToClient.ServerContactsDataService>()
            .AddTransient<Func<ExchangeService, IExchangeFolderContentSynchronizer<OfficeSuite.Contacts.Storage.Entities.Folder>>>(provider => exchangeService =>
                provider.GetService<ExchangeContactsFolderContentSynchronizer>(DependencyOverride.With(exchangeService)));
        // The client-to-server handler's synchronizer for the spooler's service: the contacts core's address book and contact
        // passes (as a CardDAV account's) on the Exchange folder and contact synchronizers, which write to that service.
        accountScope.Services
            .AddTransient<Func<ExchangeService, OfficeSuite.Contacts.Core.Sync.Services.IClientToServerSynchronizer>>(provider => exchangeService =>
                provider.GetService<OfficeSuite.Contacts.Core.Sync.Services.ClientToServerSynchronizer>(DependencyOverride.With(exchangeService)))
            .AddTransient<OfficeSuite.Contacts.Core.Sync.Services.Folders.IFolderSynchronizer, Contacts.Services.Folders.ExchangeFolderSynchronizer>()
            .AddTransient<OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders.INewFolderSynchronizer, Contacts.Services.Folders.ExchangeNewFolderSynchronizer>()
            .AddTransient<OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders.IUpdatedFolderSynchronizer, Contacts.Services.Folders.ExchangeUpdatedFolderSynchronizer>()
            .AddTransient<OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders.IRemovedFolderSynchronizer, Contacts.Services.Folders.ExchangeRemovedFolderSynchronizer>()
            .AddTransient<OfficeSuite.Contacts.Core.Sync.Services.Contacts.IContactSynchronizer, Contacts.Services.Contacts.ExchangeContactSynchronizer>()
            .AddTransient<OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Contacts.INewContactSynchronizer, Contacts.Services.Contacts.ExchangeNewContactSynchronizer>()
            .AddTransient<OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Contacts.IUpdatedContactSynchronizer, Contacts.Services.Contacts.ExchangeUpdatedContactSynchronizer>()
            .AddTransient<OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Contacts.IRemovedContactSynchronizer, Contacts.Services.Contacts.ExchangeRemovedContactSynchronizer>()
            .AddTransient<Contacts.Services.Contacts.Internal.IExchangeContactUpdater, Contacts.Services.Contacts.Internal.ExchangeContactUpdater>();

        return accountScope;
    }
    #endregion

    #region RegisterOrganizerAccountExchangeServices

    /// <summary>
    /// Adds the registrations an Exchange connection needs no matter which scope holds it: request
    /// throttling, the busy-server wait handle, change and streaming notifications, connection
    /// testing, autodiscover and the ExchangeService factory. Both public scope methods below call
    /// it.
    /// </summary>
    private static IServiceCollection RegisterOrganizerAccountExchangeServicesInternal(this IServiceCollection services)
    {
        // The request semaphore's factory resolves AdjustableSemaphore only when it runs. That
        // singleton is built from the MaxNumberOfParallelExchangeConnections setting, so every
        // HttpRequestSemaphore in the same container shares one limit on parallel Exchange
        // connections.
        services
            .AddTransient<IOrganizerAccountBehavior, ExchangeOrganizerAccountBehavior>()
            .AddSingleton<IServerBusyWaitHandle, ServerBusyWaitHandle>()
            .AddSingleton<IEwsHttpRequestSemaphore>(provider => new HttpRequestSemaphore(provider.GetService<AdjustableSemaphore>()))
            .AddSingleton(provider => { return new AdjustableSemaphore(provider.GetService<IExchangeSettings>().MaxNumberOfParallelExchangeConnections, 2); })
            .AddSingleton<IChangeNotificationService>(provider =>
            {
                // The change notification service is named after the account's mail address, read
                // from the account settings when the singleton is first resolved.
                ISettingsService accountSettingsService = provider.GetService<IAccountSettingsService>();
                string name = accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.MailAddress);
                // The override matches the constructor parameter by name: nameof(name) yields
                // "name", so renaming the local variable would change which parameter is
                // overridden.
                return provider.GetService<ChangeNotificationService>(ConstructorParameterOverride.With(nameof(name), name));
            })
            .AddSingleton<StreamingNotificator>(provider => provider.GetService<StreamingNotificator>(DependencyOverride.With(SubscriptionType.Mail)), SubscriptionType.Mail.ToString())
            .AddSingleton<StreamingNotificator>(provider => provider.GetService<StreamingNotificator>(DependencyOverride.With(SubscriptionType.Calendar)), SubscriptionType.Calendar.ToString())
            .AddSingleton<StreamingNotificator>(provider => provider.GetService<StreamingNotificator>(DependencyOverride.With(SubscriptionType.Contacts)), SubscriptionType.Contacts.ToString())
            .AddSingleton(provider => provider.GetAllServices<StreamingNotificator>())
            .AddSingleton<IEwsHttpWebRequestFactory, EwsHttpWebRequestFactory>()
            ;

        // Connection testing: a factory from a host string to a test client, and the client and
        // tester keyed by ExchangeRegistrationKeyName.
        services
            .AddTransient(sp => new Func<string, IExchangeConnectionTestClient>(host =>
            {
                return sp.GetService<ExchangeConnectionTestClient>();
            }))
            .AddTransient<IExchangeConnectionTestClient, ExchangeConnectionTestClient>(ExchangeRegistrationKeyName)
            .AddTransient<IConnectionTester, ExchangeConnectionTester>(ExchangeRegistrationKeyName)
            .AddTransient<IExchangeAutoDiscoverService, ExchangeAutoDiscoverService>()
            .AddTransient(provider => new Func<ExchangeService>(() =>
            {
                // Each call of the ExchangeService factory reads the incoming server address from
                // the account settings again, so a service built after a settings change uses the
                // new address.
                ISettingsService accountSettingsService = provider.GetService<IAccountSettingsService>();
                string serverAddress = accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.IncomingServerAddress);
                // Builds the service with the Exchange 2013 schema and UTC as its time zone. It
                // overrides the authentication info with ExchangeAuthenticationInfo and shares the
                // singleton busy-server wait handle, and passes serverAddress by constructor
                // parameter name, as with the notification service above.
                var client = provider.GetService<OrganizerExchangeService>(DependencyOverride.With(ExchangeVersion.Exchange2013), DependencyOverride.With(TimeZoneInfo.Utc), DependencyOverride.With<IAuthenticationInfo>(provider.GetService<ExchangeAuthenticationInfo>()), DependencyOverride.With(provider.GetService<IServerBusyWaitHandle>()), ConstructorParameterOverride.With(nameof(serverAddress), serverAddress));
                // Stops the EWS client from sending request latency reports to the server and
                // turns off its request tracing.
                client.SendClientLatencies = false;
                client.TraceEnabled = false;
                return client;
            }))
            .AddTransient<IExchangeOccurrenceNumberCalculator, ExchangeOccurrenceNumberCalculator>()
            ;
        // Returns the same collection, so calls can be chained.
        return services;
    }
    #endregion

    /// <summary>
    /// Adds the shared Exchange registrations to an organizer account's scope, plus the Exchange
    /// synchronization operation executor as a singleton, and returns the scope.
    /// </summary>
    public static IServiceScope<IOrganizerAccount> RegisterOrganizerExchangeAccountServices(this IServiceScope<IOrganizerAccount> organizerAccountScope)
    {
        IServiceCollection services = organizerAccountScope.Services;

        // Called first so the executor registered below sits beside the connection, throttling and
        // notification services in the same collection.
        RegisterOrganizerAccountExchangeServicesInternal(services);

        services
            .AddSingleton<ISynchronizationOperationExecutor, ExchangeSynchronizationOperationExecutor>();

        return organizerAccountScope;
    }

    /// <summary>
    /// Adds the same shared Exchange registrations to an application-level scope, for example to
    /// test a connection or run autodiscover outside an account. Unlike the organizer account
    /// method, it registers no synchronization operation executor.
    /// </summary>
    public static IServiceScope RegisterExchangeServicesForExternalScope(this IServiceScope applicationScope)
    {
        IServiceCollection services = applicationScope.Services;

        // Each call registers new singletons in this scope's collection, so this scope's semaphore
        // and notificators are separate from those of an account scope.
        RegisterOrganizerAccountExchangeServicesInternal(services);

        return applicationScope;
    }
}
