using System;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Dispatching;
using OfficeSuite.Calendar.Core.Sync.Services.Data.ClientToServer;
using OfficeSuite.Calendar.Storage.Events;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Protocols.Http.Contracts;

using OfficeSuite.Calendar.Core;

namespace OfficeSuite.Organizer.Graph.Calendar;

/// <summary>
/// A Microsoft 365 account's calendar: the calendar core's account, on the Graph protocol.
/// </summary>
internal class GraphCalendarAccount : CalendarAccount
{
    public override ProtocolType ProtocolType { get; } = ProtocolType.Graph;

    public override CalendarAccountType CalendarAccountType { get; } = CalendarAccountType.Graph;

    public GraphCalendarAccount(Account account, ILogger logger, ICalendarAccountDbContext calendarDbContext,
        IAccountSettingsService accountSettingsService,
        ICalendarSpooler spooler, IDispatcher uiDispatcher, ICalendarAccountIndexDbContext indexDbContext,
        ICalendarCommandsExecutor calendarCommandsExecutor, ICalendarCommandsService calendarCommandsService,
        IFolderDataService folderService, ICalendarFolderStructure folderStructure,
        IObservable<EventDatasetArgs> eventsObservable, IEventDataService eventDataService,
        IPollingService pollingService, IObservable<CalendarOperationSuccessfullyExecutedEventArgs> calendarOperationSuccessfullyExecutedObservable,
        ICalendarAccountAlarmScheduler calendarAccountAlarmScheduler,
        IAlarmsService alarmsService, IInvitationsService invitationsService, IGlobalSettings globalSettings,
        IObservable<SynchronizationCompletedEventArgs> synchronizationCompletedObservable, CalendarAccountSettings calendarAccountSettings,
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
        : base(account, logger, calendarDbContext, accountSettingsService, spooler, uiDispatcher,
            indexDbContext, calendarCommandsExecutor, calendarCommandsService,
            folderService, folderStructure, eventsObservable, eventDataService, pollingService,
            calendarOperationSuccessfullyExecutedObservable, calendarAccountAlarmScheduler,
            alarmsService, invitationsService, globalSettings, synchronizationCompletedObservable,
            calendarAccountSettings, clientDatasetService, accountCredentials, authenticationProvider,
            calendarLoader, emailAddressWhitelistService, appointmentIndexer, searchService,
            appointmentLightDataService, eventsBuffer, freeBusyDataService, accountEmailAddressService,
            dbContext, remoteItemIdMapProvider, occurrencesDataService)
    {
    }
}
