/*
 * Immutable pair of tick values for a snoozed reminder, also exposed as UTC DateTime views.
 */
using System;

namespace OfficeSuite.Calendar.Storage.Entities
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
        /// <summary>
        /// The DateTime is built on each read, so an out-of-range tick value throws here rather
        /// than in the constructor.
        /// </summary>
        public DateTime ReminderDateTime => new DateTime(ReminderDate, DateTimeKind.Utc);
        public DateTime ReminderEventOccurrenceDateTime =>
            new DateTime(ReminderEventOccurrenceDate, DateTimeKind.Utc);
    }
}
