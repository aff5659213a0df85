/*
 * Holds a snoozed reminder's due time and its event occurrence as UTC tick counts, and builds
 * DateTime views from them on each read.
 */
using System;

namespace OfficeSuite.Calendar.Storage.Data
{
    public struct SnoozedReminder
    {
        public SnoozedReminder(long reminderDateTicks, long reminderEventOccurrenceDate)
        {
            ReminderDate = reminderDateTicks;
            ReminderEventOccurrenceDate = reminderEventOccurrenceDate;
        }

        public long ReminderDate { get; }
        
        public long ReminderEventOccurrenceDate { get; }
        
        public DateTime ReminderDateTime => new DateTime(ReminderDate, DateTimeKind.Utc);
        
        public DateTime ReminderEventOccurrenceDateTime => new DateTime(ReminderEventOccurrenceDate, DateTimeKind.Utc);
    }
}
