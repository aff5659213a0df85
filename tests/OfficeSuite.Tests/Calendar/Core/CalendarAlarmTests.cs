using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.Core.Alarms;
using OfficeSuite.Calendar.Storage.Collections;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using Xunit;

namespace OfficeSuite.Tests.Calendar.Core
{
    /// <summary>
    /// The alarm that an event's stored reminder record makes due: 003's CalendarAlarm read from 049's reminder metadata,
    /// its snoozed reminders in their stored column form.
    /// </summary>
    public class CalendarAlarmTests
    {
        private static readonly DateTime Start = new DateTime(2026, 3, 2, 9, 30, 0, DateTimeKind.Utc);

        private static CalendarAlarm Alarm(DateTime? last, DateTime? next, params DateTime[] snoozed)
        {
            var snoozedReminders = new List<SnoozedReminder>();
            foreach (DateTime time in snoozed)
                snoozedReminders.Add(new SnoozedReminder(time.Ticks, Start.Ticks));
            var metadata = new CalendarEventReminderMetadata
            {
                LastReminderDateTime = last,
                LastReminderEventOccurrence = last.HasValue ? Start.Ticks : (long?)null,
                NextReminderDateTime = next,
                NextReminderEventOccurrence = next.HasValue ? Start.AddDays(7).Ticks : (long?)null,
                SnoozedReminders = ((SingleColumnSnoozedReminderCollection)snoozedReminders).SerializedValue,
            };
            var calendarEvent = new CalendarEvent
            {
                ComponentIdentifier = "standup@example.org",
                Summary = "Stand-up",
                StartDate = Start.Ticks,
                EndDate = Start.AddMinutes(15).Ticks,
                FolderId = 3,
            };
            return CalendarAlarm.FromCalendarEvent(metadata, calendarEvent);
        }

        [Fact]
        public void TheLatestDueReminderFires_ForItsOccurrence()
        {
            // Last reminder at 09:00, snoozed to 09:10 and 09:25; the next one (a week on) is not due at 09:20.
            CalendarAlarm alarm = Alarm(Start.AddMinutes(-30), Start.AddDays(7).AddMinutes(-30),
                Start.AddMinutes(-20), Start.AddMinutes(-5));

            CalendarAlarmOccurrence due = alarm.GetFirstDueAlarm(Start.AddMinutes(-10));

            Assert.Equal(Start.AddMinutes(-20), due.AlarmDateTime);
            Assert.Equal(Start, due.EventStartDateUtc);
            Assert.Equal(Start.AddMinutes(15), due.EventEndDateUtc);
            Assert.Equal("Stand-up", due.EventSummary);
            Assert.Equal(3UL, due.FolderId);
        }

        [Fact]
        public void NoReminderDueYet_GivesNoAlarm()
        {
            CalendarAlarm alarm = Alarm(null, Start.AddMinutes(-15), Start.AddMinutes(-5));

            Assert.Null(alarm.GetFirstDueAlarm(Start.AddMinutes(-20)));
            Assert.Equal(Start.AddMinutes(-5), alarm.GetFirstDueAlarm(Start).AlarmDateTime);
        }
    }
}
