/*
 * Records local calendar edits as pending sync work by setting SyncFlag values on events,
 * attendees and reminders, rather than applying them directly. It does this by overriding the
 * insert, update and remove hooks of DatasetService. Each hook maps SendEmailOptions to an
 * optional SyncFlag.SendEmail bit and combines it with Add, Change or Delete. The base class
 * supplies the shared DbContext, DatasetProvider, EventsObserver and RemindersService.
 * UpdateEventTime works outside those hooks: it loads a dataset, edits times and attendees inside
 * one transaction, commits, and only then tells EventsObserver about the change.
 */
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Events;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Sync.Services.Data.ClientToServer
{
    /// <summary>
    /// Removal is a soft delete. Entities get a Delete flag and are written back through
    /// DbContext.Events.Update instead of being removed from the store.
    /// </summary>
    internal class ClientDatasetService : DatasetService, IClientDatasetService
    {
        /// <summary>
        /// Supplies the current account's address. It is used for the organizer check in
        /// RemoveEvents and to keep the account's own attendee status when UpdateEventTime resets
        /// the others.
        /// </summary>
        private readonly IAccountEmailAddressService accountEmailAddressService;
        /// <summary>
        /// Read only when UpdateEventTime creates an overridden occurrence, to decide whether that
        /// occurrence keeps the root's remote ids.
        /// </summary>
        private readonly ICalendarAccountSettings calendarAccountSettings;

        public ClientDatasetService(ICalendarAccountDbContext dbContext,
            IObserver<EventDatasetArgs> eventsObserver,
            IDatasetProvider datasetProvider,
            ILogger logger,
            IAccountEmailAddressService accountEmailAddressService,
            IDatasetRecurrenceService datasetRecurrenceService,
            IRemindersService remindersService,
            ICalendarAccountSettings calendarAccountSettings)
            : base(dbContext, eventsObserver, datasetProvider, logger, remindersService, datasetRecurrenceService)
        {
            this.accountEmailAddressService = accountEmailAddressService;
            this.calendarAccountSettings = calendarAccountSettings;
        }

        /// <summary>
        /// Deleting a dataset flags every event in it through RemoveEvents. ToList passes a
        /// snapshot of the dataset's events as the required IReadOnlyList.
        /// </summary>
        protected override void DeleteDataset(EventDataset eventDataset, SendEmailOptions sendEmailOptions)
            => RemoveEvents(eventDataset.ToList(), sendEmailOptions);

        protected override void PrepareAttendeeInsert(CalendarAttendee attendee, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
        {
            // Every option other than Default adds SendEmail. The same mapping is repeated in each
            // hook below.
            var sendEmailSyncFlag = sendEmailOptions == SendEmailOptions.Default ? SyncFlag.None : SyncFlag.SendEmail;

            // The organizer keeps the status it arrived with. Every other attendee being inserted
            // starts as NeedsAction.
            if (!attendee.EmailEquals(calendarEvent.GetOrganizerEmail()))
            {
                attendee.ParticipationStatusEnum = ParticipationStatus.NeedsAction;
            }

            // For example, SendEmailOptions.SendEmail yields Add | SendEmail, while Default yields
            // Add alone.
            attendee.UpdateIncrementally(SyncFlag.Add | sendEmailSyncFlag);
        }

        protected override void PrepareEventInsert(CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
        {
            var sendEmailSyncFlag = sendEmailOptions == SendEmailOptions.Default ? SyncFlag.None : SyncFlag.SendEmail;

            calendarEvent.UpdateIncrementally(SyncFlag.Add | sendEmailSyncFlag);
            // The last-modified stamp is the current UTC time in ticks, which are 100-nanosecond
            // units since 0001-01-01.
            calendarEvent.ComponentLastModified = DateTime.UtcNow.Ticks;
        }

        protected override void PrepareReminderInsert(CalendarReminder reminder, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
        {
            var sendEmailSyncFlag = sendEmailOptions == SendEmailOptions.Default ? SyncFlag.None : SyncFlag.SendEmail;

            reminder.UpdateIncrementally(SyncFlag.Add | sendEmailSyncFlag);
        }

        protected override void RemoveAttendee(CalendarAttendee attendee, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
        {
            var sendEmailSyncFlag = sendEmailOptions == SendEmailOptions.Default ? SyncFlag.None : SyncFlag.SendEmail;

            // The attendee stays on the event and is only flagged Delete (plus SendEmail when
            // requested), so the removal is carried by its flags.
            attendee.UpdateIncrementally(SyncFlag.Delete | sendEmailSyncFlag);
        }

        protected override void RemoveReminder(CalendarReminder reminder, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
        {
            var sendEmailSyncFlag = sendEmailOptions == SendEmailOptions.Default ? SyncFlag.None : SyncFlag.SendEmail;

            reminder.UpdateIncrementally(SyncFlag.Delete | sendEmailSyncFlag);
        }

        /// <summary>
        /// The result tells the base class whether this attendee needs saving. Three independent
        /// conditions can set it, and one only clears a pending deletion.
        /// </summary>
        protected override bool CanUpdateAttendee(CalendarAttendee attendee, CalendarEvent calendarEvent, CalendarAttendee updatedAttendee, SendEmailOptions sendEmailOptions)
        {
            var sendEmailSyncFlag = sendEmailOptions == SendEmailOptions.Default ? SyncFlag.None : SyncFlag.SendEmail;
            var attendeeHasChanges = false;

            // With real sync changes, the attendee is flagged as a Change. Without them, an
            // explicit SendEmailOptions.SendEmail still marks it, so an email can go out with no
            // data change. Other non-Default options do not reach that second branch.
            if (attendee.HasSynchronizationChanges)
            {
                attendee.UpdateIncrementally(SyncFlag.Change | sendEmailSyncFlag);
                attendeeHasChanges = true;
            }
            else if (sendEmailOptions == SendEmailOptions.SendEmail)
            {
                attendee.SyncFlag |= sendEmailSyncFlag;
                attendeeHasChanges = true;
            }

            // If the stored attendee is pending deletion but the incoming one is not, the deletion
            // is cancelled. This clearing alone does not make the method return true.
            if (attendee.SyncFlag.HasFlag(SyncFlag.Delete) && !updatedAttendee.SyncFlag.HasFlag(SyncFlag.Delete))
            {
                attendee.RemoveFlag(SyncFlag.Delete);
            }

            // CanUpdateEvent sets Reschedule when rescheduling changes are found. In that case
            // every attendee except the organizer is reset to NeedsAction and counts as changed.
            if (calendarEvent.SyncFlag.HasFlag(SyncFlag.Reschedule) && !attendee.EmailEquals(calendarEvent.GetOrganizerEmail()))
            {
                attendee.ParticipationStatusEnum = ParticipationStatus.NeedsAction;
                attendeeHasChanges = true;
            }

            return attendeeHasChanges;
        }

        /// <summary>
        /// Unlike attendees, a changed reminder also marks its parent event as a Change. The return
        /// value re-reads HasSynchronizationChanges after the flags have been applied.
        /// </summary>
        protected override bool CanUpdateReminder(CalendarReminder reminder, CalendarEvent calendarEvent, CalendarReminder updatedReminder, SendEmailOptions sendEmailOptions)
        {
            var sendEmailSyncFlag = sendEmailOptions == SendEmailOptions.Default ? SyncFlag.None : SyncFlag.SendEmail;

            if (reminder.HasSynchronizationChanges)
            {
                reminder.UpdateIncrementally(SyncFlag.Change | sendEmailSyncFlag);
                calendarEvent.UpdateIncrementally(SyncFlag.Change | sendEmailSyncFlag);
            }

            // Same rule as for attendees: a pending Delete is dropped when the incoming reminder
            // is not being deleted.
            if (reminder.SyncFlag.HasFlag(SyncFlag.Delete) && !updatedReminder.SyncFlag.HasFlag(SyncFlag.Delete))
            {
                reminder.RemoveFlag(SyncFlag.Delete);
            }

            return reminder.HasSynchronizationChanges;
        }

        /// <summary>
        /// The event's last-modified stamp is refreshed after any attendee update. SendEmail is
        /// added through SetSyncFlags only when the option is not Default.
        /// </summary>
        protected override void OnAttendeesUpdated(CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
        {
            calendarEvent.ComponentLastModified = DateTime.UtcNow.Ticks;

            if (sendEmailOptions != SendEmailOptions.Default)
            {
                calendarEvent.SetSyncFlags(SyncFlag.SendEmail);
            }
        }

        /// <summary>
        /// Children are flagged before their event: reminders, then attendees, then the event
        /// itself. The whole list is then written back with a single Update call.
        /// </summary>
        protected override void RemoveEvents(IReadOnlyList<CalendarEvent> calendarEvents, SendEmailOptions sendEmailOptions)
        {
            foreach (var calendarEvent in calendarEvents)
            {
                // The flag depends only on the method argument, so it is the same for every event
                // in the loop.
                var sendEmailSyncFlag = sendEmailOptions == SendEmailOptions.Default ? SyncFlag.None : SyncFlag.SendEmail;
                calendarEvent.Reminders.ForEach(r => r.UpdateIncrementally(SyncFlag.Delete | sendEmailSyncFlag));
                calendarEvent.Attendees.ForEach(a => a.UpdateIncrementally(SyncFlag.Delete | sendEmailSyncFlag));
                calendarEvent.UpdateIncrementally(SyncFlag.Delete | sendEmailSyncFlag);

                // Only when the current account organizes the event is it also given the Cancelled
                // status. Events the account merely attends are just flagged Delete.
                if (IsCurrentAccountOrganizer(calendarEvent))
                {
                    calendarEvent.EventStatus = ParticipationStatus.Cancelled;
                }
            }

            DbContext.Events.Update(calendarEvents);
        }

        private bool IsCurrentAccountOrganizer(CalendarEvent calendarEvent)
        {
            // The address is fetched again on every call, not cached.
            var accountEmail = accountEmailAddressService.GetCurrentAccountEmailAddress();

            return calendarEvent.OrganizerEmailEquals(accountEmail);
        }

        private bool IsCurrentAccountAttendee(CalendarEvent calendarEvent)
        {
            var accountEmail = accountEmailAddressService.GetCurrentAccountEmailAddress();

            // True when any attendee's email matches the current account address under
            // EmailEquals.
            return calendarEvent.Attendees.Any(a => a.EmailEquals(accountEmail));
        }

        protected override IEnumerable<CalendarAttendee> GetUpdatedAttendees(CalendarEvent originalEvent, CalendarEvent updatedEvent, State<CalendarAttendee> rootAttendeeState)
        {
            // The base result is filtered here. Any original attendee listed as Removed in the
            // root's attendee state is dropped, so a removal made on the root is not undone by
            // treating the attendee as updated on this event.
            var updatedAttendees = base.GetUpdatedAttendees(originalEvent, updatedEvent, rootAttendeeState).ToList();

            // Also check root attendee removed state
            foreach (var attendee in originalEvent.Attendees)
            {
                if (rootAttendeeState.Removed.Any(a2 => MatchAttendees(attendee, a2)))
                {
                    // Only the first match is removed for each original attendee. For example, if
                    // the root removed B and the base returned [A, B], the result is [A].
                    var updatedAttendee = updatedAttendees.FirstOrDefault(a2 => MatchAttendees(attendee, a2));
                    if (updatedAttendee != null)
                    {
                        updatedAttendees.Remove(updatedAttendee);
                    }
                }
            }

            return updatedAttendees;
        }

        /// <summary>
        /// Extends the base result with attendees newly added to the root. This lets an attendee
        /// added to the series root appear on this event as well.
        /// </summary>
        protected override IEnumerable<CalendarAttendee> GetNewAttendees(CalendarEvent originalEvent, CalendarEvent updatedEvent, State<CalendarAttendee> rootAttendeesState)
        {
            var updatedAttendees = base.GetNewAttendees(originalEvent, updatedEvent, rootAttendeesState).ToList();

            foreach (var newRootAttendee in rootAttendeesState.New)
            {
                // Both checks prevent duplicates. A root attendee is skipped if the base result or
                // the updated event already has a matching attendee.
                if (!updatedAttendees.Any(a => MatchAttendees(a, newRootAttendee))
                    && !updatedEvent.Attendees.Any(a => MatchAttendees(a, newRootAttendee)))
                {
                    updatedAttendees.Add(newRootAttendee);
                }
            }

            return updatedAttendees;
        }

        /// <summary>
        /// Always returns true, so the event update always proceeds. This method only decides which
        /// flags and timestamps to set.
        /// </summary>
        protected override bool CanUpdateEvent(CalendarEvent originalEvent, SendEmailOptions sendEmailOptions)
        {
            var sendEmailSyncFlag = sendEmailOptions == SendEmailOptions.Default ? SyncFlag.None : SyncFlag.SendEmail;

            if (originalEvent.HasSynchronizationChanges)
            {
                originalEvent.UpdateIncrementally(SyncFlag.Change | sendEmailSyncFlag);

                // Reschedule is added on top of Change so that CanUpdateAttendee can reset
                // attendee responses.
                if (originalEvent.HasReschedulingChanges())
                {
                    originalEvent.SyncFlag |= SyncFlag.Reschedule;
                }

                originalEvent.ComponentLastModified = DateTime.UtcNow.Ticks;
            }

            // Removing occurrences is recorded with SyncFlag.Empty plus the optional SendEmail,
            // independent of whether other synchronization changes exist.
            if (originalEvent.HasRemovedOccurrences)
            {
                originalEvent.UpdateIncrementally(SyncFlag.Empty | sendEmailSyncFlag);
                originalEvent.ComponentLastModified = DateTime.UtcNow.Ticks;
            }

            return true;
        }

        /// <summary>
        /// Both arguments are null-checked before delegating to the base overload. The call passes
        /// a predicate that returns true for every input, with protocol info updates off and
        /// rescheduling checks on.
        /// </summary>
        public override bool Update(EventDataset updatedDataset, UpdateOptions options)
            => Update(updatedDataset ?? throw new ArgumentNullException(nameof(updatedDataset)), _ => true, options ?? throw new ArgumentNullException(nameof(options)), updateProtocolInfo: false, checkForReschedulingChanges: true);

        /// <summary>
        /// The base overload receives a callback with the attendee, its event and a root event that
        /// may be null. The callback flags the attendee change and adjusts the event's
        /// transparency.
        /// </summary>
        public bool UpdateAttendeeStatus(string componentId, ulong folderId, long recurrenceId, string attendeeEmailAddress, ParticipationStatus participationStatus, bool sendEmail)
            => UpdateAttendeeStatus(componentId, folderId, recurrenceId, attendeeEmailAddress, participationStatus, (attendee, calendarEvent, rootEvent) =>
            {
                // Here SendEmail comes from a plain bool, not from SendEmailOptions.
                var sendEmailSyncFlag = sendEmail ? SyncFlag.SendEmail : SyncFlag.None;

                attendee.UpdateIncrementally(SyncFlag.Change | sendEmailSyncFlag);

                // Transparency changes only when the event's folder is found and belongs to the
                // current principal. Accepted restores IntendedTransparency, Delegated sets Opaque
                // and Declined sets Transparent. Any other status leaves it unchanged.
                var parentFolder = DbContext.Folders.Find(calendarEvent.FolderId);
                if (parentFolder?.IsCurrentPrincipal == true)
                {
                    if (participationStatus == ParticipationStatus.Accepted)
                    {
                        calendarEvent.Transparency = calendarEvent.IntendedTransparency;
                    }
                    else if (participationStatus == ParticipationStatus.Delegated)
                    {
                        calendarEvent.Transparency = EventTransparency.Opaque;
                    }
                    else if (participationStatus == ParticipationStatus.Declined)
                    {
                        calendarEvent.Transparency = EventTransparency.Transparent;
                    }
                }

                if (rootEvent != null)
                {
                    // When attendee status is changed for a recurring child, the root event will be updated and have Change flag applied.
                    // Client shouldn't get Reschedule flag because of this so we override it and set Change flag.
                    rootEvent.UpdateIncrementally(SyncFlag.Change);
                }
            });

        /// <summary>
        /// Moves an event, or one occurrence of it, to new start and end times and merges in the
        /// given attendees. recurrenceId 0 moves the whole series. Otherwise the matching
        /// overridden child is updated, or a new override is created when the recurrence belongs to
        /// the series. Returns true when something was written.
        /// </summary>
        public bool UpdateEventTime(
            string componentId,
            ulong folderId,
            long recurrenceId,
            DateTime newStartDate,
            DateTime newEndDate,
            IEnumerable<IAttendee> attendees)
        {
            bool eventUpdated = false;

            EventDataset eventDataset;
            EventDataset? originalDataset = null;
            // The transaction is committed whether or not anything changed. When the dataset is
            // missing, empty or has no root, nothing is written and false is returned.
            using (var _ = DbContext.BeginTransaction())
            {
                eventDataset = DatasetProvider.GetByComponentIdAndFolder(componentId, folderId);
                var accountEmail = accountEmailAddressService.GetCurrentAccountEmailAddress();

                if (eventDataset != null && eventDataset.Any() && eventDataset.HasRoot)
                {
                    // The untouched clone is sent to observers as OriginalDataset, so the clone
                    // must be made before any edits.
                    originalDataset = eventDataset.Clone();

                    // Moving the whole series discards every override. Each child is taken out of
                    // the dataset and flagged Delete | SendEmail, and the root's deleted
                    // occurrences are cleared, so the series restarts at the new times.
                    if (recurrenceId == 0) // Update all
                    {
                        var updatedEvents = new List<CalendarEvent>();

                        // Remove and update other occurrences
                        foreach (var calendarEvent in eventDataset.Children.ToList())
                        {
                            eventDataset.RemoveEvent(calendarEvent);
                            // SetSyncFlags is used here on the removed children, while the root
                            // below goes through UpdateIncrementally.
                            calendarEvent.SetSyncFlags(SyncFlag.Delete | SyncFlag.SendEmail);
                            updatedEvents.Add(calendarEvent);
                        }

                        DbContext.Events.Update(updatedEvents);

                        eventDataset.Root!.DeletedOcurrences = null; // Remove removed occurrences
                        eventDataset.Root.StartDate = GetTicksInTimeZone(newStartDate, eventDataset.Root.StartDateTimeZoneId);
                        eventDataset.Root.EndDate = GetTicksInTimeZone(newEndDate, eventDataset.Root.EndDateTimeZoneId);
                        eventDataset.Root.UpdateIncrementally(SyncFlag.Change | SyncFlag.SendEmail | SyncFlag.Reschedule);
                        eventDataset.Root.ComponentLastModified = DateTime.UtcNow.Ticks;
                        // Missing attendees are added first. The loop below then resets every
                        // attendee except the current account to NeedsAction, including those just
                        // added.
                        AddNewAttendees(eventDataset.Root);

                        foreach (var attendee in eventDataset.Root.Attendees)
                        {
                            if (!attendee.EmailEquals(accountEmail))
                            {
                                attendee.ParticipationStatusEnum = ParticipationStatus.NeedsAction;
                            }
                        }

                        DbContext.Events.Update(eventDataset.Root);
                        eventUpdated = true;
                    }
                    else
                    {
                        // An existing override for this recurrence is edited in place. Its
                        // attendees are reset before the missing ones are added.
                        var recurrentEvent = eventDataset.Children
                            .Where(e => e.RecurrenceId == recurrenceId)
                            .FirstOrDefault();
                        if (recurrentEvent != null)
                        {
                            recurrentEvent.StartDate = GetTicksInTimeZone(newStartDate, recurrentEvent.StartDateTimeZoneId);
                            recurrentEvent.EndDate = GetTicksInTimeZone(newEndDate, recurrentEvent.EndDateTimeZoneId);
                            recurrentEvent.SetSyncFlags(SyncFlag.Change | SyncFlag.SendEmail | SyncFlag.Reschedule);
                            recurrentEvent.ComponentLastModified = DateTime.UtcNow.Ticks;

                            foreach (var recurrentEventAttendee in recurrentEvent.Attendees)
                            {
                                if (!recurrentEventAttendee.EmailEquals(accountEmail))
                                {
                                    recurrentEventAttendee.ParticipationStatusEnum = ParticipationStatus.NeedsAction;
                                }
                            }
                            AddNewAttendees(recurrentEvent);

                            DbContext.Events.Update(recurrentEvent);
                            eventUpdated = true;
                        }
                        else if (DatasetRecurrenceService.RecurrenceBelongsTo(eventDataset, recurrenceId))
                        {
                            // Add new recurrent event for occurance
                            var newEvent = new CalendarEvent();
                            eventDataset.CopyWithoutRecurrence(eventDataset.Root!, newEvent);

                            // When the account setting is false, the copy's RemoteId and
                            // RemoteVersionId copied from the root are cleared.
                            if (!calendarAccountSettings.RecurrenceChildrenHasSameRemoteIdAsRoot)
                            {
                                newEvent.RemoteId = null;
                                newEvent.RemoteVersionId = null;
                            }

                            newEvent.RecurrenceType = Domain.EventRecurrenceType.Overridden;
                            newEvent.RecurrenceId = recurrenceId;
                            // The override's RecurrenceId is always stored against the UTC zone
                            // id.
                            newEvent.RecurrenceIdTimeZoneId = "UTC";
                            // Ticks are computed with the zone ids copied from the root. Only
                            // afterwards are the ids replaced with "UTC" for timed events, while
                            // all-day events keep the copied ids.
                            newEvent.StartDate = GetTicksInTimeZone(newStartDate, newEvent.StartDateTimeZoneId);
                            newEvent.EndDate = GetTicksInTimeZone(newEndDate, newEvent.EndDateTimeZoneId);
                            if (!eventDataset.Root.IsAllDay)
                            {
                                newEvent.StartDateTimeZoneId = "UTC";
                                newEvent.EndDateTimeZoneId = "UTC";
                            }
                            newEvent.SetSyncFlags(SyncFlag.Add | SyncFlag.SendEmail);
                            newEvent.ComponentLastModified = DateTime.UtcNow.Ticks;

                            foreach (var rootAttendee in eventDataset.Root.Attendees)
                            {
                                var newAttendee = new CalendarAttendee();
                                newAttendee.EventId = newEvent.Id;
                                rootAttendee.CopyTo(newAttendee);
                                // CopyTo runs before this line, so assigning Add | SendEmail here
                                // replaces whatever flags were copied from the root attendee.
                                newAttendee.SyncFlag = SyncFlag.Add | SyncFlag.SendEmail;
                                if (!rootAttendee.EmailEquals(accountEmail))
                                {
                                    newAttendee.ParticipationStatusEnum = ParticipationStatus.NeedsAction;
                                }
                                newEvent.Attendees.Add(newAttendee);
                            }

                            // Each root reminder is copied onto the new override.
                            foreach (var rootReminder in eventDataset.Root.Reminders)
                            {
                                var newReminder = new CalendarReminder();
                                newReminder.EventId = newEvent.Id;

                                rootReminder.CopyTo(newReminder);
                                newEvent.Reminders.Add(newReminder);
                            }

                            // The new event joins the dataset before it is inserted, so the
                            // dataset sent to observers contains it. The root is also updated in
                            // the same transaction.
                            eventDataset.AddEvent(newEvent);
                            AddNewAttendees(newEvent);

                            DbContext.Events.Insert(newEvent);
                            DbContext.Events.Update(eventDataset.Root);
                            eventUpdated = true;
                        }
                    }
                }

                _.Commit();
            }

            // Observers are notified only after the commit and only when an event was written,
            // with the dataset after the edits and the clone taken before them.
            if (eventUpdated)
            {
                EventsObserver.OnNext(new EventDatasetArgs()
                {
                    Type = DatasetArgsType.Updated,
                    Dataset = eventDataset,
                    OriginalDataset = originalDataset
                });
            }

            return eventUpdated;

            // A non-null zone id means the ticks are converted with ToUniversalTime. Utc values
            // stay as they are, while Local and Unspecified values are treated as local time. A
            // null zone id keeps the ticks as given.
            long GetTicksInTimeZone(DateTime dateTime, string timeZone)
            {
                if (timeZone != null)
                {
                    return dateTime.ToUniversalTime().Ticks;
                }

                return dateTime.Ticks;
            }

            // Adds each supplied attendee whose email is not already on the target event as a
            // required individual attendee with NeedsAction. It then marks every attendee on the
            // target with SendEmail.
            void AddNewAttendees(CalendarEvent targetEvent)
            {
                // This comparison uses the default equality of the GetEmail values, not
                // EmailEquals as the rest of the class does.
                var currentAttendeeEmails = targetEvent.Attendees.Select(a => a.GetEmail()).ToList();

                // ToList materializes the missing attendees before the target's attendee list is
                // modified.
                foreach (var missingAttendee in attendees.Where(a => !currentAttendeeEmails.Contains(a.GetEmail())).ToList())
                {
                    var newAttendee = new CalendarAttendee()
                    {
                        Address = "mailto:" + missingAttendee.GetEmail(),
                        DisplayName = missingAttendee.CommonName,
                        RoleEnum = CalendarAttendeeRole.RequiredAttendee,
                        ParticipationStatusEnum = ParticipationStatus.NeedsAction,
                        SchedulerTypeEnum = AgentSchedulerType.Server,
                        TypeEnum = CalendarAttendeeType.Individual,
                        EventId = targetEvent.Id
                    };
                    targetEvent.Attendees.Add(newAttendee);
                }

                foreach (var eventAttendee in targetEvent.Attendees)
                {
                    eventAttendee.SyncFlag |= SyncFlag.SendEmail;
                }
            }
        }

        /// <summary>
        /// Reloads the stored dataset and recalculates its reminders. A null or empty dataset is
        /// skipped.
        /// </summary>
        protected override void CalculateRemindersOnInsert(string componentId, ulong folderId)
        {
            var eventDataset = DatasetProvider.GetByComponentIdAndFolder(componentId, folderId);
            if (eventDataset != null && eventDataset.Any())
            {
                RemindersService.CalculateReminders(eventDataset);
            }
        }

        /// <summary>
        /// Same reload and recalculation as on insert, run after an update.
        /// </summary>
        protected override void CalculateRemindersOnUpdate(string componentId, ulong folderId)
        {
            var eventDataset = DatasetProvider.GetByComponentIdAndFolder(componentId, folderId);
            if (eventDataset != null && eventDataset.Any())
            {
                RemindersService.CalculateReminders(eventDataset);
            }
        }

        protected override void CopyAttendee(CalendarAttendee from, CalendarAttendee to)
            => from.CopyTo(to);

        /// <summary>
        /// Nothing is inspected on insert in this class.
        /// </summary>
        protected override void DebugInspectDatasetOnInsert(EventDataset eventDataset)
        {
        }
    }
}
