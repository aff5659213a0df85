/*
 * Builds and maintains two observable appointment collections for a schedule view: Appointments
 * holds every appointment loaded from the calendar accounts, and CheckedFolderAppointments holds
 * the ones whose folder is checked. Construction starts an asynchronous initial load over all
 * accounts. Until that load finishes, every account, folder, dataset and controller event is
 * queued in unprocessedEvents and replayed afterwards in arrival order. After that, handlers apply
 * changes directly: they add, remove or update items in both collections and raise a matching
 * Added, Removed, Editing or Edited event for each collection. The checkedAccountFolders
 * dictionary is shared by all handlers; it records which accounts are registered and which of
 * their folder ids are checked.
 */
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Messages;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces;
using OfficeSuite.Calendar.Wpf.Utils;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.EventArguments;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Models;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.Data;
using Prism.Mvvm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Telerik.Windows.Controls.ScheduleView;
using Task = System.Threading.Tasks.Task;

namespace OfficeSuite.Calendar.Wpf.Controls.ScheduleView
{
    /// <summary>
    /// Items in CheckedFolderAppointments are the same object instances as in Appointments, added
    /// for folders whose IsChecked is not false. A nullable IsChecked of null therefore counts as
    /// checked. Accounts are matched by Guid in the handlers but with == in the lookup members at
    /// the end.
    /// </summary>
    internal class ScheduleViewDataSource : BindableBase, IScheduleViewDataSource<CalendarAppointment>
    {
        /// <summary>
        /// Spans from 100 days before to 100 days after the moment the instance is created. It is a
        /// public field, not a property, so assigning it raises no BindableBase change
        /// notification.
        /// </summary>
        public IDateSpan VisibleRange = new DateSpan(DateTime.Now.AddDays(-100), DateTime.Now.AddDays(100));
        /// <summary>
        /// The collections are created before any subscription, because queued or direct handlers
        /// may touch them at once. Account events are subscribed before loading starts. The load is
        /// not awaited, so the constructor returns while loading runs; until it finishes,
        /// isInitializingData stays true and handlers only queue their events.
        /// </summary>
        public ScheduleViewDataSource(ICalendarApplication application, IObservable<TreeEventArgs> treeObservable, IAppointmentFactory appointmentFactory, IScheduleViewController scheduleViewController, ILogger logger)
        {
            this.Application = application;
            this.appointmentFactory = appointmentFactory;
            this.Logger = logger;
            this.ScheduleViewController = scheduleViewController;
            this.Appointments = new ObservableCollection<CalendarAppointment>();
            this.CheckedFolderAppointments = new ObservableCollection<CalendarAppointment>();

            application.AccountAdded += OnAccountAdded;
            application.AccountRemoving += OnAccountRemoving;

            treeObserverSubscription = treeObservable.Subscribe(OnTreeEvent);
            // Each account found here is registered inside the load itself, so OnAccountAdded will
            // skip it if it fires for the same account, because IsAccountAlreadyAdded is then
            // true.
            LoadAllAppointmentsAsync().Forget(logger);

            // Controller events are also queued while loading runs, so subscribing after the load
            // starts loses nothing.
            this.ScheduleViewController.AppointmentCreated += ScheduleViewController_AppointmentCreated;
            this.ScheduleViewController.AppointmentDeleted += ScheduleViewController_AppointmentDeleted;
        }

