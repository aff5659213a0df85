/*
 * Computes reminder state for saved calendar events and stores it. Each event's reminder metadata
 * is looked up by the event's Id and passed with the current time to RemindersHelper. The metadata
 * is written back only when it reports modifications. A dataset calculation clears snoozed
 * reminders first, while recalculating a single event keeps them.
 */
using OfficeSuite.Calendar.Core.Helpers;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Organizer.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Services
{
    internal class RemindersService : IRemindersService
    {
        private readonly ICalendarAccountDbContext dbContext;
        private readonly IAlarmsCalculatorService alarmsCalculatorService;

        public RemindersService(ICalendarAccountDbContext dbContext, IAlarmsCalculatorService alarmsCalculatorService)
        {
            this.dbContext = dbContext;
            this.alarmsCalculatorService = alarmsCalculatorService;
        }

        public void CalculateReminders(EventDataset dataset)
        {
            foreach (var calendarEvent in dataset)
            {
                CalculateRemindersInternal(calendarEvent, false);
            }
        }

        public void RecalculateReminders(CalendarEvent calendarEvent)
        {
            CalculateRemindersInternal(calendarEvent, true);
        }

        private void CalculateRemindersInternal(CalendarEvent calendarEvent, bool isRecalculation)
        {
            if (calendarEvent is null)
            {
                return;
            }

            // An Id of 0 marks an event that has not been saved. Its metadata cannot be looked up
            // by that key, so the call is rejected.
            if (calendarEvent.Id == 0)
            {
                throw new NotSupportedException($"Calculating reminders for calendar events that are not yet saved to the database is not supported.");
            }

            // The metadata is looked up by the event's own Id, so the two share a key.
            var reminderMetadata = GetReminderMetadata(calendarEvent);

            if (!isRecalculation)
            {
                // A fresh calculation drops earlier snoozes so they do not carry into the new
                // schedule. A recalculation leaves them for the helper to take into account.
                reminderMetadata.SnoozedReminders = string.Empty;
            }

            // All-day events are given local time and timed events UTC as the moment the helper
            // calculates from.
            var currentTime = calendarEvent.IsAllDay ? DateTime.Now : DateTime.UtcNow;

            var remindersHelper = new RemindersHelper(alarmsCalculatorService);
            remindersHelper.CalculateReminders(calendarEvent, reminderMetadata, isRecalculation, currentTime);

            // The single record goes through the batch update, so it is saved only if the helper
            // changed it.
            UpdateReminderMetadatas([reminderMetadata]);
        }

        private CalendarEventReminderMetadata GetReminderMetadata(CalendarEvent calendarEvent)
        {
            return dbContext.ReminderMetadatas.Find(calendarEvent.Id);
        }

        public IEnumerable<CalendarEventReminderMetadata> GetReminderMetadatas(EventDataset dataset)
        {
            var ids = dataset.Select(e => e.Id).ToList();
            // All records for the dataset are loaded in one lookup keyed by the event Ids.
            return dbContext.ReminderMetadatas.Find(ids);
        }

        public IEnumerable<CalendarEventReminderMetadata> UpdateReminderMetadatas(IEnumerable<CalendarEventReminderMetadata> reminderMetadatas)
        {
            // Unchanged records are neither written nor returned, so an empty result means nothing
            // needed saving.
            var entitiesToUpdate = reminderMetadatas.Where(m => m.HasModifications()).ToList();
            dbContext.ReminderMetadatas.Update(entitiesToUpdate);

            return entitiesToUpdate;
        }
    }
}
