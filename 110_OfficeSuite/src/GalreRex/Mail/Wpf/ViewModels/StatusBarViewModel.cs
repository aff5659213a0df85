/*
 * Backs a mail status bar by turning application, account and activity-tracker events into a
 * bindable State, a localized StateText and a HasActivities flag. Account-state and
 * successful-operation events are buffered in 100 ms windows, moved to the dispatcher, and only
 * the last event of each window is handled. Synchronizing, account-removal and application-state
 * events arrive through weak handlers and recompute the synchronizing flag before the status. A
 * 10-second timer makes bindings re-read StateText. Cleanup detaches the activity-tracker handlers
 * and disposes the Rx subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MiraLor.Localization;
using GalreRex.Framework;
using GalreRex.Mail.Core;
using GalreRex.Mail.Core.Enums;
using GalreRex.Mail.Core.EventArguments;
using GalreRex.Mail.Wpf.Core;
using GalreRex.Mail.Wpf.Extensions;
using GalreRex.Mail.Wpf.Utils;
using GalreRex.Mail.Wpf.Windows.Services;
using System.Reactive.Linq;
using System.Windows;

namespace GalreRex.Mail.Wpf.ViewModels
{
    public class StatusBarViewModel : ViewModelHandling
    {
        private const int MinutesRangeToShowExactUpdateTime = -5;

        private readonly IApplication application;
        private readonly IApplicationActivityTracker activityTracker;
        private readonly IActivitiesWindowService activitiesWindowService;
        private readonly ILocalization localization;

        /// <summary>
        /// Holds the Rx subscriptions so Cleanup can dispose them together, which removes the
        /// handlers that FromEventPattern attached and stops the timer.
        /// </summary>
        private CompositeDisposable subscriptions = new CompositeDisposable();

        private bool isSynchronizing;
        /// <summary>
        /// Local time of the last successful mail operation, or null when the stored setting was
        /// DateTime.MinValue, meaning none was recorded.
        /// </summary>
        private DateTime? lastSyncTime;
        private double currentProgress;
        private bool progressVisibility;
        private StatusBarStatus state;

        /// <summary>
        /// Starts true but is overwritten in the constructor from the tracker's current activities.
        /// </summary>
        private bool hasActivities = true;

        public StatusBarViewModel(
            IMessageBroker messageBroker,
            IApplication application,
            IApplicationActivityTracker activityTracker,
            IActivitiesWindowService activitiesWindowService,
            ILocalization localization,
            IExceptionHelper exceptionHelper)
            : base(exceptionHelper)
        {
            this.localization = localization;

            // The cast throws InvalidCastException if the broker does not also implement
            // IMessenger.
            MessengerInstance = (IMessenger)messageBroker;
            this.application = application;
            State = StatusBarStatus.Idle;
            // The setting holds a UTC value, so it is converted to local time for display, and
            // MinValue maps to null.
            lastSyncTime = application.Settings.LastSuccessfullMailOperationDateUtc == DateTime.MinValue
                               ? null
                               : (DateTime?)application.Settings.LastSuccessfullMailOperationDateUtc.ToLocalTime();

            subscriptions.Add(
                Observable.FromEventPattern<EventHandler<MailAccountStateChangedEventArgs>, MailAccountStateChangedEventArgs>(h => application.AccountStateChanged += h, h => application.AccountStateChanged -= h)
                    .Buffer(TimeSpan.FromMilliseconds(100))
                    .ObserveOnDispatcher()
                    .Subscribe(events =>
                                   {
                                        // Buffer emits a list at the end of every window even when
                                        // no event arrived, so empty lists are skipped, and
                                        // several events in one window collapse to the last one.
                                        if (events != null && events.Count > 0)
                                        {
                                            var last = events.Last();
                                            MailAccountStateChanged(last.Sender, last.EventArgs);
                                        }
                                   }));

            subscriptions.Add(
                Observable.FromEventPattern<EventHandler<MailOperationSuccessfullyExecutedEventArgs>, MailOperationSuccessfullyExecutedEventArgs>(h => application.MailOperationSuccessfullyExecuted += h, h => application.MailOperationSuccessfullyExecuted -= h)
                    .Buffer(TimeSpan.FromMilliseconds(100))
                    .ObserveOnDispatcher()
                    .Subscribe(events =>
                                   {
                                        if (events != null && events.Count > 0)
                                        {
                                            var last = events.Last();
                                            MailOperationSuccessfullyExecuted(last.Sender, last.EventArgs);
                                        }
                                   }));

            this.activityTracker = activityTracker;
            // Seeds the flag from the tracker's current activities before the added and emptied
            // events keep it current.
            HasActivities = activityTracker.GetActivities().Any();
            activityTracker.ActivityAdded += TrackerActivityAdded;
            activityTracker.ActivitiesCollectionEmpty += ActivityTracker_ActivitiesCollectionEmpty;
            this.activitiesWindowService = activitiesWindowService;
            OpenActivitiesWindowCommand = new RelayCommand(OnOpenActivitiesWindow);

            // WeakEventManager holds the listener weakly, so these subscriptions do not keep the
            // view model alive.
            WeakEventManager<IApplication, ApplicationStateChangedEventArgs>.AddHandler(application, "StateChanged", OnApplicationStateChanged);
            WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, "IsSynchronizingChanged", OnIsSynchronizingChanged);
            WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, "AccountRemoved", OnAccountRemoved);

            // Raising StateText every 10 seconds makes bindings re-read it while State and
            // lastSyncTime stay unchanged.
            subscriptions.Add(Observable.Interval(TimeSpan.FromSeconds(10)).ObserveOnDispatcher().Subscribe(x => { RaisePropertyChanged("StateText"); }));
        }

        private void OnAccountRemoved(object sender, AccountEventArgs e)
        {
            // The flag must be recomputed first because UpdateStatusBarState reads it.
            UpdateIsSynchronizing();
            UpdateStatusBarState();
        }

        private void OnIsSynchronizingChanged(object sender, AccountEventArgs e)
        {
            UpdateIsSynchronizing();
            UpdateStatusBarState();
        }

        private void UpdateIsSynchronizing()
        {
            // Recomputed from scratch by OR-ing every account's flag, so it is false when there
            // are no accounts or none is synchronizing.
            isSynchronizing = false;

            foreach (IMailAccount mailAccount in application.MailAccounts)
            {
                isSynchronizing |= mailAccount.IsSynchronizing;
            }
        }

        private void OnApplicationStateChanged(object sender, ApplicationStateChangedEventArgs e)
        {
            // Only the Offline transition is handled here, and a return to Online is shown once an
            // account or synchronizing event recomputes the status.
            if (e.State == ApplicationState.Offline)
                State = StatusBarStatus.Offline;
        }

        private void ActivityTracker_ActivitiesCollectionEmpty(object sender, EventArgs e)
        {
            HasActivities = false;
        }

        private void TrackerActivityAdded(object sender, ActivityAddedEventArgs e)
        {
            HasActivities = true;
        }

        public RelayCommand OpenActivitiesWindowCommand { get; set; }

        private void OnOpenActivitiesWindow()
        {
            activitiesWindowService.ShowWindow();
        }

        /// <summary>
        /// Checks in priority order: any account syncing folders wins over any account syncing
        /// messages, which wins over Idle. When online and still synchronizing but with no account
        /// in either sync state, State is left as it was.
        /// </summary>
        private void UpdateStatusBarState()
        {
            if (application.State == ApplicationState.Online)
            {
                IEnumerable<IMailAccount> accounts = application.MailAccounts;

                if (accounts.Any(a => a.State == MailAccountState.SynchronizingFolders))
                {
                    State = StatusBarStatus.SyncingFolders;
                    return;
                }
                if (accounts.Any(a => a.State == MailAccountState.SynchronizingMessages))
                {
                    State = StatusBarStatus.SyncingMessages;
                    return;
                }
                if (!isSynchronizing)
                {
                    State = StatusBarStatus.Idle;
                    return;
                }
            }
            else
            {
                State = StatusBarStatus.Offline;
            }
        }

        private void MailAccountStateChanged(object sender, MailAccountStateChangedEventArgs e)
        {
            UpdateStatusBarState();
        }

        private void MailOperationSuccessfullyExecuted(object sender, MailOperationSuccessfullyExecutedEventArgs e)
        {
            // The new time is shown only in Idle or Offline, so StateText is raised for bindings
            // to re-read it.
            lastSyncTime = e.TimeOfExecution;
            RaisePropertyChanged("StateText");
        }

        public double CurrentProgress
        {
            get { return currentProgress; }
            private set
            {
                if (currentProgress != value)
                {
                    currentProgress = value;
                    RaisePropertyChanged(() => CurrentProgress);
                }
            }
        }

        public bool ProgressVisibility
        {
            get { return progressVisibility; }
            private set
            {
                if (progressVisibility != value)
                {
                    progressVisibility = value;
                    RaisePropertyChanged(() => ProgressVisibility);
                }
            }
        }

        /// <summary>
        /// The setter ignores repeated values and otherwise also raises StateText, since that text
        /// is derived from State.
        /// </summary>
        public StatusBarStatus State
        {
            get { return state; }
            private set
            {
                if (state != value)
                {
                    state = value;
                    RaisePropertyChanged("State");
                    RaisePropertyChanged("StateText");
                }
            }
        }

        public string StateText
        {
            get
            {
                // In Idle or Offline with a known sync time, the text shows that time, for example
                // a 14:05 sync becomes the localized last-sync-time format filled with 14:05 in
                // the current culture's short time.
                if (State == StatusBarStatus.Idle || State == StatusBarStatus.Offline)
                {
                    if (lastSyncTime != null && lastSyncTime != DateTime.MinValue)
                    {
                        return String.Format(
                            localization.Localize("OSM_Status_LastSyncTime"),
                            lastSyncTime.Value.ToShortTimeString());
                    }
                }
                // Otherwise the resource key is built from the enum name, so SyncingFolders looks
                // up OSM_Status_SyncingFolders, and every StatusBarStatus value needs a matching
                // key.
                return localization.Localize(String.Format("OSM_Status_{0}", State));
            }
        }

        public bool HasActivities
        {
            get
            {
                return hasActivities;
            }

            set
            {
                // Unlike the other setters this raises the notification even when the value is
                // unchanged.
                hasActivities = value;
                RaisePropertyChanged("HasActivities");
            }
        }

        #region Cleanup

        /// <summary>
        /// Detaches the tracker handlers and disposes the Rx subscriptions before the base cleanup
        /// runs.
        /// </summary>
        public override void Cleanup()
        {
            activityTracker.ActivityAdded -= TrackerActivityAdded;
            activityTracker.ActivitiesCollectionEmpty -= ActivityTracker_ActivitiesCollectionEmpty;
            subscriptions.Dispose();
            base.Cleanup();
        }

        #endregion
    }
}