        /// <summary>
        /// Runs in two phases: first every account is registered and its loading task is started,
        /// then all tasks are awaited together and their datasets are turned into appointments.
        /// Only after that is the event queue replayed, so queued events see a filled collection.
        /// </summary>
        private async Task LoadAllAppointmentsAsync()
        {
            List<Task<AccountDatasets>> tasks = new List<Task<AccountDatasets>>();

            foreach (ICalendarAccount calendarAccount in this.Application.GetAccounts<ICalendarAccount>())
            {
                // AddAccount must create the dictionary entry for this Guid; the next line indexes
                // it directly and would throw KeyNotFoundException otherwise. An override has to
                // keep doing this.
                AddAccount(calendarAccount);
                var checkedFolders = calendarAccount.Folders.GetCheckedFolders().Select(f => f.Id);
                this.checkedAccountFolders[calendarAccount.Account.Guid].AddRange(checkedFolders);

                // The task is collected rather than awaited here, so all accounts read their
                // datasets concurrently.
                Task<AccountDatasets> accTask = LoadAccountAppointmentsAsync(calendarAccount);
                tasks.Add(accTask);
            }

            foreach (var accountDatasets in await Task.WhenAll(tasks))
            {
                // The account is looked up again because it may have been removed while the
                // datasets were loading. In that case it is null and its datasets are dropped.
                ICalendarAccount calendarAccount = this.Application.GetAccount<ICalendarAccount>(accountDatasets.Account);
                if (calendarAccount != null)
                {
                    // A dictionary keyed by folder id is built once per account, so each dataset
                    // is matched to its folder without a linear search. Datasets whose folder no
                    // longer exists are skipped.
                    var allFolders = calendarAccount.Folders.GetFolders().ToDictionary(x => x.Id, x => x);
                    foreach (var dataset in accountDatasets.Datasets)
                    {
                        if (allFolders.TryGetValue(dataset.FolderId, out Folder folder))
                        {
                            // The try is per dataset, so one dataset the factory cannot convert is
                            // logged and the rest still load.
                            try
                            {
                                var appointments = this.appointmentFactory.CreateAppointments(accountDatasets.Account, folder, dataset);
                                this.AddAppointments(appointments, folder);
                            }
                            catch (Exception ex)
                            {
                                this.Logger.LogException(ex);
                            }
                        }
                    }
                }
            }

            // The flag is cleared before the replay. The handlers called below then act instead of
            // queuing again; otherwise they would append to the list being enumerated and the
            // foreach would throw InvalidOperationException.
            this.isInitializingData = false;
            foreach (var unprocessedEvent in this.unprocessedEvents)
            {
                // A removal is replayed without looking the account up, because by now the
                // application may no longer return it.
                if (unprocessedEvent.Args is RemovingAccountEventArgs removingArgs)
                {
                    this.OnAccountRemovingInternal(removingArgs.Account);
                    continue;
                }

                // Every other queued event needs the account to still exist. For events of a
                // removed account the lookup gives null and they are dropped.
                var calendarAccountValue = this.Application.GetAccount<ICalendarAccount>(unprocessedEvent.Account);
                if (calendarAccountValue == null)
                {
                    continue;
                }

                if (unprocessedEvent.Args is FolderCreated<IFolder> folderCreatedArgs)
                {
                    this.OnFolderCreated(calendarAccountValue, folderCreatedArgs);
                }
                else if (unprocessedEvent.Args is FolderUpdated<IFolder> folderUpdatedArgs)
                {
                    this.OnFolderUpdated(calendarAccountValue, folderUpdatedArgs);
                }
                else if (unprocessedEvent.Args is FoldersDeleted<IFolder> foldersDeletedArgs)
                {
                    this.OnFoldersDeleted(calendarAccountValue, foldersDeletedArgs);
                }
                else if (unprocessedEvent.Args is CalendarEventDatasetCreatedAction createdArgs)
                {
                    this.Account_EventDatasetCreated(calendarAccountValue, createdArgs);
                }
                else if (unprocessedEvent.Args is CalendarEventDatasetUpdatedAction updatedArgs)
                {
                    this.Account_EventDatasetUpdated(calendarAccountValue, updatedArgs);
                }
                else if (unprocessedEvent.Args is CalendarEventDatasetDeletedAction deletedArgs)
                {
                    this.Account_EventDatasetDeleted(calendarAccountValue, deletedArgs);
                }
                else if (unprocessedEvent.Args is AppointmentCreatedEventArgs appointmentCreatedArgs)
                {
                    // The controller handlers ignore the sender and use the account carried in
                    // their arguments, so passing the account as sender is harmless.
                    this.ScheduleViewController_AppointmentCreated(calendarAccountValue, appointmentCreatedArgs);
                }
                else if (unprocessedEvent.Args is AppointmentDeletedEventArgs appointmentDeletedArgs)
                {
                    this.ScheduleViewController_AppointmentDeleted(calendarAccountValue, appointmentDeletedArgs);
                }
            }
        }

        /// <summary>
        /// Reads all datasets of one account on a pool thread via Task.Run, so the caller is not
        /// blocked by storage access. Each dataset is passed through
        /// ExcludeEntitiesWithRemovedFlag.
        /// </summary>
        private async Task<AccountDatasets> LoadAccountAppointmentsAsync(ICalendarAccount calendarAccount)
        {
            var account = calendarAccount.Account;
            List<EventDataset> datasets = await Task.Run(() =>
            {
                List<EventDataset> result = new List<EventDataset>();
                try
                {
                    result = calendarAccount.Events.GetEventDatasets()
                        .Select(ExcludeEntitiesWithRemovedFlag)
                        .ToList();
                }
                catch (ObjectDisposedException)
                {
                }
                catch (Exception ex)
                {
                    this.Logger.LogException(ex);
                }

                return result;
            });

            // The Account is kept with its datasets so the second phase can look the account up
            // again after the await.
            return new AccountDatasets(account, datasets);
        }

        /// <summary>
        /// Turns tree notifications into the same FolderUpdated path used by the accounts, naming
        /// exactly one changed property. The tree supplies an Account, not an ICalendarAccount, as
        /// sender; OnFolderUpdated resolves that through the application. Other event types are
        /// ignored.
        /// </summary>
        protected void OnTreeEvent(TreeEventArgs args)
        {
            var data = args.Data;
            switch ((TreeEventType)args.EventType)
            {
                case TreeEventType.FolderCheckChanged:
                    // If Data is not a Folder, the cast in OnFolderUpdated gives null and the
                    // notification does nothing.
                    this.OnFolderUpdated(args.Account, new FolderUpdated<IFolder>
                    {
                        Folder = args.Data as IFolder,
                        UpdatedProperties = new HashSet<string> { nameof(Folder.IsChecked) }
                    });
                    break;
                case TreeEventType.FolderColorChanged:
                    this.OnFolderUpdated(args.Account, new FolderUpdated<IFolder>
                    {
                        Folder = args.Data as IFolder,
                        UpdatedProperties = new HashSet<string> { nameof(Folder.Color) }
                    });
                    break;
            }
        }

        protected ICalendarApplication Application { get; }
        protected ILogger Logger { get; }
        private readonly IAppointmentFactory appointmentFactory;
        /// <summary>
        /// The key is the account Guid and the value is the ids of that account's checked folders.
        /// The presence of a key alone is what IsAccountAlreadyAdded reports, so it marks an
        /// account as registered.
        /// </summary>
        private readonly Dictionary<string, List<ulong>> checkedAccountFolders = new Dictionary<string, List<ulong>>();

        private readonly IDisposable treeObserverSubscription;

        /// <summary>
        /// True from construction until LoadAllAppointmentsAsync has built all appointments. Every
        /// handler checks it first and queues its arguments while it is set.
        /// </summary>
        private bool isInitializingData = true;
        /// <summary>
        /// Holds events in arrival order together with their account, for replay after loading.
        /// </summary>
        private List<AccountEvent> unprocessedEvents = new List<AccountEvent>();

