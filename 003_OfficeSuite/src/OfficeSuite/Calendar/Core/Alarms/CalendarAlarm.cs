/*
 * Builds the reminder state for one stored calendar event and picks which of its reminders is due.
 * FromCalendarEvent combines a reminder metadata record with the event entity: it reads stored
 * tick values as UTC DateTimes and derives the event length as end minus start. GetFirstDueAlarm
 * gathers the last, next and snoozed reminder times that fall at or before a given moment. It
 * turns the latest of them into a CalendarAlarmOccurrence, a flat copy of the event fields tied to
 * one occurrence start. HasChanges on that occurrence compares only timing fields, and
 * UpdatedCalendarAlarmOccurrence separately carries event identity and summary.
 */
using QuareFen.Core.Contracts;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Alarms
{
    /// <summary>
    /// Nothing can change an instance after it is built, and instances come only from
    /// FromCalendarEvent because the constructor is private.
    /// </summary>
    internal class CalendarAlarm
    {
        /// <summary>
        /// The constructor replaces this initial empty list with one item per stored snoozed
        /// reminder, each holding its alarm time and occurrence time.
        /// </summary>
        public IEnumerable<CalendarAlarmSnoozedReminderItem> SnoozedReminders { get; } = new List<CalendarAlarmSnoozedReminderItem>();

        private CalendarAlarm(
            ulong eventId,
            string componentIdentifier,
            DateTime? lastReminder,
            DateTime? lastReminderEventOccurrence,
            DateTime? nextReminder,
            DateTime? nextReminderEventOccurrence,
            IEnumerable<SnoozedReminder> snoozedReminders,
            string eventSummary,
            TimeSpan eventDuration,
            bool isAllDay,
            long recurrenceId,
            ulong folderId)
        {
            EventId = eventId;
            ComponentIdentifier = componentIdentifier;
            LastReminderDateTime = lastReminder;
            LastReminderEventOccurrence = lastReminderEventOccurrence;
            NextReminderDateTime = nextReminder;
            NextReminderEventOccurrence = nextReminderEventOccurrence;
            SnoozedReminders = snoozedReminders.Select(sr => new CalendarAlarmSnoozedReminderItem(sr)).ToList();
            EventSummary = eventSummary;
            EventDuration = eventDuration;
            IsAllDay = isAllDay;
            FolderId = folderId;
            RecurrenceId = recurrenceId;
        }

        /// <summary>
        /// The two occurrence fields are tick counts, read here as UTC and left null when absent;
        /// the two reminder times pass through unchanged. Duration is end ticks minus start ticks,
        /// so an event stored from 10:00 to 11:30 yields 1:30:00. The snoozed reminder field is
        /// cast to the single-column collection type before it is passed on as the snoozed
        /// sequence.
        /// </summary>
        public static CalendarAlarm FromCalendarEvent(CalendarEventReminderMetadata reminderMetadata, CalendarEvent eventEntity)
        {
            var eventId = eventEntity.Id;
            var componentIdentifier = eventEntity.ComponentIdentifier;
            var lastReminder = reminderMetadata.LastReminderDateTime;
            var lastReminderEventOccurrence = reminderMetadata.LastReminderEventOccurrence.HasValue
                ? new DateTime(reminderMetadata.LastReminderEventOccurrence.Value, DateTimeKind.Utc)
                : (DateTime?) null;
            var nextReminder = reminderMetadata.NextReminderDateTime;
            var nextReminderEventOccurrence = reminderMetadata.NextReminderEventOccurrence.HasValue
                ? new DateTime(reminderMetadata.NextReminderEventOccurrence.Value, DateTimeKind.Utc)
                : (DateTime?) null;
            return new CalendarAlarm(
                eventId,
                componentIdentifier,
                lastReminder,
                lastReminderEventOccurrence,
                nextReminder,
                nextReminderEventOccurrence,
                (Storage.Collections.SingleColumnSnoozedReminderCollection)reminderMetadata.SnoozedReminders,
                eventEntity.Summary,
                new DateTime(eventEntity.EndDate, DateTimeKind.Utc) - new DateTime(eventEntity.StartDate, DateTimeKind.Utc),
                eventEntity.IsAllDay,
                eventEntity.RecurrenceId,
                eventEntity.FolderId);
        }

        public ulong EventId { get; }
        public string ComponentIdentifier { get; }
        public DateTime? LastReminderDateTime { get; }
        public DateTime? LastReminderEventOccurrence { get; }
        public DateTime? NextReminderDateTime { get; }
        public DateTime? NextReminderEventOccurrence { get; }
        public string EventSummary { get; }
        public TimeSpan EventDuration { get; }
        public bool IsAllDay { get; }
        public long RecurrenceId { get; }
        public ulong FolderId { get; }

        /// <summary>
        /// The last and next reminders count only when their time is at or before now and their
        /// occurrence time is set. Each snoozed item at or before now also counts. Sorting by alarm
        /// time descending makes the latest due reminder win. Example: with last 09:00, next 09:45
        /// and a snooze at 09:30, a now of 09:40 gives the 09:30 snooze. With now at 08:00 nothing
        /// qualifies and null is returned.
        /// </summary>
        public CalendarAlarmOccurrence GetFirstDueAlarm(DateTime now)
        {
            var allOccurences = new List<CalendarAlarmOccurrence>();
            if (LastReminderDateTime.HasValue)
            {
                // We fetch all alarms up to the current date
                if(LastReminderDateTime.Value <= now)
                {
                    if(LastReminderEventOccurrence.HasValue)
                    {
                        allOccurences.Add(CalendarAlarmOccurrence.FromCalendarAlarm(LastReminderDateTime.Value, LastReminderEventOccurrence.Value, this));
                    }
                }
            }
            if (NextReminderDateTime.HasValue)
            {
                // We fetch all alarms up to the current date
                if(NextReminderDateTime.Value <= now)
                {
                    if(NextReminderEventOccurrence.HasValue)
                    {
                        allOccurences.Add(CalendarAlarmOccurrence.FromCalendarAlarm(NextReminderDateTime.Value, NextReminderEventOccurrence.Value, this));
                    }
                }
            }
            allOccurences.AddRange(SnoozedReminders.Where(sr => sr.AlarmTime <= now).Select(sr => CalendarAlarmOccurrence.FromCalendarAlarm(sr.AlarmTime, sr.AlarmEventOccurrenceTime, this)));

            // OrderByDescending is a stable sort, so when alarm times tie the insertion order
            // decides: last before next before snoozed.
            return allOccurences.OrderByDescending(x => x.AlarmDateTime).FirstOrDefault();
        }
    }
    /// <summary>
    /// Snapshot of one snoozed reminder: when it fires and which event occurrence it belongs to.
    /// </summary>
    internal class CalendarAlarmSnoozedReminderItem
    {
        public DateTime AlarmTime { get; }
        public DateTime AlarmEventOccurrenceTime { get; }

        public CalendarAlarmSnoozedReminderItem(SnoozedReminder snoozedReminder)
        {
            AlarmTime = snoozedReminder.ReminderDateTime;
            AlarmEventOccurrenceTime = snoozedReminder.ReminderEventOccurrenceDateTime;
        }
    }

    /// <summary>
    /// One reminder firing for one occurrence of an event; the private constructor and private
    /// setters leave FromCalendarAlarm as the only way to fill it.
    /// </summary>
    public class CalendarAlarmOccurrence
    {
        // The unique database Event identifier
        public ulong EventId { get; private set; }
        public string ComponentIdentifier { get; private set; }

        public DateTime AlarmDateTime { get; private set; }
        public string EventSummary { get; private set; }
        public DateTime EventStartDateUtc { get; private set; }
        public TimeSpan EventDuration { get; private set; }
        /// <summary>
        /// This value is derived, not stored, so it always equals occurrence start plus event
        /// length; for example, 14:00 plus 0:45 gives 14:45.
        /// </summary>
        public DateTime EventEndDateUtc => EventStartDateUtc.Add(EventDuration);
        public bool IsAllDay { get; private set; }
        public long RecurrenceId { get; private set; }
        public ulong FolderId { get; private set; }

        private CalendarAlarmOccurrence() { }

        /// <summary>
        /// The start is the occurrence time passed in, so each recurrence instance gets its own
        /// start. Duration, summary and identifiers are copied unchanged from the alarm.
        /// </summary>
        internal static CalendarAlarmOccurrence FromCalendarAlarm(DateTime alarmDateTime, DateTime alarmEventOccurrenceDateTime, CalendarAlarm calendarAlarm)
        {
            return new CalendarAlarmOccurrence
            {
                EventId = calendarAlarm.EventId,
                ComponentIdentifier = calendarAlarm.ComponentIdentifier,
                AlarmDateTime = alarmDateTime,
                EventSummary = calendarAlarm.EventSummary,
                EventStartDateUtc = alarmEventOccurrenceDateTime,
                EventDuration = calendarAlarm.EventDuration,
                IsAllDay = calendarAlarm.IsAllDay,
                RecurrenceId = calendarAlarm.RecurrenceId,
                FolderId = calendarAlarm.FolderId
            };
        }

        /// <summary>
        /// True when any timing field differs; identifiers, summary, recurrence id and folder are
        /// not compared, so an event renamed with unchanged times reports no change.
        /// </summary>
        public bool HasChanges(CalendarAlarmOccurrence other)
        {
            return (AlarmDateTime != other.AlarmDateTime
                || EventStartDateUtc != other.EventStartDateUtc
                || EventDuration != other.EventDuration
                || EventEndDateUtc != other.EventEndDateUtc
                || IsAllDay != other.IsAllDay);
        }
    }

    /// <summary>
    /// Settable carrier of an event's identity, folder and summary, with no timing data.
    /// </summary>
    public class UpdatedCalendarAlarmOccurrence
    {
        public ulong EventId { get; set;  }
        public ulong FolderId { get; set; }

        public string ComponentIdentifier { get; set; }
        public string EventSummary { get; set; }
    }
}
