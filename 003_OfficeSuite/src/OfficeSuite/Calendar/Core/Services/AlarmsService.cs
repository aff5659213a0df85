/*
 * Dismisses or snoozes the alarm of a calendar event by editing the reminder metadata of the
 * event's dataset. Each operation loads the dataset inside a database transaction and clones it
 * before any edits. It then changes the metadata through the reminders service and commits. Only
 * after the transaction block has closed does it send an Updated notification carrying the new and
 * original datasets. That happens only if at least one reminder metadata was reported as updated.
 * A null or empty dataset leads to no changes and no notification.
 */
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Events;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Calendar.Core.Services
{
	public class AlarmsService : IAlarmsService
	{
		private readonly IRemindersService remindersService;
		private readonly IDatasetProvider datasetProvider;
		private readonly ICalendarAccountDbContext dbContext;

		/// <summary>
		/// Receives the Updated notifications, which both public methods send only after their
		/// transaction block ends.
		/// </summary>
		readonly IObserver<EventDatasetArgs> eventsObserver;

		public AlarmsService(IRemindersService remindersService, IDatasetProvider datasetProvider,
			ICalendarAccountDbContext dbContext, IObserver<EventDatasetArgs> eventsObserver)
		{
			this.remindersService = remindersService;
			this.datasetProvider = datasetProvider;
			this.dbContext = dbContext;
			this.eventsObserver = eventsObserver;
		}

		/// <summary>
		/// Removes every snooze and resets the last-reminder fields on all reminder metadata of the
		/// event.
		/// </summary>
		public void DismissAlarm(ulong eventId)
		{
			EventDataset originalDataset = null;
			EventDataset updatedDataset;
			bool isDatasetUpdated = false;
			using (var transaction = dbContext.BeginTransaction())
			{
				updatedDataset = datasetProvider.GetByEventId(eventId);
				if (updatedDataset != null && updatedDataset.Any())
				{
					// The snapshot is taken before the reminder edits so the notification can
					// carry the state as it was.
					originalDataset = updatedDataset.Clone();
					var reminderMetadatas = remindersService.GetReminderMetadatas(updatedDataset);

					ClearSnoozedReminders(reminderMetadatas);
					ClearLastReminder(reminderMetadatas);

					var updatedReminders = remindersService.UpdateReminderMetadatas(reminderMetadatas);
					transaction.Commit();

					// The flag is true only when UpdateReminderMetadatas returned at least one
					// entry.
					isDatasetUpdated = updatedReminders.Count() > 0;
				}
			}

			// Runs outside the using block, so observers are called after the transaction has been
			// committed and disposed.
			if (isDatasetUpdated)
			{
				eventsObserver.OnNext(new EventDatasetArgs()
				{
					Type = Organizer.Storage.Enums.DatasetArgsType.Updated,
					Dataset = updatedDataset,
					OriginalDataset = originalDataset
				});
			}
		}

		public void SnoozeAlarm(ulong eventId, TimeSpan snoozeDuration, DateTime eventOccurrenceDateTime)
		{
			EventDataset originalDataset = null;
			EventDataset updatedDataset;
			bool isDatasetUpdated = false;
			using (var transaction = dbContext.BeginTransaction())
			{
				updatedDataset = datasetProvider.GetByEventId(eventId);
				if (updatedDataset != null && updatedDataset.Any())
				{
					originalDataset = updatedDataset.Clone();
					var reminderMetadatas = remindersService.GetReminderMetadatas(updatedDataset);
					var firstAppoitment = updatedDataset.FirstOrDefault();
					// All-day events are snoozed against local time and others against UTC. For
					// example, a 5-minute snooze sets the reminder to now plus 5 minutes in that
					// clock. A null first appointment falls back to UTC.
					var baseTime = firstAppoitment?.IsAllDay ?? false ? DateTime.Now : DateTime.UtcNow;
					AddSnoozedReminder(reminderMetadatas, eventId, baseTime.Add(snoozeDuration), eventOccurrenceDateTime);
					ClearLastReminder(reminderMetadatas);

					var updatedReminders = remindersService.UpdateReminderMetadatas(reminderMetadatas);
					transaction.Commit();

					isDatasetUpdated = updatedReminders.Count() > 0;
				}
			}

			if (isDatasetUpdated)
			{
				eventsObserver.OnNext(new EventDatasetArgs()
				{
					Type = Organizer.Storage.Enums.DatasetArgsType.Updated,
					Dataset = updatedDataset,
					OriginalDataset = originalDataset
				});
			}
		}

		/// <summary>
		/// Nulls both last-reminder fields on every metadata passed in, in place.
		/// </summary>
		private void ClearLastReminder(IEnumerable<CalendarEventReminderMetadata> reminderMetadatas)
		{
			reminderMetadatas.ForEach(m =>
			{
				m.LastReminderDateTime = null;
				m.LastReminderEventOccurrence = null;
			});
		}

		/// <summary>
		/// Setting the stored string to empty discards every snoozed reminder at once.
		/// </summary>
		private void ClearSnoozedReminders(IEnumerable<CalendarEventReminderMetadata> reminderMetadatas)
		{
			foreach (var reminderMetadata in reminderMetadatas)
			{
				reminderMetadata.SnoozedReminders = string.Empty;
			}
		}

		/// <summary>
		/// Only the metadata whose Id equals eventId gets the new snooze. If none matches, nothing
		/// changes. Times are stored as ticks.
		/// </summary>
		private void AddSnoozedReminder(IEnumerable<CalendarEventReminderMetadata> reminderMetadatas, ulong eventId,
			DateTime snoozedDateTime, DateTime eventOccurrenceDateTime)
		{
			var reminderMetadata = reminderMetadatas.FirstOrDefault(e => e.Id == eventId);
			if (reminderMetadata is not null)
			{
				var snoozedReminder = new SnoozedReminder(snoozedDateTime.Ticks, eventOccurrenceDateTime.Ticks);
				// The explicit conversion turns the stored string into a collection that can be
				// appended to.
				var snoozedReminders = (Storage.Collections.SingleColumnSnoozedReminderCollection)reminderMetadata.SnoozedReminders;
				snoozedReminders.Add(snoozedReminder);
				// Writing the serialized value back into the string property is what keeps the
				// added snooze on the metadata.
				reminderMetadata.SnoozedReminders = snoozedReminders.SerializedValue;
			}
		}
	}
}
