using System.IO;
using System.Text;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Core.Messages;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Commands;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Dispatching;
using OfficeSuite.Calendar.Core.Sync.Services.Data.ClientToServer;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Events;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Accounts;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.OAuth2;
using OfficeSuite.Protocols.Http.Contracts;
using ICalendarEvent = OfficeSuite.Organizer.Core.Interfaces.ICalendarEvent;

namespace OfficeSuite.Calendar.Core;

/// <summary>
/// Base of the local, CalDAV and Exchange calendar accounts: joins the account's services, turns
/// storage, spooler and alarm notifications into the account's events (buffered and raised on the
/// main thread once the database write lock is released), in the form of the contacts account.
/// </summary>
internal abstract class CalendarAccount : AccountBase, ICalendarAccount
{
    protected readonly ICalendarSpooler spooler;
    private readonly ICalendarAccountDbContext dbContext;
    private readonly ICalendarAccountIndexDbContext indexDbContext;
    private readonly ICalendarCommandsExecutor calendarCommandsExecutor;
    private readonly ICalendarFolderStructure folderStructure;
    private readonly IPollingService pollingService;
    private readonly ICalendarAccountAlarmScheduler alarmScheduler;
    private readonly ICalendarAccountCredentials accountCredentials;
    private readonly IAuthenticationProvider authenticationProvider;
    private readonly ICalendarLoader calendarLoader;
    private readonly IAppointmentIndexer appointmentIndexer;
    private readonly IAccountEmailAddressService accountEmailAddressService;
    private readonly QuareFen.CompositeDisposable subscriptions = new();
    private bool isSynchronizing;

    public event EventHandler<CalendarEventDatasetCreatedAction>? EventDatasetCreated;
    public event EventHandler<CalendarEventDatasetDeletedAction>? EventDatasetDeleted;
    public event EventHandler<CalendarEventDatasetUpdatedAction>? EventDatasetUpdated;
    public event EventHandler<CalendarEventSynchronizedAction>? CalendarEventSynchronized;
    public event EventHandler<CalendarOperationSuccessfullyExecutedEventArgs>? CalendarOperationSuccessfullyExecuted;
    public event EventHandler<CalendarAlarmsTriggeredAction>? AlarmsTriggered;
    public event EventHandler<CalendarAlarmsUpdatedEventArgs>? AlarmsUpdated;
    public event EventHandler<CalendarAlarmsRemovedEventArgs>? AlarmsRemoved;
    public event EventHandler<CalendarEventIndexedEventArgs>? EventIndexed;
    public event EventHandler<SynchronizationCompletedEventArgs>? SynchronizationCompleted;
    public event EventHandler<FolderSynchronizationCompleted>? FolderSynchronizationCompleted;
    public event EventHandler<EmailCreatedEventArgs>? InvitationEmailCreated;
    public event EventHandler<EventArgs>? IsSynchronizingChanged;
    public event EventHandler<FolderCreated<IFolder>>? FolderCreated;
    public event EventHandler<FoldersDeleted<IFolder>>? FoldersDeleted;
    public event EventHandler<FolderUpdated<IFolder>>? FolderUpdated;

