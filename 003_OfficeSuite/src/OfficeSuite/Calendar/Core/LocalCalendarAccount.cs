/*
 * Represents a calendar account of the local type. It forwards every constructor dependency
 * unchanged to the CalendarAccount base, and only supplies its own values for CalendarAccountType
 * and ProtocolType. All account behaviour comes from the base class, which receives the storage
 * contexts, sync helpers, observables and services listed in the constructor.
 */
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Dispatching;
using OfficeSuite.Calendar.Core.Sync.Services.Data.ClientToServer;
using OfficeSuite.Calendar.Storage.Events;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Services;

namespace OfficeSuite.Calendar.Core;

/// <summary>
/// It is internal, so only code in the same assembly can create it.
/// </summary>
internal class LocalCalendarAccount : CalendarAccount
{
    /// <summary>
    /// The initializer sets this per instance, and the get-only property keeps it fixed at Local.
    /// </summary>
    public override CalendarAccountType CalendarAccountType { get; } = CalendarAccountType.Local;

    /// <summary>
    /// Arguments are passed to the base in the same order they are declared. calendarDbContext and
    /// dbContext have the same type, ICalendarAccountDbContext, and go to two different base
    /// parameters, so swapping them would still compile but would give each base parameter the
    /// wrong context. calendarAccountSettings is taken as the concrete CalendarAccountSettings
    /// class, not as its interface.
    /// </summary>
    public LocalCalendarAccount(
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
        IObservable<OfficeSuite.Calendar.Core.EventArguments.CalendarOperationSuccessfullyExecutedEventArgs> calendarOperationSuccessfullyExecutedObservable,
        ICalendarAccountAlarmScheduler calendarAccountAlarmScheduler,
        IAlarmsService alarmsService,
        IInvitationsService invitationsService,
        IGlobalSettings globalSettings,
        IObservable<EventArguments.SynchronizationCompletedEventArgs> synchronizationCompletedObservable,
        CalendarAccountSettings calendarAccountSettings,
        IClientDatasetService clientDatasetService,
        ICalendarAccountCredentials accountCredentials,
        OfficeSuite.Protocols.Http.Contracts.IAuthenticationProvider authenticationProvider,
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
        : base(account, logger, calendarDbContext, accountSettingsService, spooler, uiDispatcher, indexDbContext, calendarCommandsExecutor, calendarCommandsService, folderService, folderStructure, eventsObservable, eventDataService, pollingService, calendarOperationSuccessfullyExecutedObservable, calendarAccountAlarmScheduler, alarmsService, invitationsService, globalSettings, synchronizationCompletedObservable, calendarAccountSettings, clientDatasetService, accountCredentials, authenticationProvider, calendarLoader, emailAddressWhitelistService, appointmentIndexer, searchService, appointmentLightDataService, eventsBuffer, freeBusyDataService, accountEmailAddressService, dbContext, remoteItemIdMapProvider, occurrencesDataService)
    {
    }

    /// <inheritdoc />
    public override ProtocolType ProtocolType { get; }
}
