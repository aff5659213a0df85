/*
 * Applies calendar changes that arrive from the inbox to local account storage by overriding the
 * hooks of DatasetService. Removals are mostly soft: events, attendees and reminders get a Deleted
 * sync flag through UpdateIncrementally and are saved with Update. Inserts and changes are tagged
 * Created or Modified the same way. Update checks each incoming event against the stored one with
 * the same RecurrenceId, comparing ComponentLastModified and ComponentSequence, while ForceUpdate
 * skips that check. DeleteOccurrence opens its own context and transaction, recalculates
 * reminders, commits, and then notifies EventsObserver if the dataset changed.
 */
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Calendar.Core.Sync.Services.Options;
using OfficeSuite.Calendar.Core.Sync.Services.Repositories;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Events;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Storage.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Sync.Services.InboxToClient
{
    /// <summary>
    /// Service that provides actions for inbox synchronization.
    /// </summary>
    internal class InboxDatasetService : DatasetService, IInboxDatasetService
    {
        #region Private Properties

        /// <summary>
        /// Used only by RemoveEvent, to find out whether the current account is the organizer of
        /// the event being removed.
        /// </summary>
        private readonly IAccountEmailAddressService accountEmailAddressService;

        #endregion

        #region Lifecycle

        /// <summary>
        /// Initializes a new instance of the <see cref="InboxDatasetService"/> class.
        /// </summary>
        /// <param name="accountDbContextFactory">The DB context factory.</param>
        /// <param name="eventsObserver">The events observer.</param>
        /// <param name="datasetProvider">The dataset provider.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="accountEmailAddressService">The account email address service.</param>
        /// <param name="datasetRecurrenceService">The recurrence calculations service.</param>
        /// <param name="remindersService">
        ///     The reminders service.
        ///     Used for calculating and validating future reminders.
        /// </param>
        public InboxDatasetService(
            IDbContextFactory<CalendarAccountDbContext> accountDbContextFactory,
            IObserver<EventDatasetArgs> eventsObserver,
            IDatasetProvider datasetProvider,
            ILogger logger,
            IAccountEmailAddressService accountEmailAddressService,
            IDatasetRecurrenceService datasetRecurrenceService,
            IRemindersService remindersService)
            : base(
                  accountDbContextFactory,
                  eventsObserver,
                  datasetProvider,
                  logger,
                  remindersService,
                  datasetRecurrenceService)
        {
            this.accountEmailAddressService = accountEmailAddressService;
        }

        #endregion

        #region Actions

        /// <summary>
        /// Passes every event in the dataset to RemoveEvent. Each one is flagged Deleted and
        /// updated in storage, not physically removed.
        /// </summary>
        protected override void DeleteDataset(EventDataset eventDataset, CalendarAccountDbContext storageContext, SendEmailOptions sendEmailOptions)
        {
            eventDataset.ForEach(
                 instance => RemoveEvent(
                     instance,
                     storageContext,
                     sendEmailOptions));
        }

        /// <summary>
        /// Inserted attendees only get the Created flag. The event and the email options are not
        /// used here.
        /// </summary>
        protected override void PrepareAttendeeInsert(CalendarAttendee attendee, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
        {
            attendee.UpdateIncrementally(SyncFlag.Created);
        }

        /// <summary>
        /// Events and reminders that are inserted are also only tagged Created, in the same way as
        /// attendees.
        /// </summary>
        protected override void PrepareEventInsert(CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
        {
            calendarEvent.UpdateIncrementally(SyncFlag.Created);
        }

        protected override void PrepareReminderInsert(CalendarReminder reminder, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
        {
            reminder.UpdateIncrementally(SyncFlag.Created);
        }

        /// <summary>
        /// The attendee row is kept and saved with the Deleted flag instead of being deleted from
        /// the context.
        /// </summary>
        protected override void RemoveAttendee(
            CalendarAttendee attendee,
            CalendarEvent calendarEvent,
            CalendarAccountDbContext storageContext,
            SendEmailOptions sendEmailOptions)
        {
            attendee.UpdateIncrementally(SyncFlag.Deleted);

            storageContext.Attendees.Update(attendee);
        }

        /// <summary>
        /// Same soft delete as for attendees: the reminder is flagged Deleted and saved through
        /// Update.
        /// </summary>
        protected override void RemoveReminder(
            CalendarReminder reminder,
            CalendarEvent calendarEvent,
            CalendarAccountDbContext storageContext,
            SendEmailOptions sendEmailOptions)
        {
            reminder.UpdateIncrementally(SyncFlag.Deleted);

            storageContext.Reminders.Update(reminder);
        }

        /// <summary>
        /// The result is HasSynchronizationChanges. When it is true, Modified is added first. The
        /// parent event is not flagged here, unlike in CanUpdateReminder.
        /// </summary>
        protected override bool CanUpdateAttendee(
            CalendarAttendee attendee,
            CalendarEvent calendarEvent,
            SendEmailOptions sendEmailOptions)
        {
            if (attendee.HasSynchronizationChanges)
            {
                attendee.UpdateIncrementally(SyncFlag.Modified);
            }

            return attendee.HasSynchronizationChanges;
        }

        protected override bool CanUpdateReminder(
            CalendarReminder reminder,
            CalendarEvent calendarEvent,
            SendEmailOptions sendEmailOptions)
        {
            if (reminder.HasSynchronizationChanges)
            {
                reminder.UpdateIncrementally(SyncFlag.Modified);
                // A changed reminder also marks its parent event Modified, so the event is treated
                // as changed too.
                calendarEvent.UpdateIncrementally(SyncFlag.Modified);
            }

            return reminder.HasSynchronizationChanges;
        }

        /// <summary>
        /// Does nothing after attendees are updated in this direction.
        /// </summary>
        protected override void OnAttendeesUpdated(CalendarEvent calendarEvent)
        {
        }

        /// <summary>
        /// Children are flagged before the event itself. Only the event is passed to Events.Update.
        /// </summary>
        protected override void RemoveEvent(
            CalendarEvent calendarEvent,
            CalendarAccountDbContext storageContext,
            SendEmailOptions sendEmailOptions)
        {
            calendarEvent.Reminders.ForEach(reminder => reminder.UpdateIncrementally(SyncFlag.Deleted));
            calendarEvent.Attendees.ForEach(attendee => attendee.UpdateIncrementally(SyncFlag.Deleted));
            calendarEvent.UpdateIncrementally(SyncFlag.Deleted);

            string currentAccountEmailAddress =
                this.accountEmailAddressService.GetCurrentAccountEmailAddress();
            // When the current account's address matches the organizer, the event's own status is
            // set to Declined as well as being flagged Deleted.
            if (calendarEvent.OrganizerEmailEquals(currentAccountEmailAddress))
            {
                calendarEvent.EventStatus = ParticipationStatus.Declined;
            }

            storageContext.Events.Update(calendarEvent);
        }

        /// <summary>
        /// The update is rejected only when the stored copy is at least as new, except for an
        /// initial version. For example, original LastModified 200 and updated 150 is rejected.
        /// Equal values of 200 and 200 are also rejected. Updated LastModified 0 with sequence 3
        /// against an original with sequence 2 is accepted.
        /// </summary>
        private bool IsUpdatedEventValid(CalendarEvent originalEvent, CalendarEvent updatedEvent)
        {
            bool isUpdatedEventValid = true;

            bool isOriginalEventNewestVersion =
                originalEvent.ComponentLastModified >= updatedEvent.ComponentLastModified;
            if (isOriginalEventNewestVersion)
            {
                isUpdatedEventValid = false;

                bool isUpdatedEventInitialVersion =
                   updatedEvent.ComponentLastModified == 0
                   && updatedEvent.ComponentSequence >= originalEvent.ComponentSequence;
                if (isUpdatedEventInitialVersion)
                {
                    isUpdatedEventValid = true;
                }
            }

            return isUpdatedEventValid;
        }

        /// <summary>
        /// Looks 1 level deeply in the events to see if the original equal event or its child is
        /// <see href="https://en.wikipedia.org/wiki/Revision_(iCalendar)">newer</see> than the
        /// updated equal event or its child.
        /// </summary>
        private bool CanUpdate(EventDataset originalDataset, EventDataset updatedDataset)
        {
            // Rejects only if every incoming event has a stored event with the same RecurrenceId
            // that IsUpdatedEventValid rejects. One incoming event with no RecurrenceId match, or
            // one that is newer, lets the whole update through. An empty updated dataset makes All
            // true, so it is rejected.
            bool isOriginalDatasetNewer =
                updatedDataset.All(u =>
                originalDataset.Any(o =>
                 o.RecurrenceId == u.RecurrenceId
                 && !IsUpdatedEventValid(o, u)));

            if (isOriginalDatasetNewer)
            {
                Logger.Log("Original datasets' child is newer than the updated dataset's child. " +
                           "Not updating.");

                return false;
            }

            return true;
        }

        /// <summary>
        /// Delegates to the base overload with a callback. The callback ORs Modified onto the
        /// attendee directly and flags the event Modified through UpdateIncrementally. It also
        /// flags the root event when one is supplied.
        /// </summary>
        public bool UpdateAttendeeStatus(
            string uniqueIdentifier,
            long recurrenceId,
            string attendeeEmailAddress,
            ParticipationStatus participationStatus)
        {
            return this.UpdateAttendeeStatus(
                uniqueIdentifier,
                recurrenceId,
                attendeeEmailAddress,
                participationStatus,
                (attendee, calendarEvent, rootEvent, _) =>
                {
                    attendee.SyncFlag |= SyncFlag.Modified;
                    calendarEvent.UpdateIncrementally(SyncFlag.Modified);

                    calendarEvent.UpdateIncrementally(SyncFlag.Modified);
                    if (rootEvent != null)
                    {
                        rootEvent.UpdateIncrementally(SyncFlag.Modified);
                    }
                });
        }

        /// <summary>
        /// Never blocks an event update. It always tags the event Modified and InboxUpdated, and
        /// adds Rescheduled when HasReschedulingChanges reports a change.
        /// </summary>
        protected override bool CanUpdateEvent(CalendarEvent originalEvent, SendEmailOptions sendEmailOptions)
        {
            originalEvent.UpdateIncrementally(SyncFlag.Modified | SyncFlag.InboxUpdated);
            
            if (originalEvent.HasReschedulingChanges())
            {
                originalEvent.SyncFlag |= SyncFlag.Rescheduled;
            }
            
            return true;
        }

        /// <summary>
        /// Maps the comparison onto update buckets: FirstNotSecond becomes added, SecondNotFirst
        /// becomes deleted and ExistsInBoth becomes unchanged. The root action is then chosen from
        /// the RootState flags.
        /// </summary>
        protected override DatasetUpdateState GetDatasetUpdateState(DatasetComparison comparison)
        {
            var addedEvents = comparison.FirstNotSecond;
            var unchangedEvents = comparison.ExistsInBoth;
            var deletedEvents = comparison.SecondNotFirst;
            var reschedulingEvents = Enumerable.Empty<CalendarEvent>();

            var rootUpdateState = DatasetRootUpdateState.None;
            // This is an equality test, unlike the HasFlag tests below. RootInFirst combined with
            // any other flag does not produce Keep.
            if (comparison.RootState == DatasetRootComparison.RootInFirst)
            {
                rootUpdateState = DatasetRootUpdateState.Keep;
            }
            else if (comparison.RootState.HasFlag(DatasetRootComparison.RootInSecond))
            {
                rootUpdateState = DatasetRootUpdateState.Add;
            }

            // Checked last, so RootInBoth overrides Add or Keep whenever the flag is present.
            if (comparison.RootState.HasFlag(DatasetRootComparison.RootInBoth))
            {
                rootUpdateState = DatasetRootUpdateState.Update;
            }

            if (comparison.RootState.HasFlag(DatasetRootComparison.RootRescheduling))
            {
                // When the root is rescheduling, all added events are moved into the rescheduling
                // bucket and the added bucket is emptied.
                reschedulingEvents = addedEvents;
                addedEvents = new List<CalendarEvent>();
            }

            return new DatasetUpdateState(
                deletedEvents,
                unchangedEvents,
                reschedulingEvents,
                addedEvents,
                rootUpdateState);
        }

        /// <summary>
        /// Updates the specified dataset.
        /// </summary>
        /// <param name="updatedDataset">The updated dataset.</param>
        /// <param name="options">
        ///     Additional options, for example, if email notification should be sent to the event
        ///     organizer when the event cannot be updated due to child event being newer than the
        ///     updated child event.
        /// </param>
        /// <returns>
        /// False if the dataset from the database is <see cref="CanUpdate(EventDataset, EventDataset)">newer</see>
        /// than the updated dataset, true in all other cases.
        /// </returns>
        /// <exception cref="ArgumentNullException"/>
        public override bool Update(EventDataset updatedDataset, UpdateOptions options)
        {
            // Both arguments are required. A null value throws before any storage is touched.
            if (updatedDataset == null)
            {
                throw new ArgumentNullException(nameof(updatedDataset));
            }

            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            // The gate given to the base overload compares the dataset it receives against
            // updatedDataset through CanUpdate.
            return Update(updatedDataset, (originalDataset) => this.CanUpdate(originalDataset, updatedDataset), options);
        }

        /// <summary>
        /// Updates the specified dataset ignoring the updated events validation.
        /// </summary>
        /// <param name="updatedDataset">The updated dataset.</param>
        /// <param name="options">
        ///     Additional options, for example, if email notification should be sent to the event
        ///     organizer when the event cannot be updated.
        /// </param>
        /// <returns>True.</returns>
        /// <exception cref="ArgumentNullException"/>
        public bool ForceUpdate(EventDataset updatedDataset, UpdateOptions options)
        {
            if (updatedDataset == null)
            {
                throw new ArgumentNullException(nameof(updatedDataset));
            }

            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            // The gate always returns true, so the staleness check in CanUpdate is bypassed.
            return Update(updatedDataset, (_) => true, options);
        }

        /// <summary>
        /// Deletes an occurrence of an event.
        /// </summary>
        /// <param name="uniqueIdentifier">The UID of the event.</param>
        /// <param name="recurrenceId">The recurrence ID of the event.</param>
        public void DeleteOccurrence(string uniqueIdentifier, long recurrenceId)
        {
            // Deletes one occurrence in a single transaction. It removes a stored child exception
            // if there is one, otherwise it records the recurrence ID on the root. The observer is
            // notified only when one of these changes happened.
            bool isDatasetChanged = false;
            EventDataset updatedDataset;
            EventDataset originalDataset = null;

            using (var storageContext = this.AccountDbContextFactory.Create())
            using (var transaction = storageContext.BeginTransaction())
            {
                // Read through DatasetProvider without passing storageContext, unlike the reminder
                // recalculation further down, which passes it.
                updatedDataset = this.DatasetProvider.GetByUniqueIdentifier(uniqueIdentifier);
                if (updatedDataset != null && updatedDataset.Any())
                {
                    // The unmodified clone is sent to the observer as OriginalDataset.
                    originalDataset = updatedDataset.Clone();

                    // Only Children are searched, so the root event itself is never chosen as the
                    // event to delete.
                    var eventToDelete = updatedDataset.Children
                       .Where(e => e.RecurrenceId == recurrenceId)
                       .FirstOrDefault();

                    // With a root present, a matching child exception is hard-deleted from storage
                    // rather than flagged. The root is then saved if it is still present after
                    // removal from the in-memory dataset.
                    if (updatedDataset.HasRoot)
                    {
                        if (eventToDelete != null)
                        {
                            storageContext.Events.Delete(eventToDelete);
                            updatedDataset.RemoveEvent(eventToDelete);

                            if (updatedDataset.HasRoot)
                            {
                                storageContext.Events.Update(updatedDataset.Root);
                            }
                            isDatasetChanged = true;
                        }
                        else if (this.DatasetRecurrenceService
                         .RecurrenceBelongsTo(updatedDataset, recurrenceId))
                        {
                            // No stored child exists, but the root's recurrence produces this ID,
                            // so the occurrence is excluded by adding it to the root's
                            // DeletedOcurrences.
                            updatedDataset.Root.DeletedOcurrences.Add(recurrenceId);

                            storageContext.Events.Update(updatedDataset.Root);
                            isDatasetChanged = true;
                        }
                    }
                    else if (eventToDelete != null)
                    {
                        // Without a root, the child goes through the soft-delete path of
                        // RemoveEvent, and no email is sent.
                        RemoveEvent(eventToDelete, storageContext, SendEmailOptions.DontSend);
                        isDatasetChanged = true;
                    }
                }

                // Reminders are recalculated inside the transaction even when nothing was changed.
                this.CalculateRemindersOnUpdate(uniqueIdentifier, storageContext);

                transaction.Commit();
            }

            // The notification is raised only after the commit and after the context is disposed.
            if (isDatasetChanged)
            {
                this.EventsObserver.OnNext(new EventDatasetArgs
                {
                    Type = DatasetArgsType.ComponentUpdated,
                    Dataset = updatedDataset,
                    OriginalDataset = originalDataset,
                });
            }
        }

        protected override void CalculateRemindersOnInsert(string uniqueIdentifier, CalendarAccountDbContext storageContext)
        {
            // The dataset is re-read through the same storageContext the caller passes in. A null
            // or empty result skips the reminder calculation.
            var insertedDataset = this.DatasetProvider.GetByUniqueIdentifier(uniqueIdentifier, storageContext);
            if (insertedDataset != null && insertedDataset.Any())
            {
                this.RemindersService.CalculateReminders(insertedDataset, storageContext);
            }
        }

        protected override void CalculateRemindersOnUpdate(string uniqueIdentifier, CalendarAccountDbContext storageContext)
        {
            // Same lookup as on insert. Reminders are calculated for every event the provider
            // returns for this UID.
            var updatedDataset = this.DatasetProvider.GetByUniqueIdentifier(uniqueIdentifier, storageContext);
            if (updatedDataset != null && updatedDataset.Any())
            {
                this.RemindersService.CalculateReminders(updatedDataset, storageContext);
            }
        }

        protected override void CopyAttendee(CalendarAttendee @from, CalendarAttendee to)
        {
            // The copy direction is from @from into to, limited to the properties
            // CopySynchronizableProperties handles.
            @from.CopySynchronizableProperties(to);
        }
        #endregion
    }
}
