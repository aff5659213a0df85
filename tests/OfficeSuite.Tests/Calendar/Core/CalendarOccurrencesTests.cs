using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;
using OfficeSuite.Calendar.Core.Functions;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.RecurrenceCalculations;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v2;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data.Functions;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;

namespace OfficeSuite.Tests.Calendar.Core
{
    /// <summary>
    /// Occurrences of stored events in a window, read through 049's store with 003's GETOCCURRENCES function handed to the
    /// account's context as the calendar core's registrations hand it (AddCalendarCoreOrganizerAccountServices and the
    /// application services' recurrence factories).
    /// </summary>
    // CreateApplicationScope sets the process-wide ServiceLocator: these tests share its collection.
    [Collection("ServiceLocator")]
    public class CalendarOccurrencesTests : IDisposable
    {
        private static readonly DateTime Monday = new DateTime(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc);

        private readonly StorageFixture fixture = new StorageFixture();
        private readonly Account account = new Account(4, "c1a7e5d2-0000-4000-8000-000000000004");
        private readonly ICalendarAccountDbContext store;
        private readonly Folder folder;

        public CalendarOccurrencesTests()
        {
            string file = fixture.FileProvider.GetAccountStoreFileName(account, DbContextType.CalendarAccountStore);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var migration = new CalendarAccountStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider);
            Assert.True(Assert.Single(migration.MigrateToLatest()).IsSuccessful);

            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddSingleton<ILogger>(fixture.Logger);
            scope.Services.AddSingleton<IStorageFileProvider>(fixture.FileProvider);
            scope.Services.AddSingleton<IAccountEmailAddressService>(new AccountAddress());
            scope.Services.AddSingleton<Account>(account);
            scope.Services.AddTransient<IEventToRecurrenceFactory, EventToRecurrenceFactory>();
            scope.Services.AddTransient<IRecurrenceFactory, RecurrenceFactory>();
            scope.Services.AddTransient<IRecurrenceInformationProvider, RecurrenceInformationProvider>();
            scope.Services.AddTransient<IRecurringIntervalCalculator, RecurringIntervalCalculator>();
            var accountScope = scope.CreateChildScope<IOrganizerAccount>(s =>
            {
                s.Services.AddSingleton<IDbFunction, GetOccurrencesFunction>(nameof(GetOccurrencesFunction));
                s.Services.AddSingleton<IEnumerable<IDbFunction>>(sp => sp.GetAllServices<IDbFunction>());
                s.AddCalendarStorageOrganizerAccountServices();
            });
            store = accountScope.GetService<ICalendarAccountDbContext>();
            folder = new Folder { Name = "Calendar", Local = true, IsChecked = true, Components = CalendarComponents.VEvent };
            store.Folders.Insert(folder);
        }

        public void Dispose()
        {
            store.Dispose();
            fixture.Dispose();
        }

        private sealed class AccountAddress : IAccountEmailAddressService
        {
            public string GetCurrentAccountEmailAddress() => "me@example.org";

            public string GetCurrentAccountDisplayName() => "Me";
        }

        private CalendarEvent AddWeekly(string uid, int count, string deletedOccurrences = null)
        {
            var standUp = new CalendarEvent
            {
                FolderId = folder.Id,
                ComponentIdentifier = uid,
                Summary = "Stand-up",
                StartDate = Monday.Ticks,
                StartDateTimeZoneId = "UTC",
                EndDate = Monday.AddMinutes(15).Ticks,
                EndDateTimeZoneId = "UTC",
                RecurrenceType = EventRecurrenceType.Recurring,
                Frequency = RecurrenceFrequency.Weekly,
                RecurrenceInterval = 1,
                RecurrenceCount = count,
                DeletedOcurrences = deletedOccurrences,
            };
            store.Events.Insert(standUp);
            return standUp;
        }

        private IReadOnlyList<OccurrenceInfo> InMarch() =>
            store.Events.GetOccurrenceInfos(new DateTime(2026, 3, 1).Ticks, new DateTime(2026, 4, 1).Ticks,
                new DateTime(2026, 3, 1).Ticks, new DateTime(2026, 4, 1).Ticks, false);

        [Fact]
        public void RecurringEvent_OccurrencesInTheWindowComeFromTheStore()
        {
            AddWeekly("uid-standup", 10);

            OccurrenceInfo info = Assert.Single(InMarch());
            Assert.Equal(new[] { 2, 9, 16, 23, 30 }, info.Occurrences.Select(t => new DateTime(t).Day));
        }

        [Fact]
        public void RecurrenceCountAndDeletedOccurrences_BoundTheOccurrences()
        {
            AddWeekly("uid-short", 2);
            AddWeekly("uid-gap", 3, Monday.AddDays(7).Ticks.ToString());

            var days = InMarch().ToDictionary(i => i.ComponentId, i => i.Occurrences.Select(t => new DateTime(t).Day));
            Assert.Equal(new[] { 2, 9 }, days["uid-short"]);
            Assert.Equal(new[] { 2, 16 }, days["uid-gap"]);
        }

        [Fact]
        public void RecurringEventEndedBeforeTheWindow_HasNoOccurrenceInfo()
        {
            var ended = AddWeekly("uid-ended", 1);
            ended.StartDate = new DateTime(2026, 1, 5, 9, 0, 0).Ticks;
            ended.EndDate = new DateTime(2026, 1, 5, 9, 15, 0).Ticks;
            store.Events.Update(ended);

            Assert.Empty(InMarch());
        }
    }
}