    protected CalendarAccount(Account account, ILogger logger, ICalendarAccountDbContext calendarDbContext,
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
        : base(logger, uiDispatcher, globalSettings, account, accountSettingsService, eventsBuffer, remoteItemIdMapProvider)
    {
        this.spooler = spooler;
        this.dbContext = dbContext;
        this.indexDbContext = indexDbContext;
        this.calendarCommandsExecutor = calendarCommandsExecutor;
        this.folderStructure = folderStructure;
        this.pollingService = pollingService;
        this.accountCredentials = accountCredentials;
        this.authenticationProvider = authenticationProvider;
        this.calendarLoader = calendarLoader;
        this.appointmentIndexer = appointmentIndexer;
        this.accountEmailAddressService = accountEmailAddressService;
        alarmScheduler = calendarAccountAlarmScheduler;
        Folders = folderService;
        Events = eventDataService;
        Commands = calendarCommandsService;
        Alarms = alarmsService;
        Invitations = invitationsService;
        Settings = calendarAccountSettings;
        Search = searchService;
        FreeBusy = freeBusyDataService;
        Occurrences = occurrencesDataService;
        AppointmentLightDataService = appointmentLightDataService;
        CanManipulateFolders = accountSettingsService.GetValue<bool>(CalendarAccountSettingsDefinitions.CalendarServersSupportsFolderManipulation);

        spooler.NetworkStatusChanged += Spooler_NetworkStatusChanged;
        spooler.OperationStatusChanged += Spooler_OperationStatusChanged;
        spooler.AuthenticationError += Spooler_AuthenticationError;
        spooler.FolderSynchronizationCompleted += Spooler_FolderSynchronizationCompleted;
        spooler.EventSynchronizationCompleted += Spooler_EventSynchronizationCompleted;
        spooler.RequestInvitationCreated += Spooler_RequestInvitationCreated;
        spooler.UpdateInvitationCreated += Spooler_UpdateInvitationCreated;
        spooler.CancelInvitationCreated += Spooler_CancelInvitationCreated;
        spooler.Error += Spooler_Error;

        dbContext.Folders.AddedItemIds += FolderRepository_AddedItems;
        dbContext.Folders.ModifiedItemIds += Folders_ModifiedItemIds;
        dbContext.Folders.RemovedItems += FolderRepository_RemovedItems;

        alarmScheduler.AlarmsTriggered += AlarmScheduler_AlarmsTriggered;
        alarmScheduler.AlarmsUpdated += AlarmScheduler_AlarmsUpdated;
        alarmScheduler.AlarmsRemoved += AlarmScheduler_AlarmsRemoved;
        appointmentIndexer.EventIndexed += AppointmentIndexer_EventIndexed;

        subscriptions.Add(pollingService);
        subscriptions.Add(eventsObservable.Subscribe(OnEventDataset));
        subscriptions.Add(calendarOperationSuccessfullyExecutedObservable.Subscribe(AddToEventsBuffer));
        subscriptions.Add(synchronizationCompletedObservable.Subscribe(AddToEventsBuffer));
        dbContext.WriteLockReleased += DbContext_WriteLockReleased;
    }

    #region Properties

    public abstract CalendarAccountType CalendarAccountType { get; }

    /// <summary>
    /// A calendar on the device, as the contacts account's IsLocal tells of its address book.
    /// </summary>
    public bool IsLocal => CalendarAccountType == CalendarAccountType.Local;

    public AccountType AccountType => AccountType.Calendar;

    public override string DisplayName
    {
        get => accountSettingsService.GetValue<string>(CalendarAccountSettingsDefinitions.CalendarDisplayName);
        set => accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.CalendarDisplayName, value);
    }

    public string Name => DisplayName;

    public string CalendarName => accountSettingsService.GetValue<string>(CalendarAccountSettingsDefinitions.CalendarName);

    public IFolderDataService Folders { get; }

    IFolderDataService<IFolder> IAccount.Folders => Folders;

    public IEventDataService Events { get; }

    public ICalendarCommandsService Commands { get; }

    public IAlarmsService Alarms { get; }

    public IInvitationsService Invitations { get; }

    public ICalendarAccountSettings Settings { get; }

    public ISearchService Search { get; }

    IItemSearchService IAccount.Search => Search;

    public IFreeBusyDataService FreeBusy { get; }

    public IOccurrencesDataService Occurrences { get; }

    public IAppointmentLightDataService AppointmentLightDataService { get; }

    public int CurrentFolderId { get; private set; }

    /// <summary>
    /// Only the local account's calendars move to a server account.
    /// </summary>
    public bool IsAccountMigratable => CalendarAccountType == CalendarAccountType.Local;

    public bool CanManipulateFolders { get; }

    public bool ProcessMailInvitations => accountSettingsService.GetValue<bool>(CalendarAccountSettingsDefinitions.ProcessMailInvitations);

    public string EmailAddress => accountEmailAddressService.GetCurrentAccountEmailAddress();

    public bool LocalServicesRunning { get; private set; }

