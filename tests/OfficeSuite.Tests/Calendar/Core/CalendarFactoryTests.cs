using System;
using System.IO;
using System.Linq;
using System.Text;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Calendar.Core;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using Xunit;

namespace OfficeSuite.Tests.Calendar.Core
{
    /// <summary>
    /// The iCalendar factory that 003's AddCalendarCoreOrganizerAccountServices gives an organizer account (the one that
    /// 098's message parts read a mail's calendar part with): a meeting invitation read into the suite's own calendar types.
    /// </summary>
    // CreateApplicationScope sets the process-wide ServiceLocator: these tests share its collection.
    [Collection("ServiceLocator")]
    public class CalendarFactoryTests
    {
        private const string Invitation = @"BEGIN:VCALENDAR
VERSION:2.0
PRODID:-//test//EN
METHOD:REQUEST
BEGIN:VEVENT
UID:uid-review
DTSTAMP:20260301T080000Z
DTSTART:20260302T090000Z
DTEND:20260302T100000Z
SUMMARY:Budget review
LOCATION:Room 4
ORGANIZER;CN=Bob:mailto:Bob@Example.org
ATTENDEE;CN=Ann;PARTSTAT=NEEDS-ACTION;RSVP=TRUE:mailto:ann@example.org
END:VEVENT
END:VCALENDAR
";

        private const string MidnightToMidnight = @"BEGIN:VCALENDAR
VERSION:2.0
PRODID:-//test//EN
BEGIN:VEVENT
UID:uid-holiday
DTSTAMP:20260301T080000Z
DTSTART:20260302T000000Z
DTEND:20260303T000000Z
SUMMARY:Holiday
END:VEVENT
END:VCALENDAR
";

        private const string AllDayWithDuration = @"BEGIN:VCALENDAR
VERSION:2.0
PRODID:-//test//EN
BEGIN:VEVENT
UID:uid-offsite
DTSTAMP:20260301T080000Z
DTSTART;VALUE=DATE:20260302
DURATION:P1D
SUMMARY:Offsite
END:VEVENT
END:VCALENDAR
";

        private static ICalendar Load(CalendarAccountType calendarAccountType, string text)
        {
            var scope = ServiceScope.CreateApplicationScope();
            var accountScope = scope.CreateChildScope<IOrganizerAccount>(s => s.AddCalendarCoreOrganizerAccountServices(calendarAccountType));
            using var reader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text)));
            return accountScope.GetService<ICalendarFactory>().Load(reader);
        }

        [Fact]
        public void A_meeting_invitation_is_read_with_its_method_organizer_attendees_and_times()
        {
            var calendar = Load(CalendarAccountType.CalDav, Invitation);

            Assert.Equal("REQUEST", calendar.Method);
            var meeting = Assert.Single(calendar.Events);
            Assert.True(meeting.IsRequest);
            Assert.Equal("Budget review", meeting.Summary);
            Assert.Equal("bob@example.org", meeting.Organizer.Email);
            Assert.Equal("Bob", meeting.Organizer.CommonName);
            var attendee = Assert.Single(meeting.Attendees);
            Assert.Equal("ann@example.org", attendee.Email);
            Assert.True(attendee.Rsvp);
            Assert.Equal(new DateTime(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc), meeting.DtStartUtc);
            Assert.Equal(new DateTime(2026, 3, 2, 10, 0, 0, DateTimeKind.Utc), meeting.DtEndUtc);
            Assert.False(meeting.IsAllDay);
            Assert.False(meeting.IsRecurring);
        }

        /// <summary>
        /// Exchange marks an all-day event as UTC midnight to midnight: its factory reads it as all day, a CalDAV
        /// account's as a timed day-long event.
        /// </summary>
        [Fact]
        public void Utc_midnight_to_midnight_is_all_day_only_from_an_exchange_account()
        {
            Assert.True(Assert.Single(Load(CalendarAccountType.Exchange, MidnightToMidnight).Events).IsAllDay);
            Assert.False(Assert.Single(Load(CalendarAccountType.CalDav, MidnightToMidnight).Events).IsAllDay);
        }

        /// <summary>
        /// An event that gives its length as DURATION has no DTEND: its end values read as null.
        /// </summary>
        [Fact]
        public void An_all_day_event_with_a_duration_reads_no_end()
        {
            var offsite = Assert.Single(Load(CalendarAccountType.CalDav, AllDayWithDuration).Events);

            Assert.True(offsite.IsAllDay);
            Assert.Null(offsite.DtEnd);
            Assert.Null(offsite.EndTimeZone);
            Assert.Null(offsite.DtEndUtc);
        }
    }
}
