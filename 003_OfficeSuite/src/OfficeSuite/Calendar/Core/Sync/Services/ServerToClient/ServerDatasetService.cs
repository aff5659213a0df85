/*
 * Applies changes that came from the server to locally stored event datasets by overriding the
 * hooks of DatasetService. Events, attendees and reminders from the server have their sync status
 * reset before insert or update. Removals delete rows outright, and email sending is forced off
 * for updates. UpdateIfUnchanged lets a caller drop a server change when local edits were made
 * after the dataset was first read, by comparing summed local versions.
 */
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Services.Options;
using OfficeSuite.Calendar.Core.Sync.Services.Repositories;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Events;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Storage.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Sync.Services.ServerToClient
{
    internal class ServerDatasetService : DatasetService, IServerDatasetService
    {
        public ServerDatasetService(IDbContextFactory<CalendarAccountDbContext> accountDbContextFactory,
            IObserver<EventDatasetArgs> eventsObserver, IDatasetProvider datasetProvider,
            ILogger logger, IRemindersService remindersService, IDatasetRecurrenceService datasetRecurrenceService)
            : base(accountDbContextFactory, eventsObserver, datasetProvider, logger, remindersService, datasetRecurrenceService)
        {
        }

        /// <summary>
        /// Sums AggregateLocalVersion over each dataset; a different total means the stored data
        /// changed after originalDataset was read. Example: totals of 5 and 6 return false and log
        /// that the server change is skipped.
        /// </summary>
        protected bool CanUpdate(EventDataset originalDataset, EventDataset latestDatabaseDataset)
        {
            if (originalDataset.Sum(a => a.AggregateLocalVersion) !=
                latestDatabaseDataset.Sum(a => a.AggregateLocalVersion))
            {
                Logger.Log($"Event {latestDatabaseDataset.UniqueIdentifier} contains newer C2S updates. Skipping S2C changes.");
                return false;
            }

            return true;
        }

        protected override void DeleteDataset(EventDataset eventDataset, CalendarAccountDbContext storageContext,
            SendEmailOptions sendEmailOptions)
        {
            // Collects the ids of every event in the dataset and deletes those rows in one query;
            // the email options are not used.
            List<int> idsToDelete = eventDataset.Events.Select(e => e.Id).ToList();
            storageContext.Events.Where(e => idsToDelete.Contains(e.Id))
                .Delete();
        }

        protected override void PrepareAttendeeInsert(CalendarAttendee attendee, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
        {
            // Each insert hook below only resets sync status, so a server-sourced attendee,
            // reminder or event is stored without a pending client-side change.
            attendee.ResetSyncStatus();
        }

        protected override void PrepareReminderInsert(CalendarReminder reminder, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
        {
            reminder.ResetSyncStatus();
        }

        protected override void PrepareEventInsert(CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
        {
            calendarEvent.ResetSyncStatus();
        }

        /// <summary>
        /// The check always passes and resets the attendee's sync status as a side effect; the
        /// reminder and event checks below work the same way.
        /// </summary>
        protected override bool CanUpdateAttendee(CalendarAttendee attendee, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
        {
            attendee.ResetSyncStatus();
            return true;
        }

        protected override bool CanUpdateReminder(CalendarReminder reminder, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions)
        {
            reminder.ResetSyncStatus();
            return true;
        }

        protected override void OnAttendeesUpdated(CalendarEvent calendarEvent)
        {
            // do nothing
        }

        protected override bool CanUpdateEvent(CalendarEvent originalEvent, SendEmailOptions sendEmailOptions)
        {
            originalEvent.ResetSyncStatus();
            return true;
        }

        /// <summary>
        /// Sets DontSend on the caller's own options object, so the change remains after the call,
        /// then runs the base update.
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
            options.SendEmailOptions = SendEmailOptions.DontSend;
            // This predicate accepts whatever dataset it is given.
            return Update(updatedDataset, _ => true, options); 
        }

        /// <summary>
        /// Works like Update, but the base update proceeds only if the predicate finds matching
        /// version totals between originalDataset and the latest dataset it receives.
        /// </summary>
        public bool UpdateIfUnchanged(EventDataset originalDataset, EventDataset updatedDataset, UpdateOptions options)
        {
            if (originalDataset == null)
            {
                throw new ArgumentNullException(nameof(originalDataset));
            }
            if (updatedDataset == null)
            {
                throw new ArgumentNullException(nameof(updatedDataset));
            }
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }
            options.SendEmailOptions = SendEmailOptions.DontSend;
            return Update(updatedDataset, latestDataset => CanUpdate(originalDataset, latestDataset), options);
        }

        /// <summary>
        /// Removal deletes the row directly; the email options are ignored here and in the two
        /// removal hooks below.
        /// </summary>
        protected override void RemoveAttendee(CalendarAttendee attendee,
            CalendarEvent calendarEvent, CalendarAccountDbContext storageContext,
            SendEmailOptions sendEmailOptions)
        {
            storageContext.Attendees.Delete(attendee);
        }

        protected override void RemoveReminder(CalendarReminder reminder,
            CalendarEvent calendarEvent, CalendarAccountDbContext storageContext,
            SendEmailOptions sendEmailOptions)
        {
            storageContext.Reminders.Delete(reminder);
        }

        protected override void RemoveEvent(CalendarEvent calendarEvent,
            CalendarAccountDbContext storageContext,
            SendEmailOptions sendEmailOptions)
        {
            storageContext.Events.Delete(calendarEvent);
        }

        /// <summary>
        /// Re-reads the dataset by unique identifier within the same context and recalculates
        /// reminders only when it exists and has at least one event; the update hook below does the
        /// same.
        /// </summary>
        protected override void CalculateRemindersOnInsert(string uniqueIdentifier, CalendarAccountDbContext storageContext)
        {
            EventDataset eventDataset = DatasetProvider.GetByUniqueIdentifier(uniqueIdentifier, storageContext);

            if (eventDataset != null && eventDataset.Any())
            {
                RemindersService.CalculateReminders(eventDataset,
                    storageContext);
            }
        }

        protected override void CalculateRemindersOnUpdate(string uniqueIdentifier, CalendarAccountDbContext storageContext)
        {
            EventDataset eventDataset = DatasetProvider.GetByUniqueIdentifier(uniqueIdentifier, storageContext);

            if (eventDataset != null && eventDataset.Any())
            {
                RemindersService.CalculateReminders(eventDataset,
                    storageContext);
            }
        }

        /// <summary>
        /// The copy is made by calling CopySynchronizableProperties on from, with to as its
        /// argument.
        /// </summary>
        protected override void CopyAttendee(CalendarAttendee from, CalendarAttendee to)
        {
            from.CopySynchronizableProperties(to);
        }
    }
}
