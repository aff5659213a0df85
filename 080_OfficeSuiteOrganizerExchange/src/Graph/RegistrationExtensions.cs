using OfficeSuite.Calendar.Core;
using OfficeSuite.Contacts.Core;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.Smtp.Commands;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Exchange.Data;
using OfficeSuite.Organizer.Exchange.Mail;
using OfficeSuite.Organizer.Graph.Calendar;
using OfficeSuite.Organizer.Graph.Contacts;
using OfficeSuite.Organizer.Graph.Mail;
using CalendarEvents = OfficeSuite.Calendar.Core.Sync.Services.Events;
using CalendarFolders = OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders;
using CalendarProtocol = OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Events;
using ContactsFolders = OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;
using ContactsProtocol = OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Contacts;

namespace OfficeSuite.Organizer.Graph;

/// <summary>
/// The Microsoft 365 (Graph) account, registered in the form of the Exchange one: in its mail, calendar and contacts scopes
/// the accounts of the kind's name "Graph", on their spoolers and Graph clients, with the handler maps and synchronizers that
/// they run. The calendar and contacts run the calendar and contacts
/// cores' own handlers, spoolers and client-to-server passes (as a CalDAV or CardDAV account's) on Graph's protocol pieces.
/// </summary>
public static class RegistrationExtensions
{
    private const string Graph = nameof(OfficeSuite.Mail.Common.Enums.MailAccountType.Graph);

    public static void RegisterMailGraphCommandHandlerMappings(this ICommandHandlerMapRegistrator registrator)
    {
        registrator
            .Map<OpenFolderCommand, GraphMailFolderCommandHandler>()
            .Map<SyncFolderTreeCommand, GraphMailFolderCommandHandler>()
            .Map<SyncFolderServerToClientCommand, GraphMailFolderCommandHandler>()
            .Map<DownloadMessageCommand, GraphMailFolderCommandHandler>()
            .Map<SyncFolderClientToServerCommand, GraphMailChangesCommandHandler>()
            .Map<ExecuteDependentQueueCommand, GraphMailChangesCommandHandler>()
            .Map<SendOutboxMessagesCommand, GraphMailChangesCommandHandler>()
            .Map<IdleCommand, NullCommandHandler<IdleCommand>>()
            .Map<DownloadMessagePartContentCommand, NullCommandHandler<DownloadMessagePartContentCommand>>()
            .Map<CheckForAccountChangesCommand, NullCommandHandler<CheckForAccountChangesCommand, CheckForAccountChangesResult>>()
            .Map<GetQuotaCommand, NullCommandHandler<GetQuotaCommand, Quota>>()
            .Map<AuthenticateCommand, AuthenticateCommandHandler>();
    }

    public static ICommandHandlerMapRegistrator RegisterCalendarGraphCommandHandlerMappings(this ICommandHandlerMapRegistrator registrator) =>
        registrator
            .Map<OfficeSuite.Calendar.Core.Sync.Commands.SyncFolderTreeCommand, OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.CommandHandlers.SyncFolderTreeCommandHandler>()
            .Map<OfficeSuite.Calendar.Core.Sync.Commands.SyncFolderServerToClientCommand, OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.CommandHandlers.SyncFolderServerToClientCommandHandler>()
            .Map<OfficeSuite.Calendar.Core.Sync.Commands.SyncClientToServerCommand, OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.CommandHandlers.SyncClientToServerCommandHandler>()
            .Map<AuthenticateCommand, AuthenticateCommandHandler>();

    public static ICommandHandlerMapRegistrator RegisterContactsGraphCommandHandlerMappings(this ICommandHandlerMapRegistrator registrator) =>
        registrator
            .Map<OfficeSuite.Contacts.Core.Sync.Commands.SyncFolderTreeCommand, OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.CommandHandlers.SyncFolderTreeCommandHandler>()
            .Map<OfficeSuite.Contacts.Core.Sync.Commands.SyncFolderServerToClientCommand, OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.CommandHandlers.SyncFolderServerToClientCommandHandler>()
            .Map<OfficeSuite.Contacts.Core.Sync.Commands.SyncClientToServerCommand, OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.CommandHandlers.SyncClientToServerCommandHandler>()
            .Map<AuthenticateCommand, AuthenticateCommandHandler>();

