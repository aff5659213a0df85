/*
 * Keeps a shared alarms view model filled from the calendar application's alarm events, and shows,
 * raises and closes the single alarms window that displays it. Once StartListeningForAlarms has
 * run, triggered alarms are added, and updated or removed ones applied, on the UI dispatcher.
 * Alarms for an account that has not yet synchronized are held in a per-account cache and added
 * when that account first finishes synchronizing. The constructor follows account addition and
 * removal and hooks one-shot synchronization handlers on accounts that are not yet synchronized.
 * Every change to the alarm set raises AlarmsDataChanged, and an empty set closes the window.
 */
namespace OfficeSuite.Calendar.Wpf.Services.Alarms;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Alarms;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Messages;
using OfficeSuite.Calendar.Wpf.Collections;
using OfficeSuite.Calendar.Wpf.Extensions;
using OfficeSuite.Calendar.Wpf.ViewModels.Alarms;
using OfficeSuite.Calendar.Wpf.Windows;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using CalendarAlarmOccurrence = OfficeSuite.Calendar.Core.Alarms.CalendarAlarmOccurrence;
using ISoundPlayer = OfficeSuite.Organizer.Common.Interfaces.ISoundPlayer;

/// <summary>
/// Class responsible for managing the alarms window and its contents.
/// </summary>
public class AlarmsWindowService : IAlarmsWindowService
{
    private readonly ISoundPlayer soundPlayer;
    private readonly AlarmsViewModel alarmsViewModel;
    private readonly ICalendarApplication application;
    private readonly IDispatcher dispatcher;
    /// <summary>
    /// Alarms held back per account while that account is not synchronized;
    /// OnApplicationAlarmsTriggered fills it and CalendarAccount_SynchronizationCompleted empties
    /// it.
    /// </summary>
    private readonly DelayedAlarmsCache delayedAlarmsCache = new DelayedAlarmsCache();
    /// <summary>
    /// Stays null until the first DisplayWindow call, then is reused for every later display;
    /// OnAlarmsCollectionChanged checks for null before closing it.
    /// </summary>
    private AlarmsWindow window;

