/*
 * Merges change notifications from every calendar account into batched DatasetEvent raises on the
 * subscribing thread's synchronization context. Each calendar account contributes dataset created,
 * updated and deleted streams, plus folder updates that touch colour or checked state. These are
 * merged, gathered into 100 ms batches and delivered as a list of dataset actions. When an account
 * is added or removed, the merged subscription is rebuilt and an empty list is raised.
 */
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Messages;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;

namespace OfficeSuite.Calendar.Wpf.Services
{
    internal class CalendarDatasetEventListener : ICalendarDatasetEventListener
    {
        private readonly IApplication application;
        /// <summary>
        /// Holds the one live merged subscription, which Resubscribe replaces whenever the account
        /// list changes.
        /// </summary>
        private IDisposable eventsObservable;

        public CalendarDatasetEventListener(IApplication application)
        {
            this.application = application;

            // Subscribes before hooking account events, so a later Resubscribe always has a
            // subscription to dispose. SynchronizationContext.Current is read here, so
            // construction needs a thread with a context, such as the UI thread.
            eventsObservable = SubscribeToAccountEvents();

            application.AccountAdded += Application_AccountAdded;
            application.AccountRemoved += Application_AccountRemoved;
        }

        public event EventHandler<List<CalendarEventDatasetAction>> DatasetEvent;

        private IDisposable SubscribeToAccountEvents()
        {
            var observableCollection = new List<IObservable<object>>();

            // Only accounts present at this moment are watched, and those that are not calendar
            // accounts are skipped; later accounts are picked up by Resubscribe.
            foreach (var storageAccount in application.UserAccounts)
            {
                if (application.GetAccount<ICalendarAccount>(storageAccount) is ICalendarAccount calendarAccount)
                {
                    observableCollection.Add(Observable.FromEventPattern<EventHandler<CalendarEventDatasetCreatedAction>, EventArgs>(
                        h => calendarAccount.EventDatasetCreated += h,
                        h => calendarAccount.EventDatasetCreated -= h));

                    observableCollection.Add(Observable.FromEventPattern<EventHandler<CalendarEventDatasetUpdatedAction>, EventArgs>(
                        h => calendarAccount.EventDatasetUpdated += h,
                        h => calendarAccount.EventDatasetUpdated -= h));

                    observableCollection.Add(Observable.FromEventPattern<EventHandler<CalendarEventDatasetDeletedAction>, EventArgs>(
                        h => calendarAccount.EventDatasetDeleted += h,
                        h => calendarAccount.EventDatasetDeleted -= h));

                    // These items are EventPattern of FolderUpdated rather than EventPattern of
                    // EventArgs, so the filter at delivery drops them. A batch holding only folder
                    // changes therefore still raises DatasetEvent, with an empty list.
                    observableCollection.Add(Observable.FromEventPattern<EventHandler<FolderUpdated<OfficeSuite.Organizer.Common.Interfaces.IFolder>>, FolderUpdated<OfficeSuite.Organizer.Common.Interfaces.IFolder>>(
                        h => calendarAccount.FolderUpdated += h,
                        h => calendarAccount.FolderUpdated -= h)
                        .Where(args => args.EventArgs.UpdatedProperties.Contains(nameof(OfficeSuite.Calendar.Storage.Entities.Folder.Color))
                                    || args.EventArgs.UpdatedProperties.Contains(nameof(OfficeSuite.Organizer.Common.Interfaces.IFolder.IsChecked))));
                }
            }

            // Buffer emits every 100 ms even when idle, so the Count filter suppresses empty
            // windows. Three dataset events arriving within one window produce one DatasetEvent
            // raise carrying three actions.
            return observableCollection
                .Merge()
                .Buffer(TimeSpan.FromMilliseconds(100))
                .Where(items => items.Count > 0)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(
                    events => 
                    {
                    // Keeps only payloads that are CalendarEventDatasetAction instances, in
                    // arrival order.
                    var datasetActions = events.OfType<EventPattern<EventArgs>>().Select(e => e.EventArgs).OfType<CalendarEventDatasetAction>().ToList();
                    DatasetEvent?.Invoke(this, datasetActions);
                    });
        }

        private void Application_AccountRemoved(object sender, AccountEventArgs e)
        {
            Resubscribe();
            // The empty list signals subscribers to refresh, since no specific dataset action
            // applies.
            DatasetEvent?.Invoke(this, new List<CalendarEventDatasetAction>());
        }

        private void Application_AccountAdded(object sender, AccountEventArgs e)
        {
            Resubscribe();
            DatasetEvent?.Invoke(this, new List<CalendarEventDatasetAction>());
        }

        private void Resubscribe()
        {
            // The new subscription is made before the old one is disposed, so events are not
            // missed during the swap. Errors thrown while disposing the old subscription are
            // ignored.
            IDisposable observerSub = SubscribeToAccountEvents();
            try
            {
                eventsObservable?.Dispose();
            }
            catch { }

            eventsObservable = observerSub;
        }
    }
}
