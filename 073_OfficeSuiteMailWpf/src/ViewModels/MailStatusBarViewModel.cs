/*
 * Keeps the mail status bar's item count and last-sync time current. A one-way binding copies the
 * mail list's Count into ItemsCount. Folder-synchronization-completed events from the mail
 * application are gathered in 100 ms windows, and only the last event of each window is handled,
 * on the synchronization context that was current when the constructor ran. Both the subscriptions
 * and the bindings are disposed when the application raises ShutdownStarting.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;
using OfficeSuite.Framework;
using OfficeSuite.Framework.DataBinding;
using IApplicationActivityTracker = OfficeSuite.Organizer.Wpf.Core.IApplicationActivityTracker;
using SyncContext = System.Threading.SynchronizationContext;
using System;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailStatusBarViewModel : StatusBarViewModelBase
    {
        private readonly MainLayoutMailListViewModel2 emailListViewModel;
        private int itemsCount;
        private readonly List<Binding> bindings = new List<Binding>();

        public MailStatusBarViewModel(
            IMailApplication application,
            ILogger logger,
            IApplicationActivityTracker activityTracker,
            IExceptionHelper exceptionHelper,
            MainLayoutMailListViewModel2 emailListViewModel,
            MailMessageZoomViewModel zoomViewModel,
            IAlarmsWindowService alarmsWindowService)
            : base(application, logger, exceptionHelper, alarmsWindowService, activityTracker)
        {
            // WeakEventManager holds the handler weakly, so subscribing to the application's
            // shutdown event does not by itself keep this view model alive.
            WeakEventManager<IApplication, EventArgs>.AddHandler(
                application, nameof(IApplication.ShutdownStarting),
                (s, e) => Cleanup());
            // The binding reads the constructor parameter rather than the field, so it works even
            // though the field is assigned a few lines later; it is disposed in Cleanup.
            bindings.Add(Binding.BindOneWay(() => emailListViewModel.Count, () => ItemsCount, emailListViewModel.Count));
            SubscribeForMailSuccessfullyExecutedOperations(application);
            HasActivities = activityTracker.GetActivities().Any();
            this.emailListViewModel = emailListViewModel;
            ZoomViewModel = zoomViewModel;
        }

        /// <summary>
        /// Tells the base status bar which syncing state to show and, below, that it tracks mail
        /// accounts only.
        /// </summary>
        protected override StatusBarStatus SyncingDataState => StatusBarStatus.SyncingMessages;

        public override int ItemsCount
        {
            get => itemsCount;
            set => SetProperty(ref itemsCount, value, nameof(ItemsCount));
        }

        protected override IEnumerable<IAccount> Accounts => application.GetAccounts<IMailAccount>();

        protected override AccountType AccountType => AccountType.Mail;

        protected override void OnOpenActivitiesWindow()
        {
            base.OnOpenActivitiesWindow();
        }

        private void SubscribeForMailSuccessfullyExecutedOperations(IMailApplication mailApplication)
        {
            // Buffer emits a list every 100 ms even when nothing happened; the Where drops those
            // empty lists so the subscriber runs only after real synchronization activity.
            subscriptions.Add(
                Observable.FromEventPattern<EventHandler<MailAccountFolderSynchronizationCompletedEventArgs>, MailAccountFolderSynchronizationCompletedEventArgs>(
                        h => mailApplication.MailFolderSynchronizationCompleted += h,
                        h => mailApplication.MailFolderSynchronizationCompleted -= h)
                    .Buffer(TimeSpan.FromMilliseconds(100))
                    .Where(items => items.Count > 0)
                    .ObserveOn(SyncContext.Current)
                    .Subscribe(events =>
                    {
                        if (events == null || events.Count <= 0)
                        {
                            return;
                        }

                        // Only the last event of a batch matters. For example, if three folders
                        // from two accounts finish within 100 ms, only the last event's account
                        // updates LastSyncTime.
                        var lastActionEvent = events.Last();
                        MailFolderSynchronizationCompleted(lastActionEvent.Sender, lastActionEvent.EventArgs);
                    }));
        }

        /// <summary>
        /// Leaves LastSyncTime unchanged if the account is no longer known or has never synced.
        /// Otherwise it converts the stored UTC time to local time.
        /// </summary>
        private void MailFolderSynchronizationCompleted(object sender, MailAccountFolderSynchronizationCompletedEventArgs e)
        {
            var account = application.GetAccount<IMailAccount>(e.Account);

            if (account == null)
            {
                return;
            }

            if (account.LastSyncDateUtc.HasValue)
            {
                LastSyncTime = account.LastSyncDateUtc.Value.ToLocalTime();
            }
        }
        /// <summary>
        /// Runs once on ShutdownStarting and releases the base class's subscription set and every
        /// binding this class created.
        /// </summary>
        private void Cleanup()
        {
            subscriptions.Dispose();
            bindings.ForEach(b => b.Dispose());
        }
    }
}