    public bool IsOauth => !string.IsNullOrEmpty(accountSettingsService.GetValue<string>(AccountSettingsDefinitions.RefreshToken));

    public string OutgoingServerAddress { get; set; }

    public int OutgoingServerPort { get; set; }

    public DateTime? LastSyncDateUtc => Settings.LastSyncDateTimeUTC;

    public bool IsSynchronizing
    {
        get => isSynchronizing;
        set
        {
            isSynchronizing = value;
            IsSynchronizingChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    #endregion

    #region Methods

    public void EnsureLocalFolders() => folderStructure.EnsureLocalFolders();

    public void CleanDatabase() { }

    public Task DisconnectFromDatabaseAsync() =>
        Task.WhenAll(Task.Run(() => ((DataContext)dbContext).Dispose()), Task.Run(() => ((DataContext)indexDbContext).Dispose()));

    public void ProcessMigrationResults(IEnumerable<MigrationResult> migrationResults)
    {
    }

    public Task SyncFolderTreeAsync() => calendarCommandsExecutor.SyncFolderTreeAsync(ExecutionPriority.Foreground, false);

    public bool IsFolderTreeSyncPending() => spooler.IsCommandPending(new SyncFolderTreeCommand());

    public async Task OpenFolder(ulong folderId, CancellationToken cancellationToken = default)
    {
        var folder = dbContext.Folders.Find(folderId);
        if (folder is not { IsRoot: false })
        {
            return;
        }

        CurrentFolderId = (int)folder.Id;
        try
        {
            await Commands.ExecuteOpenFolderAsync(folder.Id, cancellationToken);
        }
        catch (Exception e)
        {
            logger.LogError(e);
        }
    }

    /// <summary>
    /// Same guard as the contacts account: only an online account that is not already syncing polls.
    /// </summary>
    public async Task SynchronizeAsync(CancellationToken cancellationToken)
    {
        if (NetworkStatus != NetworkStatus.Online || IsSynchronizing)
            return;

        try
        {
            IsSynchronizing = true;
            await pollingService.PollImmediatelyAsync(cancellationToken);
        }
        finally
        {
            IsSynchronizing = false;
        }
    }

    public async Task StartLocalServicesAsync(CancellationToken cancellationToken)
    {
        if (!LocalServicesRunning)
        {
            await Task.WhenAll(appointmentIndexer.ActivateAsync(), alarmScheduler.ActivateAsync());
            LocalServicesRunning = true;
        }
    }

    public async Task StopLocalServicesAsync(CancellationToken cancellationToken)
    {
        if (LocalServicesRunning)
        {
            await Task.WhenAll(appointmentIndexer.DeactivateAsync(), alarmScheduler.DeactivateAsync());
            LocalServicesRunning = false;
        }
    }

    protected override async Task OnStartingRemoteServicesAsync(CancellationToken cancellationToken)
    {
        await base.OnStartingRemoteServicesAsync(cancellationToken);
        await pollingService.StartAsync(cancellationToken);
        await spooler.ActivateAsync();
    }

    protected override async Task OnStoppingRemoteServicesAsync(CancellationToken cancellationToken)
    {
        await base.OnStoppingRemoteServicesAsync(cancellationToken);
        await pollingService.StopAsync(cancellationToken);
        await spooler.DeactivateAsync();
    }

    /// <summary>
    /// The counter-proposal e-mail is handed to the listeners of InvitationEmailCreated, which send it.
    /// </summary>
    public void ProposeUpdate(string componentIdentifier, ulong folderId, DateTime newStartDate, DateTime newEndDate, long recurrenceId)
    {
        OnInvitationEmailCreated(Invitations.CreateCounterProposalEmailData(componentIdentifier, folderId, newStartDate.Ticks, newEndDate.Ticks, recurrenceId));
    }

    /// <summary>
    /// An iTIP stream: its method says whether the events are a request, a reply (from the first
    /// sender) or a cancellation.
    /// </summary>
    public void ImportCalendar(Stream stream, Encoding encoding, IEnumerable<string> senders)
    {
        var calendar = calendarLoader.LoadCalendar(stream, encoding);
        var events = calendar.Events.ToList();
        switch (calendar.Method?.ToUpperInvariant())
        {
            case "REPLY":
                Invitations.ProcessReplyInvitation(events, senders?.FirstOrDefault());
                break;
            case "CANCEL":
                Invitations.ProcessCancelInvitation(events);
                break;
            default:
                Invitations.ProcessRequestInvitation(events);
                break;
        }
    }

    public void DeclineProposal(ICalendarEvent iCalEvent, string comment, string proposerEmail, string proposerDisplayName, string accountEmail)
    {
        OnInvitationEmailCreated(Invitations.CreateDeclineCounter((Ical.Net.CalendarComponents.CalendarEvent)iCalEvent, comment, proposerEmail, proposerDisplayName, accountEmail));
    }

    public void UpdateCredentials(string newUserName, string newPassword)
    {
        if (IsLocal)
        {
            return;
        }

        accountCredentials.SaveCredentials(newUserName, newPassword);
        if (authenticationProvider is Protocols.Http.BasicAuthenticationProvider basicAuthenticationProvider)
        {
            basicAuthenticationProvider.UpdateCredentials(newUserName, newPassword);
        }
    }

    public void UpdateOAuthCredentials(string username, OAuthResult oAuthResult)
    {
        accountSettingsService.SetValue(AccountSettingsDefinitions.AccessToken, oAuthResult.Token);
        accountSettingsService.SetValue(AccountSettingsDefinitions.RefreshToken, oAuthResult.RefreshToken);
        accountSettingsService.SetValue(AccountSettingsDefinitions.TokenExpires, DateTime.UtcNow.AddSeconds(oAuthResult.ExpiresIn));
        accountSettingsService.SetValue(AccountSettingsDefinitions.TokenExpiresInSeconds, oAuthResult.ExpiresIn);
    }

    protected override Task SyncFolderServerToClient(ulong folderId, ExecutionPriority executionPriority, CancellationToken cancellationToken)
    {
        return Commands.ExecuteSyncFolderServerToClientAsync(folderId, executionPriority, cancellationToken);
    }

    /// <summary>
    /// Queues a server-to-client sync of one folder; failures are logged.
    /// </summary>
    protected void SyncFolderServerToClient(ulong folderId)
    {
        SyncFolderServerToClient(folderId, ExecutionPriority.Foreground, CancellationToken.None)
            .ContinueWith(t => logger.LogError(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
    }

    protected virtual void OnFoldersAdded(IEnumerable<Folder> folders)
    {
    }

    protected virtual void OnFolderDeleted(IEnumerable<Folder> folders)
    {
    }

    protected virtual void OnFoldersModified(IEnumerable<Folder> folders,
        IReadOnlyDictionary<ulong, List<ColumnValue<FolderColumn>>> modifications)
    {
    }

    protected override void Dispose(bool disposing)
    {
        if (!IsDisposed && disposing)
        {
            spooler.NetworkStatusChanged -= Spooler_NetworkStatusChanged;
            spooler.OperationStatusChanged -= Spooler_OperationStatusChanged;
            spooler.AuthenticationError -= Spooler_AuthenticationError;
            spooler.FolderSynchronizationCompleted -= Spooler_FolderSynchronizationCompleted;
            spooler.EventSynchronizationCompleted -= Spooler_EventSynchronizationCompleted;
            spooler.RequestInvitationCreated -= Spooler_RequestInvitationCreated;
            spooler.UpdateInvitationCreated -= Spooler_UpdateInvitationCreated;
            spooler.CancelInvitationCreated -= Spooler_CancelInvitationCreated;
            spooler.Error -= Spooler_Error;
            dbContext.Folders.AddedItemIds -= FolderRepository_AddedItems;
            dbContext.Folders.ModifiedItemIds -= Folders_ModifiedItemIds;
            dbContext.Folders.RemovedItems -= FolderRepository_RemovedItems;
            dbContext.WriteLockReleased -= DbContext_WriteLockReleased;
            alarmScheduler.AlarmsTriggered -= AlarmScheduler_AlarmsTriggered;
            alarmScheduler.AlarmsUpdated -= AlarmScheduler_AlarmsUpdated;
            alarmScheduler.AlarmsRemoved -= AlarmScheduler_AlarmsRemoved;
            appointmentIndexer.EventIndexed -= AppointmentIndexer_EventIndexed;
            subscriptions.Dispose();
        }

        base.Dispose(disposing);
    }

    #endregion

    #region Events Handling

    private void DbContext_WriteLockReleased(object sender, bool e) => ExecuteBufferedEvents();

    private void OnEventDataset(EventDatasetArgs args)
    {
        appointmentIndexer.WakeUp();

        switch (args.Type)
        {
            case DatasetArgsType.Created:
                AddToEventsBuffer(new CalendarEventDatasetCreatedAction { Account = Account, Dataset = args.Dataset });
                break;
            case DatasetArgsType.Updated:
                AddToEventsBuffer(new CalendarEventDatasetUpdatedAction
                {
                    Account = Account,
                    Dataset = args.Dataset,
                    OriginalDataset = args.OriginalDataset,
                    UpdatedProperties = args.UpdatedProperties
                });
                break;
            case DatasetArgsType.Deleted:
                AddToEventsBuffer(new CalendarEventDatasetDeletedAction { Account = Account, Dataset = args.Dataset });
                break;
            default:
                throw new InvalidOperationException($"Unsupported args type {args.Type}");
        }
    }

    private void FolderRepository_AddedItems(object sender, DataItemIdsEventArgs e)
    {
        var folders = dbContext.Folders.Find(e.Ids);
        OnFoldersAdded(folders);

        foreach (var newFolder in folders)
        {
            AddToEventsBuffer(new FolderCreated<IFolder> { Folder = newFolder });
        }
    }

    private void FolderRepository_RemovedItems(object sender, IReadOnlyList<Folder> e)
    {
        AddToEventsBuffer(new FoldersDeleted<IFolder> { Folders = e });
        OnFolderDeleted(e);
    }

    private void Folders_ModifiedItemIds(object sender, DataItemsChangedEventArgs<FolderColumn> e)
    {
        List<Folder>? folders = null;

        foreach (var item in e.GroupValuesById)
        {
            var folder = dbContext.Folders.Find(item.Key);
            if (folder is null)
            {
                continue;
            }

            folders ??= new List<Folder>(e.GroupValuesById.Count);
            folders.Add(folder);

            HashSet<string> updatedProperties = new();
            foreach (var c in item.Value)
            {
                updatedProperties.Add(dbContext.Folders.GetColumnName(c.Column));
            }

            AddToEventsBuffer(new FolderUpdated<IFolder> { Folder = folder, UpdatedProperties = updatedProperties });
        }

        if (folders != null)
        {
            OnFoldersModified(folders, e.GroupValuesById);
        }
    }

    private void Spooler_FolderSynchronizationCompleted(object sender, SpoolerFolderSynchronizationCompleted e) =>
        AddToEventsBuffer(new FolderSynchronizationCompleted(e.FolderId, e.OldSyncDate));

    private void Spooler_EventSynchronizationCompleted(object sender, EventSynchronizationCompletedEventArgs e) =>
        AddToEventsBuffer(new CalendarEventSynchronizedAction { ComponentId = e.ComponentId, FolderId = e.FolderId });

    private void Spooler_RequestInvitationCreated(object sender, RequestInvitationEventArgs e) =>
        OnInvitationEmailCreated(Invitations.CreateRequestInvitationEmailData(e.Dataset));

    private void Spooler_UpdateInvitationCreated(object sender, UpdateInvitationEventArgs e)
    {
        foreach (var emailData in Invitations.CreateUpdateInvitationEmailData(e.CrystallizedState))
        {
            OnInvitationEmailCreated(emailData);
        }
    }

    private void Spooler_CancelInvitationCreated(object sender, CancelInvitationEventArgs e)
    {
        foreach (var emailData in Invitations.CreateCancelInvitationEmailData(e.Dataset))
        {
            OnInvitationEmailCreated(emailData);
        }
    }

    private void OnInvitationEmailCreated(EmailData? emailData)
    {
        if (emailData != null)
        {
            AddToEventsBuffer(new EmailCreatedEventArgs { EmailData = emailData });
            ExecuteBufferedEvents();
        }
    }

    private void AlarmScheduler_AlarmsTriggered(object sender, CalendarAlarmsEventArgs e) =>
        AddToEventsBuffer(new CalendarAlarmsTriggeredAction { Account = Account, Alarms = e.Alarms, IsInitial = e.IsInitial });

    private void AlarmScheduler_AlarmsUpdated(object sender, CalendarAlarmsUpdatedEventArgs e) => AddToEventsBuffer(e);

    private void AlarmScheduler_AlarmsRemoved(object sender, CalendarAlarmsRemovedEventArgs e) => AddToEventsBuffer(e);

    private void AppointmentIndexer_EventIndexed(object sender, CalendarEventIndexedEventArgs e) => AddToEventsBuffer(e);

    private void Spooler_NetworkStatusChanged(object sender, EventArgs e)
    {
        var spoolerNetworkStatus = spooler.NetworkStatus;
        mainThreadDispatcher.InvokeAsync(() =>
        {
            if (!IsDisposed)
                NetworkStatus = spoolerNetworkStatus;
        });
    }

    private void Spooler_OperationStatusChanged(object sender, EventArgs e)
    {
        var opStatus = spooler.OperationStatus;
        mainThreadDispatcher.InvokeAsync(() =>
        {
            if (IsDisposed)
                return;
            if (opStatus != OperationStatus.ServerBusy)
                ServerBusy = null;
            OperationStatus = opStatus;
        });
    }

    private void Spooler_AuthenticationError(object sender, AuthenticationErrorEventArgs e)
    {
        DispatcherInvokeIfNecessary(async () =>
        {
            OfflineReason = OfflineReason.AuthenticationFailed;
            try
            {
                await GoOfflineAsync(OfflineReason.AuthenticationFailed, CancellationToken.None);
                OnAuthenticationError(e);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        });
    }

    /// <summary>
    /// Buffered events are raised by their runtime type; the alarm actions before their base type.
    /// </summary>
    protected override void RaiseEvent(object currentEvent)
    {
        switch (currentEvent)
        {
            case CalendarEventDatasetCreatedAction c:
                EventDatasetCreated?.Invoke(this, c);
                break;
            case CalendarEventDatasetUpdatedAction c:
                EventDatasetUpdated?.Invoke(this, c);
                break;
            case CalendarEventDatasetDeletedAction c:
                EventDatasetDeleted?.Invoke(this, c);
                break;
            case CalendarEventSynchronizedAction c:
                CalendarEventSynchronized?.Invoke(this, c);
                break;
            case CalendarOperationSuccessfullyExecutedEventArgs c:
                CalendarOperationSuccessfullyExecuted?.Invoke(this, c);
                break;
            case CalendarAlarmsTriggeredAction c:
                AlarmsTriggered?.Invoke(this, c);
                break;
            case CalendarAlarmsUpdatedEventArgs c:
                AlarmsUpdated?.Invoke(this, c);
                break;
            case CalendarAlarmsRemovedEventArgs c:
                AlarmsRemoved?.Invoke(this, c);
                break;
            case CalendarEventIndexedEventArgs c:
                EventIndexed?.Invoke(this, c);
                break;
            case SynchronizationCompletedEventArgs c:
                SynchronizationCompleted?.Invoke(this, c);
                break;
            case FolderSynchronizationCompleted c:
                FolderSynchronizationCompleted?.Invoke(this, c);
                break;
            case EmailCreatedEventArgs c:
                InvitationEmailCreated?.Invoke(this, c);
                break;
            case FolderCreated<IFolder> c:
                FolderCreated?.Invoke(this, c);
                break;
            case FolderUpdated<IFolder> c:
                FolderUpdated?.Invoke(this, c);
                break;
            case FoldersDeleted<IFolder> c:
                FoldersDeleted?.Invoke(this, c);
                break;
        }
    }

    #endregion
}