        /// <summary>
        /// Each change is announced twice, once for Appointments and once for
        /// CheckedFolderAppointments. The checked variants fire only when the checked list is
        /// involved.
        /// </summary>
        public event EventHandler<AppointmentsModifiedEventArgs> AppointmentsEditing;
        public event EventHandler<AppointmentsModifiedEventArgs> AppointmentsEdited;
        public event EventHandler<AppointmentsAddedEventArgs> AppointmentsAdded;
        public event EventHandler<AppointmentsRemovedEventArgs> AppointmentsRemoved;
        public event EventHandler<AppointmentsModifiedEventArgs> CheckedFolderAppointmentsEditing;
        public event EventHandler<AppointmentsModifiedEventArgs> CheckedFolderAppointmentsEdited;
        public event EventHandler<AppointmentsAddedEventArgs> CheckedFolderAppointmentsAdded;
        public event EventHandler<AppointmentsRemovedEventArgs> CheckedFolderAppointmentsRemoved;

        /// <summary>
        /// Returns null when the account is null rather than an empty sequence.
        /// </summary>
        protected virtual IEnumerable<Folder> GetFoldersToAdd(ICalendarAccount account)
        {
            return account?.Folders.GetFolders();
        }

        public ObservableCollection<CalendarAppointment> Appointments { get; }
        public ObservableCollection<CalendarAppointment> CheckedFolderAppointments { get; }

        public IScheduleViewController ScheduleViewController { get; }

        /// <summary>
        /// Subscribes this instance to all folder and dataset events of the account, then registers
        /// it with an empty list of checked folder ids. Calling it again for the same Guid replaces
        /// that list with an empty one.
        /// </summary>
        protected virtual void AddAccount(ICalendarAccount calendarAccount)
        {
            calendarAccount.FolderCreated += OnFolderCreated;
            calendarAccount.FolderUpdated += OnFolderUpdated;
            calendarAccount.FoldersDeleted += OnFoldersDeleted;

            calendarAccount.EventDatasetCreated += Account_EventDatasetCreated;
            calendarAccount.EventDatasetUpdated += Account_EventDatasetUpdated;
            calendarAccount.EventDatasetDeleted += Account_EventDatasetDeleted;

            this.checkedAccountFolders[calendarAccount.Account.Guid] = new List<ulong>();
        }

        /// <summary>
        /// Handled only when the sender is an ICalendarAccount and the folder is a concrete Folder;
        /// anything else is ignored.
        /// </summary>
        private void OnFolderCreated(object sender, FolderCreated<IFolder> e)
        {
            var calendarAccount = sender as ICalendarAccount;
            var folder = e.Folder as Folder;
            if (calendarAccount != null && folder != null)
            {
                if (this.isInitializingData)
                {
                    this.unprocessedEvents.Add(new AccountEvent(calendarAccount.Account, e));
                    return;
                }

                this.AddFolderEvents(calendarAccount, folder);
            }
        }

        protected virtual bool IsAccountAlreadyAdded(Account account)
        {
            return this.checkedAccountFolders.ContainsKey(account.Guid);
        }

        /// <summary>
        /// Only registers and subscribes a new account. This handler loads no appointments itself,
        /// and a Guid that is already registered is skipped, so handlers are not attached twice.
        /// </summary>
        private void OnAccountAdded(object sender, AccountEventArgs e)
        {
            this.Logger.Log("DataSource: OnAccountAdded");
            var calendarAccount = this.Application.GetAccount<ICalendarAccount>(e.Account.Id);
            if (calendarAccount != null && !this.IsAccountAlreadyAdded(e.Account))
            {
                this.AddAccount(calendarAccount);
            }
        }

        /// <summary>
        /// Removing the key makes IsAccountAlreadyAdded false. After that, the created and updated
        /// dataset handlers read nothing more for this account.
        /// </summary>
        protected virtual void RemoveAccount(Account account)
        {
            this.checkedAccountFolders.Remove(account.Guid);
        }

        private void OnAccountRemovingInternal(Account account)
        {
            this.RemoveAccount(account);

            // Null-conditional access keeps a null item or an item without an account from
            // throwing; such items compare unequal and stay.
            var removedAppointments = this.Appointments
                .Where(a => a?.Account?.Guid == account?.Guid)
                .ToList();

            // The list is materialized first so the loop does not enumerate Appointments while
            // removing from it.
            foreach (var appointment in removedAppointments)
            {
                this.Appointments.Remove(appointment);
                this.CheckedFolderAppointments.Remove(appointment);
            }

            // Both events are raised with the same list, including when it is empty.
            this.AppointmentsRemoved?.Invoke(this, new AppointmentsRemovedEventArgs { Appointments = removedAppointments });
            this.CheckedFolderAppointmentsRemoved?.Invoke(this, new AppointmentsRemovedEventArgs { Appointments = removedAppointments });
        }

        /// <summary>
        /// Handlers are detached even during initialization, so nothing more is queued for this
        /// account once its removal marker is in the queue. RemoveAccount is deferred with the
        /// rest, so the dictionary entry still exists for the load loop and the earlier queued
        /// events.
        /// </summary>
        private void OnAccountRemoving(object sender, AccountEventArgs e)
        {
            this.Logger.Log("DataSource: OnAccountRemoving");
            var calendarAccount = this.Application.GetAccount<ICalendarAccount>(e.Account.Id);
            if (calendarAccount != null && this.IsAccountAlreadyAdded(e.Account))
            {
                calendarAccount.FolderCreated -= this.OnFolderCreated;
                calendarAccount.FolderUpdated -= this.OnFolderUpdated;
                calendarAccount.FoldersDeleted -= this.OnFoldersDeleted;

                calendarAccount.EventDatasetCreated -= this.Account_EventDatasetCreated;
                calendarAccount.EventDatasetUpdated -= this.Account_EventDatasetUpdated;
                calendarAccount.EventDatasetDeleted -= this.Account_EventDatasetDeleted;

                if (this.isInitializingData)
                {
                    this.unprocessedEvents.Add(new AccountEvent(e.Account, new RemovingAccountEventArgs(e.Account)));
                    return;
                }

                this.OnAccountRemovingInternal(e.Account);
            }
        }

