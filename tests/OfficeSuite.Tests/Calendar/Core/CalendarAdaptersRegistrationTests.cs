using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Adapters.ToCalNet;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Tests.Helpers;
using Xunit;

namespace OfficeSuite.Tests.Calendar.Core
{
    /// <summary>
    /// The iCalendar adapters and loader of 003's AddCalendarCoreApplicationServices, as the calendar services take them:
    /// a stored event set written as iCalendar text and read back, as a CalDAV server or an .ics file returns it.
    /// </summary>
    // CreateApplicationScope sets the process-wide ServiceLocator: these tests share its collection.
    [Collection("ServiceLocator")]
    public class CalendarAdaptersRegistrationTests
    {
        private static readonly DateTime Monday = new DateTime(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc);

        [Fact]
        public void A_stored_series_written_as_icalendar_and_read_back_keeps_its_rule_and_deleted_occurrence()
        {
            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddSingleton<ILogger>(new TestLogger());
            // The mail core's text converters, as its registration gives them to the application.
            scope.Services.AddTransient<IHtmlToTextConverter, HtmlToTextConverter>();
            scope.Services.AddTransient<IPlainTextToHtmlConverter, PlainTextToHtmlConverter>();
            scope.AddCalendarCoreApplicationServices();
            var provider = scope.BuildServiceProvider();
            var series = new CalendarEvent
            {
                ComponentIdentifier = "uid-standup",
                Summary = "Stand-up",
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

            var text = new Ical.Net.Serialization.CalendarSerializer().SerializeToString(
                provider.GetService<ICalNetAdapterFactory>().CreateAdapter(new EventDataset(new List<CalendarEvent> { series })));
            var read = provider.GetService<IEventDatasetAdapterFactory>().CreateAdapter(
                provider.GetService<ICalendarLoader>().LoadCalendar(text).Events, "\"etag-1\"", "/cal/standup.ics", 7);

            var root = read.Root;
            Assert.Equal("uid-standup", read.ComponentIdentifier);
            Assert.Equal("Stand-up", root.Summary);
            Assert.Equal(EventRecurrenceType.Recurring, root.RecurrenceType);
            Assert.Equal(RecurrenceFrequency.Daily, root.Frequency);
            Assert.Equal(5, root.RecurrenceCount);
            Assert.Equal(Monday.Ticks, root.StartDate);
            Assert.Equal(new[] { Monday.AddDays(2).Ticks }, ((OfficeSuite.Storage.Collections.SingleColumnLongCollection)root.DeletedOcurrences).ToArray());
        }
    }
}