    /// <summary>
    /// Initializes a new instance of the <see cref="AlarmsWindowService"/> class.
    /// </summary>
    /// <param name="soundPlayer">The sound player for the alarm notifications.</param>
    /// <param name="alarmsViewModel">The view model for the alarms.</param>
    /// <param name="application">The calendar application.</param>
    /// <param name="dispatcher">The dispatcher for UI operations.</param>
    public AlarmsWindowService(
        ISoundPlayer soundPlayer,
        AlarmsViewModel alarmsViewModel,
        ICalendarApplication application,
        IDispatcher dispatcher)
    {
        this.soundPlayer = soundPlayer;
        this.alarmsViewModel = alarmsViewModel;
        this.application = application;
        this.dispatcher = dispatcher;

        // Weak subscriptions mean the application's events do not keep this service alive.
        // Accounts added later get their synchronization handler in OnAccountAdded rather than in
        // SubscribeToNotSynchronizedAccounts.
        WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(application.AccountAdded), OnAccountAdded);
        WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(application.AccountRemoved), OnAccountRemoved);

        // Covers only the accounts present now; each unsynchronized calendar account gets a
        // handler that runs once, when its synchronization completes.
        SubscribeToNotSynchronizedAccounts();
    }

    /// <inheritdoc />
    public event EventHandler AlarmsDataChanged;

    /// <summary>
    /// Gets a value indicating the total number of alarms.
    /// </summary>
    public int AlarmsCount => this.alarmsViewModel.Alarms.Count;

    /// <summary>
    /// Gets or sets a value indicating whether the alarms window should be shown.
    /// </summary>
    public bool EnableAlarmsWindow { get; set; }

    /// <inheritdoc />
    public void StartListeningForAlarms()
    {
        // Until this method runs, no application alarm event reaches the view model and collection
        // changes raise no AlarmsDataChanged.
        WeakEventManager<ObservableAlarmsSet, NotifyCollectionChangedEventArgs>.AddHandler(this.alarmsViewModel.Alarms, nameof(INotifyCollectionChanged.CollectionChanged), this.OnAlarmsCollectionChanged);
        WeakEventManager<ICalendarApplication, CalendarAlarmsTriggeredAction>.AddHandler(this.application, nameof(this.application.AlarmsTriggered), this.OnApplicationAlarmsTriggered);
        WeakEventManager<ICalendarApplication, CalendarAlarmsUpdatedAction>.AddHandler(this.application, nameof(this.application.AlarmsUpdated), this.ApplicationAlarmsUpdated);
        WeakEventManager<ICalendarApplication, CalendarAlarmsRemovedAction>.AddHandler(this.application, nameof(this.application.AlarmsRemoved), this.ApplicationAlarmsRemoved);
    }

    /// <inheritdoc />
    public void ShowWindowIfThereAreAlarms(bool silent)
    {
        if (this.alarmsViewModel.Alarms.Count > 0)
        {
            this.ShowWindow(silent);
        }
    }

    /// <inheritdoc />
    public void ShowWindow(bool silent)
    {
        // Queued on the dispatcher so the window is created and shown on the UI thread, whatever
        // thread calls; the call returns before the window appears.
        this.dispatcher.InvokeAsync(() => this.DisplayWindow(this.alarmsViewModel, silent));
    }

    private void SubscribeToNotSynchronizedAccounts()
    {
        foreach (var account in this.application.UserAccounts)
        {
            // Local accounts and accounts with a stored last sync time count as synchronized and
            // need no handler.
            if (!this.IsAccountSynchronized(account))
            {
                var calendarAccount = this.application.GetAccount<ICalendarAccount>(account);
                if (calendarAccount is not null)
                {
                    calendarAccount.SynchronizationCompleted += this.CalendarAccount_SynchronizationCompleted;
                }
            }
        }
    }

    private void OnAccountAdded(object sender, AccountEventArgs e)
    {
        // Every added calendar account gets the handler, synchronized or not; non-calendar
        // accounts give null and are skipped.
        var calendarAccount = this.application.GetAccount<ICalendarAccount>(e.Account);

        if (calendarAccount is not null)
        {
            calendarAccount.SynchronizationCompleted += this.CalendarAccount_SynchronizationCompleted;
        }
    }

    private void OnAccountRemoved(object sender, AccountEventArgs e)
    {
        this.alarmsViewModel.RemoveAlarms(e.Account);
    }

    private void CalendarAccount_SynchronizationCompleted(object sender, SynchronizationCompletedEventArgs e)
    {
        var account = sender as ICalendarAccount;
        if (account is not null)
        {
            // Unsubscribed on the first completion, so the handler runs once per subscription
            // whether or not alarms were waiting.
            account.SynchronizationCompleted -= this.CalendarAccount_SynchronizationCompleted;

            // Delayed alarms are flushed only when the args carry no earlier sync date, that is,
            // on the account's first synchronization. They go in as non-initial, the window opens
            // if EnableAlarmsWindow is set, and the cache entry is then dropped.
            if (!e.PreviousSyncDateUtc.HasValue && this.delayedAlarmsCache.TryGetAlarms(account.Account, out var delayedAlarms) && delayedAlarms.Count > 0)
            {
                AddToViewModel(delayedAlarms, account.Account, isInitial: false);
                this.delayedAlarmsCache.Remove(account.Account);
            }
        }
    }

    private void OnApplicationAlarmsTriggered(
        object sender,
        CalendarAlarmsTriggeredAction e)
    {
        // An empty batch is ignored and never reaches the cache or the view model.
        if (e.Alarms.Count > 0)
        {
            // Alarms for an account that has never synchronized wait in the cache; for example,
            // batches of 2 and 3 alarms become one list of 5, added after the first sync.
            if (!this.IsAccountSynchronized(e.Account))
            {
                this.delayedAlarmsCache.Add(e.Alarms, e.Account);
                return;
            }

            AddToViewModel(e.Alarms, e.Account, e.IsInitial);
        }
    }

    private void OnAlarmsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
        this.AlarmsDataChanged?.Invoke(this, null);
        // When the last alarm leaves the set, an open window is closed.
        if (sender is ObservableAlarmsSet alarmsSet && alarmsSet.Count == 0 && this.window is not null)
        {
            this.window.Close();
        }
    }

    private void ApplicationAlarmsUpdated(object sender, CalendarAlarmsUpdatedAction e)
    {
        this.dispatcher.InvokeAsync(() =>
        {
            // Runs on the dispatcher, as additions do, so every change to the view model goes
            // through the UI thread.
            this.alarmsViewModel.UpdateAlarms(e.Alarms, e.Account);
        });
    }

    private void ApplicationAlarmsRemoved(object sender, CalendarAlarmsRemovedAction e)
    {
        this.dispatcher.InvokeAsync(() =>
        {
            this.alarmsViewModel.RemoveAlarms(e.AlarmIdentifiers, e.Account);
        });
    }

    private void DisplayWindow(object dataContext, bool silent)
    {
        if (this.window is null)
        {
            // One window instance is kept and rebound to the view model on each display.
            this.window = new AlarmsWindow();
        }

        this.window.DataContext = dataContext;

        if (this.window.WindowState == WindowState.Minimized)
        {
            this.window.WindowState = WindowState.Normal;
        }

        if (!silent)
        {
            // The sound plays only for non-silent displays; AddToViewModel always displays
            // non-silently.
            this.soundPlayer.Play(Sound.NewAlarm);
        }

        this.window.Topmost = true;
        this.window.Show();
        // Topmost is set for Show and cleared in a later dispatcher turn, so the window comes to
        // the front once without staying above other windows afterwards.
        this.window.Dispatcher.BeginInvoke(() => this.window.Topmost = false);
        this.window.Activate();
        this.window.Flash();
    }

    private bool IsAccountSynchronized(Account account)
    {
        bool isAccountSynchronized = false;
        var calendarAccount = this.application.GetAccount<ICalendarAccount>(account);
        if (calendarAccount is not null)
        {
            // An account counts as synchronized when it is local or its LastSyncDateTimeUTC
            // setting differs from that setting's default; an account that is not a calendar
            // account gives false.
            if (calendarAccount.IsLocal || calendarAccount.Settings.LastSyncDateTimeUTC != CalendarAccountSettingsDefinitions.LastSyncDateTimeUTC.DefaultValue)
            {
                isAccountSynchronized = true;
            }
        }

        return isAccountSynchronized;
    }

    private void AddToViewModel(IReadOnlyList<CalendarAlarmOccurrence> alarms, Account account, bool isInitial)
    {
        // Adding and displaying run together on the dispatcher, so the window is shown only after
        // the alarms are in the view model.
        this.dispatcher.InvokeAsync(() =>
        {
            this.alarmsViewModel.AddAlarms(alarms, account, isInitial);
            // With EnableAlarmsWindow false, the alarms are still added but no window is shown.
            if (this.EnableAlarmsWindow)
            {
                this.DisplayWindow(this.alarmsViewModel, silent: false);
            }
        });
    }

    private class DelayedAlarmsCache
    {
        private readonly Dictionary<Account, List<CalendarAlarmOccurrence>> alarmsMap = new();

        public void Add(IReadOnlyList<CalendarAlarmOccurrence> alarms, Account account)
        {
            if (!this.alarmsMap.ContainsKey(account))
            {
                // The first batch is copied into a new list, so appending later batches never
                // changes the caller's list; later batches are appended as they come, duplicates
                // included.
                this.alarmsMap[account] = alarms.ToList();
            }
            else
            {
                this.alarmsMap[account].AddRange(alarms);
            }
        }

        public bool TryGetAlarms(Account account, out List<CalendarAlarmOccurrence> delayedAlarms)
        {
            return this.alarmsMap.TryGetValue(account, out delayedAlarms);
        }

        public bool Remove(Account account)
        {
            return this.alarmsMap.Remove(account);
        }
    }
}
