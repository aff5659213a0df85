using System;
using System.Linq;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Alarms;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.ViewModels.Alarms;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Xunit;

namespace OfficeSuite.Tests.Calendar
{
    /// <summary>
    /// 004's reminder list: the alarms that the calendar accounts trigger are held once each, ordered by the start of
    /// their event, and on first load the earliest upcoming one is selected.
    /// </summary>
    public class AlarmsViewModelTests
    {
        private readonly Account account = new Account(8, "0d7e3c11-0000-4000-8000-000000000008");

        private static OfficeSuite.Calendar.Core.Alarms.CalendarAlarmOccurrence Alarm(ulong eventId, DateTime startUtc)
        {
            var calendarEvent = new CalendarEvent
            {
                Id = eventId, ComponentIdentifier = "event" + eventId, Summary = "Event " + eventId, FolderId = 3,
                StartDate = startUtc.Ticks, EndDate = startUtc.AddHours(1).Ticks
            };
            var reminder = new CalendarEventReminderMetadata
            {
                NextReminderDateTime = startUtc.AddMinutes(-15), NextReminderEventOccurrence = startUtc.Ticks, SnoozedReminders = ""
            };
            return CalendarAlarm.FromCalendarEvent(reminder, calendarEvent).GetFirstDueAlarm(startUtc);
        }

        [Fact]
        public void A_reminder_triggered_twice_is_listed_once_and_the_earliest_upcoming_one_is_selected()
        {
            var alarms = new AlarmsViewModel(new AlarmSnoozeViewModel(), configuration => new AlarmViewModel(
                configuration,
                new CalendarDatasetEventListenerTests.Events<OfficeSuite.Organizer.Wpf.ServiceInterfaces.IDateTimeFormatterService>(call => "").Object,
                new CalendarDatasetEventListenerTests.Events<ICalendarApplication>(call => null).Object,
                new CalendarDatasetEventListenerTests.Events<ITimeChangedService>(call => null).Object,
                new CalendarDatasetEventListenerTests.Events<ILocalizationService>(call => null).Object));
            DateTime now = DateTime.UtcNow;

            alarms.AddAlarms(new[] { Alarm(1, now.AddHours(3)), Alarm(2, now.AddHours(1)), Alarm(1, now.AddHours(3)) }, account, true);
            alarms.AddAlarms(new[] { Alarm(2, now.AddHours(1)) }, account, false);

            Assert.Equal(new ulong[] { 2, 1 }, alarms.Alarms.Select(a => a.EventId));
            Assert.Equal(2ul, alarms.SelectedAlarm.EventId);
        }
    }
}
