using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Storage.Collections;

namespace OfficeSuite.Calendar.Core
{
    public class CalendarReminderCacheItem
    {
        /// <summary>
        /// The unique event identifier.
        /// </summary>
        public int EventId { get; private set; }

        /// <summary>
        /// The next alarm time, or <c>null</c> if no future alarm.
        /// </summary>
        public DateTime? AlarmTime { get; private set; }

        /// <summary>
        /// A value indicating whether the alarm has been triggered.
        /// </summary>
        public bool AlarmTriggered { get; private set; }

        /// <summary>
        /// Snoozed reminders.
        /// </summary>
        public IEnumerable<CalendarSnoozedReminderCacheItem> SnoozedReminders { get; private set; }
            = new List<CalendarSnoozedReminderCacheItem>();

        /// <summary>
        /// Class constructor that requires all values.
        /// </summary>
        public CalendarReminderCacheItem(int eventId, DateTime? nextReminder, IEnumerable<DateTime> snoozedReminders)
        {
            this.EventId = eventId;
            this.AlarmTime = nextReminder;
            // The snoozed times are copied into new items that start untriggered.
            this.SnoozedReminders = snoozedReminders.Select(sr => new CalendarSnoozedReminderCacheItem(sr)).ToList();
        }

        /// <summary>
        /// Updates the cached data from new Calendar Event Object Data.
        /// </summary>
        public void Update(DateTime? nextReminder, IEnumerable<DateTime> newSnoozedReminders)
        {
            // A changed reminder time re-arms the main alarm, while an unchanged one keeps its
            // triggered flag.
            if (this.AlarmTime != nextReminder)
            {
                this.AlarmTime = nextReminder;
                this.AlarmTriggered = false;
            }

            var updatedSnoozedReminders = new List<CalendarSnoozedReminderCacheItem>();
            foreach (var newSnoozedReminder in newSnoozedReminders)
            {
                // Matching is by exact time, so a snooze that is kept survives with its flag and
                // one that is missing from the new set is dropped.
                var existingReminder = this.SnoozedReminders.FirstOrDefault(sr => sr.AlarmTime == newSnoozedReminder);
                if (existingReminder != null)
                {
                    // preserve the already triggered alarm
                    updatedSnoozedReminders.Add(existingReminder);
                }
                else
                {
                    updatedSnoozedReminders.Add(new CalendarSnoozedReminderCacheItem(newSnoozedReminder));
                }
            }

            this.SnoozedReminders = updatedSnoozedReminders;
        }

        /// <summary>
        /// Getw the first due alarm based on its current availability.
        /// </summary>
        public DateTime? GetFirstDueAlarm(DateTime now)
        {
            // Both the main alarm and the snoozes that are due and untriggered are collected, and
            // the earliest of them is returned.
            var dueAlarmTimes = new List<DateTime>();

            if (!this.AlarmTriggered && this.AlarmTime != null && this.AlarmTime.Value <= now)
            {
                dueAlarmTimes.Add(this.AlarmTime.Value);
            }

            dueAlarmTimes.AddRange(this.SnoozedReminders.Where(sr => !sr.AlarmTriggered && sr.AlarmTime <= now)
                .Select(sr => sr.AlarmTime));

            var firstDueAlarm = dueAlarmTimes.OrderBy(x => x).FirstOrDefault();
            // An empty list gives default(DateTime), which is MinValue, so MinValue is mapped to
            // null. A real alarm at MinValue would also read as none.
            return firstDueAlarm == DateTime.MinValue
                ? (DateTime?)null
                : (DateTime?)firstDueAlarm;
        }

        /// <summary>
        /// Sets the alarm flags to triggered state.
        /// </summary>
        public void SetAlarmTriggeredFlag(DateTime now)
        {
            if (!this.AlarmTriggered)
            {
                // A null alarm time is also marked triggered, so it will not re-arm until Update
                // sees a different value.
                if (this.AlarmTime == null || this.AlarmTime.Value <= now)
                {
                    this.AlarmTriggered = true;
                }
            }

            // Only the snoozes due by now are flagged, and later ones stay pending.
            foreach (var snoozedReminder in this.SnoozedReminders)
            {
                snoozedReminder.SetAlarmTriggeredFlag(now);
            }
        }
    }
}
