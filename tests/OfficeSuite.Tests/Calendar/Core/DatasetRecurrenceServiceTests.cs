using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;
using OfficeSuite.Calendar.Core.Data;
using OfficeSuite.Calendar.Core.Services;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.RecurrenceCalculations;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v2;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;

namespace OfficeSuite.Tests.Calendar.Core
{
    /// <summary>
    /// 003's DatasetRecurrenceService on 015's recurrence calculations, with the account's calendar settings read from its
    /// settings store: an exception of a series, and the conflicts of an invitation with the stored events.
    /// </summary>
    public class DatasetRecurrenceServiceTests : IDisposable
    {
        private static readonly DateTime Monday = new DateTime(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc);

        private readonly StorageFixture fixture = new StorageFixture();
        private readonly Account account = new Account(6, "d4e5f6a7-0000-4000-8000-000000000006");
        private readonly AccountSettingsDbContext settingsStore;
        private readonly AccountSettingsService settings;
        private readonly DatasetRecurrenceService service;

        public DatasetRecurrenceServiceTests()
        {
            Directory.CreateDirectory(fixture.FileProvider.GetFolderFullPath(account));
            new AccountSettingsStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest().ToList();
            settingsStore = new AccountSettingsDbContext(new DataSource(fixture.FileProvider.GetAccountStoreFileName(account, DbContextType.AccountSettingsStore), "main"), DataConnectionOptions.Blocking, fixture.Logger);
            settings = new AccountSettingsService(fixture.Logger, settingsStore);
            var recurrenceFactory = new RecurrenceFactory(new RecurrenceInformationProvider(new RecurringIntervalCalculator()));
            service = new DatasetRecurrenceService(new RecurrenceService(recurrenceFactory), new EventToRecurrenceFactory(recurrenceFactory),
                null, new CalendarAccountSettings(settings, null));
        }

        public void Dispose()
        {
            settingsStore.Dispose();
            fixture.Dispose();
        }

        private static EventDataset Daily(string uid, DateTime start, int count) => new EventDataset(new List<CalendarEvent>
        {
            new CalendarEvent
            {
                ComponentIdentifier = uid,
                RemoteId = uid + ".ics",
                StartDate = start.Ticks,
                StartDateTimeZoneId = "UTC",
                EndDate = start.AddMinutes(30).Ticks,
                EndDateTimeZoneId = "UTC",
                RecurrenceType = EventRecurrenceType.Recurring,
                Frequency = RecurrenceFrequency.Daily,
                RecurrenceInterval = 1,
                RecurrenceCount = count,
            }
        });

        [Fact]
        public void TryCreateException_AtAnOccurrence_GivesAnOverriddenEventOfTheSameLength()
        {
            settings.SetValue(CalendarAccountSettingsDefinitions.RecurrenceChildrenHasSameRemoteIdAsRoot, false);
            long third = Monday.AddDays(2).Ticks;

            Assert.True(service.TryCreateException(Daily("uid-daily", Monday, 5), third, out CalendarEvent exception));

            Assert.Equal(EventRecurrenceType.Overridden, exception.RecurrenceType);
            Assert.Equal(third, exception.RecurrenceId);
            Assert.Equal(third, exception.StartDate);
            Assert.Equal(TimeSpan.FromMinutes(30).Ticks, exception.EndDate - exception.StartDate);
            Assert.Null(exception.RemoteId);
        }

        [Fact]
        public void TryCreateException_OutsideTheSeries_GivesNone()
        {
            var dataset = Daily("uid-daily", Monday, 5);

            Assert.False(service.TryCreateException(dataset, Monday.AddDays(2).AddHours(1).Ticks, out CalendarEvent between));
            Assert.False(service.TryCreateException(dataset, Monday.AddDays(5).Ticks, out CalendarEvent afterTheCount));
            Assert.Null(between);
            Assert.Null(afterTheCount);
        }

        [Fact]
        public void TryCreateException_OnTheSecondTuesdayOfAMonthlySeriesOnSecondTuesdays_GivesAnException()
        {
            // The WeekDay converter, as the Organizer's start registers it (the registration reads no scope).
            global::RegistrationExtensions.AddCalendarStorageDataServices(null);
            var review = Daily("uid-review", Monday.AddDays(8), 3);
            review.Root.Frequency = RecurrenceFrequency.Monthly;
            review.Root.ByDay = new WeekDay(DayOfWeek.Tuesday, 0).ToString();
            review.Root.BySetPos = "2";

            Assert.True(service.TryCreateException(review, new DateTime(2026, 4, 14, 9, 0, 0, DateTimeKind.Utc).Ticks, out _));
        }

        [Fact]
        public void TryCreateException_OnTheFirstMondayOfAMonthlySeriesOnFirstAndThirdMondays_GivesAnException()
        {
            global::RegistrationExtensions.AddCalendarStorageDataServices(null);
            var meeting = Daily("uid-meeting", Monday, 3);
            meeting.Root.Frequency = RecurrenceFrequency.Monthly;
            meeting.Root.ByDay = new WeekDay(DayOfWeek.Monday, 1) + "|" + new WeekDay(DayOfWeek.Monday, 3);

            Assert.True(service.TryCreateException(meeting, new DateTime(2026, 4, 6, 9, 0, 0, DateTimeKind.Utc).Ticks, out _));
        }
    }
}
