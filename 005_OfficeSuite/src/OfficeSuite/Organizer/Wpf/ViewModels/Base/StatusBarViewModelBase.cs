/*
 * Drives a status bar that shows whether the application is offline, idle, syncing or waiting out
 * a server-busy backoff for one account type. Derived classes supply the account type, the
 * accounts to watch and the state used while syncing. UpdateStatusBarState recomputes the state
 * from the application and those accounts. It runs every 10 seconds and after account removal,
 * synchronizing changes and batched operation status changes. Server-busy reports put the bar into
 * ServerBusy, whose setter starts a 100 ms countdown that writes the remaining time into
 * StateData. It also tracks the alarm count text, whether any activities exist and how many
 * failed-send activities are open.
 */
using QuareFen;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Utils;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Account = OfficeSuite.Organizer.Common.Data.Account;
using DispatcherPriority = System.Windows.Threading.DispatcherPriority;

namespace OfficeSuite.Organizer.Wpf.ViewModels.Base;

public abstract class StatusBarViewModelBase : ViewModelHandling
{
    protected const int MinutesRangeToShowExactUpdateTime = -5;

    protected readonly IApplication application;
    protected readonly ILogger logger;
    protected readonly IAlarmsWindowService alarmsWindowService;
    protected readonly IApplicationActivityTracker activityTracker;

    /// <summary>
    /// Exists only while State is ServerBusy; the State setter creates and drops it.
    /// </summary>
    private DispatcherTimer timer;
    /// <summary>
    /// Last remaining backoff shown, kept so a tick can tell whether the displayed seconds changed.
    /// </summary>
    private TimeSpan serverBusyTimeLeft = TimeSpan.Zero;
    protected bool isSynchronizing;
    private double currentProgress;
    private bool progressVisibility;
    /// <summary>
    /// The busy account whose backoff ends latest; while set, UpdateStatusBarState leaves State
    /// alone.
    /// </summary>
    private AccountServerBusyData accountServerBusy;
    private StatusBarStatus state;
    private ICommand openAlarmsWindowCommand;
    private readonly string remindersText;
    private object stateData = null;
    private DateTime? lastSyncTime;
    protected CompositeDisposable subscriptions = new();
    private int failedOutboxMessagesCount;
    private bool hasActivities = true;

    /// <summary>
    /// Request open activities window.
    /// </summary>
    public InteractionRequest<OpenActivitiesWindowNotification> ShowActivitiesWindowInteraction { get; } = new();

    protected StatusBarViewModelBase(
        IApplication application,
        ILogger logger,
        IExceptionHelper exceptionHelper,
        IAlarmsWindowService alarmsWindowService,
        IApplicationActivityTracker activityTracker)
        : base(exceptionHelper)
    {
        this.application = application;
        this.logger = logger;
        this.alarmsWindowService = alarmsWindowService;
        this.activityTracker = activityTracker;

        this.State = StatusBarStatus.Idle;
        // DateTime.MinValue in settings means no mail operation has succeeded yet, which is shown
        // as no last sync time; other values are stored as UTC and converted to local time.
        this.LastSyncTime = application.Settings.LastSuccessfullMailOperationDateUtc == DateTime.MinValue
                                ? null
                                : application.Settings.LastSuccessfullMailOperationDateUtc.ToLocalTime();

        this.OpenActivitiesWindowCommand = new DelegateCommand(this.OnOpenActivitiesWindow);

        WeakEventManager<IApplication, EventArgs>.AddHandler(application, nameof(IApplication.IsOnlineChanged), this.OnApplicationOperationStatusChanged);

        WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(IApplication.IsSynchronizingChanged), this.OnIsSynchronizingChanged);

        WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(IApplication.AccountRemoved), this.OnAccountRemoved);

        this.SubscribeForAccountOperationStatusChanges();

        WeakEventManager<IAlarmsWindowService, EventArgs>.AddHandler(alarmsWindowService, nameof(IAlarmsWindowService.AlarmsDataChanged), (_, _) => this.OnAlarmsDataChanged());

        WeakEventManager<IApplication, EventArgs>.AddHandler(application, nameof(IApplication.ShutdownStarting), (_, _) => this.subscriptions.Dispose());

        this.remindersText = OfficeStrings.OSM_Calendar_StatusBar_RemindersButton;

        WeakEventManager<IApplicationActivityTracker, ActivityAddedEventArgs>.AddHandler(activityTracker, nameof(IApplicationActivityTracker.ActivityAdded), (s, e) => this.ActivityTracker_ActivityAdded(s, e));
        WeakEventManager<IApplicationActivityTracker, ActivityAddedEventArgs>.AddHandler(activityTracker, nameof(IApplicationActivityTracker.ActivityRemoved), (s, e) => this.ActivityTracker_ActivityRemoved(s, e));

        WeakEventManager<IApplication, AccountServerBusy>.AddHandler(application, nameof(IApplication.ServerBusyChanged), this.OnAccountServerBusyChanged);

        // Polls the state every 10 seconds, so changes no event reports, such as an account that
        // stops synchronizing, still reach the bar. ObserveOn uses the context captured here, so
        // the constructor needs to run on a thread that has one, such as the WPF UI thread.
        this.subscriptions.Add(Observable.Interval(TimeSpan.FromSeconds(10))
                                        .ObserveOn(SynchronizationContext.Current)
                                        .Subscribe((_) => this.UpdateStatusBarState()));

        // Checked after all subscriptions are in place, so offline mode overrides the initial Idle
        // state.
        if (this.application.Settings.OfflineMode)
        {
            this.State = StatusBarStatus.Offline;
        }
    }

    abstract protected AccountType AccountType { get; }

    abstract public int ItemsCount { get; set; }

    abstract protected IEnumerable<IAccount> Accounts { get; }

    abstract protected StatusBarStatus SyncingDataState { get; }

    private class AccountServerBusyData
    {
        public AccountServerBusyData(Account account, AccountType accountType, ServerBusy serverBusy)
        {
            this.Account = account;
            this.AccountType = accountType;
            this.TimeOccurredUtc = serverBusy.TimeOccurredUtc;
            this.BackoffTime = serverBusy.BackoffTime;
        }

        public Account Account { get; }

        public AccountType AccountType { get; }

        public DateTime TimeOccurredUtc { get; }

        public TimeSpan BackoffTime { get; }
    }

    /// <summary>
    /// Any running timer is stopped first, so at most one countdown timer exists.
    /// </summary>
    private void StartServerBusyCountdown()
    {
        this.timer?.Stop();

        this.timer = new DispatcherTimer(TimeSpan.FromMilliseconds(100), DispatcherPriority.Input, this.OnServerBusyTimerTick, Dispatcher.CurrentDispatcher);
        this.timer.Start();
        // Ticks once right away so the remaining time appears without waiting 100 ms.
        this.OnServerBusyTimerTick(this.timer, EventArgs.Empty);
    }

    private void StopServerBusyCountdown()
    {
        this.timer?.Stop();
        this.timer = null;
    }

    private void OnServerBusyTimerTick(object sender, EventArgs e)
    {
        if (this.accountServerBusy != null)
        {
            TimeSpan temp = this.serverBusyTimeLeft;
            DateTime now = DateTime.UtcNow;
            // Remaining time is end of backoff minus now; for example, busy at 12:00:00 with a 90
            // second backoff, at 12:00:30.2 it is 00:00:59.8.
            this.serverBusyTimeLeft = this.accountServerBusy.TimeOccurredUtc + this.accountServerBusy.BackoffTime - now;

            if (this.serverBusyTimeLeft < TimeSpan.Zero)
            {
                this.serverBusyTimeLeft = TimeSpan.Zero;
            }

            // Compares only whole hours, minutes and seconds, so StateData and its PropertyChanged
            // change about once a second, not on every 100 ms tick. If the first tick gives the
            // same values as the last one kept, no text is written.
            if (this.serverBusyTimeLeft.Hours != temp.Hours || this.serverBusyTimeLeft.Minutes != temp.Minutes || this.serverBusyTimeLeft.Seconds != temp.Seconds)
            {
                // The hh part is the TimeSpan's hours component, so days in a backoff are not
                // shown.
                this.StateData = this.serverBusyTimeLeft.ToString(@"hh\:mm\:ss");
            }
        }
    }

    private void OnAccountServerBusyChanged(object sender, AccountServerBusy e)
    {
        if (e.AccountType != this.AccountType)
        {
            return;
        }

        //// see if the account is in the managed accounts
        var theAccount = this.Accounts.FirstOrDefault(a => a.Account == e.Account);
        if (theAccount == null || theAccount.ServerBusy == null)
        {
            return;
        }

        // Keeps the backoff that ends last: if the tracked one ends at 12:05 and a new one ends at
        // 12:03, the tracked one stays. Setting State to ServerBusy when it already is does not
        // restart the timer, but the next tick reads the replaced data.
        if (this.accountServerBusy == null ||
            this.accountServerBusy.TimeOccurredUtc + this.accountServerBusy.BackoffTime < theAccount.ServerBusy.TimeOccurredUtc + theAccount.ServerBusy.BackoffTime)
        {
            this.accountServerBusy = new AccountServerBusyData(e.Account, e.AccountType, theAccount.ServerBusy);
            this.State = StatusBarStatus.ServerBusy;
        }
    }

    public string AlarmsText => $"{this.remindersText}: {this.alarmsWindowService.AlarmsCount}";

    public DelegateCommand OpenActivitiesWindowCommand { get; set; }

    /// <summary>
    /// Created on first access and reused afterwards.
    /// </summary>
    public ICommand OpenAlarmsWindowCommand => this.openAlarmsWindowCommand ?? (this.openAlarmsWindowCommand = new DelegateCommand(
                                                      () =>
                                                      {
                                                          this.alarmsWindowService.ShowWindow(true);
                                                      }));

    /// <summary>
    /// Gets or sets the current progress value.
    /// </summary>
    public double CurrentProgress
    {
        get
        {
            return this.currentProgress;
        }

        protected set
        {
            if (this.currentProgress != value)
            {
                this.currentProgress = value;
                this.RaisePropertyChanged(nameof(this.CurrentProgress));
            }
        }
    }

    public ZoomViewModelBase ZoomViewModel{ get; set; }

    /// <summary>
    /// Gets a value indicating whether or not the progress control is
    /// visible. This control displays indefinite progress.
    /// </summary>
    public bool ProgressVisibility
    {
        get
        {
            return this.progressVisibility;
        }

        protected set
        {
            if (this.progressVisibility != value)
            {
                this.progressVisibility = value;
                this.RaisePropertyChanged(nameof(this.ProgressVisibility));
            }
        }
    }

    public StatusBarStatus State
    {
        get
        {
            return this.state;
        }

        protected set
        {
            // SetProperty returns true only when the value changes, so the countdown starts or
            // stops only on a real transition. Leaving ServerBusy for any state, including
            // Offline, also forgets the busy account.
            if (this.SetProperty(ref this.state, value))
            {
                if (this.state == StatusBarStatus.ServerBusy)
                {
                    this.StartServerBusyCountdown();
                }
                else
                {
                    this.StopServerBusyCountdown();
                    this.accountServerBusy = null;
                }
            }
        }
    }

    public object StateData
    {
        get
        {
            return this.stateData;
        }

        protected set
        {
            this.SetProperty(ref this.stateData, value);
        }
    }

    public DateTime? LastSyncTime
    {
        get
        {
            return this.lastSyncTime;
        }

        protected set
        {
            this.SetProperty(ref this.lastSyncTime, value);
        }
    }

    public bool HasActivities
    {
        get => this.hasActivities;
        set
        {
            this.hasActivities = value;
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Offline always wins. While a server-busy account is tracked nothing changes here; that
    /// record is cleared only when the account's operation status changes and its ServerBusy is
    /// gone, or when State leaves ServerBusy.
    /// </summary>
    protected void UpdateStatusBarState()
    {
        if (this.application.IsOnline)
        {
            if (this.accountServerBusy == null)
            {
                var accounts = this.Accounts.ToList();

                // An operation in progress on any account shows the derived class's syncing state.
                if (accounts.Any(a => a.OperationStatus == Common.OperationStatus.InProgress))
                {
                    this.State = this.SyncingDataState;
                }
                else if (!accounts.Any(a => a.IsSynchronizing))
                {
                    this.State = StatusBarStatus.Idle;
                }
            }
        }
        else
        {
            this.State = StatusBarStatus.Offline;
        }
    }

    private void OnAlarmsDataChanged()
    {
        this.RaisePropertyChanged(nameof(this.AlarmsText));
    }

    private void SubscribeForAccountOperationStatusChanges()
    {
        // Groups status events into 100 ms windows and drops empty ones, so a burst causes one
        // update on the UI context. Only the last event of each batch is passed on, so server-busy
        // clearing is checked for that event's account alone.
        this.subscriptions.Add(Observable.Buffer(
                           Observable.FromEventPattern<EventHandler<AccountStatusChangedEventArgs>, AccountStatusChangedEventArgs>(
                               eventHandler => this.application.AccountOperationStatusChanged += eventHandler,
                               eventHandler => this.application.AccountOperationStatusChanged -= eventHandler),
                           TimeSpan.FromMilliseconds(100))
                       .Where(items => items.Count > 0)
                       .ObserveOn(SynchronizationContext.Current)
                       .Subscribe(events =>
                       {
                           if (events != null && events.Count > 0)
                           {
                               this.OnAccountOperationStatusChanged(events.Last().EventArgs);
                           }
                       }));
    }

    private void OnAccountRemoved(object sender, AccountEventArgs e)
    {
        this.UpdateStatusBarState();
    }

    private void OnIsSynchronizingChanged(object sender, AccountEventArgs e)
    {
        this.UpdateStatusBarState();
    }

    /// <summary>
    /// Only going offline is handled here; returning online is picked up by the next
    /// UpdateStatusBarState call.
    /// </summary>
    private void OnApplicationOperationStatusChanged(object sender, EventArgs e)
    {
        if (!this.application.IsOnline)
        {
            this.State = StatusBarStatus.Offline;
        }
    }

    protected virtual void OnOpenActivitiesWindow()
    {
        // Forget runs the request without awaiting it, passing the logger along.
        this.ShowActivitiesWindowInteraction.RaiseAsync(new OpenActivitiesWindowNotification()).Forget(this.logger);
    }

    private void OnAccountOperationStatusChanged(AccountStatusChangedEventArgs eventArgs)
    {
        // The busy record is dropped only when this event is for the tracked account and type and
        // that account is gone or no longer reports ServerBusy; UpdateStatusBarState then
        // recomputes the state.
        if (this.accountServerBusy != null
            && this.accountServerBusy.Account == eventArgs.Account
            && this.accountServerBusy.AccountType == eventArgs.AccountType)
        {
            var theAccount = this.Accounts.FirstOrDefault(a => a.Account == this.accountServerBusy.Account);
            if (theAccount == null
                || theAccount.ServerBusy == null)
            {
                this.accountServerBusy = null;
            }
        }

        this.UpdateStatusBarState();
    }

    public int FailedOutboxMessagesCount
    {
        get => this.failedOutboxMessagesCount;
        set => this.SetProperty(ref failedOutboxMessagesCount, value);
    }

    /// <summary>
    /// HasActivities is read again from the tracker rather than counted here; only
    /// MessageSendFailed activities change the failed outbox count, one per added or removed
    /// activity.
    /// </summary>
    private void ActivityTracker_ActivityAdded(object sender, ActivityAddedEventArgs e)
    {
        this.HasActivities = this.activityTracker.GetActivitiesCount() > 0;
        if (e.ActivityInfo.Activity == Organizer.Core.Enums.Activity.MessageSendFailed)
        {
            this.FailedOutboxMessagesCount++;
        }
    }
    private void ActivityTracker_ActivityRemoved(object sender, ActivityAddedEventArgs e)
    {
        this.HasActivities = this.activityTracker.GetActivitiesCount() > 0;
        if (e.ActivityInfo.Activity == Organizer.Core.Enums.Activity.MessageSendFailed)
        {
            this.FailedOutboxMessagesCount--;
        }
    }
}
