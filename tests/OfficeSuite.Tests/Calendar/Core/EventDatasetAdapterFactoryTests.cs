using System;
using System.Linq;
using OfficeSuite.Calendar.Core.Adapters.ToCalNet;
using OfficeSuite.Calendar.Core.Services;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Organizer.Common;
using Xunit;

namespace OfficeSuite.Tests.Calendar.Core
{
    /// <summary>
    /// 003's EventDatasetAdapterFactory: the iCalendar text that a CalDAV server returns, read into a stored event set.
    /// </summary>
    public class EventDatasetAdapterFactoryTests
    {
        private const string Series = @"BEGIN:VCALENDAR
VERSION:2.0
PRODID:-//test//EN
BEGIN:VEVENT
UID:uid-standup
DTSTAMP:20260301T080000Z
DTSTART:20260302T090000Z
DTEND:20260302T091500Z
SUMMARY:Stand-up
DESCRIPTION:Daily sync
RRULE:FREQ=DAILY;COUNT=5;BYHOUR=9
EXDATE:20260304T090000Z
X-MICROSOFT-CDO-BUSYSTATUS:OOF
X-MICROSOFT-CDO-IMPORTANCE:2
ATTENDEE;CN=Ann;EMAIL=ann@example.org:mailto:ANN@EXAMPLE.ORG
ATTENDEE;CN=Ann again:mailto:ann@example.org
BEGIN:VALARM
ACTION:DISPLAY
DESCRIPTION:Reminder
TRIGGER:-PT10M
END:VALARM
END:VEVENT
BEGIN:VEVENT
UID:uid-standup
DTSTAMP:20260301T080000Z
RECURRENCE-ID:20260303T090000Z
DTSTART:20260303T100000Z
DTEND:20260303T101500Z
SUMMARY:Stand-up (moved)
END:VEVENT
END:VCALENDAR
";

        private readonly EventDatasetAdapterFactory factory = new EventDatasetAdapterFactory(new EventDescriptionFormatter(new PlainTextToHtmlConverter()));

        [Fact]
        public void RecurringEventWithAnOverride_IsReadAsARootAndAnException()
        {
            var calendar = Ical.Net.Calendar.Load(Series);
            var monday = new DateTime(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc);

            var dataset = factory.CreateAdapter(calendar.Events, "\"etag-1\"", "/cal/standup.ics", 7);

            var root = dataset.Root;
            Assert.Equal(7UL, root.FolderId);
            Assert.Equal("/cal/standup.ics", root.RemoteId);
            Assert.Equal("\"etag-1\"", root.RemoteVersionId);
            Assert.Equal("uid-standup", root.ComponentIdentifier);
            Assert.Equal(monday.Ticks, root.StartDate);
            Assert.Equal(TimeSpan.FromMinutes(15).Ticks, root.Duration);
            Assert.Equal(EventRecurrenceType.Recurring, root.RecurrenceType);
            Assert.Equal(RecurrenceFrequency.Daily, root.Frequency);
            Assert.Equal(5, root.RecurrenceCount);
            Assert.Equal("9", root.ByHour);
            Assert.Equal(monday.AddDays(2).Ticks.ToString(), root.DeletedOcurrences);
            Assert.Equal(monday.AddDays(1).Ticks.ToString(), root.OverridenRecurrenceIds);
            Assert.Equal(EventTransparency.OutOfOffice, root.Transparency);
            Assert.Equal(3, root.Priority);

            // Attendees are deduplicated by address, and the EMAIL parameter replaces the address.
            var attendee = Assert.Single(root.Attendees);
            Assert.Equal("mailto:ann@example.org", attendee.Address);
            var reminder = Assert.Single(root.Reminders);
            Assert.Equal(-600, reminder.TriggerDuration);

            var moved = Assert.Single(dataset.Children);
            Assert.Equal(EventRecurrenceType.Overridden, moved.RecurrenceType);
            Assert.Equal(monday.AddDays(1).Ticks, moved.RecurrenceId);
            Assert.Equal("Stand-up (moved)", moved.Summary);
        }

        [Fact]
        public void AnOverrideWhoseIdHasAZone_IsMatchedInUtc()
        {
            var calendar = Ical.Net.Calendar.Load(Series.Replace("RECURRENCE-ID:20260303T090000Z", "RECURRENCE-ID;TZID=Europe/Berlin:20260303T100000"));

            var dataset = factory.CreateAdapter(calendar.Events, "\"etag-1\"", "/cal/standup.ics", 7);

            var tuesday = new DateTime(2026, 3, 3, 9, 0, 0, DateTimeKind.Utc).Ticks;
            Assert.Equal(tuesday, Assert.Single(dataset.Children).RecurrenceId);
            Assert.Equal(tuesday.ToString(), dataset.Root.OverridenRecurrenceIds);
        }
    }
}
