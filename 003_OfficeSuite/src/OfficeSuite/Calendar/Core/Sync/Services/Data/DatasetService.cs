/*
 * Stores calendar event datasets: a root event plus child events keyed by RecurrenceId, each with
 * attendees and reminders. Insert, Update, Delete and UpdateAttendeeStatus each run inside a
 * DbContext transaction and notify the events observer only after it commits. Update loads the
 * stored dataset, compares it with the incoming one, and turns the result into add, update and
 * remove sets. It handles the root first, then deletions, additions and child updates, and copies
 * incoming values onto the loaded objects so those objects are what gets written. Per-item
 * preparation, removal, permission checks and reminder calculation are abstract hooks that a
 * derived service supplies.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Core.Contracts.Extensions;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Calendar.Core.Extensions;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Events;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Storage.Collections;

#endregion

namespace OfficeSuite.Calendar.Core.Sync.Services.Data;

/// <summary>
/// Derived classes supply the abstract hooks at the end of the class and the public Update
/// overload, which is expected to call the protected Update with a predicate and flags.
/// </summary>
public abstract class DatasetService : IDatasetService
{
    #region Constructors

    protected DatasetService(ICalendarAccountDbContext dbContext,
        IObserver<EventDatasetArgs> eventsObserver,
        IDatasetProvider datasetProvider,
        Framework.ILogger logger,
        IRemindersService remindersService,
        IDatasetRecurrenceService datasetRecurrenceService)
    {
        DbContext = dbContext;
        EventsObserver = eventsObserver;
        DatasetProvider = datasetProvider;
        Logger = logger;
        RemindersService = remindersService;
        // The comparer is built here rather than passed in, so every instance compares datasets
        // with the same DatasetComparer logic.
        DatasetComparer = new DatasetComparer();
        DatasetRecurrenceService = datasetRecurrenceService;
    }

    #endregion

    #region Properties

    protected Framework.ILogger Logger { get; }
    protected IObserver<EventDatasetArgs> EventsObserver { get; }
    protected ICalendarAccountDbContext DbContext { get; }
    protected IDatasetProvider DatasetProvider { get; }
    protected DatasetComparer DatasetComparer { get; }
    protected IRemindersService RemindersService { get; }
    /// <summary>
    /// Public, unlike the other dependencies; UpdateAttendeeStatus uses it to create a missing
    /// exception occurrence.
    /// </summary>
    public IDatasetRecurrenceService DatasetRecurrenceService { get; }

    #endregion

    #region Public methods

    /// <summary>
    /// A dataset counts as existing when at least one stored event has this component id in this
    /// folder; Insert and Delete call this inside their own transaction, so the check and the write
    /// share it.
    /// </summary>
    public bool DatasetExists(string componentId, ulong folderId)
    {
        return DbContext.Events.FindEventsByComponentIdAndFolder(componentId, folderId).Count > 0;
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Prepares the event itself before its attendees and reminders, so the hooks for those child
    /// items see an event that is already prepared; null attendee or reminder collections are
    /// skipped rather than treated as empty.
    /// </summary>
    private void PrepareEventInsertInternal(CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
    {
        PrepareEventInsert(calendarEvent, sendEmailOptions);

        if (calendarEvent.Attendees != null)
        {
            foreach (var calendarAttendee in calendarEvent.Attendees)
            {
                PrepareAttendeeInsert(calendarAttendee, calendarEvent, sendEmailOptions);
            }
        }

        if (calendarEvent.Reminders != null)
        {
            foreach (var calendarReminder in calendarEvent.Reminders)
            {
                PrepareReminderInsert(calendarReminder, calendarEvent, sendEmailOptions);
            }
        }
    }

    // Prepares a child event item for inserting and performs all the required operations.
    private void PrepareChildEventInsertInternal(CalendarEvent calendarEvent,
        EventDataset updatedDataset,
        SendEmailOptions sendEmailOptions)
    {
        // Every option except SendEmailToAlteredAttendeesOnly uses the plain insert path, where
        // attendees and reminders all get the caller's options.
        if (sendEmailOptions != SendEmailOptions.SendEmailToAlteredAttendeesOnly)
        {
            PrepareEventInsertInternal(calendarEvent, sendEmailOptions);
        }
        else
        {
            // Insert the event like we always do it (but do not send emails this time)
            PrepareEventInsert(calendarEvent, sendEmailOptions);
            
            var eventAttendeesForAdd = calendarEvent.Attendees;
            // This branch reads Attendees and updatedDataset.Root without null checks, so the
            // child must have an attendee collection and the updated dataset must have a root.
            var rootAttendeesForRemoval = updatedDataset.Root.Attendees;

            // Find attendees for whom an email needs to be sent (those are the ones in the child event, but not in the root event)
            var updatedAttendees =
                eventAttendeesForAdd.Where(ea => rootAttendeesForRemoval.Any(ra => MatchAttendees(ea, ra)))
                    .ToList();

            // Except compares object references, so this keeps the child attendees whose address
            // matched no root attendee. For example, with root attendees a@x and b@x and child
            // attendees A@x and c@x, A@x matches case-insensitively and is prepared with DontSend,
            // while c@x is new and gets SendEmail.
            var newAttendees = eventAttendeesForAdd.Except(updatedAttendees).ToList();

            // Prepare those without sending emails, since they are already in the root event
            foreach (var updatedAttendee in updatedAttendees)
            {
                PrepareAttendeeInsert(updatedAttendee, calendarEvent, SendEmailOptions.DontSend);
            }
            
            // Prepare a new attendee with sending emails
            foreach (var newAttendee in newAttendees)
            {
                PrepareAttendeeInsert(newAttendee, calendarEvent, SendEmailOptions.SendEmail);
            }

            // Reminders are prepared with the caller's original options, unlike attendees in this
            // branch.
            if (calendarEvent.Reminders != null)
            {
                foreach (var calendarReminder in calendarEvent.Reminders)
                {
                    PrepareReminderInsert(calendarReminder, calendarEvent, sendEmailOptions);
                }
            }
        }
    }

    /// <summary>
    /// Inserts a new dataset.
    /// </summary>
    /// <param name="eventDataset">The dataset to insert.</param>
    /// <param name="options">The options used for performing the operation.</param>
    /// <returns>True if the dataset is inserted; otherwise, false.</returns>
    /// <exception cref="ArgumentNullException">Thrown, if the event dataset is null.</exception>
    public bool Insert(EventDataset eventDataset, InsertOptions options)
    {
        if (eventDataset == null)
        {
            throw new ArgumentNullException(nameof(eventDataset));
        }

        if (options == null)
        {
            throw new ArgumentNullException(nameof(options));
        }

        // The existence check runs inside the transaction, so no other insert through it can slip
        // in between the check and the insert below.
        using (var transaction = DbContext.BeginTransaction())
        {
            if (DatasetExists(eventDataset.ComponentIdentifier,
                eventDataset.FolderId))
            {
                // Returning here leaves the using block without Commit, and no observer event is
                // raised.
                return false;
            }

            // The dataset is materialised once, so the same event objects that are prepared here
            // are the ones handed to the bulk insert.
            var events = eventDataset.ToList();
            foreach (var calendarEvent in events)
            {
                PrepareEventInsertInternal(calendarEvent, options.SendEmailOptions);
            }

            DbContext.Events.Insert(events);

            // Reminder calculation runs after the rows are inserted and before the commit, so its
            // results are part of the same transaction.
            if (options.CalculateReminders)
            {
                CalculateRemindersOnInsert(eventDataset.ComponentIdentifier, eventDataset.FolderId);
            }

            transaction.Commit();
        }

        // The notification comes after the transaction block; if Commit throws, the exception
        // propagates and no Created event is sent.
        if (options.RaiseEvent)
        {
            EventsObserver.OnNext(new EventDatasetArgs { Type = DatasetArgsType.Created, Dataset = eventDataset });
        }

        return true;
    }

    // Updates an event (root event or a child event/exception) and its attendees/reminders
    private State<CalendarAttendee> PrepareUpdateEventInternal(CalendarEvent originalEvent,
        CalendarEvent updatedEvent,
        State<CalendarAttendee> rootEventAttendeesState,
        SendEmailOptions sendEmailOptions)
    {
        // Attendees are processed before reminders, and only the attendee changes are returned, so
        // that a caller can pass the root's attendee state on to the child updates.
        var eventAttendeesState = UpdateAttendees(originalEvent,
            updatedEvent,
            rootEventAttendeesState,
            sendEmailOptions);

        UpdateReminders(originalEvent, updatedEvent, sendEmailOptions);

        return eventAttendeesState;
    }

    /// <summary>
    /// Compute what updates need to be done based on the two sets of repeating datasets.
    /// </summary>
    /// <param name="comparison">Compare results obtained from comparing two sets of event datasets.</param>
    /// <returns>Update state performed on each event.</returns>
    protected virtual DatasetUpdateState GetDatasetUpdateState(DatasetComparison comparison)
    {
        // The comparison's buckets map directly onto the update lists: FirstNotSecond becomes the
        // add list, ExistsInBoth the update list, and SecondNotFirst the delete list.
        var eventsToAdd = comparison.FirstNotSecond;
        var eventsToUpdate = comparison.ExistsInBoth;
        var eventsToRemove = comparison.SecondNotFirst;

        var rootEventState = DatasetRootUpdateState.None;

        // RootInFirst is tested with equality, so it selects Remove only when it is the sole flag
        // set. The other flags are tested with HasFlag, and RootInBoth is checked last, so it
        // wins. For example, RootInSecond|RootInBoth first gives Add and then Update.
        if (comparison.RootState == DatasetRootComparison.RootInFirst)
        {
            rootEventState = DatasetRootUpdateState.Remove;
        }
        else if (comparison.RootState.HasFlag(DatasetRootComparison.RootInSecond))
        {
            rootEventState = DatasetRootUpdateState.Add;
        }

        if (comparison.RootState.HasFlag(DatasetRootComparison.RootInBoth))
        {
            rootEventState = DatasetRootUpdateState.Update;
        }

        // The base mapping yields only None, Remove, Add or Update, never Keep, and passes an
        // empty sequence as the fourth argument; overrides can produce other states.
        return new DatasetUpdateState(eventsToRemove, eventsToUpdate, eventsToAdd, Enumerable.Empty<CalendarEvent>(),
            rootEventState);
    }

    // Prepares the root event for insert as well as adds the overriden recurrences.
    // This method does not actually insert the root event.
    private void PrepareRootEventInsertInternal(EventDataset updatedDataset, 
        DatasetUpdateState updateState, 
        SendEmailOptions sendEmailOptions)
    {
        // The overridden recurrence ids are serialised through a single-column collection. An
        // empty set is stored as null rather than as an empty serialised value, and the same rule
        // is repeated in the two methods below.
        var collection = new SingleColumnLongCollection();
        collection.AddRange(updateState.OverridenRecurrenceIds);

        if (collection.Count > 0)
        {
            updatedDataset.Root.OverridenRecurrenceIds = collection.SerializedValue;
        }
        else
        {
            updatedDataset.Root.OverridenRecurrenceIds = null;
        }

        // The root is only prepared here; Update inserts it right after this returns.
        PrepareEventInsertInternal(updatedDataset.Root, sendEmailOptions);
    }

    // Prepares for update everything that needs to be persisted from the root event + all it's attendees and reminders.
    // It does not actually perform DB operations, but only sets the dataset's values correctly.
    private State<CalendarAttendee> PrepareUpdateRootEventInternal(EventDataset originalDataset,
        EventDataset updatedDataset,
        DatasetUpdateState updateState,
        SendEmailOptions sendEmailOptions,
        bool copyProtocolInfo)
    {
        // If CanUpdateEvent refuses the root, this empty state is returned, so child updates then
        // see no root attendee changes.
        var rootEventAttendeesState = new State<CalendarAttendee>();

        // Copies the incoming root's values onto the loaded root, so the loaded object carries the
        // changes that Update then persists.
        updatedDataset.CopyTo(updatedDataset.Root, originalDataset.Root, copyProtocolInfo);

        var collection = new SingleColumnLongCollection();
        collection.AddRange(updateState.OverridenRecurrenceIds);

        if (collection.Count > 0)
        {
            originalDataset.Root.OverridenRecurrenceIds = collection.SerializedValue;
        }
        else
        {
            originalDataset.Root.OverridenRecurrenceIds = null;
        }

        if (CanUpdateEvent(originalDataset.Root, sendEmailOptions))
        {
            // A fresh empty state is passed because the root has no parent whose attendee changes
            // should influence it.
            rootEventAttendeesState = PrepareUpdateEventInternal(originalEvent: originalDataset.Root,
                updatedEvent: updatedDataset.Root,
                rootEventAttendeesState: new State<CalendarAttendee>(),
                sendEmailOptions: sendEmailOptions);
        }

        return rootEventAttendeesState;
    }

    /// <summary>
    /// Used for the Keep root state: the root's content is left as stored and only its overridden
    /// recurrence ids are refreshed and written back.
    /// </summary>
    private void MergeRootChildren(EventDataset originalDataset, 
        DatasetUpdateState updateState, 
        SendEmailOptions sendEmailOptions)
    {
        var collection = new SingleColumnLongCollection();
        collection.AddRange(updateState.OverridenRecurrenceIds);

        if (collection.Count > 0)
        {
            originalDataset.Root.OverridenRecurrenceIds = collection.SerializedValue;
        }
        else
        {
            originalDataset.Root.OverridenRecurrenceIds = null;
        }

        // Update the root in the db
        if (CanUpdateEvent(originalDataset.Root, sendEmailOptions))
        {
            // This is a direct database write, unlike the Prepare methods, so it happens inside
            // Update's transaction at the point Keep is handled.
            DbContext.Events.Update(new[]
            {
                originalDataset.Root
            });
        }
    }

    // Prepares for update everything that needs to be persisted from the child event + all it's attendees and reminders based on the 
    // root event state. It does not actually perform DB operations, but only sets the dataset's values correctly.
    private State<CalendarAttendee> PrepareUpdateChildEventInternal(CalendarEvent childToUpdate,
        EventDataset updatedDataset,
        State<CalendarAttendee> rootAttendeeState,
        SendEmailOptions sendEmailOptions,
        bool copyProtocolInfo)
    {
        var eventAttendeesState = new State<CalendarAttendee>();

        // First throws if the updated dataset has no child with this RecurrenceId, so every event
        // in the update list must have a matching incoming child.
        var updatedExceptionEvent = updatedDataset.Children.First(c => c.RecurrenceId == childToUpdate.RecurrenceId);
        // The incoming exception's values are copied onto the loaded child before the permission
        // check, so the copy happens even when CanUpdateEvent later refuses the attendee and
        // reminder update.
        updatedDataset.CopyTo(updatedExceptionEvent, childToUpdate, copyProtocolInfo);

        // Only attendees and reminders are gated by CanUpdateEvent; Update still writes the child
        // through the bulk update.
        if (CanUpdateEvent(childToUpdate, sendEmailOptions))
        {
            eventAttendeesState = PrepareUpdateEventInternal(originalEvent: childToUpdate,
                updatedEvent: updatedExceptionEvent,
                rootEventAttendeesState: rootAttendeeState,
                sendEmailOptions: sendEmailOptions);
        }

        return eventAttendeesState;
    }

    /// <summary>
    /// Merges updatedDataset into the stored dataset with the same component id and folder.
    /// canUpdateDataset can veto this based on the loaded original, updateProtocolInfo is passed on
    /// to CopyTo, and checkForReschedulingChanges allows exceptions to be discarded when the root
    /// is rescheduled. Returns true only when changes were committed.
    /// </summary>
    protected bool Update(EventDataset updatedDataset, 
        Predicate<EventDataset> canUpdateDataset, 
        UpdateOptions options, 
        bool updateProtocolInfo, 
        bool checkForReschedulingChanges)
    {
        var result = false;
        EventDataset? originalDataset;
        EventDataset? originalDatasetClone = null;

        using (var transaction = DbContext.BeginTransaction())
        {
            // Get the full dataset from the DB
            originalDataset = DatasetProvider.GetByComponentIdAndFolder(updatedDataset.ComponentIdentifier,
                updatedDataset.FolderId);

            // A missing dataset or a refusal by the predicate skips all writes, and the
            // transaction is left without Commit.
            if (originalDataset != null && canUpdateDataset(originalDataset))
            {
                // This is decided before anything is mutated, because later steps copy the
                // incoming values onto the original and may clear incoming children, after which
                // the two datasets would no longer show their real difference.
                var oldRemindersForCalculation = DatasetRemindersNeedRecalculation(originalDataset, updatedDataset);

                // The clone keeps the pre-update state for the observer, since originalDataset
                // itself is changed in place below.
                originalDatasetClone = originalDataset.Clone();

                // When the root has rescheduling changes, the incoming exceptions and deleted
                // occurrences are dropped, so the comparison no longer finds the stored exceptions
                // in the update.
                if (checkForReschedulingChanges &&
                    updatedDataset.HasRoot &&
                    originalDataset.HasRoot &&
                    updatedDataset.Root.HasReschedulingChanges(originalDataset.Root))
                {
                    updatedDataset.ClearChildren();
                    updatedDataset.Root.DeletedOcurrences = null;
                }

                // Stays empty unless the root is updated, so child updates see root attendee
                // changes only in the Update branch.
                var rootEventAttendeesTransientSerializer = new State<CalendarAttendee>();

                var comparison = DatasetComparer.Compare(originalDataset, updatedDataset);
                // GetDatasetUpdateState is virtual, so a derived service can change how the
                // comparison becomes root and event actions, including producing Keep.
                var updateState = GetDatasetUpdateState(comparison);

                if (updateState.RootState == DatasetRootUpdateState.Add)
                {
                    PrepareRootEventInsertInternal(updatedDataset, updateState, options.SendEmailOptions);
                    // For Add, the incoming root object itself is prepared and inserted, not a
                    // copy on the original dataset.
                    DbContext.Events.Insert(new[] { updatedDataset.Root });
                }
                else if (updateState.RootState == DatasetRootUpdateState.Update)
                {
                    rootEventAttendeesTransientSerializer = PrepareUpdateRootEventInternal(originalDataset,
                        updatedDataset,
                        updateState,
                        options.SendEmailOptions,
                        updateProtocolInfo);

                    // The root is written even when CanUpdateEvent refused the attendee and
                    // reminder update, because CopyTo has already applied the incoming values.
                    DbContext.Events.Update(new[] { originalDataset.Root });
                }
                else if (updateState.RootState == DatasetRootUpdateState.Remove)
                {
                    RemoveEvents(new[] { originalDataset.Root },
                        options.SendEmailOptions);
                }
                else if (updateState.RootState == DatasetRootUpdateState.Keep)
                {
                    // Keep leaves the root's content unchanged and persists only its recurrence-id
                    // bookkeeping.
                    MergeRootChildren(originalDataset,
                        updateState,
                        options.SendEmailOptions);
                }

                // Deletions run before additions, so an event removed and re-added at the same
                // recurrence is gone before its replacement is inserted.
                if (updateState.EventsToDelete.Count > 0)
                {
                    RemoveEvents(updateState.EventsToDelete,
                        options.SendEmailOptions);
                }

                if (updateState.EventsToAdd.Count > 0)
                {
                    // Each new child is prepared against the updated dataset so that, under
                    // SendEmailToAlteredAttendeesOnly, its attendees can be compared with the
                    // incoming root.
                    foreach (var eventToAdd in updateState.EventsToAdd)
                    {
                        PrepareChildEventInsertInternal(eventToAdd,
                            updatedDataset,
                            options.SendEmailOptions);
                    }

                    DbContext.Events.Insert(updateState.EventsToAdd);
                }

                // Child updates receive the root's attendee state, which derived
                // GetUpdatedAttendees or GetNewAttendees overrides may consult.
                if (updateState.EventsToUpdate.Count > 0)
                {
                    foreach (var eventToUpdate in updateState.EventsToUpdate)
                    {
                        PrepareUpdateChildEventInternal(eventToUpdate,
                            updatedDataset,
                            rootEventAttendeesTransientSerializer,
                            options.SendEmailOptions,
                            updateProtocolInfo);
                    }

                    DbContext.Events.Update(updateState.EventsToUpdate);
                }

                // Recalculation runs inside the transaction after all writes, so it sees the final
                // rows.
                if (oldRemindersForCalculation)
                {
                    CalculateRemindersOnUpdate(updatedDataset.ComponentIdentifier, updatedDataset.FolderId);
                }

                transaction.Commit();

                // The result reflects whether the computed update state held any change, not
                // whether individual hooks refused parts of it.
                result = updateState.HasChanges;
            }
            else
            {
                result = false;
            }
        }

        // The Updated notification is raised whenever changes were committed. It carries the
        // loaded dataset the updates were applied to, plus the clone taken before they were
        // applied.
        if (result)
        {
            EventsObserver.OnNext(new EventDatasetArgs
            {
                Type = DatasetArgsType.Updated,
                Dataset = originalDataset,
                OriginalDataset = originalDatasetClone
            });
        }

        return result;
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Two attendees match when their addresses are equal ignoring case.
    /// </summary>
    protected bool MatchAttendees(CalendarAttendee calendarAttendee1, 
        CalendarAttendee calendarAttendee2)
    {
        var addressComparison = 0;

        // string.Compare treats two null strings as equal, so two attendees without an address
        // match each other, while a null address never matches a non-null one.
        addressComparison = string.Compare(calendarAttendee1.Address?.ToLower(),
            calendarAttendee2.Address?.ToLower(), true);

        return addressComparison == 0;
    }

    /// <summary>
    /// Reminders are matched by trigger only, on both the absolute time and the relative duration;
    /// other reminder fields do not affect matching.
    /// </summary>
    protected bool MatchReminders(CalendarReminder calendarReminder1,
        CalendarReminder calendarReminder2)
    {
        return calendarReminder1.TriggerDateTime == calendarReminder2.TriggerDateTime &&
               calendarReminder1.TriggerDurationTimeSpan == calendarReminder2.TriggerDurationTimeSpan;
    }

    // Compares the updatedEvent with the original one to update the reminders
    private void UpdateReminders(CalendarEvent originalEvent,
        CalendarEvent updatedEvent,
        SendEmailOptions sendEmailOptions)
    {
        // Algorithm
        // Reminders in 1 But Not In 2 - remove
        // Reminders in 2 But Not In 1 - add
        // Reminders that Exists In 1 We assume just reposition!
        var remindersToRemove = originalEvent.Reminders.Where(r1 => !updatedEvent.Reminders.Any(r2 => MatchReminders(r1, r2))).ToList();
        // The ToList calls matter: the insert loop adds to originalEvent.Reminders, and lazy
        // queries over that collection would otherwise be re-evaluated while it changes.
        var remindersToInsert = updatedEvent.Reminders.Where(r1 => !originalEvent.Reminders.Any(r2 => MatchReminders(r1, r2))).ToList();
        // Every reminder kept here matched at least one incoming reminder, so the First lookup
        // below cannot fail. For example, originals of -15 and -5 minutes against incoming -15 and
        // -30 remove -5, insert a copy of -30 and update -15.
        var remindersToUpdate = originalEvent.Reminders.Except(remindersToRemove).ToList();

        foreach (var calendarReminder in remindersToRemove)
        {
            RemoveReminder(calendarReminder, originalEvent, sendEmailOptions);
        }

        foreach (var calendarReminder in remindersToInsert)
        {
            // A fresh reminder is filled from the incoming one, so the incoming dataset's object
            // is never attached to the stored event.
            var newreminder = new CalendarReminder();
            calendarReminder.CopyTo(newreminder);

            PrepareReminderInsert(newreminder, originalEvent, sendEmailOptions);
            originalEvent.Reminders.Add(newreminder);
        }

        foreach (var originalReminder in remindersToUpdate)
        {
            var currentReminder = updatedEvent.Reminders.First(a => MatchReminders(a, originalReminder));
            currentReminder.CopyTo(originalReminder);
            // The values are copied before the hook runs, so the hook sees the original reminder
            // already carrying the incoming values alongside the incoming reminder.
            CanUpdateReminder(originalReminder, originalEvent, currentReminder, sendEmailOptions);
        }
    }

    /// <summary>
    /// Gets the attendees of the updated event. Original attendees that are not among them are removed.
    /// </summary>
    /// <param name="originalEvent">The original event.</param>
    /// <param name="updatedEvent">The updated event.</param>
    /// <param name="rootAttendeesState">The root attendees state.</param>
    /// <returns>The attendees for update.</returns>
    protected virtual IEnumerable<CalendarAttendee> GetUpdatedAttendees(
        CalendarEvent originalEvent,
        CalendarEvent updatedEvent,
        State<CalendarAttendee> rootAttendeesState)
    {
        // The base version treats all incoming attendees as the ones to keep; an override can
        // narrow this set, which widens the removals in UpdateAttendees.
        var eventAttendeesForUpdateTransientSerializer = updatedEvent.Attendees;

        return eventAttendeesForUpdateTransientSerializer;
    }

    /// <summary>
    /// Gets all new attendees.
    /// </summary>
    /// <param name="originalEvent">The original event.</param>
    /// <param name="updatedEvent">The updated event.</param>
    /// <param name="rootAttendeesState">The root attendees state.</param>
    /// <returns>All new attendees.</returns>
    protected virtual IEnumerable<CalendarAttendee> GetNewAttendees(
        CalendarEvent originalEvent,
        CalendarEvent updatedEvent,
        State<CalendarAttendee> rootAttendeesState)
    {
        // Attendees which are not present in the original event are added
        return updatedEvent.Attendees
            .Where(a1 => !originalEvent.Attendees.Any(a2 => MatchAttendees(a1, a2))).ToList();
    }

    /// <summary>
    /// Updates the attendees of an event.
    /// </summary>
    /// <param name="originalEvent">The original event.</param>
    /// <param name="updatedEvent">The updated event.</param>
    /// <param name="rootAttendeesState">The root attendees state.</param>
    /// <param name="sendEmailOptions">The send email options.</param>
    /// <returns>The updated state.</returns>
    private State<CalendarAttendee> UpdateAttendees(CalendarEvent originalEvent,
        CalendarEvent updatedEvent,
        State<CalendarAttendee> rootAttendeesState,
        SendEmailOptions sendEmailOptions)
    {
        // Collects what changed for this event: removed holds the stored objects, new holds fresh
        // copies, and updated holds the incoming objects.
        var eventAttendeesState = new State<CalendarAttendee>();

        // Only the keep and new sets go through overridable methods; the final update step below
        // always looks attendees up in updatedEvent.Attendees.
        var eventAttendeesForUpdateTransientSerializer = this.GetUpdatedAttendees(
            originalEvent,
            updatedEvent,
            rootAttendeesState);

        // Attendees which are not present in the updated event are deleted
        var eventAttendeesForRemoval = originalEvent.Attendees
            .Where(a1 => !eventAttendeesForUpdateTransientSerializer.Any(a2 => MatchAttendees(a1, a2))).ToList();

        var eventAttendeesForAdd = this.GetNewAttendees(
            originalEvent, 
            updatedEvent,
            rootAttendeesState);

        // The rest are just updated
        var eventAttendeesForUpdate = originalEvent.Attendees.Except(eventAttendeesForRemoval).ToList();

        // Each removed attendee is passed to the hook while still attached to the original event.
        foreach (var calendarAttendee in eventAttendeesForRemoval)
        {
            RemoveAttendee(calendarAttendee, originalEvent, sendEmailOptions);
            eventAttendeesState.Removed.Add(calendarAttendee);
        }

        foreach (var calendarAttendee in eventAttendeesForAdd)
        {
            // A new attendee object is filled by the CopyAttendee hook, keeping the incoming
            // dataset's objects separate from the stored event.
            var newAttendee = new CalendarAttendee();
            CopyAttendee(calendarAttendee, newAttendee);
            PrepareAttendeeInsert(newAttendee, originalEvent, sendEmailOptions);
            originalEvent.Attendees.Add(newAttendee);
            eventAttendeesState.New.Add(newAttendee);
        }

        foreach (var originalAttendee in eventAttendeesForUpdate)
        {
            // Each kept original must match an incoming attendee, or First throws; with the base
            // GetUpdatedAttendees this holds, because removals were computed against the same
            // list.
            var currentAttendee = updatedEvent.Attendees.First(a => MatchAttendees(a, originalAttendee));
            CopyAttendee(currentAttendee, originalAttendee);

            // An attendee counts as updated only when the hook agrees; otherwise the copied values
            // stay on the object but are not reported.
            if (CanUpdateAttendee(originalAttendee, originalEvent, currentAttendee, sendEmailOptions))
            {
                eventAttendeesState.Updated.Add(currentAttendee);
            }
        }

        // OnAttendeesUpdated runs once per event, and only if something was added, removed or
        // accepted as updated.
        if (eventAttendeesState.HasChanges)
        {
            OnAttendeesUpdated(originalEvent, sendEmailOptions);
        }

        return eventAttendeesState;
    }

    /// <summary>
    /// Deletes the dataset in the database
    /// </summary>
    /// <param name="eventDataset">The dataset to delete.</param>
    /// <param name="options">The options used for performing the operation.</param>
    /// <returns>True, if the dataset is deleted; otherwise, false.</returns>
    /// <exception cref="ArgumentNullException">Thrown, if the event dataset is null.</exception>
    public bool Delete(EventDataset eventDataset, DeleteOptions options)
    {
        if (eventDataset == null)
        {
            throw new ArgumentNullException(nameof(eventDataset));
        }

        if (options == null)
        {
            throw new ArgumentNullException(nameof(options));
        }

        // Existence is checked inside the transaction, and a missing dataset returns false without
        // Commit or an observer event.
        using (var transaction = DbContext.BeginTransaction())
        {
            if (!DatasetExists(eventDataset.ComponentIdentifier,
                eventDataset.FolderId))
            {
                return false;
            }

            // The actual removal of rows and any emails are left to the derived DeleteDataset
            // hook.
            DeleteDataset(eventDataset, options.SendEmailOptions);
            transaction.Commit();
        }

        // The Deleted event is raised only after commit, and only when the options ask for it.
        if (options.RaiseEvent)
        {
            EventsObserver.OnNext(new EventDatasetArgs { Type = DatasetArgsType.Deleted, Dataset = eventDataset });
        }

        return true;
    }

    /// <summary>
    /// Sets one attendee's participation status on the occurrence with this recurrence id. It
    /// creates an exception occurrence when none is stored and adds the attendee when the address
    /// is not found. The callback receives the attendee, the event and the root before the new
    /// status is applied.
    /// </summary>
    protected bool UpdateAttendeeStatus(
        string componentId,
        ulong folderId,
        long recurrenceId,
        string attendeeEmailAddress,
        ParticipationStatus participationStatus,
        Action<CalendarAttendee, CalendarEvent, CalendarEvent> prepareAttendeeStatusUpdate)
    {
        var result = false;
        EventDataset dataset;
        // Null until a non-empty dataset is found; the observer is only called when result is
        // true, and by then it has been set.
        EventDataset datasetClone = null;

        using (var transaction = DbContext.BeginTransaction())
        {
            this.Logger.LogInfo($"{nameof(DatasetService)}.{nameof(UpdateAttendeeStatus)}: " +
                $"Searching for dataset with component identifier: {componentId} and folder: {folderId}");

            dataset = DatasetProvider.GetByComponentIdAndFolder(
                componentId,
                folderId);

            // A dataset with no events skips all changes, but the transaction is still committed
            // below.
            if (dataset != null && dataset.Any())
            {
                // Cloned before any change, so subscribers get the state before this status
                // change.
                datasetClone = dataset.Clone();
                
                this.Logger.LogInfo($"{nameof(DatasetService)}.{nameof(UpdateAttendeeStatus)}: " +
                    $"Searching for event with RecurrenceId: {recurrenceId}");

                // SingleOrDefault throws if two stored events share the recurrence id; a missing
                // one leads to creating an exception.
                var eventToUpdate = dataset.Events.Where(e => e.RecurrenceId == recurrenceId).SingleOrDefault();

                if (eventToUpdate == null)
                {
                    this.Logger.LogInfo($"{nameof(DatasetService)}.{nameof(UpdateAttendeeStatus)}: Exception does not exists, creating exception");

                    // TryCreateException reports through its out parameter; a null exception means
                    // the occurrence could not be created and the status is not changed.
                    this.DatasetRecurrenceService.TryCreateException(
                        dataset: dataset, 
                        recurrenceId: recurrenceId, 
                        exception: out eventToUpdate);

                    if (eventToUpdate != null)
                    {
                        this.Logger.LogInfo($"{nameof(DatasetService)}.{nameof(UpdateAttendeeStatus)}: Exception created at recurrenceId {recurrenceId}");

                        // The new exception gets its own copies of the root's attendees and
                        // reminders, so the attendee lookup below can find people invited through
                        // the root. This requires the dataset to have a root.
                        foreach (var rootAttendee in dataset.Root.Attendees)
                        {
                            var attendee = new CalendarAttendee();
                            CopyAttendee(rootAttendee, attendee);
                            eventToUpdate.Attendees.Add(attendee);
                        }

                        foreach (var rootReminder in dataset.Root.Reminders)
                        {
                            var reminder = new CalendarReminder();
                            rootReminder.CopyTo(reminder);
                            eventToUpdate.Reminders.Add(reminder);
                        }

                        // The exception is added to the in-memory dataset as well as inserted, so
                        // the observer's dataset includes it; the root is written in the same
                        // transaction.
                        dataset.AddEvent(eventToUpdate);
                        DbContext.Events.Insert(new[] { eventToUpdate });
                        DbContext.Events.Update(new[] { dataset.Root });
                    }
                    else
                    {
                        this.Logger.LogInfo($"{nameof(DatasetService)}.{nameof(UpdateAttendeeStatus)}: " +
                            $"failed to create exception at recurrenceId {recurrenceId}");
                    }
                }
                    
                if(eventToUpdate != null)
                {
                    this.Logger.LogInfo($"{nameof(DatasetService)}.{nameof(UpdateAttendeeStatus)}: " +
                        $"Searching for attendee with email: {attendeeEmailAddress}");

                    // SingleOrDefault throws if the event holds two attendees matching this email.
                    var attendee = eventToUpdate.Attendees.Where(a => a.EmailEquals(attendeeEmailAddress)).SingleOrDefault();

                    if (attendee != null)
                    {
                        this.Logger.LogInfo($"{nameof(DatasetService)}.{nameof(UpdateAttendeeStatus)}: Found attendee with email: {attendeeEmailAddress}");
                        
                        // The callback runs before the status is assigned, so it can still read
                        // the attendee's previous status.
                        prepareAttendeeStatusUpdate(attendee, eventToUpdate, dataset.Root);
                        attendee.ParticipationStatusEnum = participationStatus;
                        DbContext.Attendees.Update(new[] { attendee });
                        
                        this.Logger.LogInfo($"{nameof(DatasetService)}.{nameof(UpdateAttendeeStatus)}: Saved new status {participationStatus}");
                    }
                    else
                    {
                        // The new attendee takes the next order number after the highest in use.
                        // For example, orders 0, 1 and 3 give 4, and with no attendees
                        // DefaultIfEmpty(-1) gives -1, so the first gets 0.
                        var maxAttendeeOrder = eventToUpdate.Attendees.Select(i => i.AttendeeOrder).DefaultIfEmpty(-1).Max();
                        
                        this.Logger.LogInfo($"{nameof(DatasetService)}.{nameof(UpdateAttendeeStatus)}: " +
                            $"Attendee with email: {attendeeEmailAddress} not found. Creating attendee (Alias)");

                        // Let it be the last attendee in order - the other slots may be taken by other attendees. 

                        var newAttendee = new CalendarAttendee
                        {
                            Address = $"mailto:{attendeeEmailAddress}",
                            RoleEnum = CalendarAttendeeRole.RequiredAttendee,
                            ParticipationStatusEnum = participationStatus,
                            SchedulerTypeEnum = AgentSchedulerType.Client,
                            Rsvp = true,
                            SchedulingStatus = "1.0",
                            TypeEnum = CalendarAttendeeType.Individual,
                            AttendeeOrder = maxAttendeeOrder + 1,
                        };

                        // The new attendee is only added to the event's collection; it is
                        // persisted through the event update below rather than through an attendee
                        // insert.
                        prepareAttendeeStatusUpdate(newAttendee, eventToUpdate, dataset.Root);
                        eventToUpdate.Attendees.Add(newAttendee);

                        this.Logger.LogInfo($"{nameof(DatasetService)}.{nameof(UpdateAttendeeStatus)}: " +
                            $"Inserted new attendee with status {participationStatus}");
                    }

                    var events = new List<CalendarEvent> { eventToUpdate };

                    // The root is written together with the occurrence whenever the dataset has
                    // one, including when no exception was created here.
                    if (dataset.HasRoot)
                    {
                        events.Add(dataset.Root);
                    }

                    DbContext.Events.Update(events);

                    result = true;
                }
            }
            else
            {
                this.Logger.LogInfo($"{nameof(DatasetService)}.{nameof(UpdateAttendeeStatus)}: Dataset has no events");
            }

            // Commit runs in every path through this block, including when no event was found or
            // changed.
            transaction.Commit();
        }

        if (result)
        {
            EventsObserver.OnNext(new EventDatasetArgs
            {
                Type = DatasetArgsType.Updated,
                Dataset = dataset,
                OriginalDataset = datasetClone
            });
        }

        return result;
    }

    /// <summary>
    /// Reminders are equal when both events have the same count and every reminder of event1 has a
    /// trigger match in event2.
    /// </summary>
    private bool EventRemindersEqual(CalendarEvent event1, CalendarEvent event2)
    {
        var result = true;

        if (event1.Reminders.Count != event2.Reminders.Count)
        {
            result = false;
        }
        else
        {
            foreach (var event1Reminder in event1.Reminders)
            {
                var event2Reminder = event2.Reminders.FirstOrDefault(x => MatchReminders(event1Reminder, x));

                if (event2Reminder == null)
                {
                    result = false;
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Reports whether stored reminders must be recalculated after an update, checked from the
    /// cheapest difference to the most detailed: child count, root presence, root rescheduling or
    /// reminders, and then each child.
    /// </summary>
    private bool DatasetRemindersNeedRecalculation(EventDataset dataset1, EventDataset dataset2)
    {
        var result = false;

        // A different number of exceptions is enough on its own, without looking at their content.
        if (dataset1.Children.Count != dataset2.Children.Count)
        {
            result = true;
        }
        else
        {
            // Check if any of the datasets have a root event and the other does not
            if (dataset1.Root == null && dataset2.Root != null)
            {
                result = true;
            }
            else if (dataset1.Root != null && dataset2.Root == null)
            {
                result = true;
            }
            else
            {
                // Check root
                if (dataset1.Root != null && dataset2.Root != null)
                {
                    // A rescheduled root needs recalculation even if its reminders are unchanged.
                    if (dataset1.Root.HasReschedulingChanges(dataset2.Root))
                    {
                        result = true;
                    }
                    else
                    {
                        result = !EventRemindersEqual(dataset1.Root, dataset2.Root);
                    }
                }

                // Check children
                if (result == false)
                {
                    foreach (var dataset1Child in dataset1.Children)
                    {
                        var child2 = dataset2.Children.FirstOrDefault(x => x.RecurrenceId == dataset1Child.RecurrenceId);

                        if (child2 == null)
                        {
                            result = true;
                            break;
                        }

                        if (child2.HasReschedulingChanges(dataset1Child))
                        {
                            result = true;
                            break;
                        }

                        // The reminder check's result overwrites result on every pass, which is
                        // safe because the loop breaks as soon as it is true.
                        result = !EventRemindersEqual(dataset1Child, child2);

                        if (result)
                        {
                            break;
                        }
                    }
                }
            }
        }

        return result;
    }

    #endregion

    /// <summary>
    /// Records the attendee changes for one event in three lists, so a root's changes can be passed
    /// on to its children's updates.
    /// </summary>
    protected class State<T>
    {
        public List<T> New { get; } = new List<T>();
        public List<T> Updated { get; } = new List<T>();
        public List<T> Removed { get; } = new List<T>();
        /// <summary>
        /// True when any of the three lists holds an item.
        /// </summary>
        public bool HasChanges => New.Any() || Updated.Any() || Removed.Any();
    }

    /// <summary>
    /// Hooks a derived service must supply: preparing new items, deciding whether changes may be
    /// applied, removing items, computing reminders, copying attendees and deleting a dataset. The
    /// base class decides when each one runs.
    /// </summary>
    protected abstract void PrepareAttendeeInsert(CalendarAttendee attendee, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions);
    protected abstract void PrepareReminderInsert(CalendarReminder reminder, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions);
    protected abstract void PrepareEventInsert(CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions);
    protected abstract bool CanUpdateAttendee(CalendarAttendee attendee, CalendarEvent calendarEvent, CalendarAttendee updatedAttendee, SendEmailOptions sendEmailOptions);
    protected abstract bool CanUpdateReminder(CalendarReminder reminder, CalendarEvent calendarEvent, CalendarReminder updatedReminder, SendEmailOptions sendEmailOptions);
    protected abstract void OnAttendeesUpdated(CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions);
    /// <summary>
    /// Must remove the given events itself; Update calls it inside its open transaction for a
    /// removed root and for deleted children.
    /// </summary>
    protected abstract void RemoveEvents(IReadOnlyList<CalendarEvent> calendarEvents, SendEmailOptions sendEmailOptions);
    protected abstract void RemoveAttendee(CalendarAttendee attendee, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions);
    protected abstract void RemoveReminder(CalendarReminder reminder, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions);
    /// <summary>
    /// When this returns false for a root or child, the values are still copied onto it but its
    /// attendees and reminders are left unchanged.
    /// </summary>
    protected abstract bool CanUpdateEvent(CalendarEvent originalEvent, SendEmailOptions sendEmailOptions);
    protected abstract void CalculateRemindersOnInsert(string componentId, ulong folderId);
    protected abstract void CalculateRemindersOnUpdate(string componentId, ulong folderId);
    protected abstract void CopyAttendee(CalendarAttendee from, CalendarAttendee to);
    protected virtual void DebugInspectDatasetOnInsert(EventDataset eventDataset) { }
    protected virtual void DebugInspectDatasetOnUpdate(EventDataset eventDataset, EventDataset updatedDataset) { }
    protected abstract void DeleteDataset(EventDataset eventDataset, SendEmailOptions sendEmailOptions);
    /// <summary>
    /// Public entry point; a derived class is expected to call the protected Update with its own
    /// predicate and flags.
    /// </summary>
    public abstract bool Update(EventDataset updatedDataset, UpdateOptions options);
}
