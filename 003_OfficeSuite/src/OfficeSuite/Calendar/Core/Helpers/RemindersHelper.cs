/*
 * Works out an event's last and next reminder times and stores them, with the occurrence start
 * ticks each reminder belongs to, on the reminder metadata. CalculateReminders first strips
 * absolute reminders from the event, so every later step sees only duration-based ones. It then
 * sets the last reminder, either by moving a passed next reminder into it or by a backward alarm
 * search. Finally it does a forward search that skips anything at or before that last reminder.
 */
using OfficeSuite.Calendar.RecurrenceCalculations;
using OfficeSuite.Calendar.Storage;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Core.Services;

namespace OfficeSuite.Calendar.Core.Helpers
{
    /// <summary>
    /// A helper for calculating the event reminders.
    /// </summary>
    internal class RemindersHelper
    {
        /// <summary>
        /// Supplies the forward and reverse alarm sequences both searches filter.
        /// </summary>
        private readonly IAlarmsCalculatorService alarmsCalculatorService;

        public RemindersHelper(
            IAlarmsCalculatorService alarmsCalculatorService)
        {
            this.alarmsCalculatorService = alarmsCalculatorService;
        }

        /// <summary>
        /// Sets the 
        /// <see cref="CalendarEventReminderMetadata.LastReminderDateTime"/>, 
        /// <see cref="CalendarEventReminderMetadata.LastReminderEventOccurrence"/>, 
        /// <see cref="CalendarEventReminderMetadata.NextReminderDateTime"/>, 
        /// <see cref="CalendarEventReminderMetadata.NextReminderEventOccurrence"/>, 
        /// </summary>
        public void CalculateReminders(CalendarEvent calendarEvent, CalendarEventReminderMetadata reminderMetadata, bool isRecalculation, DateTime utcNow)
        {
            // all absolute reminders will be removed and recalculated with the new date
            // it is assumed that the user provides the date based on the current ui timezone
            RemoveAbsoluteReminders(calendarEvent);

            // On recalculation the stored next reminder is reused, so no backward search is run.
            if (isRecalculation)
            {
                if (reminderMetadata.NextReminderDateTime != null)
                {
                    // A next reminder whose time is already before utcNow has fired and becomes
                    // the last one.
                    if (reminderMetadata.NextReminderDateTime.Value < utcNow)
                    {
                        reminderMetadata.LastReminderDateTime = reminderMetadata.NextReminderDateTime;
                        reminderMetadata.LastReminderEventOccurrence = reminderMetadata.NextReminderEventOccurrence;

                        reminderMetadata.NextReminder = null;
                        reminderMetadata.NextReminderEventOccurrence = null;
                    }
                }
            }
            else
            {
                // Without stored state, the last reminder is rebuilt from the alarms.
                CalculateLastReminderInternal(calendarEvent, reminderMetadata, utcNow);
            }

            // Runs after the last reminder is settled, because the forward search filters on
            // LastReminderDateTime.
            CalculateNextReminderInternal(calendarEvent, reminderMetadata, utcNow);
        }

        /// <summary>
        /// Returns an end date > now date that may contain with greater probability the last reminder in the past.
        /// </summary>
        private DateTime GetEndDateTimeForCalculatingLastReminder(CalendarEvent calendarEvent, DateTime utcNow)
        {
            TimeSpan lastReminderDuration = TimeSpan.Zero;
            var stillActiveDateTimeReminders = calendarEvent.Reminders.Where(a => a.TriggerDuration != null);

            if (stillActiveDateTimeReminders.Any())
            {
                // Takes the smallest trigger duration; with -900 and -3600 seconds this is -3600.
                lastReminderDuration = TimeSpan.FromSeconds(stillActiveDateTimeReminders.Min(a => a.TriggerDuration!.Value));
            }

            // The sign is dropped, so -3600 gives utcNow plus one hour; with no duration reminders
            // the result is utcNow itself.
            return utcNow.AddSeconds((int)Math.Abs(lastReminderDuration.TotalSeconds));
        }

        private void CalculateLastReminderInternal(CalendarEvent calendarEvent, CalendarEventReminderMetadata reminderMetadata, DateTime utcNow)
        {
            var beginDatetime = GetEndDateTimeForCalculatingLastReminder(calendarEvent, utcNow);

            // Keeps the first alarm the reverse search yields that fired before utcNow for an
            // occurrence whose end (start plus duration) is not yet past.
            var result = alarmsCalculatorService
                .GetAlarmsReverse(calendarEvent, DateTime.MinValue, beginDatetime)
                .Where(a => a.AlarmDateTimeUtc < utcNow && a.Occurrence.Start.Add(a.Occurrence.Duration) >= utcNow)
                .FirstOrDefault();

            // With no match, both last-reminder fields become null.
            reminderMetadata.LastReminderDateTime = result?.AlarmDateTimeUtc;
            reminderMetadata.LastReminderEventOccurrence = result?.Occurrence.Start.Ticks;
        }

        private void CalculateNextReminderInternal(CalendarEvent calendarEvent, CalendarEventReminderMetadata reminderMetadata, DateTime utcNow)
        {
            var items = alarmsCalculatorService
                .GetAlarms(calendarEvent, utcNow, DateTime.MaxValue);

            if (reminderMetadata.LastReminderDateTime != null)
            {
                // The comparison is strict, so the alarm already recorded as last is never
                // reported again as next.
                items = items.Where(a => a.AlarmDateTimeUtc > reminderMetadata.LastReminderDateTime);
            }

            // Alarms of occurrences that have already ended are skipped, even when the alarm
            // itself is at or after utcNow.
            var result = items
                .Where(a => a.AlarmDateTimeUtc >= utcNow
                && a.Occurrence.Start.Add(a.Occurrence.Duration) >= utcNow)
                .FirstOrDefault();

            reminderMetadata.NextReminderDateTime = result?.AlarmDateTimeUtc;
            reminderMetadata.NextReminderEventOccurrence = result?.Occurrence.Start.Ticks;
        }

        /// <summary>
        /// Removes all the absolute reminders from the <see cref="CalendarEvent"/>
        /// </summary>
        private void RemoveAbsoluteReminders(CalendarEvent calendarEvent)
        {
            // Reminders with a TriggerDateTime are absolute; only those without one are kept, and
            // the list is then refilled in place in the same order.
            var remindersRelative = calendarEvent.Reminders.Where(r => r.TriggerDateTime == null).ToList();
            calendarEvent.Reminders.Clear();
            calendarEvent.Reminders.AddRange(remindersRelative);
        }
    }
}
