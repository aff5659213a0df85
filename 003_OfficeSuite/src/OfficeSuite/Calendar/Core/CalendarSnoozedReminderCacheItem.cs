using System;

namespace OfficeSuite.Calendar.Core
{
    public class CalendarSnoozedReminderCacheItem
    {
        /// <summary>
        /// The alarm time value.
        /// </summary>
        public DateTime AlarmTime { get; private set; }

        /// <summary>
        /// A value indicating whether the alarm has been triggered.
        /// </summary>
        public bool AlarmTriggered { get; private set; }

        /// <summary>
        /// Class constructor that requires all values.
        /// </summary>
        public CalendarSnoozedReminderCacheItem(DateTime alarmTime)
        {
            this.AlarmTime = alarmTime;
        }

        /// <summary>
        /// Sets the alarm flag to triggered state.
        /// </summary>
        public void SetAlarmTriggeredFlag(DateTime now)
        {
            // Once set, the flag stays set, because nothing here clears it.
            if (!this.AlarmTriggered && this.AlarmTime <= now)
            {
                this.AlarmTriggered = true;
            }
        }
    }
}
