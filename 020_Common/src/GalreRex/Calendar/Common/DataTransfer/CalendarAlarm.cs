/*
 * Holds an alarm's trigger time together with its event's summary, timing and all-day flag,
 * deriving the event end instead of storing it.
 */
using System;

namespace OfficeSuite.Calendar.Common.DataTransfer
{
    public class CalendarAlarm
    {
        public int EventId { get; set; }
        public string UniqueIdentifier { get; set; }
        public DateTime TriggeredDateTime { get; set; }

        public string EventSummary { get; set; }
        public DateTime EventStartDateUtc { get; set; }
        /// <summary>
        /// Recomputed on every read from the start plus the duration, so a start of 09:00 with a
        /// duration of 01:30 gives 10:30.
        /// </summary>
        public DateTime EventEndDateUtc => EventStartDateUtc.Add(EventDuration);
        public TimeSpan EventDuration { get; set; }
        public bool IsAllDay { get; set; }
    }
}
