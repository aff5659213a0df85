/*
 * Stores, changes and deletes calendar event datasets (a root event plus child occurrences keyed
 * by RecurrenceId) in a per-account database. Each public operation opens its own context and
 * transaction, commits, and only afterwards pushes an EventDatasetArgs to EventsObserver, so
 * listeners hear about work that has already been committed. Update loads the stored dataset
 * through DatasetProvider, compares it with the incoming one via DatasetComparer, turns the result
 * into add/update/delete sets plus one root action, and applies them, diffing attendees and
 * reminders by address and trigger. Subclasses supply the abstract hooks that prepare rows, gate
 * writes, remove rows and recalculate reminders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Calendar.Common.Extensions;
using OfficeSuite.Calendar.Core.Calendars;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Calendar.Core.Sync.Services.Options;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Events;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Storage.Collections;
using OfficeSuite.Storage.Interfaces;

namespace OfficeSuite.Calendar.Core.Sync.Services.Repositories
{
    public abstract class DatasetService : IDatasetService
    {
        protected ILogger Logger { get; }
        protected IObserver<EventDatasetArgs> EventsObserver { get; }
        protected IDbContextFactory<CalendarAccountDbContext> AccountDbContextFactory { get; }
        protected IDatasetProvider DatasetProvider { get; }
        /// <summary>
        /// Created in the constructor rather than injected, so each service instance has its own
        /// comparer.
        /// </summary>
        protected DatasetComparer DatasetComparer { get; }
        protected IRemindersService RemindersService { get; }
        public IDatasetRecurrenceService DatasetRecurrenceService { get; }

        protected DatasetService(IDbContextFactory<CalendarAccountDbContext> accountDbContextFactory, IObserver<EventDatasetArgs> eventsObserver,
            IDatasetProvider datasetProvider, ILogger logger, IRemindersService remindersService, IDatasetRecurrenceService datasetRecurrenceService)
        {
            AccountDbContextFactory = accountDbContextFactory;
            EventsObserver = eventsObserver;
            DatasetProvider = datasetProvider;
            Logger = logger;
            RemindersService = remindersService;
            DatasetComparer = new DatasetComparer();
            DatasetRecurrenceService = datasetRecurrenceService;
        }

        /// <summary>
        /// Opens a short-lived context just for this check; transactional operations use the
        /// private overload instead so the check runs on their own context and transaction.
        /// </summary>
        public bool DatasetExists(string uniqueIdentifier)
        {
            using (var storageContext = AccountDbContextFactory.Create())
            {
                return DatasetExists(uniqueIdentifier, storageContext);
            }
        }

        /// <summary>
        /// True when at least one stored event, root or child, carries the identifier.
        /// </summary>
        private bool DatasetExists(string uniqueIdentifier, CalendarAccountDbContext storageContext)
        {
            return storageContext.Events
                .Where(e => e.UniqueIdentifier == uniqueIdentifier)
                .Count() > 0;
        }

        /// <summary>
        /// The foreign key is set before the subclass hook runs, and it reads calendarEvent.Id, so
        /// the owning event must already have gone through Events.Insert.
        /// </summary>
        private void InsertAttendee(CalendarAttendee attendee, CalendarEvent calendarEvent, CalendarAccountDbContext storageContext, SendEmailOptions sendEmailOptions)
        {
            attendee.EventId = calendarEvent.Id;
            PrepareAttendeeInsert(attendee, calendarEvent, sendEmailOptions);
            storageContext.Attendees.Insert(attendee);
        }

        /// <summary>
        /// Same pattern as InsertAttendee: the reminder takes the event's Id, then the subclass
        /// prepares it, then the row is written.
        /// </summary>
        private void InsertReminder(CalendarEvent calendarEvent, CalendarReminder reminder, CalendarAccountDbContext storageContext
            , SendEmailOptions sendEmailOptions)
        {
            reminder.EventId = calendarEvent.Id;
            PrepareReminderInsert(reminder, calendarEvent,sendEmailOptions);
            storageContext.Reminders.Insert(reminder);
        }

        private void InsertEvent(CalendarEvent calendarEvent, CalendarAccountDbContext storageContext, SendEmailOptions sendEmailOptions)
        {
            // Clears any Id carried over on the incoming object before the insert; the attendee
            // and reminder inserts below then read the Id the event has after Events.Insert.
            calendarEvent.Id = 0;          
            PrepareEventInsert(calendarEvent, sendEmailOptions);
            storageContext.Events.Insert(calendarEvent);
            // Null-conditional calls let an event with null Attendees or Reminders insert just its
            // own row.
            calendarEvent.Attendees?.ForEach(a => InsertAttendee(a, calendarEvent, storageContext, sendEmailOptions));
            calendarEvent.Reminders?.ForEach(r => InsertReminder(calendarEvent, r, storageContext, sendEmailOptions));
        }

        /// <summary>
        /// With SendEmailToAlteredAttendeesOnly, attendees whose address matches a root attendee
        /// are inserted with DontSend and all others with SendEmail, while reminders keep the
        /// caller's option. For example, root {a@x, b@x} and child {a@x, c@x} gives a@x with
        /// DontSend and c@x with SendEmail.
        /// </summary>
        private void InsertChildEvent(CalendarEvent calendarEvent, EventDataset updatedDataset, CalendarAccountDbContext storageContext, SendEmailOptions sendEmailOptions)
        {
            if (sendEmailOptions != SendEmailOptions.SendEmailToAlteredAttendeesOnly)
            {
                InsertEvent(calendarEvent, storageContext, sendEmailOptions);
            }
            else
            {
                //Changes the way events are inserted when sending email only to altered attendee
                calendarEvent.Id = 0;
                PrepareEventInsert(calendarEvent, sendEmailOptions);
                storageContext.Events.Insert(calendarEvent);
                calendarEvent.Reminders?.ForEach(r => InsertReminder(calendarEvent, r, storageContext, sendEmailOptions));

                //Identify new attendees
                var rootAttendees = updatedDataset.Root.Attendees;
                IEnumerable<CalendarAttendee> alteredAttendees = calendarEvent.Attendees
                    .Where(ea => rootAttendees.Any(ra => MatchAttendees(ea, ra)))
                    .ToList();
                // The rest of the child's attendees, those with no address match on the root, form
                // the SendEmail group.
                IEnumerable<CalendarAttendee> newAttendees = calendarEvent.Attendees.Except(alteredAttendees).ToList();

                foreach (var itemAttendee in alteredAttendees)
                {
                    InsertAttendee(itemAttendee, calendarEvent, storageContext, SendEmailOptions.DontSend);
                }

                foreach (var itemAttendee in newAttendees)
                {
                    InsertAttendee(itemAttendee, calendarEvent, storageContext, SendEmailOptions.SendEmail);
                }
            }
        }
        /// <summary>
        /// Returns false and writes nothing when any event with the dataset's identifier already
        /// exists. Otherwise every event is inserted and reminders are optionally calculated, all
        /// in one transaction. The Insert notification is raised after commit and only when
        /// RaiseEvent is set.
        /// </summary>
        public bool Insert(EventDataset eventDataset, InsertOptions options)
        {
            if (eventDataset == null) throw new ArgumentNullException(nameof(eventDataset));
            if (options == null) throw new ArgumentNullException(nameof(options));

            using (var storageContext = AccountDbContextFactory.Create())
            using (var transaction = storageContext.BeginTransaction())
            {
                // Returning here leaves the using blocks without Commit, and nothing has been
                // written yet.
                if (DatasetExists(eventDataset.UniqueIdentifier, storageContext)) return false;
                // Each event in the dataset goes through InsertEvent with the same send option, so
                // attendees and reminders are inserted along with it.
                eventDataset.ForEach(e => InsertEvent(e, storageContext, options.SendEmailOptions));
                if (options.CalculateReminders)
                {
                    CalculateRemindersOnInsert(eventDataset.UniqueIdentifier, storageContext);
                }

                transaction.Commit();
            }

            if (options.RaiseEvent)
            {
                EventsObserver.OnNext(new EventDatasetArgs()
                {
                    Type = DatasetArgsType.Insert,
                    Dataset = eventDataset
                });
            }

            return true;
        }
        /// <summary>
        /// The event row is written from originalEvent, which callers have already overwritten with
        /// the incoming values. Attendees and reminders are then diffed against updatedEvent, and
        /// the attendee state is returned so the root's result can be passed on to child updates.
        /// </summary>
        private State<CalendarAttendee> UpdateEvent(CalendarEvent originalEvent, CalendarEvent updatedEvent, State<CalendarAttendee> rootEventAttendeesState, CalendarAccountDbContext storageContext, SendEmailOptions sendEmailOptions)
        {
            storageContext.Events.Update(originalEvent);
            var attendeesState = UpdateAttendees(originalEvent, updatedEvent, storageContext, rootEventAttendeesState, sendEmailOptions);
            UpdateReminders(originalEvent, updatedEvent, storageContext, sendEmailOptions);
            return attendeesState;
        }
        /// <summary>
        /// Maps the comparison straight onto the update state: FirstNotSecond becomes EventsToAdd,
        /// ExistsInBoth becomes EventsToUpdate and SecondNotFirst becomes EventsToDelete, as
        /// DatasetComparer defines them. The overridden recurrence ids argument is left empty here.
        /// </summary>
        protected virtual DatasetUpdateState GetDatasetUpdateState(DatasetComparison comparison)
        {
            var datasetEventsToAdd = comparison.FirstNotSecond;
            var datasetEventsToUpdate = comparison.ExistsInBoth;
            var datasetEventsToDelete = comparison.SecondNotFirst;
            var rootState = DatasetRootUpdateState.None;
            // An exact equality test, so Remove is chosen only when RootInFirst is the sole flag
            // set.
            if (comparison.RootState == DatasetRootComparison.RootInFirst)
            {
                rootState = DatasetRootUpdateState.Remove;
            }
            else if (comparison.RootState.HasFlag(DatasetRootComparison.RootInSecond))
            {
                rootState = DatasetRootUpdateState.Add;
            }

            // Checked last, so RootInBoth wins over the earlier choice; for example
            // RootInSecond|RootInBoth yields Update. Keep is never produced here and is only
            // reachable through an override.
            if (comparison.RootState.HasFlag(DatasetRootComparison.RootInBoth))
            {
                rootState = DatasetRootUpdateState.Update;
            }

            return new DatasetUpdateState(datasetEventsToDelete, datasetEventsToUpdate, datasetEventsToAdd, Enumerable.Empty<CalendarEvent>(), rootState);
        }
        /// <summary>
        /// The incoming root's overridden recurrence ids are replaced with the update state's list
        /// before the insert, so the stored root carries exactly that list.
        /// </summary>
        private void AddRoot(EventDataset updatedDataset, DatasetUpdateState updateState, CalendarAccountDbContext storageContext, SendEmailOptions sendEmailOptions)
        {
            updatedDataset.Root.OverridenRecurrenceIds = new SingleColumnLongCollection();
            updatedDataset.Root.OverridenRecurrenceIds.AddRange(updateState.OverridenRecurrenceIds);
            InsertEvent(updatedDataset.Root, storageContext, sendEmailOptions);
        }
        /// <summary>
        /// CopyTo is given the incoming root and the stored root, and the stored root is the object
        /// then written. If CanUpdateEvent rejects it, nothing is written and an empty attendee
        /// state is returned. The root's own update gets an empty root state.
        /// </summary>
        private State<CalendarAttendee> UpdateRoot(EventDataset originalDataset, EventDataset updatedDataset, DatasetUpdateState updateState, CalendarAccountDbContext storageContext, SendEmailOptions sendEmailOptions)
        {
            var attendees = new State<CalendarAttendee>();

            updatedDataset.CopyTo(updatedDataset.Root, originalDataset.Root);
            originalDataset.Root.OverridenRecurrenceIds = new SingleColumnLongCollection();
            originalDataset.Root.OverridenRecurrenceIds.AddRange(updateState.OverridenRecurrenceIds);
            if (CanUpdateEvent(originalDataset.Root, sendEmailOptions))
            {
                attendees = UpdateEvent(originalDataset.Root, updatedDataset.Root, new State<CalendarAttendee>(), storageContext, sendEmailOptions);
            }

            return attendees;
        }
        /// <summary>
        /// Refreshes only the root's overridden recurrence ids and rewrites the root row. Attendees
        /// and reminders are left untouched.
        /// </summary>
        private void MergeRootChildren(EventDataset originalDataset, DatasetUpdateState updateState, CalendarAccountDbContext storageContext, SendEmailOptions sendEmailOptions)
        {
            originalDataset.Root.OverridenRecurrenceIds = new SingleColumnLongCollection();
            originalDataset.Root.OverridenRecurrenceIds.AddRange(updateState.OverridenRecurrenceIds);
            if (CanUpdateEvent(originalDataset.Root, sendEmailOptions))
            {
                storageContext.Events.Update(originalDataset.Root);
            }
        }
        /// <summary>
        /// First throws InvalidOperationException if the incoming dataset has no child with the
        /// same RecurrenceId, so every entry in EventsToUpdate must also exist among the incoming
        /// children. The root attendee state is passed on to the GetUpdatedAttendees and
        /// GetNewAttendees hooks.
        /// </summary>
        private State<CalendarAttendee> UpdateChild(CalendarEvent childToUpdate, EventDataset updatedDataset, State<CalendarAttendee> rootAttendeeState, CalendarAccountDbContext storageContext, SendEmailOptions sendEmailOptions)
        {
            var attendees = new State<CalendarAttendee>();

            var updatedEvent = updatedDataset.Children.First(c => c.RecurrenceId == childToUpdate.RecurrenceId);
            updatedDataset.CopyTo(updatedEvent, childToUpdate);
            if (CanUpdateEvent(childToUpdate, sendEmailOptions))
            {
                attendees = UpdateEvent(childToUpdate, updatedEvent, rootAttendeeState, storageContext, sendEmailOptions);
            }

            return attendees;
        }
        /// <summary>
        /// Returns false with nothing committed when no stored dataset is found or canUpdateDataset
        /// rejects it. Work runs in a fixed order: root action, deletions, additions, child
        /// updates, reminder calculation, then commit. The clone, taken before any change, is sent
        /// as OriginalDataset next to the changed stored dataset.
        /// </summary>
        protected bool Update(EventDataset updatedDataset, Predicate<EventDataset> canUpdateDataset, UpdateOptions options)
        {
            var eventsHasChanges = false;
            EventDataset originalDataset;
            EventDataset originalDatasetClone = null;
            using (var storageContext = AccountDbContextFactory.Create())
            using (var transaction = storageContext.BeginTransaction())
            {
                // The stored dataset comes from DatasetProvider, not from storageContext; all
                // writes below go through storageContext.
                originalDataset = DatasetProvider.GetByUniqueIdentifier(updatedDataset.UniqueIdentifier);
                if (originalDataset != null && canUpdateDataset(originalDataset))
                {
                    originalDatasetClone = originalDataset.Clone();
                    // When the root has rescheduling changes, the incoming children and deleted
                    // occurrences are dropped, so the comparison sees an incoming dataset with
                    // neither.
                    if (updatedDataset.HasRoot && originalDataset.HasRoot && updatedDataset.Root.HasReschedulingChanges(originalDataset.Root))
                    {
                        updatedDataset.ClearChildren();
                        updatedDataset.Root.DeletedOcurrences.Clear();
                    }

                    // Stays empty unless the root is updated, and children are then diffed against
                    // an empty root state.
                    State<CalendarAttendee> rootState = new State<CalendarAttendee>();
                    var comparison = DatasetComparer.Compare(originalDataset, updatedDataset);
                    var updateState = GetDatasetUpdateState(comparison);
                    if (updateState.RootState == DatasetRootUpdateState.Add)
                    {
                        AddRoot(updatedDataset, updateState, storageContext, options.SendEmailOptions);
                    }
                    else if (updateState.RootState == DatasetRootUpdateState.Update)
                    {
                        rootState = UpdateRoot(originalDataset, updatedDataset, updateState, storageContext, options.SendEmailOptions);
                    }
                    else if (updateState.RootState == DatasetRootUpdateState.Remove)
                    {
                        RemoveEvent(originalDataset.Root, storageContext, options.SendEmailOptions);
                    }
                    else if (updateState.RootState == DatasetRootUpdateState.Keep)
                    {
                        MergeRootChildren(originalDataset, updateState, storageContext, options.SendEmailOptions);
                    }

                    // Each child in EventsToDelete is removed through the subclass hook with the
                    // caller's send option.
                    foreach (var item in updateState.EventsToDelete)
                    {
                        RemoveEvent(item, storageContext, options.SendEmailOptions);
                    }

                    foreach (var item in updateState.EventsToAdd)
                    {
                        InsertChildEvent(item, updatedDataset, storageContext, options.SendEmailOptions);
                    }

                    // UpdateChild's returned attendee state is not used here.
                    foreach (var item in updateState.EventsToUpdate)
                    {
                        UpdateChild(item, updatedDataset, rootState, storageContext, options.SendEmailOptions);
                    }

                    if (options.CalculateReminders)
                    {
                        CalculateRemindersOnUpdate(updatedDataset.UniqueIdentifier, storageContext);
                    }

                    transaction.Commit();
                    // Taken from the update state's event sets and root action, not from the
                    // attendee or reminder diffs. It is read only after Commit succeeds.
                    eventsHasChanges = updateState.HasChanges;
                }
            }

            if (eventsHasChanges)
            {
                EventsObserver.OnNext(new EventDatasetArgs()
                {
                    Type = DatasetArgsType.Update,
                    Dataset = originalDataset,
                    OriginalDataset = originalDatasetClone
                });
            }

            return eventsHasChanges;
        }
        /// <summary>
        /// Compares only Address, ignoring case; for example "mailto:A@x" and "MAILTO:a@x" match.
        /// Two null addresses match, while null against non-null does not.
        /// </summary>
        protected bool MatchAttendees(CalendarAttendee calendarAttendee1, CalendarAttendee calendarAttendee2)
        {
            if (string.Compare(calendarAttendee1.Address?.ToLower(), calendarAttendee2.Address?.ToLower(), true) != 0)
                return false;

            return true;
        }
        /// <summary>
        /// Two reminders match only when both TriggerDateTime and TriggerDurationTimeSpan are
        /// equal.
        /// </summary>
        protected bool MatchReminders(CalendarReminder calendarReminder1, CalendarReminder calendarReminder2)
        {
            if (calendarReminder1.TriggerDateTime == calendarReminder2.TriggerDateTime)
            {
                if (calendarReminder1.TriggerDurationTimeSpan != calendarReminder2.TriggerDurationTimeSpan)
                    return false;

                return true;
            }

            return false;
        }
        /// <summary>
        /// Splits reminders three ways: originals with no match in the update are removed, updates
        /// with no match in the original are added as fresh copies, and the remaining originals
        /// take values from their first match. For example, original {15 min, 30 min} and updated
        /// {30 min, 60 min} removes 15, adds 60 and updates 30.
        /// </summary>
        private void UpdateReminders(CalendarEvent originalEvent, CalendarEvent updatedEvent, CalendarAccountDbContext storageContext
            , SendEmailOptions sendEmailOptions)
        {
            var removeReminders = originalEvent.Reminders
                .Where(r1 => !updatedEvent.Reminders.Any(r2 => MatchReminders(r1, r2)))
                .ToList();
            var addReminders = updatedEvent.Reminders
                .Where(r1 => !originalEvent.Reminders.Any(r2 => MatchReminders(r1, r2)))
                .ToList();
            // Built with ToList before the removal loop changes originalEvent.Reminders, so it
            // keeps the original set minus the removed items.
            var updatedReminders = originalEvent.Reminders.Except(removeReminders).ToList();
            foreach (var item in removeReminders)
            {
                RemoveReminder(item, updatedEvent, storageContext, sendEmailOptions);
                originalEvent.Reminders.Remove(item);
            }
            foreach (var addReminderItem in addReminders)
            {
                var reminder = new CalendarReminder();
                addReminderItem.CopyTo(reminder);
                InsertReminder(originalEvent, reminder, storageContext, sendEmailOptions);
            }

            foreach (var originalReminder in updatedReminders)
            {
                updatedEvent.Reminders
                    .First(a => MatchReminders(a, originalReminder))
                    .CopyTo(originalReminder);

                // The values are copied in memory either way, but the row is written only when the
                // subclass allows it.
                if (CanUpdateReminder(originalReminder, originalEvent, sendEmailOptions))
                {
                    storageContext.Reminders.Update(originalReminder);
                }
            }
        }

        /// <summary>
        /// The base returns every incoming attendee, so any original attendee with no address match
        /// there is removed. Subclasses can narrow this using the root attendee state.
        /// </summary>
        protected virtual IEnumerable<CalendarAttendee> GetUpdatedAttendees(CalendarEvent originalEvent, CalendarEvent updatedEvent,
            State<CalendarAttendee> rootAttendeesState)
        {
            return updatedEvent.Attendees;
        }

        /// <summary>
        /// The incoming attendees whose address matches none of the original attendees.
        /// </summary>
        protected virtual IEnumerable<CalendarAttendee> GetNewAttendees(CalendarEvent originalEvent, CalendarEvent updatedEvent,
            State<CalendarAttendee> rootAttendeesState)
        {
            return updatedEvent.Attendees
                .Where(a1 => !originalEvent.Attendees.Any(a2 => MatchAttendees(a1, a2)))
                .ToList();
        }

        /// <summary>
        /// Builds a State: Removed holds the original objects removed, New holds freshly created
        /// copies of added attendees, and Updated holds the incoming attendees whose stored copy
        /// passes CanUpdateAttendee. When anything changed, OnAttendeesUpdated runs and the event
        /// row is rewritten.
        /// </summary>
        private State<CalendarAttendee> UpdateAttendees(CalendarEvent originalEvent, CalendarEvent updatedEvent, CalendarAccountDbContext storageContext, State<CalendarAttendee> rootAttendeesState, SendEmailOptions sendEmailOptions)
        {
            var state = new State<CalendarAttendee>();

            var eventAttendeesForRemoval = GetUpdatedAttendees(originalEvent, updatedEvent, rootAttendeesState);
            var removeAttendees = originalEvent.Attendees
                .Where(a1 => !eventAttendeesForRemoval.Any(a2 => MatchAttendees(a1, a2)))
                .ToList();

            var eventAttendeesForAdd = GetNewAttendees(originalEvent, updatedEvent, rootAttendeesState);
            // Built before the removal loop, so it holds the original attendees that survive the
            // removal set.
            var updatedAttendees = originalEvent.Attendees.Except(removeAttendees).ToList();

            foreach (var item in removeAttendees)
            {
                RemoveAttendee(item, updatedEvent, storageContext, sendEmailOptions);
                originalEvent.Attendees.Remove(item);
                state.Removed.Add(item);
            }

            foreach (var attendeeItem in eventAttendeesForAdd)
            {
                var originalAttendee = new CalendarAttendee();
                CopyAttendee(attendeeItem, originalAttendee);
                InsertAttendee(originalAttendee, originalEvent, storageContext, sendEmailOptions);
                state.New.Add(originalAttendee);
            }

            foreach (var originalAttendee in updatedAttendees)
            {
                // First throws if a kept attendee has no address match in updatedEvent.Attendees,
                // which can happen if GetUpdatedAttendees returns attendees outside that list.
                var updatedAttendee = updatedEvent.Attendees
                    .First(a => MatchAttendees(a, originalAttendee));

                CopyAttendee(updatedAttendee, originalAttendee);

                // The check only decides membership in state.Updated; the attendee row is written
                // below regardless.
                if (CanUpdateAttendee(originalAttendee, originalEvent, sendEmailOptions))
                {
                    state.Updated.Add(updatedAttendee);
                }

                storageContext.Attendees.Update(originalAttendee);
            }

            if (state.HasChanges)
            {
                OnAttendeesUpdated(originalEvent);
                storageContext.Events.Update(originalEvent);
            }

            return state;
        }

        /// <summary>
        /// Returns false and changes nothing when no event with the identifier exists. Otherwise
        /// the subclass deletes the dataset inside the transaction, and a Delete notification
        /// follows the commit when RaiseEvent is set.
        /// </summary>
        public bool Delete(EventDataset eventDataset, DeleteOptions options)
        {
            if (eventDataset == null) throw new ArgumentNullException(nameof(eventDataset));
            if (options == null) throw new ArgumentNullException(nameof(options));

            using (var storageContext = AccountDbContextFactory.Create())
            using (var transaction = storageContext.BeginTransaction())
            {
                if (!DatasetExists(eventDataset.UniqueIdentifier, storageContext)) return false;
                DeleteDataset(eventDataset, storageContext, options.SendEmailOptions);
                transaction.Commit();
            }
            if (options.RaiseEvent)
            {
                EventsObserver.OnNext(new EventDatasetArgs()
                {
                    Type = DatasetArgsType.Delete,
                    Dataset = eventDataset
                });
            }

            return true;
        }

        /// <summary>
        /// Collects the items added, updated and removed in one diff. The lists are created once
        /// and never replaced, and HasChanges is true when any list is non-empty.
        /// </summary>
        protected class State<T>
        {
            public bool HasChanges => New.Any() || Updated.Any() || Removed.Any();

            public List<T> New { get; } = new List<T>();

            public List<T> Updated { get; } = new List<T>();

            public List<T> Removed { get; } = new List<T>();
        }

        /// <summary>
        /// Sets one attendee's participation status on the occurrence with recurrenceId. A missing
        /// occurrence is first created as an exception copying the root's attendees and reminders,
        /// and a missing attendee is added as a new required participant. Returns true, and raises
        /// Update with a pre-change clone, only when an occurrence was found or created.
        /// </summary>
        protected bool UpdateAttendeeStatus(string uniqueIdentifier, long recurrenceId,
            string attendeeEmailAddress, ParticipationStatus participationStatus, Action<CalendarAttendee, CalendarEvent, CalendarEvent, CalendarAccountDbContext> prepareAttendeeStatusUpdate)
        {
            var eventsHasChanges = false;
            EventDataset originalDataset;
            EventDataset originalDatasetClone = null;
            using (var storageContext = AccountDbContextFactory.Create())
            using (var transaction = storageContext.BeginTransaction())
            {
                Logger.Log(LogType.Info, $"Searching for dataset with unique identifier: {uniqueIdentifier}");
                originalDataset = DatasetProvider.GetByUniqueIdentifier(uniqueIdentifier);
                if (originalDataset != null && originalDataset.Any())
                {
                    originalDatasetClone = originalDataset.Clone();

                    Logger.Log(LogType.Info, $"Searching for event with RecurrenceId: {recurrenceId}");
                    // SingleOrDefault throws if more than one event in the dataset shares this
                    // RecurrenceId.
                    var calendarEvent = originalDataset.Events.Where(e => e.RecurrenceId == recurrenceId).SingleOrDefault();

                    if (calendarEvent == null)
                    {
                        //This happends for instance when we are updating a recurrence with a series which the exception has not been created on first sync
                        DatasetRecurrenceService.TryCreateException(originalDataset, recurrenceId, out calendarEvent);
                        // TryCreateException can leave calendarEvent null, in which case nothing
                        // is written and false is returned.
                        if (calendarEvent != null)
                        {
                            storageContext.Events.Insert(calendarEvent);
                            foreach (var rootAttendee in originalDataset.Root.Attendees)
                            {
                                var calendarAttendee = new CalendarAttendee();
                                // EventId is read after Events.Insert above, and each copied
                                // attendee is also added to the in-memory event so the lookup
                                // below can find it.
                                calendarAttendee.EventId = calendarEvent.Id;
                                CopyAttendee(rootAttendee, calendarAttendee);
                                storageContext.Attendees.Insert(calendarAttendee);
                                calendarEvent.Attendees.Add(calendarAttendee);
                            }

                            foreach (var rootReminder in originalDataset.Root.Reminders)
                            {
                                var calendarReminder = new CalendarReminder();
                                calendarReminder.EventId = calendarEvent.Id;
                                rootReminder.CopyTo(calendarReminder);
                                storageContext.Reminders.Insert(calendarReminder);
                                calendarEvent.Reminders.Add(calendarReminder);
                            }

                            originalDataset.AddEvent(calendarEvent);
                            // The root row is rewritten after AddEvent adds the new exception to
                            // the dataset.
                            storageContext.Events.Update(originalDataset.Root);
                        }
                    }

                    if (calendarEvent != null)
                    {
                        Logger.Log(LogType.Info, $"Searching for attendee with email: {attendeeEmailAddress}");
                        // SingleOrDefault throws if two attendees on the occurrence match the
                        // address.
                        var attendee = calendarEvent.Attendees.Where(a => a.EmailEquals(attendeeEmailAddress)).SingleOrDefault();
                        if (attendee != null)
                        {
                            Logger.Log(LogType.Info, $"Found attendee with email: {attendeeEmailAddress}");

                            // The callback runs before the new status is assigned, so it can still
                            // see the attendee's previous status.
                            prepareAttendeeStatusUpdate(attendee, calendarEvent, originalDataset.Root, storageContext);
                            attendee.ParticipationStatusEnum = participationStatus;
                            storageContext.Attendees.Update(attendee);
                        }
                        else
                        {
                            // DefaultIfEmpty(-1) makes the first attendee on an empty list get
                            // order 0. Existing orders 0, 1 and 2 give 3.
                            var maxAttendeeOrder = calendarEvent.Attendees
                                .Select(i => i.AttendeeOrder)
                                .DefaultIfEmpty(-1)
                                .Max();

                            Logger.Log(LogType.Info, $"Attendee with email: {attendeeEmailAddress} not found. Creating attendee (Alias)");
                            var aliasAttendee = new CalendarAttendee()
                            {
                                Address = $"mailto:{attendeeEmailAddress}",
                                RoleEnum = CalendarAttendeeRole.ReqParticipant,
                                ParticipationStatusEnum = participationStatus,
                                EventId = calendarEvent.Id,
                                SchedulerTypeEnum = AgentSchedulerType.Server,
                                Rsvp = true,
                                SchedulingStatus = "1.0",
                                TypeEnum = CalendarAttendeeType.Single,
                                AttendeeOrder = maxAttendeeOrder + 1
                            };

                            // For the new attendee the callback runs after the status is already
                            // set in the initializer, unlike the existing-attendee path.
                            prepareAttendeeStatusUpdate(aliasAttendee, calendarEvent, originalDataset.Root, storageContext);
                            storageContext.Attendees.Insert(aliasAttendee);
                        }

                        // Both the occurrence and, when present, the root are rewritten even if
                        // only the attendee changed.
                        storageContext.Events.Update(calendarEvent);
                        if (originalDataset.HasRoot)
                        {
                            storageContext.Events.Update(originalDataset.Root);
                        }
                        eventsHasChanges = true;
                    }
                }

                // Commits even when no dataset or occurrence was found; in that case nothing has
                // been written.
                transaction.Commit();
            }

            if (eventsHasChanges)
            {
                EventsObserver.OnNext(new EventDatasetArgs()
                {
                    Type = DatasetArgsType.Update,
                    Dataset = originalDataset,
                    OriginalDataset = originalDatasetClone
                });
            }

            return eventsHasChanges;
        }

        /// <summary>
        /// Moves every stored event of the dataset to NewUniqueIdentifier, optionally marking each
        /// with SyncFlag.Updated. Listeners receive Delete for the incoming dataset before the
        /// transaction starts, then Insert for the reloaded dataset after commit. An empty new
        /// identifier is rejected with ArgumentNullException just as null is.
        /// </summary>
        public bool UpdateUniqueIdentifier(EventDataset dataset, UpdateUniqueIdentifierOptions options)
        {
            if (dataset == null) throw new ArgumentNullException(nameof(dataset));
            if (options == null) throw new ArgumentNullException(nameof(options));
            if (string.IsNullOrEmpty(options.NewUniqueIdentifier)) throw new ArgumentNullException(nameof(options.NewUniqueIdentifier));

            // Raised before any lookup, so it goes out even when no stored events are found.
            EventsObserver.OnNext(new EventDatasetArgs()
            {
                Type = DatasetArgsType.Delete,
                Dataset = dataset
            });

            EventDataset originalDataset = null;
            var eventsHasChanges = false;
            using (var storageContext = AccountDbContextFactory.Create())
            using (var transaction = storageContext.BeginTransaction())
            {
                originalDataset = DatasetProvider.GetByUniqueIdentifier(dataset.UniqueIdentifier);

                if (originalDataset != null && originalDataset.Any())
                {
                    foreach (var item in originalDataset)
                    {
                        item.UniqueIdentifier = options.NewUniqueIdentifier;
                        if (options.SetSyncFlag)
                        {
                            item.SyncFlag = SyncFlag.Updated;
                        }

                        storageContext.Events.Update(item);
                        eventsHasChanges = true;
                    }
                }

                transaction.Commit();
            }

            // Insert is raised only when stored events were found; otherwise only the earlier
            // Delete notification has gone out.
            if (originalDataset != null && originalDataset.Any())
                EventsObserver.OnNext(new EventDatasetArgs()
                {
                    Type = DatasetArgsType.Insert,
                    Dataset = originalDataset
                });

            return eventsHasChanges;
        }

        /// <summary>
        /// Called after the attendee's EventId is set and before its row is inserted.
        /// InsertChildEvent may pass a per-attendee option in place of the caller's.
        /// </summary>
        protected abstract void PrepareAttendeeInsert(CalendarAttendee attendee, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions);

        protected abstract void PrepareReminderInsert(CalendarReminder reminder, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions);

        /// <summary>
        /// Called after Id is reset to 0 and before the event row is inserted.
        /// </summary>
        protected abstract void PrepareEventInsert(CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions);

        /// <summary>
        /// The result only decides whether the attendee is listed in the returned state's Updated
        /// list.
        /// </summary>
        protected abstract bool CanUpdateAttendee(CalendarAttendee attendee, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions);

        /// <summary>
        /// Gates the row write for reminders kept in an update.
        /// </summary>
        protected abstract bool CanUpdateReminder(CalendarReminder reminder, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions);

        /// <summary>
        /// Called only when the attendee diff has changes, just before the event row is rewritten.
        /// </summary>
        protected abstract void OnAttendeesUpdated(CalendarEvent calendarEvent);

        /// <summary>
        /// Used for a removed root and for every event in EventsToDelete.
        /// </summary>
        protected abstract void RemoveEvent(CalendarEvent calendarEvent, CalendarAccountDbContext storageContext, SendEmailOptions sendEmailOptions);

        protected abstract void RemoveAttendee(CalendarAttendee attendee, CalendarEvent calendarEvent, CalendarAccountDbContext storageContext, SendEmailOptions sendEmailOptions);

        protected abstract void RemoveReminder(CalendarReminder reminder, CalendarEvent calendarEvent, CalendarAccountDbContext storageContext, SendEmailOptions sendEmailOptions);

        /// <summary>
        /// Gates the root and child writes in UpdateRoot, UpdateChild and MergeRootChildren. When
        /// it returns false, attendees and reminders are not diffed either.
        /// </summary>
        protected abstract bool CanUpdateEvent(CalendarEvent originalEvent, SendEmailOptions sendEmailOptions);

        /// <summary>
        /// Runs inside the insert transaction after all rows are written.
        /// </summary>
        protected abstract void CalculateRemindersOnInsert(string uniqueIdentifier, CalendarAccountDbContext storageContext);

        /// <summary>
        /// Runs inside the update transaction after all event, attendee and reminder changes.
        /// </summary>
        protected abstract void CalculateRemindersOnUpdate(string uniqueIdentifier, CalendarAccountDbContext storageContext);

        /// <summary>
        /// Used for added and kept attendees during updates and for attendees copied from the root
        /// into a new exception occurrence.
        /// </summary>
        protected abstract void CopyAttendee(CalendarAttendee from, CalendarAttendee to);

        /// <summary>
        /// Called only after the existence check passes, inside the delete transaction.
        /// </summary>
        protected abstract void DeleteDataset(EventDataset eventDataset, CalendarAccountDbContext storageContext, SendEmailOptions sendEmailOptions);

        /// <summary>
        /// Public entry point left to subclasses; the protected Update takes the predicate that
        /// decides whether a stored dataset may be changed.
        /// </summary>
        public abstract bool Update(EventDataset updatedDataset, UpdateOptions options);
    }
}