        /// <summary>
        /// folderEvents is a lazy query over Appointments. The added event reports only the
        /// appointments that were not yet in the checked list.
        /// </summary>
        protected virtual void AddCheckedFolderEvents(ICalendarAccount account, Folder folder)
        {
            // Except returns distinct items by the appointment's equality, so a duplicate in
            // Appointments is added once. ToList runs the query before the loop, which is required
            // because the loop adds to CheckedFolderAppointments, the collection the query reads.
            var folderEvents = this.Appointments.Where(a => a.FolderId == folder.Id && a.Account.Guid == account.Account.Guid);
            var checkedFolderEvents = this.CheckedFolderAppointments.Where(a => a.FolderId == folder.Id && a.Account.Guid == account.Account.Guid);
            
            var eventsToAdd = folderEvents.Except(checkedFolderEvents).ToList();
            foreach (var folderEvent in eventsToAdd)
            {
                this.CheckedFolderAppointments.Add(folderEvent);
            }

            if (eventsToAdd.Any())
            {
                this.CheckedFolderAppointmentsAdded?.Invoke(this, new AppointmentsAddedEventArgs { Appointments = eventsToAdd });
            }
        }

        /// <summary>
        /// Removes every item of the folder from the checked list only; Appointments keeps them.
        /// The removed event is raised only when something was found.
        /// </summary>
        protected virtual void RemoveCheckedFolderEvents(ICalendarAccount account, Folder folder)
        {
            // ToList takes a snapshot, because removing items while enumerating the live query
            // would throw.
            var eventsToRemove = this.CheckedFolderAppointments.Where(a => a.FolderId == folder.Id && a.Account.Guid == account.Account.Guid).ToList();
            foreach (var eventAppointment in eventsToRemove)
            {
                this.CheckedFolderAppointments.Remove(eventAppointment);
            }

            if (eventsToRemove.Any())
            {
                this.CheckedFolderAppointmentsRemoved?.Invoke(this, new AppointmentsRemovedEventArgs { Appointments = eventsToRemove });
            }
        }

