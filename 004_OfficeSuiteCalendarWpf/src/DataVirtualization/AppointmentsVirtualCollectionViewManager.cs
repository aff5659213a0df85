/*
 * Keeps a virtualized, sorted list of calendar appointments in step with the calendar accounts
 * named in the list options, and loads appointment data on demand. The constructor subscribes to
 * the accounts' dataset and index events. It converts their payloads to AppointmentLight, filters
 * them and reports them through RaiseItemCreated, RaiseItemUpdated and RaiseItemDeleted at item
 * level 2. It also subscribes to its own ItemCreated, ItemUpdated, ItemDeleted and ItemDataUpdated
 * events and turns them into Add, UpdateOrAddItem and Remove calls on the virtual list. LoadData
 * fetches appointment rows per account in parallel and wraps them in view models, and Dispose
 * detaches every handler the constructor attached.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Messages;
using OfficeSuite.Calendar.Core.Services;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.CollectionView;
using OfficeSuite.Calendar.Wpf.Services;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Extensions;
using OfficeSuite.Organizer.Core.Threading;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Framework;
using Sort = OfficeSuite.Organizer.Wpf.DataVirtualization.Sort;
using IDispatcher = OfficeSuite.Organizer.Common.Interfaces.IDispatcher;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Calendar.Core.Enums;

namespace OfficeSuite.Calendar.Wpf.DataVirtualization
{
    public sealed class AppointmentsVirtualCollectionViewManager : VirtualCollectionViewManager<AppointmentLight>
    {
        /// <summary>
        /// Builds the view models stored in VirtualItem.Data, both for items updated from account
        /// events and for items loaded in LoadData.
        /// </summary>
        private readonly AppointmentLightViewModelFactory appointmentLightViewModelFactory;
        private readonly IQueryBuilder queryBuilder;
        private readonly IQueryOptionsFilter<AppointmentLight> queryOptionsFilter;
        /// <summary>
        /// Turns raw storage events from an account's dataset into AppointmentLight entities tagged
        /// with that account.
        /// </summary>
        private readonly AppointmentLightFactory appointmentLightFactory;
        private readonly ICalendarApplication calendarApplication;

        /// <summary>
        /// Wires the manager's own change events to the list-editing handlers below, then attaches
        /// to each account in options.Accounts that the application resolves to an
        /// ICalendarAccount; accounts that resolve to null are skipped and get no handlers.
        /// </summary>
        public AppointmentsVirtualCollectionViewManager(OfficeSuite.Framework.ILogger logger,
            AppointmentLightViewModelFactory appointmentLightViewModelFactory,
            ICalendarApplication application,
            IDispatcher dispatcher,
            IThreadPoolDispatcher threadPoolDispatcher,
            Sort primarySort,
            ListQueryOptions options,
            IQueryBuilder queryBuilder,
            IQueryOptionsFilter<AppointmentLight> queryOptionsFilter,
            AppointmentLightFactory appointmentLightFactory,
            DateTime today)
            : base(logger, dispatcher, threadPoolDispatcher, primarySort, null, options, today, true)
        {
            ItemCreated += ListDataManager_ItemCreated;
            ItemUpdated += ListDataManager_ItemUpdated;
            ItemDeleted += ListDataManager_ItemDeleted;
            ItemDataUpdated += ListDataManager_ItemDataUpdated;

            this.appointmentLightViewModelFactory = appointmentLightViewModelFactory;
            this.queryBuilder = queryBuilder;
            this.queryOptionsFilter = queryOptionsFilter;
            this.appointmentLightFactory = appointmentLightFactory;
            this.calendarApplication = application;

            // Accounts are resolved again from options.Accounts in Dispose to detach the same four
            // handlers.
            foreach (Account account in options.Accounts)
            {
                var correspondingAccount = application.GetAccount<ICalendarAccount>(account);

                if (correspondingAccount is not null)
                {
                    correspondingAccount.EventDatasetDeleted += CalendarAccount_EventDatasetDeleted;
                    correspondingAccount.EventDatasetCreated += CalendarAccount_EventDatasetCreated;
                    correspondingAccount.EventDatasetUpdated += CalendarAccount_EventDatasetUpdated;
                    correspondingAccount.EventIndexed += CalendarAccount_EventIndexed;
                }
            }
        }

        /// <summary>
        /// Raised with the matching item after its Data has been replaced in
        /// ListDataManager_ItemDataUpdated.
        /// </summary>
        public event EventHandler<VirtualItem>? AppointmentItemDataUpdated;

        /// <summary>
        /// Three outcomes: no matching item adds a new one with no data; a match whose Data is
        /// still null is left alone until it is loaded; otherwise Data is swapped for e.Data and
        /// AppointmentItemDataUpdated is raised.
        /// </summary>
        private void ListDataManager_ItemDataUpdated(object? sender, VirtualItemDataUpdated e)
        {
            var foundItem = FindItem(e.Level, GetId(e.PrimaryKeys, null), e.PrimaryKeys, null);

            if (foundItem is null)
            {
                Add(new VirtualItem(e.Level, GetId(e.PrimaryKeys, null), e.PrimaryKeys, null));
                return;
            }

            if (foundItem?.Data is null)
            {
                return;
            }

            foundItem.Data = e.Data;
            AppointmentItemDataUpdated?.Invoke(this, foundItem);
        }

        /// <summary>
        /// Appointments live at level 2; every Raise call in this class passes 2, and LoadData
        /// fills only level-2 items.
        /// </summary>
        protected override int DefaultItemLevel => 2;

        /// <summary>
        /// Item1 is the level and Item2 the primary-key comparables; the item id is taken from the
        /// last comparable through GetId.
        /// </summary>
        private void ListDataManager_ItemCreated(object? sender, (int, IComparable[], IComparable[], object?) e)
        {
            Add(new VirtualItem(e.Item1, GetId(e.Item2, null), e.Item2, null));
        }

        private void ListDataManager_ItemUpdated(object? sender, VirtualItemUpdated e)
        {
            // The item is looked up by its old keys, so one whose sort values changed can still be
            // found and then moved to its new keys.
            UpdateOrAddItem(e.Level, GetId(e.OldPrimaryKeys, null), e.OldPrimaryKeys, null, e.NewPrimaryKeys, null);
        }

        private void ListDataManager_ItemDeleted(object? sender, (int, IComparable[], IComparable[]) e)
        {
            Remove(new VirtualItem(e.Item1, GetId(e.Item2, null), e.Item2, null));
        }

        /// <summary>
        /// The sort comparables end with the ListItemId, so for keys such as (start, subject, id)
        /// the id is the last element.
        /// </summary>
        protected override ListItemId GetId(IComparable[] comparables)
        {
            return (ListItemId)comparables.Last();
        }

        public override void LoadItemsData(IEnumerable<VirtualItem> items)
        {
            LoadData(items);
        }

        /// <summary>
        /// Every item gets null as its parent, because appointments are not nested under other
        /// items here.
        /// </summary>
        public override VirtualItem FindParent(VirtualItem virtualItem)
        {
            return null!;
        }

        /// <summary>
        /// Detaches in the reverse direction of the constructor; base.Dispose runs only on the
        /// disposing path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ItemCreated -= ListDataManager_ItemCreated;
                ItemUpdated -= ListDataManager_ItemUpdated;
                ItemDeleted -= ListDataManager_ItemDeleted;
                ItemDataUpdated -= ListDataManager_ItemDataUpdated;

                foreach (var account in options.Accounts)
                {
                    var correspondingAccount = calendarApplication.GetAccount<ICalendarAccount>(account);

                    if (correspondingAccount is not null)
                    {
                        correspondingAccount.EventDatasetDeleted -= CalendarAccount_EventDatasetDeleted;
                        correspondingAccount.EventDatasetCreated -= CalendarAccount_EventDatasetCreated;
                        correspondingAccount.EventDatasetUpdated -= CalendarAccount_EventDatasetUpdated;
                        correspondingAccount.EventIndexed -= CalendarAccount_EventIndexed;
                    }
                }

                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// An async void handler, so everything, including cancellation, is caught and logged here;
        /// otherwise an exception would escape to the synchronization context.
        /// </summary>
        private async void CalendarAccount_EventIndexed(object? sender, CalendarEventIndexedEventArgs e)
        {
            try
            {
                if (sender is ICalendarAccount calendarAccount)
                {
                    // Only index operations of type Insert are taken; the appointments they name
                    // are read back from the account and run through the same path as newly
                    // created events.
                    var deletedOperations = e.IndexOperations.Where(x => x.OperationType == IndexOperationType.Insert).ToList();
                    if (deletedOperations.Any())
                    {
                        // The event ids of the Insert operations are read back as appointments
                        // from the sending account's data service, then filtered like newly
                        // created events.
                        var appointmentIds = deletedOperations.Select(x => x.EventId);

                        var appointmentLights = calendarAccount.AppointmentLightDataService.GetAppointments(appointmentIds);

                        await this.HandleEventCreated(calendarAccount.Account, appointmentLights);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// Each storage event in the dataset becomes an AppointmentLight for the given account
        /// through appointmentLightFactory.
        /// </summary>
        private IEnumerable<AppointmentLight> ConvertDataset(Account account, Storage.Data.EventDataset dataset)
        {
            return dataset.Select(e => appointmentLightFactory.Create(account, e));
        }

        /// <summary>
        /// Cancellation is swallowed silently; other errors are logged so that this async void
        /// handler never throws.
        /// </summary>
        private async void CalendarAccount_EventDatasetCreated(object? sender, CalendarEventDatasetCreatedAction e)
        {
            try
            {
                var eventsCreated = ConvertDataset(e.Account, e.Dataset);
                await HandleEventCreated(e.Account, eventsCreated);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        private async void CalendarAccount_EventDatasetUpdated(object? sender, CalendarEventDatasetUpdatedAction e)
        {
            try
            {
                // Both the before and after datasets are converted, since HandleEventUpdated needs
                // the old sort keys to find each item.
                var originalEvents = ConvertDataset(e.Account, e.OriginalDataset);
                var eventsUpdated = ConvertDataset(e.Account, e.Dataset);

                await HandleEventUpdated(e.Account, originalEvents, eventsUpdated);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// Deletions are not filtered: every event in the dataset is reported as deleted, whether
        /// or not it was in the list.
        /// </summary>
        private void CalendarAccount_EventDatasetDeleted(object? sender, CalendarEventDatasetDeletedAction e)
        {
            try
            {
                var deletedEvents = ConvertDataset(e.Account, e.Dataset);

                this.HandleAppointmentsDeleted(deletedEvents);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// Only appointments that pass FilterItemsAsync are reported. Each is keyed by its
        /// primary-sort comparables and reported at level 2.
        /// </summary>
        private async Task HandleEventCreated(Account account, IEnumerable<AppointmentLight> appointments)
        {
            appointments = await this.FilterItemsAsync(account, appointments, true);

            foreach (var appointment in appointments)
            {
                IComparable[] comparables = ListDataManagerHelper.GetComparables(PrimarySort.SortProperties, appointment);
                RaiseItemCreated(this, (2, comparables, null!, null)!);
            }
        }

        /// <summary>
        /// Updated appointments are filtered first. Originals with no surviving Id are reported
        /// deleted; for example, originals {1,2,3} with filtered updates {1,3} delete 2 and update
        /// 1 and 3. Each survivor is reported with both its old and new sort keys and a fresh view
        /// model.
        /// </summary>
        private async Task HandleEventUpdated(Account account, IEnumerable<AppointmentLight> originalAppointments, IEnumerable<AppointmentLight> updatedAppointments)
        {
            var filteredAppointments = await this.FilterItemsAsync(account, updatedAppointments, true);

            var deletedAppointments = originalAppointments.Where(x => !filteredAppointments.Any(y => x.Id == y.Id)).ToList();
            this.HandleAppointmentsDeleted(deletedAppointments);

            foreach (var appointment in filteredAppointments)
            {
                // First throws if an updated appointment has no original with the same Id; the
                // calling handler catches and logs that.
                var appointmentBefore = originalAppointments.Where(a => a.Id == appointment.Id).First();
                IComparable[] primaryKeyComparables = ListDataManagerHelper.GetComparables(PrimarySort.SortProperties, appointmentBefore);
                IComparable[] updatedPrimaryKeyComparables = ListDataManagerHelper.GetComparables(PrimarySort.SortProperties, appointment);

                var appointmentViewModel = this.appointmentLightViewModelFactory.Create(appointment);
                RaiseItemUpdated(2, updatedPrimaryKeyComparables, primaryKeyComparables, null!, null!, appointmentViewModel, true);
            }
        }

        private void HandleAppointmentsDeleted(IEnumerable<AppointmentLight> appointments)
        {
            foreach (var appointment in appointments)
            {
                IComparable[] comparables = ListDataManagerHelper.GetComparables(PrimarySort.SortProperties, appointment);
                RaiseItemDeleted(this, (2, comparables, null!)!);
            }
        }

        /// <summary>
        /// Runs synchronously and returns queryOptionsFilter's result directly.
        /// </summary>
        protected override IEnumerable<AppointmentLight> ExecuteFilterAsync(IEnumerable<AppointmentLight> entities, QueryOptions queryOptions, bool includeFilterColumns)
        {
            return queryOptionsFilter.Filter(entities, queryOptions, includeFilterColumns);
        }

        /// <summary>
        /// Can return null when the application has no calendar account for the given account.
        /// </summary>
        protected override IAccount GetAccount(Account account)
        {
            return calendarApplication.GetAccount<ICalendarAccount>(account);
        }

        /// <summary>
        /// Pairs an account with an item id; passed as the id factory to the account's search
        /// service.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private ListItemId CreateAccountItem(Account account, ulong id)
        {
            var listItemId = new ListItemId(account, (int)id);
            return listItemId;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected override ListItemId CreateAccountItem(Account account, AppointmentLight entity)
        {
            return CreateAccountItem(account, entity.Id);
        }

        protected override Task<IEnumerable<ListItemId>> GetItemIdsMatchingSearchAsync(IAccount account, ListQueryOptions listQueryOptions)
        {
            // Only the first search query's SqlQuery is used, and it becomes an empty string when
            // there are no queries or it is null. The search parameters come from the manager's
            // own options.
            string whereClause = listQueryOptions.SearchQueries.FirstOrDefault()?.SqlQuery ?? string.Empty;
            return account.Search.SearchAsync(new SearchServiceQuery(listQueryOptions.SearchText, whereClause, options.Parameters), listQueryOptions.SearchLogicalOperator, CreateAccountItem);
        }

        protected override IEnumerable<ListItemId> SatisfiesSearch(IAccount account, IReadOnlyList<ListItemId> itemIds, ListQueryOptions options)
        {
            // Same rule as above, but the text, parameters and operator all come from the options
            // argument.
            string whereClause = options.SearchQueries.FirstOrDefault()?.SqlQuery ?? string.Empty;
            return account.Search.SatisfiesSearch(itemIds, new SearchServiceQuery(options.SearchText, whereClause, options.Parameters), options.SearchLogicalOperator, CreateAccountItem);
        }

        /// <summary>
        /// Expects an ICalendarAccount and returns one comparable array per matching appointment,
        /// built from the primary-sort properties, whose last element is the ListItemId read by
        /// GetId.
        /// </summary>
        protected override List<IComparable[]> LoadItems(IAccount account, QueryOptions queryOptions)
        {
            string whereClause = queryBuilder.BuildWhere(queryOptions, true);

            var calendarAccount = account as ICalendarAccount;
            List<IComparable[]> appointmentIds = calendarAccount.AppointmentLightDataService.GetAppointments(PrimarySort.SortProperties, whereClause);
            return appointmentIds;
        }

        /// <summary>
        /// Items not at level 2 are ignored. Level-2 items are grouped by account and each
        /// account's data is fetched on its own pool task. An account that does not resolve yields
        /// an empty dictionary.
        /// </summary>
        public override void LoadData(IEnumerable<VirtualItem> items)
        {
            foreach (var itemsByLevel in items.GroupBy(item => item.Level))
            {
                if (itemsByLevel.Key == 2)
                {
                    var accountAppointments = new List<Task<Dictionary<ListItemId, AppointmentLight>>>();

                    foreach (var accountGroup in itemsByLevel.GroupBy(g => g.ListItemId.Account))
                    {
                        accountAppointments.Add(Task.Run(() =>
                        {
                            Dictionary<ListItemId, AppointmentLight> accountItems = new();
                            var correspondingAccount = calendarApplication.GetAccount<ICalendarAccount>(accountGroup.Key);

                            if (correspondingAccount is not null)
                            {
                                accountItems = correspondingAccount.AppointmentLightDataService.GetAppointmentsData(accountGroup.Select(i => i.ListItemId.Id));
                            }

                            return accountItems;
                        }));
                    }

                    // Blocks the calling thread until every account task finishes; a failure in
                    // any task surfaces here. The per-account results are then merged into one
                    // lookup by ListItemId.
                    Task.WaitAll(accountAppointments.ToArray());
                    var appointmentDictionary = accountAppointments.SelectMany(x => x.Result).ToDictionary(x => x.Key, x => x.Value);

                    // For example, items X1, X2 and Y1, where account Y does not resolve, give two
                    // tasks. X1 and X2 get view models, and a deletion of Y1 is queued on the
                    // dispatcher.
                    foreach (var item in itemsByLevel)
                    {
                        if (appointmentDictionary.ContainsKey(item.ListItemId))
                        {
                            item.Data = this.appointmentLightViewModelFactory.Create(appointmentDictionary[item.ListItemId]);
                            this.OnAppointmentLoaded(item);
                        }
                        else
                        {
                            // Items whose id returned no row are removed through a deletion raised
                            // on the dispatcher, not inline.
                            this.dispatcher.InvokeAsync(() =>
                            {
                                this.RaiseItemDeleted(this, item);
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called once for each item after its Data is set in LoadData; it runs no statements.
        /// </summary>
        private void OnAppointmentLoaded(VirtualItem item)
        {
        }
    }
}
