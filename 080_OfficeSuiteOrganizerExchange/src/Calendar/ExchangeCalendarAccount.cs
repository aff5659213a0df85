/*
 * Specializes the shared calendar account for Exchange by reporting the Exchange protocol and
 * account type and reacting to local folder changes. When folders are added or deleted, or have
 * their remote id changed, it asks the spooler to refresh its server notification subscription.
 * Newly added folders that have a remote id also get a server-to-client sync. Each folder handler
 * runs the base handler first and then applies the Exchange-specific step. The spooler passed to
 * the constructor must be an ExchangeSpooler<ExchangeCommandExecutionContext>, because the refresh
 * request casts it to that type.
 */
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Dispatching;
using OfficeSuite.Calendar.Core.Sync.Services.Data.ClientToServer;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Events;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.Accounts;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Protocols.Http.Contracts;

namespace OfficeSuite.Organizer.Exchange.Calendar;

internal class ExchangeCalendarAccount : CalendarAccount
{
    /// <summary>
    /// Both identifiers are fixed when the object is created and cannot be changed afterwards,
    /// since the properties have no setter.
    /// </summary>
    public override ProtocolType ProtocolType { get; } = ProtocolType.Exchange;

    public override CalendarAccountType CalendarAccountType { get; } = CalendarAccountType.Exchange;

    /// <summary>
    /// The constructor does nothing of its own and passes every dependency straight to
    /// CalendarAccount in the same order, including both ICalendarAccountDbContext arguments.
    /// </summary>
    public ExchangeCalendarAccount(
        Account account,
        ILogger logger,
        ICalendarAccountDbContext calendarDbContext,
        IAccountSettingsService accountSettingsService,
        ICalendarSpooler spooler,
        IDispatcher uiDispatcher,
        ICalendarAccountIndexDbContext indexDbContext,
        ICalendarCommandsExecutor calendarCommandsExecutor,
        ICalendarCommandsService calendarCommandsService,
        IFolderDataService folderService,
        ICalendarFolderStructure folderStructure,
        IObservable<EventDatasetArgs> eventsObservable,
        IEventDataService eventDataService,
        IPollingService pollingService,
        IObservable<CalendarOperationSuccessfullyExecutedEventArgs>
            calendarOperationSuccessfullyExecutedObservable,
        ICalendarAccountAlarmScheduler calendarAccountAlarmScheduler,
        IAlarmsService alarmsService,
        IInvitationsService invitationsService,
        IGlobalSettings globalSettings,
        IObservable<SynchronizationCompletedEventArgs> synchronizationCompletedObservable,
        CalendarAccountSettings calendarAccountSettings,
        IClientDatasetService clientDatasetService,
        ICalendarAccountCredentials accountCredentials,
        IAuthenticationProvider authenticationProvider,
        ICalendarLoader calendarLoader,
        IEmailAddressWhitelistService emailAddressWhitelistService,
        IAppointmentIndexer appointmentIndexer,
        ISearchService searchService,
        IAppointmentLightDataService appointmentLightDataService,
        IEventsBuffer eventsBuffer,
        IFreeBusyDataService freeBusyDataService,
        IAccountEmailAddressService accountEmailAddressService,
        ICalendarAccountDbContext dbContext,
        IAccountRemoteItemIdMapProvider remoteItemIdMapProvider,
        IOccurrencesDataService occurrencesDataService)
        : base(account, logger, calendarDbContext, accountSettingsService, spooler,
            uiDispatcher, indexDbContext, calendarCommandsExecutor, calendarCommandsService,
            folderService, folderStructure, eventsObservable, eventDataService, pollingService,
            calendarOperationSuccessfullyExecutedObservable, calendarAccountAlarmScheduler, alarmsService,
            invitationsService, globalSettings, synchronizationCompletedObservable,
            calendarAccountSettings, clientDatasetService, accountCredentials, authenticationProvider,
            calendarLoader, emailAddressWhitelistService, appointmentIndexer, searchService,
            appointmentLightDataService, eventsBuffer, freeBusyDataService, accountEmailAddressService, dbContext,
            remoteItemIdMapProvider, occurrencesDataService)
    {
    }

    #region Events Handling

    protected override void OnFoldersAdded(IEnumerable<Folder> folders)
    {
        base.OnFoldersAdded(folders);
        // Only folders with a non-empty RemoteId are tied to the server. If none of the added
        // folders has one, as with a batch of purely local folders, neither a subscription refresh
        // nor any sync is requested.
        if (folders.Any(f => !string.IsNullOrEmpty(f.RemoteId)))
        {
            // The refresh is requested once for the whole batch, before any per-folder sync is
            // started.
            RequestSpoolerNotificationSubscriptionRefresh();
            foreach (var folder in folders.Where(f => !string.IsNullOrEmpty(f.RemoteId)))
            {
                // Each remote folder gets its own server-to-client sync keyed by its local Id, so
                // adding three remote folders queues three syncs.
                SyncFolderServerToClient(folder.Id);
            }
        }
    }

    protected override void OnFolderDeleted(IEnumerable<Folder> folders)
    {
        base.OnFolderDeleted(folders);
        // Deleting only local folders leaves the subscription alone, while a single deleted folder
        // with a RemoteId is enough to request a refresh.
        if (folders.Any(f => !string.IsNullOrEmpty(f.RemoteId)))
        {
            RequestSpoolerNotificationSubscriptionRefresh();
        }
    }

    protected override void OnFoldersModified(IEnumerable<Folder> folders,
        IReadOnlyDictionary<ulong, List<ColumnValue<FolderColumn>>> modifications)
    {
        base.OnFoldersModified(folders, modifications);
        // The modifications dictionary maps each key to the columns that changed. A rename alone
        // touches no RemoteId column and does not trigger a refresh. Any entry that contains a
        // RemoteId change does.
        if (modifications.Any(m =>
                m.Value.Any(v => v.Column == FolderColumn.RemoteId))) //if id is modified, it should be resubscribed
        {
            RequestSpoolerNotificationSubscriptionRefresh();
        }
    }

    #endregion Events Handling

    /// <summary>
    /// The injected spooler is cast to the Exchange spooler type, so a spooler of any other type
    /// throws InvalidCastException here. The three folder handlers above are the only callers
    /// shown.
    /// </summary>
    private void RequestSpoolerNotificationSubscriptionRefresh()
    {
        ((ExchangeSpooler<ExchangeCommandExecutionContext>)spooler).RequestNotificationSubscriptionRefresh();
    }
}
