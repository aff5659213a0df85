/*
 * Keeps a sorted, grouped list of lightweight appointments for a set of calendar accounts in step
 * with those accounts' change events. The constructor subscribes to the created, updated, deleted
 * and indexed events of each account it can resolve, then loads the initial data. Dispose removes
 * the same subscriptions. Each handler reads the affected appointments again from the account's
 * data service, passes them through FilterItemsAsync, and then adds, removes or updates entries in
 * CollectionView. The sort type picks both the comparer and the grouping for the bridge view, and
 * the explicit interface members forward to the base class.
 */
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Enums;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Messages;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Enums;
using OfficeSuite.Calendar.Wpf.CollectionView.Groups;
using OfficeSuite.Calendar.Wpf.Services;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Threading;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Wpf.CollectionView
{
    /// <summary>
    /// Items are AppointmentLight entities, addressed by account and Id; enumeration hands out
    /// AppointmentLightViewModel instances produced by the bridge view.
    /// </summary>
    internal class AppointmentsListDataManager : ListDataManagerBase<ICalendarAccount, AppointmentLight>, IObservableAccountItemCollection<AppointmentLightViewModel>
    {
        private readonly IAppointmentViewModelFactory appointmentViewModelFactory;
        private readonly IThreadPoolDispatcher threadPoolDispatcher;
        /// <summary>
        /// Nonzero while UpdateAppointment is running CollectionView.Update; any UpdateAppointment
        /// call made during that time is skipped, not queued.
        /// </summary>
        private int reentrancyCounter;

        public AppointmentsListDataManager(
           ListQueryOptions options,
           SortDirection sortDirection,
           SortType sortType,
           IAppointmentViewModelFactory appointmentViewModelFactory,
           ICalendarApplication application,
           ILogger logger,
           IThreadPoolDispatcher threadPoolDispatcher,
            IQueryExpressionBuilder<AppointmentLight> queryExpressionBuilder,
            IDataManagerDataLoader<AppointmentLight> dataLoader)
            : base(
                  options,
                  sortDirection,
                  sortType,
                   (IApplication)application,
                  logger,
                  threadPoolDispatcher,
                  queryExpressionBuilder,
                  dataLoader,
                  new QueryOptionsFactory())
        {
            // Dispose later walks options.Accounts to find the accounts to unsubscribe from, so
            // the options must be kept.
            this.options = options;
            this.appointmentViewModelFactory = appointmentViewModelFactory;
            this.threadPoolDispatcher = threadPoolDispatcher;

            // Accounts that the application cannot resolve to an ICalendarAccount are skipped and
            // get no live updates.
            foreach (var account in options.Accounts)
            {
                var calendarAccount = application.GetAccount<ICalendarAccount>(account);

                if (calendarAccount != null)
                {
                    calendarAccount.EventDatasetDeleted += CalendarAccount_EventDatasetDeleted;
                    calendarAccount.EventDatasetCreated += CalendarAccount_EventDatasetCreated;
                    calendarAccount.EventDatasetUpdated += CalendarAccount_EventDatasetUpdated;
                    calendarAccount.EventIndexed += CalendarAccount_EventIndexed;
                }
            }

            // The initial data is loaded only after every subscription is in place.
            data = LoadFromDatabase();
        }

        /// <summary>
        /// Takes only the Add operations from the index results, reads their event ids back as
        /// appointments and treats them like newly created events. Because the handler is async
        /// void, every exception, cancellation included, is caught and logged here instead of
        /// escaping.
        /// </summary>
        private async void CalendarAccount_EventIndexed(object sender, CalendarEventIndexedEventArgs e)
        {
            try
            {
                if (sender is ICalendarAccount calendarAccount)
                {
                    var deleteEvents = e.IndexOperations.Where(x => x.OperationType == IndexOperationType.Add).ToList();

                    if (deleteEvents.Any())
                    {
                        var notFiltered = deleteEvents.Select(x => x.EventId);

                        // Index operations carry only ids, so the full appointments are read from
                        // the account's data service.
                        var events = calendarAccount.AppointmentLightDataService.GetAppointments(notFiltered);
                        await HandleEventCreated(calendarAccount.Account, events);
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogException(exception);
            }
        }

        /// <summary>
        /// Cancellation is dropped silently; other failures are logged, since an async void handler
        /// has no caller to receive them.
        /// </summary>
        private async void CalendarAccount_EventDatasetCreated(object sender, CalendarEventDatasetCreatedAction e)
        {
            try
            {
                if (sender is ICalendarAccount calendarAccount)
                {
                    // One unique identifier can return more than one appointment, and each one
                    // that passes the filter is added.
                    var events = calendarAccount.AppointmentLightDataService.GetAppointments(e.UniqueIdentifier);
                    await HandleEventCreated(calendarAccount.Account, events);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                logger.LogException(exception);
            }
        }

        /// <summary>
        /// Brings the list in line with the stored state of one event after it changed;
        /// cancellation is dropped and other errors are logged.
        /// </summary>
        private async void CalendarAccount_EventDatasetUpdated(object sender, CalendarEventUpdatedAction e)
        {
            try
            {
                if (sender is ICalendarAccount calendarAccount)
                {
                    var events = calendarAccount.AppointmentLightDataService.GetAppointments(e.UniqueIdentifier);
                    await HandleEventUpdated(calendarAccount.Account, events, e.UniqueIdentifier);
                }
            }
            catch (OperationCanceledException)
            {
                // throw it away
            }
            catch (Exception exception)
            {
                logger.LogException(exception);
            }
        }

        /// <summary>
        /// Runs synchronously because removal needs no data lookup, only the entries already in the
        /// list.
        /// </summary>
        private void CalendarAccount_EventDatasetDeleted(object sender, CalendarEventDatasetDeletedAction e)
        {
            try
            {
                if (sender is ICalendarAccount calendarAccount)
                {
                    HandleEventDatasetDeleted(calendarAccount.Account, e.UniqueIdentifier);
                }
            }
            catch (OperationCanceledException)
            {
                // throw it away
            }
            catch (Exception exception)
            {
                logger.LogException(exception);
            }
        }

        /// <summary>
        /// Only the appointments that pass FilterItemsAsync are added to the view.
        /// </summary>
        private async Task HandleEventCreated(Account account, IEnumerable<AppointmentLight> appointments)
        {
            appointments = await FilterItemsAsync(account, appointments, true);

            foreach (var message in appointments)
            {
                CollectionView.Add(message);
            }
        }

        /// <summary>
        /// Diffs the stored appointments against the listed ones with the same unique identifier,
        /// matching by Id. Example: the list holds Ids 1 and 2 and the filtered data holds 2 and 3.
        /// Id 1 is removed, Id 3 is added through HandleEventCreated, and only Id 2 goes on to the
        /// sync-flag checks below.
        /// </summary>
        private async Task HandleEventUpdated(Account account, IEnumerable<AppointmentLight> appointments, string uniqueIdentifier)
        {
            appointments = await FilterItemsAsync(account, appointments, true);

            var currentAppointments = this.Where(a => a.UniqueIdentifier == uniqueIdentifier).ToList();
            var removedAppointments = currentAppointments.Where(x => !appointments.Any(y => x.Id == y.Id)).ToList();
            var addedAppointments = appointments.Where(x => !currentAppointments.Any(y => x.Id == y.Id)).ToList();

            foreach (var currentAppointment in removedAppointments)
            {
                CollectionView.Remove(account, currentAppointment.Id);
            }

            if (addedAppointments.Any())
            {
                await HandleEventCreated(account, addedAppointments);
            }

            // Only items that were already in the list are sorted into create, remove and update
            // by their sync flags.
            var appointmentsMarkedToHandle = appointments.Except(addedAppointments).ToList();

            // A change that came only from the server, with no device change and no response
            // update, goes through the create path again instead of an in-place update.
            var appointmentsMarkedForCreation = appointmentsMarkedToHandle.Where(
                    x => x.SyncFlag.HasFlag(SyncFlag.UpdatedFromServer) &&
                    !x.SyncFlag.HasFlag(SyncFlag.UpdatedFromDevice) &&
                    !x.SyncFlag.HasFlag(SyncFlag.ResponsesUpdated))
                .ToList();

            // Removal runs after creation, so an item that matches both rules ends up out of the
            // view.
            var appointmentsMarkedForRemove = appointmentsMarkedToHandle.Where(x => x.SyncFlag.HasFlag(SyncFlag.MarkedForRemove)).ToList();

            // Whatever is neither created again nor removed is updated in place.
            var appointmentsMarkedForUpdate = appointmentsMarkedToHandle.Except(appointmentsMarkedForCreation.Union(appointmentsMarkedForRemove)).ToList();

            if (appointmentsMarkedForCreation.Any())
            {
                await HandleEventCreated(account, appointmentsMarkedForCreation);
            }

            foreach (var message in appointmentsMarkedForRemove)
            {
                CollectionView.Remove(account, message.Id);
            }

            if (appointmentsMarkedForUpdate.Any())
            {
                foreach (var message in appointmentsMarkedForUpdate)
                {
                    // Skips items that the view no longer holds.
                    if (CollectionView.Contains(account, message.Id))
                    {
                        UpdateAppointment(account, message);
                    }
                }
            }
        }

        /// <summary>
        /// The counter makes the update non-reentrant: if CollectionView.Update leads back here,
        /// the nested call does nothing. The finally block resets the counter even when Update
        /// throws.
        /// </summary>
        private void UpdateAppointment(Account account, AppointmentLight appointment)
        {
            if (reentrancyCounter == 0)
            {
                try
                {
                    reentrancyCounter++;
                    CollectionView.Update(appointment);
                }
                finally
                {
                    reentrancyCounter--;
                }
            }
        }

        /// <summary>
        /// Removes every listed appointment that carries the deleted unique identifier. ToList
        /// copies the matches first, so removing entries does not disturb the enumeration.
        /// </summary>
        private void HandleEventDatasetDeleted(Account account, string uniqueIdentifier)
        {
            var appointments = this.Where(a => a.UniqueIdentifier == uniqueIdentifier).ToList();

            foreach (var appointment in appointments)
            {
                CollectionView.Remove(account, appointment.Id);
            }
        }

        /// <summary>
        /// Resolves each account in options.Accounts again through the application and removes the
        /// same four handlers the constructor added.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var account in options.Accounts)
                {
                    var calendarAccount = application.GetAccount<ICalendarAccount>(account);

                    if (calendarAccount != null)
                    {
                        calendarAccount.EventDatasetDeleted -= CalendarAccount_EventDatasetDeleted;
                        calendarAccount.EventDatasetCreated -= CalendarAccount_EventDatasetCreated;
                        calendarAccount.EventDatasetUpdated -= CalendarAccount_EventDatasetUpdated;
                        calendarAccount.EventIndexed -= CalendarAccount_EventIndexed;
                    }
                }
            }
        }

        /// <summary>
        /// Generic helper that lets each grouping's group type flow into
        /// AppointmentsBridgeGroupCollectionView; TGroup must be an AppointmentLight that also acts
        /// as a group.
        /// </summary>
        protected IAppointmentsBridgeGroupCollectionView BrigeCollectionViewFactory<TGroup>(
           List<AppointmentLight> messages,
           IComparer<AppointmentLight> comparer,
           IGrouping<TGroup, AppointmentLight> grouping,
           SortType sortType)
           where TGroup : AppointmentLight, IGroup<AppointmentLight>
        {
            return new AppointmentsBridgeGroupCollectionView<TGroup>(
                appointmentViewModelFactory,
                messages,
                comparer,
                sortType,
                grouping);
        }

        /// <summary>
        /// Picks the grouping from the sort type. The six supported types match those in
        /// CreateComparer, and any other type throws NotSupportedException, so a new sort type
        /// needs a branch in both methods.
        /// </summary>
        protected override IEntityCollectionView<AppointmentLight> CreateBridgeCollectionView(
            List<AppointmentLight> messages,
            AccountItem selectedMessage,
            IComparer<AppointmentLight> comparer,
            SortDirection sortDirection,
            SortType sortType)
        {
            IAppointmentsBridgeGroupCollectionView newView = null;
            if (sortType == SortType.Summary)
            {
                var grouping = new SummaryGrouping();
                newView = BrigeCollectionViewFactory(messages, comparer, grouping, sortType);
            }
            else if (sortType == SortType.LocationName)
            {
                var grouping = new LocationGrouping();
                newView = BrigeCollectionViewFactory(messages, comparer, grouping, sortType);
            }
            else if (sortType == SortType.Status)
            {
                var grouping = new StatusGrouping();
                newView = BrigeCollectionViewFactory(messages, comparer, grouping, sortType);
            }
            else if (sortType == SortType.StartDate)
            {
                // Unlike the other groupings, the date groupings are anchored on today's local
                // date and also receive the sort direction and the comparer.
                var grouping = new StartDateGrouping(DateTime.Now.Date, sortDirection, comparer);
                newView = BrigeCollectionViewFactory(messages, comparer, grouping, sortType);
            }
            else if (sortType == SortType.EndDate)
            {
                var grouping = new EndDateGrouping(DateTime.Now.Date, sortDirection, comparer);
                newView = BrigeCollectionViewFactory(messages, comparer, grouping, sortType);
            }
            else if (sortType == SortType.AppointmentLightType)
            {
                var grouping = new AppointmentTypeGrouping();
                newView = BrigeCollectionViewFactory(messages, comparer, grouping, sortType);
            }
            else
            {
                throw new NotSupportedException();
            }

            // A given selection is restored by account and Id; otherwise a non-empty list moves
            // its current position to 1.
            if (selectedMessage != null)
            {
                newView.SetSelectedItemId(selectedMessage.Account, selectedMessage.Id);
            }
            else if (messages.Count > 0)
            {
                newView.MoveCurrentToPosition(1);
            }

            return newView;
        }

        protected override CompositeComparer<AppointmentLight> CreateComparer(Sort sort)
        {
            // Each supported sort type maps to a composite comparer built with the requested
            // direction.
            CompositeComparer<AppointmentLight> comparer = null;
            if (sort.SortType == SortType.Summary)
            {
                comparer = new CompositeSummaryComparer(sort.SortDirection);
            }
            else if (sort.SortType == SortType.LocationName)
            {
                comparer = new CompositeLocationComparer(sort.SortDirection);
            }
            else if (sort.SortType == SortType.Status)
            {
                comparer = new CompositeStatusComparer(sort.SortDirection);
            }
            else if (sort.SortType == SortType.StartDate)
            {
                comparer = new CompositeStartDateComparer(sort.SortDirection);
            }
            else if (sort.SortType == SortType.EndDate)
            {
                comparer = new CompositeEndDateComparer(sort.SortDirection);
            }
            else if (sort.SortType == SortType.AppointmentLightType)
            {
                comparer = new CompositeAppointmentTypeComparer(sort.SortDirection);
            }
            else
            {
                throw new NotSupportedException();
            }

            return comparer;
        }

        /// <summary>
        /// Enumerates the view models produced by the bridge view, not the underlying
        /// AppointmentLight entities.
        /// </summary>
        public IEnumerator<AppointmentLightViewModel> GetEnumerator()
        {
            return (CollectionView as IAppointmentsBridgeGroupCollectionView)?.GetDataEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The explicit interface members from here down forward to the base class implementations.
        /// </summary>
        event EventHandler<EventArgs> IObservableAccountItemCollection<AppointmentLightViewModel>.CountChanged
        {
            add
            {
                base.CountChanged += value;
            }

            remove
            {
                base.CountChanged -= value;
            }
        }

        ICollectionView IObservableAccountItemCollection<AppointmentLightViewModel>.CreateCollectionView(SortDirection sortDirection, AccountItem selectedAccountMessage, SortType sortType)
        {
            return base.CreateCollectionView(sortDirection, selectedAccountMessage, sortType);
        }

        void IAccountItemCollection<AppointmentLightViewModel>.Remove(Account account, int messageId)
        {
            base.Remove(account, messageId);
        }

        int IAccountItemCollection<AppointmentLightViewModel>.Count => base.Count;

        void IDisposable.Dispose()
        {
            base.Dispose();
        }
    }
}