    /// <summary>
    /// A kind's Graph client, on the server address that the account's settings name and its OAuth access token, and the
    /// sign-in check that its spooler runs. Each kind's scope has its own: the kinds' scopes are made once the account's
    /// settings name them, while the organizer account's scope of a new account is made before its settings are written.
    /// </summary>
    private static IServiceCollection AddGraphClient(this IServiceCollection services) =>
        services
            .AddSingleton(provider => GraphClient.Create(
                provider.GetService<IAccountSettingsService>().GetValue<string>(MailAccountSettingsDefinitions.IncomingServerAddress),
                provider.GetService<IAccessToken>().GetValueAsync))
            .AddSingleton<IStatelessConnectionTester, GraphStatelessConnectionTester>();

    /// <summary>
    /// The Graph mail account, which the mail core resolves by its kind's name, with the Exchange account's synchronizator and
    /// folder structure (neither speaks to the server), and one spooler for both directions.
    /// </summary>
    public static IServiceScope<IMailAccount> RegisterGraphAccountServices(this IServiceScope<IMailAccount> accountScope)
    {
        accountScope.Services
            .AddGraphClient()
            .AddTransient<IMailAccount, GraphMailAccount>(Graph)
            .AddTransient<IMailSynchronizator, ExchangeMailSynchronizator>(Graph)
            .AddSingleton<IMailFolderStructure, ExchangeFolderStructure>(Graph)
            .AddSpooler<IGraphMailSpooler, GraphMailSpooler>(Graph)
            .AddSingleton<IInboundSpooler>(provider => provider.GetService<IGraphMailSpooler>(), Graph)
            .AddSingleton<IOutboundSpooler>(provider => provider.GetService<IGraphMailSpooler>(), Graph);
        return accountScope;
    }

    public static IServiceScope<ICalendarAccount> RegisterGraphAccountServices(this IServiceScope<ICalendarAccount> accountScope)
    {
        accountScope.Services
            .AddGraphClient()
            .AddTransient<ICalendarAccount, GraphCalendarAccount>(Graph)
            .AddTransient<ICommandBus, CommandBus>()
            .AddSpooler<OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Dispatching.ICalendarSpooler, OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Dispatching.CalDavCalendarSpooler>(Graph)
            .AddSingleton<ISynchronizator, OfficeSuite.Calendar.Core.Sync.Services.CalendarSynchronizator>()
            .AddSingleton<IPollingService, PollingService>()
            .AddTransient<CalendarFolders.IFolderTreeSynchronizer, GraphCalendarFolderSynchronizer>()
            .AddTransient<CalendarFolders.INewFolderSynchronizer, GraphCalendarFolderSynchronizer>()
            .AddTransient<CalendarFolders.IUpdatedFolderSynchronizer, GraphCalendarFolderSynchronizer>()
            .AddTransient<CalendarFolders.IRemovedFolderSynchronizer, GraphCalendarFolderSynchronizer>()
            .AddTransient<CalendarFolders.IFolderServerToClientSynchronizer, GraphEventSynchronizer>()
            .AddTransient<CalendarProtocol.IDatasetToServerProtocolSynchronizer, GraphEventSynchronizer>()
            .AddTransient<CalendarProtocol.IDatasetFromServerProtocolSynchronizer, GraphEventSynchronizer>()
            .AddTransient<CalendarProtocol.IDatasetDownloader, GraphEventSynchronizer>()
            // The calendar core's client-to-server pass, as a CalDAV account's.
            .AddTransient<OfficeSuite.Calendar.Core.Sync.Services.IClientToServerSynchronizer, OfficeSuite.Calendar.Core.Sync.Services.ClientToServerSynchronizer>()
            .AddTransient<OfficeSuite.Calendar.Core.Sync.Services.Folders.IFolderSynchronizer, OfficeSuite.Calendar.Core.Sync.Services.Folders.FolderSynchronizer>()
            .AddTransient<CalendarEvents.IDatasetSynchronizer, CalendarEvents.DatasetSynchronizer>()
            .AddTransient<CalendarEvents.INewDatasetSynchronizer, CalendarEvents.NewDatasetSynchronizer>()
            .AddTransient<CalendarEvents.IUpdatedDatasetSynchronizer, CalendarEvents.UpdatedDatasetSynchronizer>()
            .AddTransient<CalendarEvents.IRemovedDatasetSynchronizer, CalendarEvents.RemovedDatasetSynchronizer>()
            .AddTransient<CalendarEvents.IDatasetToServerSynchronizer, CalendarEvents.DatasetToServerSynchronizer>()
            .AddTransient<CalendarEvents.IDatasetFromServerSynchronizer, CalendarEvents.DatasetFromServerSynchronizer>()
            .AddTransient<CalendarEvents.ISynchronizableDatasetProvider, CalendarEvents.SynchronizableDatasetProvider>()
            .AddTransient<CalendarEvents.IClientOnlyDeletedOccurrencesProvider, CalendarEvents.ClientOnlyDeletedOccurrencesProvider>()
            .AddTransient<CalendarEvents.IStaleInboxDatasetChecker, CalendarEvents.StaleInboxDatasetChecker>()
            .AddTransient<CalendarEvents.IDatasetSequenceUpdater, CalendarEvents.DatasetSequenceUpdater>()
            .AddTransient<CalendarEvents.IClientDatasetToServerDatasetComparer, CalendarEvents.ClientDatasetToServerDatasetComparer>();
        return accountScope;
    }