        /// <summary>
        /// Creates appointments for each dataset in the folder that is not yet in Appointments for
        /// the same identifier, folder and account, so replaying a folder creation does not
        /// duplicate items. The folder id is recorded as checked after the loop, even if some
        /// datasets failed inside the inner try. If reading the datasets throws, the outer catch
        /// logs it and the id is not recorded.
        /// </summary>
        protected virtual void AddFolderEvents(ICalendarAccount account, Folder folder)
        {
            try
            {
                // Events flagged ShouldRemove are dropped here when each dataset is rebuilt.
                foreach (var eventDataset in account.Events
                    .GetEventDatasets(folder.Id)
                    .Select(ev => new EventDataset(ev.Where(e => !e.SyncFlag.HasFlag(SyncFlag.ShouldRemove)).ToList())))
                {
                    // The returned dataset is discarded, but the call still removes flagged
                    // attendees and reminders from the kept event objects in place.
                    ExcludeEntitiesWithRemovedFlag(eventDataset);
                    var existingEvents = this.Appointments.Where(a => a.ComponentIdentifier == eventDataset.ComponentIdentifier
                        && a.FolderId == eventDataset.FolderId
                        && a.Account.Guid == account.Account.Guid);

                    // A dataset left empty after filtering, for example one whose events are all
                    // flagged ShouldRemove, produces no appointment.
                    if (eventDataset.Any() && !existingEvents.Any())
                    {
                        try
                        {
                            var appointments = this.appointmentFactory.CreateAppointments(account.Account, folder, eventDataset);
                            this.AddAppointments(appointments, folder);
                        }
                        catch (Exception ex)
                        {
                            this.Logger.LogException(ex);
                        }
                    }
                }

                if (folder.IsChecked != false)
                {
                    this.checkedAccountFolders[account.Account.Guid].Add(folder.Id);
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Removes all appointments of the folder from both collections through DeleteAppointments,
        /// then forgets the folder id.
        /// </summary>
        protected virtual void RemoveFolderEvents(ICalendarAccount account, Folder folder)
        {
            var folderEvents = this.Appointments.Where(a => a.FolderId == folder.Id && a.Account.Guid == account.Account.Guid);
            // ToList is needed: DeleteAppointments enumerates its argument several times while
            // removing from Appointments, and a live query over Appointments would throw.
            this.DeleteAppointments(folderEvents.ToList());
            this.checkedAccountFolders[account.Account.Guid].Remove(folder.Id);
        }

        /// <summary>
        /// The sender is either an ICalendarAccount, from account events, or an Account, from tree
        /// events, which is resolved through the application. Display properties and the checked
        /// state are handled independently, so one update may do both.
        /// </summary>
        protected virtual void OnFolderUpdated(object sender, FolderUpdated<IFolder> e)
        {
            var account = sender as ICalendarAccount;
            if (account == null)
            {
                var itemAccount = sender as Account;
                account = this.Application.GetAccount<ICalendarAccount>(itemAccount);
            }

            var folder = e.Folder as Folder;
            if (account != null && folder != null)
            {
                if (this.isInitializingData)
                {
                    this.unprocessedEvents.Add(new AccountEvent(account.Account, e));
                    return;
                }

                // The new Color and IsCurrentPrincipal values are written to the items each
                // matching appointment enumerates. Only appointments that implement
                // IEnumerable<CalendarAppointment> take part.
                if (e.UpdatedProperties.Contains(nameof(folder.Color)) || e.UpdatedProperties.Contains(nameof(folder.IsCurrentPrincipal)))
                {
                    var vmEvents = this.Appointments
                        .Where(a => a.Account.Guid == account.Account.Guid && a.FolderId == folder.Id && a is IEnumerable<CalendarAppointment>)
                        .OfType<IEnumerable<CalendarAppointment>>().SelectMany(a => a);
                    foreach (var vmEv in vmEvents)
                    {
                        vmEv.Color = folder.Color;
                        vmEv.IsCurrentUserPrincipal = folder.IsCurrentPrincipal;
                    }
                }

                if (e.UpdatedProperties.Contains(nameof(folder.IsChecked)) && folder != null)
                {
                    // Unchecking removes the folder's items from the checked list and its id from
                    // the checked set. Checking adds the missing items and records the id. A null
                    // IsChecked takes the checking branch.
                    if (folder.IsChecked == false)
                    {
                        this.RemoveCheckedFolderEvents(account, folder);
                        this.checkedAccountFolders[account.Account.Guid].Remove(folder.Id);
                    }
                    else
                    {
                        this.AddCheckedFolderEvents(account, folder);
                        if (this.checkedAccountFolders.ContainsKey(account.Account.Guid))
                        {
                            this.checkedAccountFolders[account.Account.Guid].Add(folder.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each folder has its own try, so a failure on one folder is logged and the remaining
        /// folders are still removed. Items that are not concrete Folder instances are skipped.
        /// </summary>
        private void OnFoldersDeleted(object sender, FoldersDeleted<IFolder> e)
        {
            var account = sender as ICalendarAccount;
            if (account != null && e.Folders != null)
            {
                if (this.isInitializingData)
                {
                    this.unprocessedEvents.Add(new AccountEvent(account.Account, e));
                    return;
                }

                foreach (var folder in e.Folders.OfType<Folder>())
                {
                    try
                    {
                        this.RemoveFolderEvents(account, folder);
                    }
                    catch (Exception ex)
                    {
                        this.Logger.LogException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Decides by where the identifier already sits. If it is in Appointments only or in the
        /// checked list only, the lists are synchronized without reading storage. If it is in
        /// neither list, new appointments are added. If it is in both, the existing ones are
        /// updated from the stored dataset.
        /// </summary>
        private void Account_EventDatasetCreated(object sender, CalendarEventDatasetCreatedAction e)
        {
            if (sender is ICalendarAccount calendarAccount)
            {
                if (this.isInitializingData)
                {
                    this.unprocessedEvents.Add(new AccountEvent(calendarAccount.Account, e));
                    return;
                }

                // Matching uses the account carried in the arguments, not the sender.
                var existingEvents = this.Appointments.Where(a => a.ComponentIdentifier == e.ComponentIdentifier
                    && a.FolderId == e.FolderId && a.Account.Guid == e.Account.Guid).ToList();
                var existingCheckedEvents = this.CheckedFolderAppointments.Where(a => a.ComponentIdentifier == e.ComponentIdentifier
                    && a.FolderId == e.FolderId && a.Account.Guid == e.Account.Guid).ToList();

                // The identifier is in only one of the two lists, so it is copied into the other
                // list and no dataset is read; it goes into the checked list only when its folder
                // is checked. No added event is raised for this.
                if (!existingEvents.Any() && existingCheckedEvents.Any())
                {
                    this.Appointments.AddRange(existingCheckedEvents);
                    return;
                }

                // Copied into the checked list only if the folder id is recorded as checked for
                // this account; no added event is raised.
                if (existingEvents.Any() && !existingCheckedEvents.Any())
                {
                    if (this.checkedAccountFolders.TryGetValue(calendarAccount.Account.Guid, out var checkedFolders)
                        && checkedFolders.Contains(e.FolderId))
                    {
                        this.CheckedFolderAppointments.AddRange(existingEvents);
                    }

                    return;
                }

                try
                {
                    // An account removed after initialization has no dictionary key, so nothing is
                    // read for it.
                    if (this.IsAccountAlreadyAdded(calendarAccount.Account))
                    {
                        var eventDataset = calendarAccount.Events.GetEventDataset(e.ComponentIdentifier, e.FolderId);
                        if (eventDataset != null && eventDataset.Any())
                        {
                            var folderId = e.FolderId;
                            var folder = calendarAccount.Folders.GetFolder(folderId);
                            if (folder != null)
                            {
                                List<CalendarAppointment> datasetEvents = this.appointmentFactory
                                    .CreateAppointments(calendarAccount.Account, folder, eventDataset)
                                    .ToList();

                                // Example: 0 existing and 0 checked items lead to AddAppointments.
                                // 2 existing and 2 checked items lead to UpdateAppointments, which
                                // pairs them with the new ones by DatabaseIdentifier.
                                if (!existingEvents.Any() && !existingCheckedEvents.Any())
                                {
                                    this.AddAppointments(datasetEvents, folder);
                                }
                                else
                                {
                                    this.UpdateAppointments(existingEvents, datasetEvents);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.Logger.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Removes each given appointment from both collections. AppointmentsRemoved reports the
        /// whole input, while CheckedFolderAppointmentsRemoved reports only the items actually
        /// removed from the checked list. Returns true exactly when the input was not empty. The
        /// input is enumerated several times, so callers pass a materialized list.
        /// </summary>
        private bool DeleteAppointments(IEnumerable<CalendarAppointment> appointments)
        {
            var modified = false;
            if (appointments.Any())
            {
                var removedCheckFolderEvents = new List<CalendarAppointment>();
                foreach (var appointment in appointments)
                {
                    this.Appointments.Remove(appointment);
                    if (this.CheckedFolderAppointments.Remove(appointment))
                    {
                        removedCheckFolderEvents.Add(appointment);
                    }
                }

                this.AppointmentsRemoved?.Invoke(this, new AppointmentsRemovedEventArgs { Appointments = appointments });
                modified = true;
                if (removedCheckFolderEvents.Any())
                {
                    this.CheckedFolderAppointmentsRemoved?.Invoke(this, new AppointmentsRemovedEventArgs { Appointments = removedCheckFolderEvents });
                }
            }

            return modified;
        }

        /// <summary>
        /// Appends without a duplicate check; callers look for existing identifiers first. The same
        /// sequence instance is passed to both added events, and to the checked list only when the
        /// folder's IsChecked is not false. Returns true exactly when the input was not empty.
        /// </summary>
        private bool AddAppointments(IEnumerable<CalendarAppointment> appointments, Folder folder)
        {
            var modified = false;
            if (appointments.Any())
            {
                this.Appointments.AddRange(appointments);
                this.AppointmentsAdded?.Invoke(this, new AppointmentsAddedEventArgs { Appointments = appointments });
                if (folder.IsChecked != false)
                {
                    this.CheckedFolderAppointments.AddRange(appointments);
                    this.CheckedFolderAppointmentsAdded?.Invoke(this, new AppointmentsAddedEventArgs { Appointments = appointments });
                }

                modified = true;
            }

            return modified;
        }

        /// <summary>
        /// Pairs each old appointment with the new one of the same DatabaseIdentifier, taking the
        /// first match. Old items without a match, or whose account or folder cannot be resolved,
        /// are left untouched. The checked variants fire only if some paired folder is checked.
        /// Returns the number of pairs found.
        /// </summary>
        private int UpdateAppointments(IReadOnlyList<CalendarAppointment> appointmentsToUpdate, IReadOnlyList<CalendarAppointment> updatedAppointments)
        {
            List<AppointmentUpdateData> updates = new List<AppointmentUpdateData>();
            List<AppointmentUpdateData> checkedUpdates = new List<AppointmentUpdateData>();
            foreach (var appointmentToUpdate in appointmentsToUpdate)
            {
                var updatedAppointment = updatedAppointments.FirstOrDefault(u => u.DatabaseIdentifier == appointmentToUpdate.DatabaseIdentifier);
                if (updatedAppointment != null)
                {
                    var account = this.Application.GetAccount<ICalendarAccount>(appointmentToUpdate.Account);
                    if (account != null)
                    {
                        // FolderId is nullable here; Value throws InvalidOperationException when
                        // it is empty, and the callers' try blocks log that.
                        var folder = account.Folders.GetFolder(updatedAppointment.FolderId.Value);
                        if (folder != null)
                        {
                            updates.Add(new AppointmentUpdateData { AppointmentToUpdate = appointmentToUpdate, UpdatedAppointment = updatedAppointment });
                            if (folder.IsChecked != false)
                            {
                                checkedUpdates.Add(new AppointmentUpdateData { AppointmentToUpdate = appointmentToUpdate, UpdatedAppointment = updatedAppointment });
                            }
                        }
                    }
                }
            }

            if (updates.Any())
            {
                // With no AppointmentsEditing subscriber, the data source copies the new values
                // itself. With a subscriber, the pairs are only handed over and not applied here.
                if (this.AppointmentsEditing is null)
                {
                    foreach (var update in updates)
                    {
                        // This path requires every appointment to implement IEditableObject;
                        // otherwise the cast gives null and BeginEdit throws.
                        var notifyPropertyChanged = update.AppointmentToUpdate as IEditableObject;
                        notifyPropertyChanged.BeginEdit();
                        update.AppointmentToUpdate.UpdateFrom(update.UpdatedAppointment);
                        notifyPropertyChanged.EndEdit();
                    }
                }
                else
                {
                    this.AppointmentsEditing?.Invoke(this, new AppointmentsModifiedEventArgs { AppointmentUpdates = updates.ToList() });
                }
            }

            // All Editing events are raised before any Edited event. Each event gets its own copy
            // of the list, so a subscriber changing its list does not affect the others.
            if (checkedUpdates.Any())
            {
                this.CheckedFolderAppointmentsEditing?.Invoke(this, new AppointmentsModifiedEventArgs { AppointmentUpdates = updates.ToList() });
            }

            if (updates.Any())
            {
                this.AppointmentsEdited?.Invoke(this, new AppointmentsModifiedEventArgs { AppointmentUpdates = updates.ToList() });
            }
            if (checkedUpdates.Any())
            {
                this.CheckedFolderAppointmentsEdited?.Invoke(this, new AppointmentsModifiedEventArgs { AppointmentUpdates = updates.ToList() });
            }

            return updates.Count;
        }

        /// <summary>
        /// Reconciles the cached appointments of one dataset with storage by DatabaseIdentifier.
        /// Example: cached ids {1, 2} and stored ids {2, 3} remove 1, add 3, and update 2 in place.
        /// If the stored dataset is null, nothing changes.
        /// </summary>
        private void Account_EventDatasetUpdated(object sender, CalendarEventDatasetUpdatedAction e)
        {
            try
            {
                if (sender is ICalendarAccount calendarAccount)
                {
                    if (this.isInitializingData)
                    {
                        this.unprocessedEvents.Add(new AccountEvent(calendarAccount.Account, e));
                        return;
                    }

                    var existingAppointments = this.Appointments
                        .Where(a => a.ComponentIdentifier == e.ComponentIdentifier
                            && a.FolderId == e.FolderId && a.Account.Guid == e.Account.Guid)
                        .ToList();

                    if (this.IsAccountAlreadyAdded(calendarAccount.Account))
                    {
                        var folderId = e.FolderId;
                        var folder = calendarAccount.Folders.GetFolder(folderId);
                        if (folder != null)
                        {
                            var eventDataset = calendarAccount.Events.GetEventDataset(e.ComponentIdentifier, e.FolderId);
                            if (eventDataset != null)
                            {
                                var syncDataset = this.ExcludeEntitiesWithRemovedFlag(eventDataset);
                                var datasetAppointments = this.appointmentFactory.CreateAppointments(e.Account, folder, syncDataset).ToList();
                                var eventsToRemove = existingAppointments.Where(ea => !datasetAppointments.Any(de => ea.DatabaseIdentifier == de.DatabaseIdentifier)).ToList();
                                this.DeleteAppointments(eventsToRemove);

                                var eventsToAdd = datasetAppointments.Where(de => !existingAppointments.Any(ea => ea.DatabaseIdentifier == de.DatabaseIdentifier)).ToList();
                                this.AddAppointments(eventsToAdd, folder);

                                // Except removes the deleted items from the old side and the added
                                // items from the new side. In the example this leaves {2} on both
                                // sides for UpdateAppointments to pair.
                                var eventsToUpdate = existingAppointments.Except(eventsToRemove).ToList();
                                var updatedEvents = datasetAppointments.Except(eventsToAdd).ToList();
                                this.UpdateAppointments(eventsToUpdate, updatedEvents);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Removes the identifier's appointments from each collection separately. Each removed
        /// event lists only the items actually removed from its own collection, so an item missing
        /// from one list is not reported for it.
        /// </summary>
        private void Account_EventDatasetDeleted(object sender, CalendarEventDatasetDeletedAction e)
        {
            try
            {
                if (sender is ICalendarAccount calendarAccount)
                {
                    if (this.isInitializingData)
                    {
                        this.unprocessedEvents.Add(new AccountEvent(calendarAccount.Account, e));
                        return;
                    }

                    var existingEvents = this.Appointments.Where(a => a.ComponentIdentifier == e.ComponentIdentifier
                        && a.FolderId == e.FolderId && a.Account.Guid == e.Account.Guid).ToList();
                    var existingCheckedEvents = this.CheckedFolderAppointments.Where(a => a.ComponentIdentifier == e.ComponentIdentifier
                        && a.FolderId == e.FolderId && a.Account.Guid == e.Account.Guid).ToList();
                    var removedEvents = new List<CalendarAppointment>();
                    var removedCheckedFolderEvents = new List<CalendarAppointment>();

                    foreach (var a in existingEvents)
                    {
                        if (this.Appointments.Remove(a))
                        {
                            removedEvents.Add(a);
                        }
                    }

                    foreach (var ch in existingCheckedEvents)
                    {
                        if (this.CheckedFolderAppointments.Remove(ch))
                        {
                            removedCheckedFolderEvents.Add(ch);
                        }
                    }

                    if (removedEvents.Any())
                    {
                        this.AppointmentsRemoved?.Invoke(this, new AppointmentsRemovedEventArgs { Appointments = removedEvents });
                    }

                    if (removedCheckedFolderEvents.Any())
                    {
                        this.CheckedFolderAppointmentsRemoved?.Invoke(this, new AppointmentsRemovedEventArgs { Appointments = removedCheckedFolderEvents });
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogException(ex);
            }
        }

        #region IScheduleViewDataSource
        /// <summary>
        /// The cast makes the call bind to the explicit interface member that returns
        /// CalendarAppointment. Calling the same name on this directly would resolve to this public
        /// method again and recurse.
        /// </summary>
        public IAppointmentData GetByComponentId(Account account, string componentId, long recurrenceId)
        {
            return (this as IScheduleViewDataSource<CalendarAppointment>).GetByComponentId(account, componentId, recurrenceId);
        }

        public IAppointmentData GetByComponentId(Account account, string componentId)
        {
            return (this as IScheduleViewDataSource<CalendarAppointment>).GetByComponentId(account, componentId);
        }

        public IAppointmentData GetByComponentIdAndFolder(Account account, string componentId, ulong folderId)
        {
            return (this as IScheduleViewDataSource<CalendarAppointment>).GetByComponentIdAndFolder(account, componentId, folderId);
        }

        public IAppointmentData GetByComponentIdAndFolder(Account account, string componentId, ulong folderId, long recurrenceId)
        {
            return (this as IScheduleViewDataSource<CalendarAppointment>).GetByComponentIdAndFolder(account, componentId, folderId, recurrenceId);
        }

        public IAppointmentData GetByEventId(Account account, ulong eventId)
        {
            return (this as IScheduleViewDataSource<CalendarAppointment>).GetByEventId(account, eventId);
        }

        CalendarAppointment IScheduleViewDataSource<CalendarAppointment>.GetByComponentId(Account account, string componentId, long recurrenceId)
        {
            // SelectMany flattens each matching appointment into the items it enumerates before
            // filtering by RecurrenceId. Example: if two items share the RecurrenceId and only the
            // second has IsCurrentUserPrincipal true, the second is returned; if neither has it,
            // the first is returned.
            var events = this.Appointments.Where(a => a.Account == account && a.ComponentIdentifier == componentId)
                .SelectMany(a => a)
                .Where(a => a.RecurrenceId == recurrenceId).ToList();
            return events.FirstOrDefault(x => x.IsCurrentUserPrincipal) ?? events.FirstOrDefault();
        }

        CalendarAppointment IScheduleViewDataSource<CalendarAppointment>.GetByComponentId(Account account, string componentId)
        {
            // Without flattening, the lowest RecurrenceId comes first, so it is returned unless a
            // current-user-principal entry exists.
            var events = this.Appointments.Where(a => a.Account == account && a.ComponentIdentifier == componentId)
                .OrderBy(a => a.RecurrenceId)
                .ToList();
            return events.FirstOrDefault(x => x.IsCurrentUserPrincipal) ?? events.FirstOrDefault();
        }

        CalendarAppointment IScheduleViewDataSource<CalendarAppointment>.GetByComponentIdAndFolder(Account account, string componentId, ulong folderId)
        {
            // Returns the entry with the lowest RecurrenceId in that folder, with no principal
            // preference, or null.
            return this.Appointments.Where(a => a.Account == account && a.ComponentIdentifier == componentId && a.FolderId == folderId)
                   .OrderBy(a => a.RecurrenceId)
                   .FirstOrDefault();
        }

        CalendarAppointment IScheduleViewDataSource<CalendarAppointment>.GetByEventId(Account account, ulong eventId)
        {
            // Flattens every appointment of the account and returns the first item with that
            // database id, or null.
            return this.Appointments.Where(a => a.Account == account)
                .SelectMany(a => a)
                .Where(a => a.DatabaseIdentifier == eventId).FirstOrDefault();
        }

        CalendarAppointment IScheduleViewDataSource<CalendarAppointment>.GetByComponentIdAndFolder(Account account, string componentId, ulong folderId, long recurrenceId)
        {
            // Same flattening as the component lookup above, but limited to one folder and with no
            // principal preference.
            return this.Appointments.Where(a => a.Account == account && a.ComponentIdentifier == componentId && a.FolderId == folderId)
                .SelectMany(a => a)
                .Where(a => a.RecurrenceId == recurrenceId).FirstOrDefault();
        }
        #endregion

        /// <summary>
        /// If the target folder is unchecked, it is marked checked and saved through UpdateFolder,
        /// after cached entries for that identifier are removed from Appointments. Otherwise
        /// appointments are built from the dataset and announced through
        /// CheckedFolderAppointmentsAdded only; neither collection receives them here.
        /// </summary>
        private void ScheduleViewController_AppointmentCreated(object sender, AppointmentCreatedEventArgs e)
        {
            try
            {
                if (this.isInitializingData)
                {
                    this.unprocessedEvents.Add(new AccountEvent(e.Account, e));
                    return;
                }

                var account = this.Application.GetAccount<ICalendarAccount>(e.Account);
                if (account != null && e.Dataset?.Any() ==  true)
                {
                    var folder = account.Folders.GetFolder(e.Dataset.FolderId);
                    if (folder != null && folder.IsChecked == false)
                    {
                        folder.IsChecked = true;
                        this.Appointments.RemoveAll(a => a.ComponentIdentifier == e.Dataset.ComponentIdentifier && a.FolderId == e.Dataset.FolderId && a.Account.Guid == e.Account.Guid);
                        account.Folders.UpdateFolder(folder, true);
                    }
                    else
                    {
                        var appointments = this.appointmentFactory.CreateAppointments(e.Account, folder, e.Dataset).ToList();
                        if (appointments != null && appointments.Any())
                        {
                            this.CheckedFolderAppointmentsAdded?.Invoke(this, new AppointmentsAddedEventArgs { Appointments = appointments });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Builds new appointment objects from the deleted dataset and reports them as removed to
        /// both event families. Neither collection is changed here, and subscribers receive these
        /// new instances, not the cached ones.
        /// </summary>
        private void ScheduleViewController_AppointmentDeleted(object sender, AppointmentDeletedEventArgs e)
        {
            try
            {
                if (this.isInitializingData)
                {
                    this.unprocessedEvents.Add(new AccountEvent(e.Account, e));
                    return;
                }

                var account = this.Application.GetAccount<ICalendarAccount>(e.Account);
                if (account != null && e.Dataset?.Any() == true)
                {
                    var folder = account.Folders.GetFolder(e.Dataset.FolderId);
                    if (folder != null)
                    {
                        var appointments = this.appointmentFactory.CreateAppointments(e.Account, folder, e.Dataset).ToList();

                        if (appointments != null && appointments.Any())
                        {
                            this.AppointmentsRemoved?.Invoke(this, new AppointmentsRemovedEventArgs { Appointments = appointments });
                            this.CheckedFolderAppointmentsRemoved?.Invoke(this, new AppointmentsRemovedEventArgs { Appointments = appointments });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Drops events flagged ShouldRemove, then removes flagged attendees and reminders from the
        /// kept events. Those removals change the event objects themselves, which the input dataset
        /// shares. HasFlag tests a bit, so an event whose flags include ShouldRemove among others
        /// is dropped too.
        /// </summary>
        private EventDataset ExcludeEntitiesWithRemovedFlag(EventDataset dataset)
        {
            var events = dataset.Events.Where(ev => !ev.SyncFlag.HasFlag(SyncFlag.ShouldRemove)).ToList();
            foreach (var ev in events)
            {
                // ToList takes the flagged attendees first, so the loop does not enumerate
                // Attendees while removing from it; the reminder loop does the same.
                foreach (var attendee in ev.Attendees.Where(x => x.SyncFlag.HasFlag(SyncFlag.ShouldRemove)).ToList())
                {
                    ev.Attendees.Remove(attendee);
                }

                foreach (var reminder in ev.Reminders.Where(x => x.SyncFlag.HasFlag(SyncFlag.ShouldRemove)).ToList())
                {
                    ev.Reminders.Remove(reminder);
                }
            }

            return new EventDataset(events);
        }
    }
}
