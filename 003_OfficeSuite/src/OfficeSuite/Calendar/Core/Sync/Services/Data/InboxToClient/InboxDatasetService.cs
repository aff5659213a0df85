/*
 * Records incoming calendar datasets as local changes by setting sync flags (Loaded, Edited,
 * Deleted, Touched, Rescheduled) on events, attendees and reminders, from hooks that the base
 * DatasetService calls during insert, update and removal. Update stores a new dataset only when
 * the incoming copy is not entirely older than the stored one; ForceUpdate skips that check.
 * DeleteOccurrence removes one occurrence inside a transaction and notifies observers after
 * commit. Removing events flags them rather than deleting their rows, and cancels the ones whose
 * organizer is the current account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Calendar.Core.Extensions;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Events;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Extensions;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Storage.Collections;

namespace OfficeSuite.Calendar.Core.Sync.Services.Data.InboxToClient
{
	/// <summary>
	/// None of the overrides in this class read their SendEmailOptions argument, so every change
	/// here is recorded only as flags and stored state.
	/// </summary>
	internal class InboxDatasetService : DatasetService, IInboxDatasetService
	{
		/// <summary>
		/// Used only by RemoveEvents, which compares each event's organizer with the current
		/// account address.
		/// </summary>
		private readonly IAccountEmailAddressService accountEmailAddressService;

		public InboxDatasetService(ICalendarAccountDbContext dbContext, IObserver<EventDatasetArgs> eventsObserver, IDatasetProvider datasetProvider, ILogger logger, IAccountEmailAddressService accountEmailAddressService, IDatasetRecurrenceService datasetRecurrenceService, IRemindersService remindersService)
			: base(dbContext, eventsObserver, datasetProvider, logger, remindersService, datasetRecurrenceService)
		{
			this.accountEmailAddressService = accountEmailAddressService;
		}


		protected override void DeleteDataset(EventDataset eventDataset, SendEmailOptions sendEmailOptions)
		{
			// A whole dataset is removed by flagging each of its events through RemoveEvents; no
			// rows are deleted here.
			RemoveEvents(eventDataset.ToList(), sendEmailOptions);
		}

		protected override void PrepareAttendeeInsert(CalendarAttendee attendee, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
		{
			// Newly inserted attendees, events and reminders are all flagged Loaded in the same
			// way.
			attendee.UpdateIncrementally(SyncFlag.Loaded);
		}

		protected override void PrepareEventInsert(CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
		{
			calendarEvent.UpdateIncrementally(SyncFlag.Loaded);
		}

		protected override void PrepareReminderInsert(CalendarReminder reminder, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
		{
			reminder.UpdateIncrementally(SyncFlag.Loaded);
		}

		protected override void RemoveAttendee(CalendarAttendee attendee, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
		{
			// Removal only sets the Deleted flag; this method makes no storage call.
			attendee.UpdateIncrementally(SyncFlag.Deleted);
		}

		protected override void RemoveReminder(CalendarReminder reminder, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
		{
			reminder.UpdateIncrementally(SyncFlag.Deleted);
		}

		protected override bool CanUpdateAttendee(CalendarAttendee attendee, CalendarEvent calendarEvent, CalendarAttendee updatedAttendee, SendEmailOptions sendEmailOptions)
		{
			// The attendee is marked Edited only when it has pending sync changes. A Deleted flag
			// is cleared when the incoming copy is not deleted, so an attendee that comes back is
			// revived. The result tells whether changes remain after both steps.
			if (attendee.HasSynchronizationChanges)
			{
				attendee.UpdateIncrementally(SyncFlag.Edited);
			}

			if (attendee.SyncFlag.HasFlag(SyncFlag.Deleted) && !updatedAttendee.SyncFlag.HasFlag(SyncFlag.Deleted))
			{
				attendee.RemoveFlag(SyncFlag.Deleted);
			}

			return attendee.HasSynchronizationChanges;
		}

		protected override bool CanUpdateReminder(CalendarReminder reminder, CalendarEvent calendarEvent, CalendarReminder updatedReminder, SendEmailOptions sendEmailOptions)
		{
			if (reminder.HasSynchronizationChanges)
			{
				reminder.UpdateIncrementally(SyncFlag.Edited);
				// Unlike the attendee path, an edited reminder also marks its parent event as
				// Edited.
				calendarEvent.UpdateIncrementally(SyncFlag.Edited);
			}

			if (reminder.SyncFlag.HasFlag(SyncFlag.Deleted) && !updatedReminder.SyncFlag.HasFlag(SyncFlag.Deleted))
			{
				reminder.RemoveFlag(SyncFlag.Deleted);
			}

			return reminder.HasSynchronizationChanges;
		}
		/// <summary>
		/// Left empty, so updating attendees triggers no further work here.
		/// </summary>
		protected override void OnAttendeesUpdated(CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
		{
		}

		protected override void RemoveEvents(IReadOnlyList<CalendarEvent> calendarEvents, SendEmailOptions sendEmailOptions)
		{
			// The account address is read once, before the loop, and reused for every event.
			string accountEmailAddress = accountEmailAddressService.GetCurrentAccountEmailAddress();
			foreach (CalendarEvent eventToDelete in calendarEvents)
			{
				eventToDelete.Reminders.ForEach(r => r.UpdateIncrementally(SyncFlag.Deleted));
				eventToDelete.Attendees.ForEach(a => a.UpdateIncrementally(SyncFlag.Deleted));
				// Reminders and attendees get Deleted, while the event itself gets both Deleted
				// and Touched.
				eventToDelete.UpdateIncrementally(SyncFlag.Deleted | SyncFlag.Touched);
				// Only events organized by the current account have their status set to Cancelled;
				// all other events are only flagged.
				if (eventToDelete.OrganizerEmailEquals(accountEmailAddress))
				{
					eventToDelete.EventStatus = ParticipationStatus.Cancelled;
				}
			}

			// Every event in the list is written back in one call, whether or not its status
			// changed.
			DbContext.Events.Update(calendarEvents);
		}

		private bool IsUpdatedEventValid(CalendarEvent originalEvent, CalendarEvent updatedEvent)
		{
			bool valid = true;
			// An incoming copy is valid when it was modified later: stored 100 and incoming 150 is
			// valid, while 100 and 100 is not. An incoming timestamp of 0 falls back to comparing
			// sequences, so incoming sequence 3 against stored 2 is valid.
			if (originalEvent.ComponentLastModified >= updatedEvent.ComponentLastModified)
			{
				valid = false;
				if (updatedEvent.ComponentLastModified == 0 && updatedEvent.ComponentSequence >= originalEvent.ComponentSequence)
				{
					valid = true;
				}
			}

			return valid;
		}

		private bool CanUpdate(EventDataset originalDataset, EventDataset updatedDataset)
		{
			// The dataset counts as outdated only when every incoming child has a stored child
			// with the same RecurrenceId that is not older. A single newer or unmatched child
			// allows the update. An empty incoming dataset makes All return true, so the update is
			// refused.
			bool isOriginalOutdated = updatedDataset.All(u => originalDataset.Any(o => o.RecurrenceId == u.RecurrenceId && !IsUpdatedEventValid(o, u)));
			if (isOriginalOutdated)
			{
				Logger.LogInfo("Original datasets' child is newer than the updated dataset's child. Not updating.");
				return false;
			}

			return true;
		}

		public bool UpdateAttendeeStatus(string componentId, ulong folderId, long recurrenceId, string attendeeEmailAddress, ParticipationStatus participationStatus)
		{
			// The callback sets Edited on the attendee with a bitwise OR instead of
			// UpdateIncrementally, then touches the occurrence and the root. The root may be null.
			return UpdateAttendeeStatus(componentId, folderId, recurrenceId, attendeeEmailAddress, participationStatus, (attendee, calendarEvent, rootEvent) =>
			{
				attendee.SyncFlag |= SyncFlag.Edited;
				calendarEvent.UpdateIncrementally(SyncFlag.Touched | SyncFlag.Edited);
				rootEvent?.UpdateIncrementally(SyncFlag.Touched | SyncFlag.Edited);
			});
		}

		protected override bool CanUpdateEvent(CalendarEvent originalEvent, SendEmailOptions sendEmailOptions)
		{
			// Never refuses an update. It marks the event Touched and Edited, and also Rescheduled
			// when its timing changed.
			originalEvent.UpdateIncrementally(SyncFlag.Touched | SyncFlag.Edited);
			if (originalEvent.HasReschedulingChanges())
			{
				originalEvent.SyncFlag |= SyncFlag.Rescheduled;
			}

			return true;
		}

		protected override DatasetUpdateState GetDatasetUpdateState(DatasetComparison comparison)
		{
			IReadOnlyList<CalendarEvent> firstNotSecond = comparison.FirstNotSecond;
			IReadOnlyList<CalendarEvent> existsInBoth = comparison.ExistsInBoth;
			IReadOnlyList<CalendarEvent> secondNotFirst = comparison.SecondNotFirst;
			IEnumerable<CalendarEvent> reschedulings = Enumerable.Empty<CalendarEvent>();
			DatasetRootUpdateState rootUpdateState = DatasetRootUpdateState.None;

			// Root state mapping: exactly RootInFirst gives Keep and a RootInSecond flag gives
			// Add. A RootInBoth flag then overrides either choice with Update.
			if (comparison.RootState == DatasetRootComparison.RootInFirst)
			{
				rootUpdateState = DatasetRootUpdateState.Keep;
			}
			else if (comparison.RootState.HasFlag(DatasetRootComparison.RootInSecond))
			{
				rootUpdateState = DatasetRootUpdateState.Add;
			}

			if (comparison.RootState.HasFlag(DatasetRootComparison.RootInBoth))
			{
				rootUpdateState = DatasetRootUpdateState.Update;
			}

			if (comparison.RootState.HasFlag(DatasetRootComparison.RootRescheduling))
			{
				// When the root is rescheduling, the first-only events are passed on as
				// reschedulings, and the first-only list handed on is empty.
				reschedulings = firstNotSecond;
				firstNotSecond = new List<CalendarEvent>();
			}

			return new DatasetUpdateState(secondNotFirst, existsInBoth, reschedulings, firstNotSecond, rootUpdateState);
		}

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

			// The base Update receives the stored dataset and asks CanUpdate whether the incoming
			// one is newer.
			return Update(
				updatedDataset,
				(originalDataset) => CanUpdate(originalDataset, updatedDataset),
				options,
				updateProtocolInfo: false,
				checkForReschedulingChanges: false);
		}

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

			// The predicate always returns true, so the timestamp and sequence check of Update is
			// skipped.
			return Update(
				updatedDataset,
				(_) => true,
				options,
				updateProtocolInfo: false,
				checkForReschedulingChanges: false);
		}

		public void DeleteOccurrence(string componentId, ulong folderId, long recurrenceId)
		{
			bool shouldNotifyEngines = false;
			// originalDataset stays null when no stored dataset is found; it is only sent to
			// observers when a deletion happened.
			EventDataset dataset, originalDataset = null;

			using (var unitOfWork = DbContext.BeginTransaction())
			{
				dataset = DatasetProvider.GetByComponentIdAndFolder(componentId, folderId);
				if (dataset != null && dataset.Any())
				{
					// The clone is taken before any change, so observers receive both the before
					// and the after state.
					originalDataset = dataset.Clone();

					CalendarEvent toDelete = dataset.Children.Where(e => e.RecurrenceId == recurrenceId).FirstOrDefault();

					// With a root, a stored occurrence event is deleted outright. Otherwise, if
					// the recurrence id belongs to the series, it is added to the root's deleted
					// occurrences. Without a root, a matching event is only flagged through
					// RemoveEvents.
					if (dataset.HasRoot)
					{
						if (toDelete != null)
						{
							DbContext.Events.Delete(new CalendarEvent[] { toDelete });
							dataset.RemoveEvent(toDelete);
							// HasRoot is checked again after the event is removed from the
							// dataset, before the root is written.
							if (dataset.HasRoot)
							{
								DbContext.Events.Update(new CalendarEvent[] { dataset.Root });
							}
							shouldNotifyEngines = true;
						}
						else if (DatasetRecurrenceService.RecurrenceBelongsTo(dataset, recurrenceId))
						{
							// The cast expects DeletedOcurrences to be a
							// SingleColumnLongCollection. The serialized value is then assigned
							// back so the added id is stored.
							var collection = (SingleColumnLongCollection)dataset.Root.DeletedOcurrences;
							collection.Add(recurrenceId);
							dataset.Root.DeletedOcurrences = collection.SerializedValue;
							DbContext.Events.Update(new CalendarEvent[] { dataset.Root });
							shouldNotifyEngines = true;
						}
					}
					else if (toDelete != null)
					{
						RemoveEvents(new CalendarEvent[] { toDelete }, SendEmailOptions.DontSend);
						shouldNotifyEngines = true;
					}
				}

				// Reminders are recalculated inside the same transaction, even when nothing was
				// deleted.
				CalculateRemindersOnUpdate(componentId, folderId);

				unitOfWork.Commit();
			}

			// Observers are notified only after commit, and only when an occurrence was deleted.
			if (shouldNotifyEngines)
			{
				EventsObserver.OnNext(new EventDatasetArgs()
				{
					Type = DatasetArgsType.Updated,
					Dataset = dataset,
					OriginalDataset = originalDataset,
				});
			}
		}

		protected override void CalculateRemindersOnInsert(string componentId, ulong folderId)
		{
			// Insert and update use the same logic: reload the dataset, and recalculate reminders
			// only when it exists and is not empty.
			EventDataset dataset = DatasetProvider.GetByComponentIdAndFolder(componentId, folderId);
			if (dataset != null && dataset.Any())
			{
				RemindersService.CalculateReminders(dataset);
			}
		}

		protected override void CalculateRemindersOnUpdate(string componentId, ulong folderId)
		{
			EventDataset dataset = DatasetProvider.GetByComponentIdAndFolder(componentId, folderId);
			if (dataset != null && dataset.Any())
			{
				RemindersService.CalculateReminders(dataset);
			}
		}

		protected override void CopyAttendee(CalendarAttendee from, CalendarAttendee to)
		{
			// Delegates the copy to CopySynchronizableProperties called on the source attendee.
			from.CopySynchronizableProperties(to);
		}

		/// <summary>
		/// Empty, so inserted datasets are not inspected here.
		/// </summary>
		protected override void DebugInspectDatasetOnInsert(EventDataset eventDataset)
		{
		}
	}
}