    public static IServiceScope<IContactsAccount> RegisterGraphAccountServices(this IServiceScope<IContactsAccount> accountScope)
    {
        accountScope.Services
            .AddGraphClient()
            .AddTransient<IContactsAccount, GraphContactsAccount>(Graph)
            .AddTransient<ICommandBus, CommandBus>()
            .AddSpooler<OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Dispatching.IContactsSpooler, OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Dispatching.CardDavContactsSpooler>(Graph)
            .AddTransient<ContactsFolders.IFolderTreeSynchronizer, GraphContactFolderSynchronizer>()
            .AddTransient<ContactsFolders.INewFolderSynchronizer, GraphContactFolderSynchronizer>()
            .AddTransient<ContactsFolders.IUpdatedFolderSynchronizer, GraphContactFolderSynchronizer>()
            .AddTransient<ContactsFolders.IRemovedFolderSynchronizer, GraphContactFolderSynchronizer>()
            .AddTransient<ContactsFolders.IFolderServerToClientSynchronizer, GraphContactSynchronizer>()
            .AddTransient<ContactsProtocol.INewContactSynchronizer, GraphContactSynchronizer>()
            .AddTransient<ContactsProtocol.IUpdatedContactSynchronizer, GraphContactSynchronizer>()
            .AddTransient<ContactsProtocol.IRemovedContactSynchronizer, GraphContactSynchronizer>()
            // The contacts core's client-to-server pass, as a CardDAV account's.
            .AddTransient<OfficeSuite.Contacts.Core.Sync.Services.IClientToServerSynchronizer, OfficeSuite.Contacts.Core.Sync.Services.ClientToServerSynchronizer>()
            .AddTransient<OfficeSuite.Contacts.Core.Sync.Services.Folders.IFolderSynchronizer, OfficeSuite.Contacts.Core.Sync.Services.Folders.FolderSynchronizer>()
            .AddTransient<OfficeSuite.Contacts.Core.Sync.Services.Contacts.IContactSynchronizer, OfficeSuite.Contacts.Core.Sync.Services.Contacts.ContactSynchronizer>()
            .AddSingleton<OfficeSuite.Contacts.Core.Sync.Services.ServerToClient.IServerContactsDataService, OfficeSuite.Contacts.Core.Sync.Services.ServerToClient.ServerContactsDataService>();
        return accountScope;
    }
}
