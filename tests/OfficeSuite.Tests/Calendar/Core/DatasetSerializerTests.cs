using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeSuite.Calendar.Core.Adapters.ToCalNet;
using OfficeSuite.Calendar.Core.Serialization;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Organizer.Core;
using Xunit;

namespace OfficeSuite.Tests.Calendar.Core
{
    /// <summary>
    /// 003's DatasetSerializer over CalNetAdapterFactory: the iCalendar text that a stored event set is sent to a CalDAV
    /// server as.
    /// </summary>
    public class DatasetSerializerTests
    {
        private static readonly DateTime Monday = new DateTime(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc);

        private readonly DatasetSerializer serializer =
            new DatasetSerializer(new RecyclableMemoryStreamFactory(), new CalNetAdapterFactory(new HtmlToTextConverter(), null));

        [Fact]
        public void RecurringEvent_IsSentAsARequestWithItsRuleAndDeletedOccurrences()
        {
            var series = new CalendarEvent
            {
                ComponentIdentifier = "uid-standup",
                Summary = "Stand-up",
                Description = "<p>Daily <b>sync</b></p>",
                StartDate = Monday.Ticks,
                StartDateTimeZoneId = "UTC",
                EndDate = Monday.AddMinutes(15).Ticks,
                EndDateTimeZoneId = "UTC",
                RecurrenceType = EventRecurrenceType.Recurring,
                Frequency = RecurrenceFrequency.Daily,
                RecurrenceInterval = 1,
                RecurrenceCount = 5,
                DeletedOcurrences = Monday.AddDays(2).Ticks.ToString(),
            };

            string text;
            using (var stream = serializer.Serialize(new EventDataset(new List<CalendarEvent> { series })))
            using (var reader = new StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }

            Assert.Contains("METHOD:REQUEST", text);
            Assert.Contains("UTC:20260302T090000", text);
            Assert.Contains("RRULE:FREQ=DAILY;", text);
            Assert.Contains("COUNT=5", text);
            Assert.Contains("EXDATE", text);
            Assert.Contains("20260304T090000", text);
            Assert.Contains("X-ALT-DESC;FMTTYPE=text/html:<p>Daily <b>sync</b></p>", text);
            Assert.Contains("UID:uid-standup", text);
        }

        [Fact]
        public void EventWithoutZones_IsWrittenAsAnAllDayDate()
        {
            var holiday = new CalendarEvent
            {
                ComponentIdentifier = "uid-holiday",
                Summary = "Holiday",
                StartDate = new DateTime(2026, 4, 6).Ticks,
                EndDate = new DateTime(2026, 4, 7).Ticks,
            };

            string text = serializer.SerializeToString(new EventDataset(new List<CalendarEvent> { holiday }));

            Assert.Contains("DTSTART;VALUE=DATE:20260406", text);
            Assert.Contains("DTEND;VALUE=DATE:20260407", text);
            Assert.DoesNotContain("RRULE", text);
        }

        [Fact]
        public void AllDaySeries_WritesItsDeletedOccurrencesAsDates()
        {
            var holidays = new CalendarEvent
            {
                ComponentIdentifier = "uid-holidays",
                Summary = "Holidays",
                StartDate = new DateTime(2026, 4, 12).Ticks,
                EndDate = new DateTime(2026, 4, 13).Ticks,
                RecurrenceType = EventRecurrenceType.Recurring,
                Frequency = RecurrenceFrequency.Daily,
                RecurrenceInterval = 1,
                RecurrenceCount = 3,
                DeletedOcurrences = new DateTime(2026, 4, 13).Ticks.ToString(),
            };

            string text = serializer.SerializeToString(new EventDataset(new List<CalendarEvent> { holidays }));

            Assert.Contains("EXDATE;VALUE=DATE:20260413", text);
        }
    }
}
