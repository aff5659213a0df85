/*
 * Contacts status bar that copies the contact list's Count into ItemsCount through a one-way
 * binding and updates LastSyncTime when contact folder synchronization completes. Sync completion
 * events are buffered in 100 ms windows, and empty windows are dropped. Each batch is passed to
 * the synchronization context captured at subscription, and only its last event is handled. The
 * base class gets the accounts of type IContactsAccount, the AccountType Contacts and the
 * SyncingContacts status.
 */
using OfficeSuite.Contacts.Core;
using OfficeSuite.Framework;
using OfficeSuite.Framework.DataBinding;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using Account = OfficeSuite.Organizer.Common.Data.Account;

namespace OfficeSuite.Contacts.Wpf.ViewModels
{
    public class ContactsStatusBarViewModel : StatusBarViewModelBase
    {
        private int itemsCount;
        /// <summary>
        /// Keeps the count binding referenced for the lifetime of this view model.
        /// </summary>
        private readonly List<Binding> bindings = new();

        public ContactsStatusBarViewModel(
            IContactsApplication application,
            ILogger logger,
            IExceptionHelper exceptionHelper,
            ContactsZoomViewModel zoomViewModel,
            IAlarmsWindowService alarmsWindowService,
            IApplicationActivityTracker activityTracker,
            ContactsListLayoutViewModel contactsListLayoutViewModel) : base(
                application,
                logger,
                exceptionHelper,
                alarmsWindowService,
                activityTracker)
        {
            this.ZoomViewModel = zoomViewModel;
            // Passes the list's current Count as the third argument, next to the source and target
            // expressions.
            this.bindings.Add(
                Binding.BindOneWay(
                    () => contactsListLayoutViewModel.Count,
                    () => this.ItemsCount,
                    contactsListLayoutViewModel.Count));
            // The subscription is stored in the base class's subscriptions collection.
            this.SubscribeForCalendarSynchronizationCompleted(application);
        }

        protected override StatusBarStatus SyncingDataState => StatusBarStatus.SyncingContacts;

        private void SubscribeForCalendarSynchronizationCompleted(IContactsApplication contactsApplication)
        {
            // SynchronizationContext.Current is read when this method runs, so the handler reaches
            // the UI thread only if the view model is built on that thread.
            this.subscriptions.Add(
            Observable.FromEventPattern<EventHandler<AccountFolderSynchronizationCompletedEventArgs>, AccountFolderSynchronizationCompletedEventArgs>(
                                  h => contactsApplication.ContactsFolderSynchronizationCompleted += h,
                                  h => contactsApplication.ContactsFolderSynchronizationCompleted -= h)
                            .Buffer(TimeSpan.FromMilliseconds(100))//buffer the events raised within 100 ms
                            .Where(items => items.Count > 0)
                            .ObserveOn(SynchronizationContext.Current!)//observe on the UI thread
                            .Subscribe(events =>
                            {
                                // Only the newest event counts; for example, three folders that
                                // finish within 100 ms give one call, using the third event.
                                if (events != null && events.Count > 0)
                                {
                                    var lastMsg = events.Last();
                                    this.ContactsFolderSynchronizationCompleted(lastMsg.Sender, lastMsg.EventArgs);
                                }
                            }));
        }

        /// <summary>
        /// Ignores accounts that are not found or have never synchronized, and shows the last sync
        /// time converted from UTC to local time.
        /// </summary>
        private void ContactsFolderSynchronizationCompleted(object sender, AccountFolderSynchronizationCompletedEventArgs e)
        {
            var account = application.GetAccount<IContactsAccount>(e.Account);
            if (account != null)
            {
                if (account.LastSyncDateUtc.HasValue)
                {
                    this.LastSyncTime = account.LastSyncDateUtc.Value.ToLocalTime();
                }
            }
        }

        /// <summary>
        /// Written by the one-way binding from the contact list's Count.
        /// </summary>
        public override int ItemsCount
        {
            get { return itemsCount; }
            set
            {
                SetProperty(ref itemsCount, value);
            }
        }

        protected override IEnumerable<IAccount> Accounts => this.application.GetAccounts<IContactsAccount>();
        protected override AccountType AccountType => Organizer.Common.Enums.AccountType.Contacts;
    }
}
