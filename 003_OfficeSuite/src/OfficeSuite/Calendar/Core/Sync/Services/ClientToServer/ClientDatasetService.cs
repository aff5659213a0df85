/*
 * Records local edits to calendar events, attendees and reminders as sync flags on the stored
 * rows, through hooks that the DatasetService base class calls while it inserts, updates or
 * removes a dataset. Removals keep the rows and flag them DeletedOnClient. Most hooks turn
 * SendEmailOptions into a flag: DoNotSendEmail gives NotSet, and any other option gives
 * SkipSendEmailsOnServer. UpdateAttendeeStatus and UpdateEventTime are the public entry points for
 * single changes, and the current account's email, from IAccountEmailAddressService, decides who
 * counts as organizer and whose reply status is kept. UpdateEventTime does all its work in one
 * transaction and reports an Edited dataset to EventsObserver only after the commit, and only if
 * something changed.
 */
namespace OfficeSuite.Calendar.Core.Sync.Services.ClientToServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NodaTime;
	using OfficeSuite.Calendar.Core.DataProviders;
	using OfficeSuite.Calendar.Core.Extensions;
	using OfficeSuite.Calendar.Core.ServiceInterfaces;
	using OfficeSuite.Calendar.Core.Sync.Services.Options;
	using OfficeSuite.Calendar.Core.Sync.Services.Repositories;
	using OfficeSuite.Calendar.Domain;
	using OfficeSuite.Calendar.Storage.Data;
    using OfficeSuite.Calendar.Storage.Entities;
    using OfficeSuite.Calendar.Storage.Events;
    using OfficeSuite.Calendar.Storage.Persistance;
	using OfficeSuite.Organizer.Core.Interfaces;
	using OfficeSuite.Organizer.Common.Enums;
	using OfficeSuite.Organizer.Core.ServiceInterfaces;
	using OfficeSuite.Storage.Data;
	using OfficeSuite.Storage.Interfaces;
	using OfficeSuite.Framework;

	using CalendarAttendee = OfficeSuite.Calendar.Storage.Entities.CalendarAttendee;
	using CalendarReminder = OfficeSuite.Calendar.Storage.Entities.CalendarReminder;
	using CalendarEvent = OfficeSuite.Calendar.Storage.Entities.CalendarEvent;
	using OfficeSuite.Storage.Collections;
	using System.Reactive;
	using OfficeSuite.Organizer.Common.Collections;

	/// <summary>
	/// Client-side overrides of the dataset hooks; each hook combines the action's flag
	/// (FixCalendarHoles, DeletedOnClient, UpdatedWithoutReschedulingOnClient) with the email flag
	/// derived from the options.
	/// </summary>
	internal class ClientDatasetService : DatasetService, IClientDatasetService
    {
        /// <summary>
        /// Gives the current account's email address, which is read again on every call that needs
        /// it.
        /// </summary>
        private readonly IAccountEmailAddressService accountEmailAddressService;

        public ClientDatasetService(
			IDbContextFactory<CalendarAccountDbContext> accountDbContextFactory,
			IObserver<EventDatasetArgs> eventsObserver,
			IDatasetProvider datasetProvider,
			ILogger logger,
            IAccountEmailAddressService accountEmailAddressService,
			IDatasetRecurrenceService datasetRecurrenceService,
			IRemindersService remindersService)
			: base(accountDbContextFactory, eventsObserver, datasetProvider, logger, remindersService, datasetRecurrenceService)
        {
            this.accountEmailAddressService = accountEmailAddressService;
        }

        /// <summary>
        /// Deleting a dataset goes through RemoveEvent for each event, so the rows stay in storage
        /// and are flagged instead.
        /// </summary>
        protected override void DeleteDataset(EventDataset eventDataset, CalendarAccountDbContext storageContext, SendEmailOptions sendEmailOptions)
        {
            eventDataset.ForEach(e => RemoveEvent(e, storageContext, sendEmailOptions));
        }

        /// <summary>
        /// A new attendee who is not the event organizer must reply again, so their status is reset
        /// to NeedsAction. The organizer keeps the status it came with.
        /// </summary>
        protected override void PrepareAttendeeInsert(CalendarAttendee attendee, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
        {
            var sendEmailSyncFlag = sendEmailOptions == SendEmailOptions.DoNotSendEmail ? SyncFlag.NotSet : SyncFlag.SkipSendEmailsOnServer;
            if (!attendee.EmailEquals(calendarEvent.GetOrganizerEmail()))
            {
                attendee.ParticipationStatusEnum = ParticipationStatus.NeedsAction;
            }

			attendee.UpdateIncrementally(SyncFlag.FixCalendarHoles | sendEmailSyncFlag);
		}

        protected override void PrepareEventInsert(CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
        {
            var sendEmailSyncFlag = sendEmailOptions == SendEmailOptions.DoNotSendEmail ? SyncFlag.NotSet : SyncFlag.SkipSendEmailsOnServer;
			calendarEvent.UpdateIncrementally(SyncFlag.FixCalendarHoles | sendEmailSyncFlag);
			// Stamps the modification time as UTC ticks, the same unit used everywhere else in
			// this class.
			calendarEvent.ComponentLastModified = DateTime.UtcNow.Ticks;
		}

		protected override void PrepareReminderInsert(CalendarReminder reminder, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
		{
			var sendEmailSyncFlag = sendEmailOptions == SendEmailOptions.DoNotSendEmail ? SyncFlag.NotSet : SyncFlag.SkipSendEmailsOnServer;
			reminder.UpdateIncrementally(SyncFlag.FixCalendarHoles | sendEmailSyncFlag);
		}

		/// <summary>
		/// The attendee row is updated rather than deleted, so the DeletedOnClient flag stays
		/// stored with it.
		/// </summary>
		protected override void RemoveAttendee(CalendarAttendee attendee, CalendarEvent calendarEvent, CalendarAccountDbContext storageContext, SendEmailOptions sendEmailOptions)
        {
            var sendEmailSyncFlag = sendEmailOptions == SendEmailOptions.DoNotSendEmail ? SyncFlag.NotSet : SyncFlag.SkipSendEmailsOnServer;
			attendee.UpdateIncrementally(SyncFlag.DeletedOnClient | sendEmailSyncFlag);
			storageContext.Attendees.Update(attendee);
        }

        protected override void RemoveReminder(CalendarReminder reminder, CalendarEvent calendarEvent, CalendarAccountDbContext storageContext, SendEmailOptions sendEmailOptions)
        {
            var sendEmailSyncFlag = sendEmailOptions == SendEmailOptions.DoNotSendEmail ? SyncFlag.NotSet : SyncFlag.SkipSendEmailsOnServer;
			reminder.UpdateIncrementally(SyncFlag.DeletedOnClient | sendEmailSyncFlag);
			storageContext.Reminders.Update(reminder);
		}

        /// <summary>
        /// Returns true when the attendee needs saving. That happens if it has sync changes, if an
        /// email was requested, or if the event was rescheduled and the attendee is not the
        /// organizer. Each case sets its own flags, and more than one can apply.
        /// </summary>
        protected override bool CanUpdateAttendee(CalendarAttendee attendee, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
        {
            var sendEmailSyncFlag = sendEmailOptions == SendEmailOptions.DoNotSendEmail ? SyncFlag.NotSet : SyncFlag.SkipSendEmailsOnServer;

            var hasChanged = false;
            if (attendee.HasSynchronizationChanges)
            {
				attendee.UpdateIncrementally(SyncFlag.UpdatedWithoutReschedulingOnClient | sendEmailSyncFlag);
				hasChanged = true;
			}
            else if (sendEmailOptions == SendEmailOptions.SendEmail)
            {
                // With no sync changes, only the email flag is OR'd in, so a SendEmail request
                // still marks the attendee for saving.
                attendee.SyncFlag |= sendEmailSyncFlag;
                hasChanged = true;
            }

            // UpdatedOnClient is set by CanUpdateEvent when the event has rescheduling changes.
            // Non-organizer attendees of a rescheduled event are asked to respond again.
            if (calendarEvent.SyncFlag.HasFlag(SyncFlag.UpdatedOnClient) && !attendee.EmailEquals(calendarEvent.GetOrganizerEmail()))
            {
                attendee.ParticipationStatusEnum = ParticipationStatus.NeedsAction;
                hasChanged = true;
            }

            return hasChanged;
        }

        /// <summary>
        /// A changed reminder also flags its parent event, so the event is saved along with it.
        /// </summary>
        protected override bool CanUpdateReminder(CalendarReminder reminder, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
        {
            var sendEmailSyncFlag = sendEmailOptions == SendEmailOptions.DoNotSendEmail ? SyncFlag.NotSet : SyncFlag.SkipSendEmailsOnServer;
            if (reminder.HasSynchronizationChanges)
            {
				reminder.UpdateIncrementally(SyncFlag.UpdatedWithoutReschedulingOnClient | sendEmailSyncFlag);
				calendarEvent.UpdateIncrementally(SyncFlag.UpdatedWithoutReschedulingOnClient | sendEmailSyncFlag);
			}

			// The result is read from the reminder after it has been flagged, not from a value
			// captured earlier.
			return reminder.HasSynchronizationChanges;
        }

        protected override void OnAttendeesUpdated(CalendarEvent calendarEvent)
        {
            calendarEvent.ComponentLastModified = DateTime.UtcNow.Ticks;
        }

        /// <summary>
        /// Reminders and attendees are flagged and queued for update before the event itself. Each
        /// child row carries its own DeletedOnClient flag.
        /// </summary>
        protected override void RemoveEvent(CalendarEvent calendarEvent, CalendarAccountDbContext storageContext, SendEmailOptions sendEmailOptions)
        {
            var sendEmailSyncFlag = sendEmailOptions == SendEmailOptions.DoNotSendEmail ? SyncFlag.NotSet : SyncFlag.SkipSendEmailsOnServer;

            calendarEvent.Reminders.ForEach(r =>
            {
				r.UpdateIncrementally(SyncFlag.DeletedOnClient | sendEmailSyncFlag);
				storageContext.Reminders.Update(r);
            });

            calendarEvent.Attendees.ForEach(a =>
            {
				a.UpdateIncrementally(SyncFlag.DeletedOnClient | sendEmailSyncFlag);
				storageContext.Attendees.Update(a);
            });

			calendarEvent.UpdateIncrementally(SyncFlag.DeletedOnClient | sendEmailSyncFlag);

			// Only when the current account organizes the event is it marked Cancelled. For an
			// invitee, the event is just flagged deleted.
			if (IsCurrentAccountOrganizer(calendarEvent))
			{
				calendarEvent.EventStatus = ParticipationStatus.Cancelled;
			}

			storageContext.Events.Update(calendarEvent);
        }

        /// <summary>
        /// Compares the event organizer with the account email fetched at call time.
        /// </summary>
        private bool IsCurrentAccountOrganizer(CalendarEvent calendarEvent)
        {
            var accountEmail = accountEmailAddressService.GetCurrentAccountEmailAddress();
            return calendarEvent.OrganizerEmailEquals(accountEmail);
        }

        /// <summary>
        /// True when any attendee of the event has the current account's email.
        /// </summary>
        private bool IsCurrentAccountAttendee(CalendarEvent calendarEvent)
        {
            var accountEmail = accountEmailAddressService.GetCurrentAccountEmailAddress();
            return calendarEvent.Attendees.Any(a => a.EmailEquals(accountEmail));
        }

        /// <summary>
        /// If an attendee of the original event is listed as removed in the root state, it is
        /// dropped from the updated list, so removal wins. For example, if the base returns [A, B]
        /// and the root state removed B, the result is [A].
        /// </summary>
        protected override IEnumerable<CalendarAttendee> GetUpdatedAttendees(CalendarEvent originalEvent, CalendarEvent updatedEvent, State<CalendarAttendee> rootAttendeeState)
        {
            var updatedAttendees = base.GetUpdatedAttendees(originalEvent, updatedEvent, rootAttendeeState).ToList();

            foreach (var attendee in originalEvent.Attendees)
            {
                if (rootAttendeeState.Removed.Any(a2 => MatchAttendees(attendee, a2)))
                {
                    // Only the first match is removed. MatchAttendees decides identity, not object
                    // references.
                    var updatedAttendee = updatedAttendees.FirstOrDefault(a2 => MatchAttendees(attendee, a2));
                    if (updatedAttendee != null)
                    {
                        updatedAttendees.Remove(updatedAttendee); //prefer removed attendees
                    }
                }
            }

            return updatedAttendees;
        }

        /// <summary>
        /// Adds the root's new attendees to the base result, skipping any already in the list or
        /// already on the updated event, so each attendee is added at most once.
        /// </summary>
        protected override IEnumerable<CalendarAttendee> GetNewAttendees(CalendarEvent originalEvent, CalendarEvent updatedEvent, State<CalendarAttendee> rootAttendeesState)
        {
            var newAttendees = base.GetNewAttendees(originalEvent, updatedEvent, rootAttendeesState).ToList();

            foreach (var newRootAttendee in rootAttendeesState.New)
            {
                bool isAlreadyPresent = newAttendees.Any(a => MatchAttendees(a, newRootAttendee));
                bool isAlreadyUpdated = updatedEvent.Attendees.Any(a => MatchAttendees(a, newRootAttendee));
                if (!isAlreadyPresent && !isAlreadyUpdated)
                {
                    newAttendees.Add(newRootAttendee);
                }
            }
            return newAttendees;
        }

        /// <summary>
        /// Always returns true, so every event passed in is saved. The flags only describe what
        /// kind of change it was.
        /// </summary>
        protected override bool CanUpdateEvent(CalendarEvent originalEvent, SendEmailOptions sendEmailOptions)
        {
            var sendEmailSyncFlag = sendEmailOptions == SendEmailOptions.DoNotSendEmail ? SyncFlag.NotSet : SyncFlag.SkipSendEmailsOnServer;

            if (originalEvent.HasSynchronizationChanges)
            {
				// Any sync change counts as an update without rescheduling. UpdatedOnClient is
				// added only when rescheduling fields changed, and CanUpdateAttendee reads that
				// flag later.
				originalEvent.UpdateIncrementally(SyncFlag.UpdatedWithoutReschedulingOnClient | sendEmailSyncFlag);
				if (originalEvent.HasReschedulingChanges())
                {
                    originalEvent.SyncFlag |= SyncFlag.UpdatedOnClient;
                }

                originalEvent.ComponentLastModified = DateTime.UtcNow.Ticks;
            }

            // Removing occurrences is flagged on its own, and it also refreshes the modification
            // time.
            if (originalEvent.HasRemovedOccurrences)
            {
				originalEvent.UpdateIncrementally(SyncFlag.DeletedOccurrenceOnClient | sendEmailSyncFlag);
				originalEvent.ComponentLastModified = DateTime.UtcNow.Ticks;
			}

            return true;
        }

		/// <summary>
		/// Both arguments are required. The overload is given a predicate that accepts every event,
		/// so none of them is filtered out.
		/// </summary>
		public override bool Update(EventDataset updatedDataset, UpdateOptions options)
		{
			if (updatedDataset == null)
			{
				throw new ArgumentNullException(nameof(updatedDataset));
			}

			if (options == null)
			{
				throw new ArgumentNullException(nameof(options));
			}

			return Update(updatedDataset, _ => true, options);
		}


		/// <summary>
		/// The base overload finds the attendee and calls this callback with the attendee, its
		/// event, the root event (or null) and the open context.
		/// </summary>
		public bool UpdateAttendeeStatus(string uniqueIdentifier, long recurrenceId, string attendeeEmailAddress, ParticipationStatus participationStatus, bool sendEmail)
        {
            return UpdateAttendeeStatus(uniqueIdentifier, recurrenceId, attendeeEmailAddress, participationStatus,
                (attendee, calendarEvent, rootEvent, context) =>
                {
                    // Here the parameter is a plain bool: true gives SkipSendEmailsOnServer and
                    // false gives NotSet.
                    var sendEmailSyncFlag = sendEmail ? SyncFlag.SkipSendEmailsOnServer : SyncFlag.NotSet;
                    attendee.UpdateIncrementally(SyncFlag.UpdatedWithoutReschedulingOnClient | sendEmailSyncFlag);

                    // Projects the folder's IsCurrentPrincipal bool. FirstOrDefault yields false
                    // when no folder matches, so transparency is left alone in that case.
                    var folder = context.Folders.Where(f => f.Id == calendarEvent.FolderId).Select(f => f.IsCurrentPrincipal).FirstOrDefault();
                    // Accepted restores the intended transparency, Declined makes the event
                    // Transparent, and Tentative makes it Opaque. Any other status leaves
                    // transparency unchanged.
                    if (folder)
                    {
						if (participationStatus == ParticipationStatus.Accepted)
                        {
                            calendarEvent.Transparency = calendarEvent.IntendedTransparency;
                        }
						else if (participationStatus == ParticipationStatus.Declined)
						{
							calendarEvent.Transparency = EventTransparency.Transparent;
						}
						else if (participationStatus == ParticipationStatus.Tentative)
						{
							calendarEvent.Transparency = EventTransparency.Opaque;
						}

					}

                    // update root synchronization flag to notify the attendee has been updated
                    if (rootEvent != null)
                    {
						// The root gets no email flag, only the update marker.
						rootEvent.UpdateIncrementally(SyncFlag.UpdatedWithoutReschedulingOnClient);
					}
                });
        }

        /// <summary>
        /// Moves the whole series when recurrenceId is 0, moves an existing exception when one has
        /// that recurrence id, and otherwise creates a new exception if the id belongs to the
        /// series. It returns whether any of these ran.
        /// </summary>
        public bool UpdateEventTime(string uniqueIdentifier, long recurrenceId, DateTime newStartDate, DateTime newEndDate, IEnumerable<IAttendee> attendees)
        {
            // Only whether the zone id is null matters, not its value. With a zone, the time is
            // converted to UTC ticks, and a DateTime of Unspecified kind is treated as local by
            // ToUniversalTime. Without a zone, the ticks are stored as given.
            long GetTicksInTimeZone(DateTime dateTime, string timeZone)
            {
                if (timeZone != null)
                {
                    return dateTime.ToUniversalTime().Ticks;
                }
                else
                {
                    return dateTime.Ticks;
                }
            }

            // Attendees are matched by email. Missing ones are inserted with default role and type
            // and a NeedsAction status. Then every attendee, including those just inserted, is
            // flagged SkipSendEmailsOnServer and queued for update.
            void UpdateAttendees(CalendarEvent calendarEvent, CalendarAccountDbContext storageContext)
            {
                var currentAttendeeEmails = calendarEvent.Attendees.Select(a => a.GetEmail()).ToList();

                //add attendees that the event doesn't have yet
                foreach (var attendee in attendees.Where(a => !currentAttendeeEmails.Contains(a.GetEmail())).ToList())
                {
                    // The stored address is the email prefixed with "mailto:", and GetEmail is
                    // assumed to read it back without that prefix.
                    var attendeeToAdd = new CalendarAttendee
                    {
                        Address = "mailto:" + attendee.GetEmail(),
                        DisplayName = attendee.CommonName,
                        RoleEnum = CalendarAttendeeRole.RequiredParticipant,
                        ParticipationStatusEnum = ParticipationStatus.NeedsAction,
                        SchedulerTypeEnum = AgentSchedulerType.Server,
                        TypeEnum = CalendarAttendeeType.Individual,
                        EventId = calendarEvent.Id
                    };

                    calendarEvent.Attendees.Add(attendeeToAdd);
                    storageContext.Attendees.Insert(attendeeToAdd);
                }

                foreach (var attendee in calendarEvent.Attendees)
                {
                    attendee.SyncFlag |= SyncFlag.SkipSendEmailsOnServer;
                    storageContext.Attendees.Update(attendee);
                }
            }

            var isUpdateChanged = false;
            EventDataset dataset;
            // Stays null unless a usable dataset is found. It is taken as a copy before any
            // change, so observers receive the state from before the edit.
            EventDataset originalDataset = null;
            using (var context = AccountDbContextFactory.Create())
            using (var transaction = context.BeginTransaction())
            {
                dataset = DatasetProvider.GetByUniqueIdentifier(uniqueIdentifier);
                var accountEmailAddress = accountEmailAddressService.GetCurrentAccountEmailAddress();

                // A missing, empty or rootless dataset changes nothing. The transaction still
                // commits and the method returns false.
                if (dataset != null && dataset.Any() && dataset.HasRoot)
                {

                    originalDataset = dataset.Clone();

                    // A recurrence id of 0 means the whole series. All exceptions are dropped and
                    // deleted occurrences are cleared, so the series becomes a single uniform run
                    // at the new time.
                    if (recurrenceId == 0)
                    {
                        //delete child events
                        foreach (var child in dataset.Children.ToList())
                        {
                            // The child is taken out of the in-memory dataset but kept in storage,
                            // flagged deleted.
                            dataset.RemoveEvent(child);

                            child.SetSyncFlags(SyncFlag.DeletedOnClient | SyncFlag.SkipSendEmailsOnServer);
                            context.Events.Update(child);
                        }

                        //clear deleted occurences
                        dataset.Root.DeletedOcurrences.Clear();

                        //update root start and end date
                        dataset.Root.StartDate = GetTicksInTimeZone(newStartDate, dataset.Root.StartDateTimeZoneId);
                        // Each end keeps its own time zone rule, so a start with a zone and an end
                        // without one are converted differently.
                        dataset.Root.EndDate = GetTicksInTimeZone(newEndDate, dataset.Root.EndDateTimeZoneId);
						// UpdatedOnClient marks this as a rescheduling, together with the
						// non-rescheduling and email flags.
						dataset.Root.UpdateIncrementally(SyncFlag.UpdatedWithoutReschedulingOnClient | SyncFlag.SkipSendEmailsOnServer | SyncFlag.UpdatedOnClient);
						dataset.Root.ComponentLastModified = DateTime.UtcNow.Ticks;
						context.Events.Update(dataset.Root);

                        //update attendees
                        UpdateAttendees(dataset.Root, context);

                        //reset attendees' participation status to awaiting response
                        foreach (var attendee in dataset.Root.Attendees)
                        {
                            // The account's own attendee keeps its status, because it is the one
                            // moving the event.
                            if (!attendee.EmailEquals(accountEmailAddress))
                            {
                                attendee.ParticipationStatusEnum = ParticipationStatus.NeedsAction;

                                context.Attendees.Update(attendee);
                            }

                        }

                        isUpdateChanged = true;
                    }
                    else
                    {

                        // An exception that already exists for this occurrence is moved in place.
                        var recurrenceEvent = dataset.Children
                                                          .Where(e => e.RecurrenceId == recurrenceId)
                                                          .FirstOrDefault();
                        if (recurrenceEvent != null)
                        {
                            recurrenceEvent.StartDate = GetTicksInTimeZone(newStartDate, recurrenceEvent.StartDateTimeZoneId);
                            recurrenceEvent.EndDate = GetTicksInTimeZone(newEndDate, recurrenceEvent.EndDateTimeZoneId);
							recurrenceEvent.SetSyncFlags(SyncFlag.UpdatedWithoutReschedulingOnClient | SyncFlag.SkipSendEmailsOnServer | SyncFlag.UpdatedOnClient);
							recurrenceEvent.ComponentLastModified = DateTime.UtcNow.Ticks;
							context.Events.Update(recurrenceEvent);

                            //reset attendees' participation status to awaiting response
                            foreach (var attendee in recurrenceEvent.Attendees)
                            {
                                if (!attendee.EmailEquals(accountEmailAddress))
                                {
                                    attendee.ParticipationStatusEnum = ParticipationStatus.NeedsAction;

                                    context.Attendees.Update(attendee);
                                }

                            }

                            //update attendees
                            UpdateAttendees(recurrenceEvent, context);

                            isUpdateChanged = true;
                        }
                        else if (DatasetRecurrenceService.RecurrenceBelongsTo(dataset, recurrenceId))
                        {
                            var recurrenceEventToAdd = new CalendarEvent();
                            // Copies the root's fields without its recurrence rule, and the event
                            // is then marked as an exception with the given recurrence id in UTC.
                            dataset.CopyWithoutRecurrence(dataset.Root, recurrenceEventToAdd);
                            recurrenceEventToAdd.RecurrenceType = EventRecurrenceType.Exception;
                            recurrenceEventToAdd.RecurrenceId = recurrenceId;
                            recurrenceEventToAdd.RecurrenceIdTimeZoneId = "UTC";
                            recurrenceEventToAdd.StartDate = GetTicksInTimeZone(newStartDate, recurrenceEventToAdd.StartDateTimeZoneId);
                            recurrenceEventToAdd.EndDate = GetTicksInTimeZone(newEndDate, recurrenceEventToAdd.EndDateTimeZoneId);
                            // All-day events keep the root's zone ids. Timed exceptions are
                            // switched to UTC.
                            if (!dataset.Root.IsAllDay)
                            {
                                recurrenceEventToAdd.StartDateTimeZoneId = "UTC";
                                recurrenceEventToAdd.EndDateTimeZoneId = "UTC";
                            }
                            recurrenceEventToAdd.SetSyncFlags(SyncFlag.SkipSendEmailsOnServer | SyncFlag.FixCalendarHoles);
							recurrenceEventToAdd.ComponentLastModified = DateTime.UtcNow.Ticks;
							// The event is inserted before its attendees and reminders are
							// created, and their EventId is read from it after that.
							context.Events.Insert(recurrenceEventToAdd);

                            foreach (var attendee in dataset.Root.Attendees)
                            {
                                var attendeeToAdd = new CalendarAttendee();
                                attendeeToAdd.EventId = recurrenceEventToAdd.Id;
                                attendee.CopyTo(attendeeToAdd);
                                // Replaces the flags copied from the root attendee, so the copy is
                                // treated as newly inserted.
                                attendeeToAdd.SyncFlag = SyncFlag.SkipSendEmailsOnServer | SyncFlag.FixCalendarHoles;

                                //reset participation status
                                if (!attendee.EmailEquals(accountEmailAddress))
                                {
                                    attendeeToAdd.ParticipationStatusEnum = ParticipationStatus.NeedsAction;
                                }

                                // Each attendee is inserted into storage and also added to the
                                // in-memory event, so UpdateAttendees below sees it and adds no
                                // duplicate.
                                context.Attendees.Insert(attendeeToAdd);
                                recurrenceEventToAdd.Attendees.Add(attendeeToAdd);

                            }

                            foreach (var reminder in dataset.Root.Reminders)
                            {
                                var reminderToAdd = new CalendarReminder();
                                reminderToAdd.EventId = recurrenceEventToAdd.Id;
                                reminder.CopyTo(reminderToAdd);

                                context.Reminders.Insert(reminderToAdd);
                                recurrenceEventToAdd.Reminders.Add(reminderToAdd);
                            }
                            // Adds the exception to the dataset, so the notification reports it as
                            // part of the edited dataset.
                            dataset.AddEvent(recurrenceEventToAdd);

                            //fix root event and mark it as changed
                            context.Events.Update(dataset.Root);

                            //update attendees
                            UpdateAttendees(recurrenceEventToAdd, context);

                            isUpdateChanged = true;
                        }
                    }
                }

                // Commits in every path, including the ones that changed nothing.
                transaction.Commit();
            }

            if (isUpdateChanged)
            {
                // Observers are notified after the transaction and context are disposed, with both
                // the edited dataset and the copy taken before the edit.
                EventsObserver.OnNext(new EventDatasetArgs
                {
                    Type = Organizer.Storage.Enums.DatasetArgsType.Edited,
                    Dataset = dataset,
                    OriginalDataset = originalDataset
                });
            }
            return isUpdateChanged;
        }

        /// <summary>
        /// Reloads the dataset through the given context and recalculates reminders for the whole
        /// dataset. If nothing is found, no reminders are recalculated.
        /// </summary>
        protected override void CalculateRemindersOnInsert(string uniqueIdentifier, CalendarAccountDbContext storageContext)
        {
            var dataset = DatasetProvider.GetByUniqueIdentifier(uniqueIdentifier, storageContext);
            if (dataset != null && dataset.Any())
            {
                RemindersService.CalculateReminders(dataset, storageContext);
            }
        }

        /// <summary>
        /// Does the same as on insert: reminders are recalculated for every event of the dataset.
        /// </summary>
        protected override void CalculateRemindersOnUpdate(string uniqueIdentifier, CalendarAccountDbContext storageContext)
        {
            var dataset = DatasetProvider.GetByUniqueIdentifier(uniqueIdentifier, storageContext);
            if (dataset != null && dataset.Any())
            {
                RemindersService.CalculateReminders(dataset, storageContext);
            }
        }

        /// <summary>
        /// Copies with the attendee's own CopyTo, the same one UpdateEventTime uses for exception
        /// attendees.
        /// </summary>
        protected override void CopyAttendee(CalendarAttendee from, CalendarAttendee to)
        {
            from.CopyTo(to);
        }
    }
}
