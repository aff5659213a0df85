using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;
using ResourceTypes = GalreRex.Dav.Domain.Enums.ResourceTypes;
using UserPrivileges = GalreRex.Dav.Domain.Enums.UserPrivileges;

namespace OfficeSuite.Tests.Calendar.Storage
{
    /// <summary>
    /// The calendar store of one account on a SQLite file that the calendar migration makes, reached
    /// through the context that the account scope registers.
    /// </summary>
    // CreateApplicationScope sets the process-wide ServiceLocator: these tests share its collection.
    [Collection("ServiceLocator")]
    public class CalendarStoreTests : IDisposable
    {
        private static readonly DateTime Monday = new DateTime(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc);

        private readonly StorageFixture fixture = new StorageFixture();
        private readonly Account account = new Account(3, "c1a7e5d2-0000-4000-8000-000000000003");
        private readonly ICalendarAccountDbContext store;
        private readonly OfficeSuite.DependencyInjection.IServiceProvider accountScope;

        public CalendarStoreTests()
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
            accountScope = scope.CreateChildScope<IOrganizerAccount>(s => s.AddCalendarStorageOrganizerAccountServices());
            store = accountScope.GetService<ICalendarAccountDbContext>();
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

        private Folder AddFolder(string name, ulong? parentId = null)
        {
            var folder = new Folder { Name = name, Local = true, ParentFolderId = parentId, IsChecked = true, Components = CalendarComponents.VEvent };
            store.Folders.Insert(folder);
            return folder;
        }

        private static CalendarEvent NewEvent(Folder folder, string uid, DateTime start)
        {
            return new CalendarEvent
            {
                FolderId = folder.Id,
                ComponentIdentifier = uid,
                Summary = "Stand-up",
                StartDate = start.Ticks,
                StartDateTimeZoneId = "UTC",
                EndDate = start.AddMinutes(15).Ticks,
                EndDateTimeZoneId = "UTC",
            };
        }

        [Fact]
        public async Task Search_MeetingsTheAccountOrganized_MatchTheAccountsOwnAddressAsChair()
        {
            // The query language leaves a placeholder for the user's address; the account's search puts its address in.
            Folder folder = AddFolder("Calendar");
            CalendarEvent mine = NewEvent(folder, "uid-mine", Monday);
            mine.Attendees.Add(new CalendarAttendee { Address = "mailto:me@example.org", Role = "CHAIR", ParticipationStatus = "ACCEPTED" });
            CalendarEvent theirs = NewEvent(folder, "uid-theirs", Monday.AddHours(2));
            theirs.Attendees.Add(new CalendarAttendee { Address = "mailto:ann@example.org", Role = "CHAIR", ParticipationStatus = "ACCEPTED" });
            theirs.Attendees.Add(new CalendarAttendee { Address = "mailto:me@example.org", Role = "REQ-PARTICIPANT", ParticipationStatus = "ACCEPTED" });
            store.Events.Insert(mine);
            store.Events.Insert(theirs);

            Assert.All(new CalendarAccountIndexStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest(), r => Assert.True(r.IsSuccessful));
            var query = new OfficeSuite.Mail.QueryLanguage.Calendar.SqlQueryVisitor().Visit("meetingstatus:organized");
            var search = accountScope.GetService<OfficeSuite.Calendar.Core.Services.SearchService>();
            var found = await search.SearchAsync(new SearchServiceQuery("meetingstatus:organized", query.Query,
                    query.Metadata.Parameters.ToDictionary(p => p.Key, p => (SpecialKeywords)p.Value)),
                LogicalOperator.And, (owner, id) => new ListItemId(owner, (int)id));

            Assert.Equal(new[] { (int)mine.Id }, found.Select(f => f.Id));
        }

        [Fact]
        public void RecurringEventWithAlarm_IsStoredReadBackUpdatedAndDeleted()
        {
            Folder folder = AddFolder("Calendar");
            CalendarEvent standUp = NewEvent(folder, "uid-standup", Monday);
            standUp.RecurrenceType = EventRecurrenceType.Recurring;
            standUp.Frequency = RecurrenceFrequency.Weekly;
            standUp.RecurrenceInterval = 1;
            standUp.ByDay = "MO";
            standUp.RecurrenceCount = 10;
            standUp.Reminders.Add(new CalendarReminder { Action = "DISPLAY", TriggerDuration = -900 });
            standUp.Attendees.Add(new CalendarAttendee { Address = "mailto:ann@example.org", ParticipationStatus = "NEEDS-ACTION" });

            store.Events.Insert(standUp);

            CalendarEvent read = store.Events.FindEventsByComponentIdAndFolder("uid-standup", folder.Id).Single();
            Assert.Equal(RecurrenceFrequency.Weekly, read.Frequency);
            Assert.Equal("MO", read.ByDay);
            Assert.Equal(10, read.RecurrenceCount);
            CalendarReminder alarm = Assert.Single(read.Reminders);
            Assert.Equal(TimeSpan.FromMinutes(-15), alarm.TriggerDurationTimeSpan);
            Assert.Equal(standUp.Id, alarm.EventId);
            Assert.Equal("mailto:ann@example.org", Assert.Single(read.Attendees).Address);

            read.Summary = "Daily stand-up";
            read.Frequency = RecurrenceFrequency.Daily;
            read.Reminders.Single().TriggerDuration = -300;
            read.Reminders.Add(new CalendarReminder { Action = "AUDIO", TriggerDuration = 0 });
            read.Attendees.Remove(read.Attendees.Single());
            store.Events.Update(read);

            CalendarEvent updated = store.Events.Find(standUp.Id);
            Assert.Equal("Daily stand-up", updated.Summary);
            Assert.Equal(RecurrenceFrequency.Daily, updated.Frequency);
            Assert.Equal(new[] { -300, 0 }, updated.Reminders.Select(r => r.TriggerDuration.Value).OrderBy(d => d));
            Assert.Empty(updated.Attendees);

            store.Events.Delete(updated);
            Assert.Null(store.Events.Find(standUp.Id));
            Assert.Empty(store.Reminders.Find(CalendarReminderColumn.EventId, standUp.Id));
        }

        [Fact]
        public void Alarms_DueRemindersAndSnoozesAreFoundThroughTheEventsReminderState()
        {
            Folder folder = AddFolder("Calendar");
            CalendarEvent due = NewEvent(folder, "uid-due", Monday);
            CalendarEvent quiet = NewEvent(folder, "uid-quiet", Monday);
            store.Events.Insert(new[] { due, quiet });

            CalendarEventReminderMetadata metadata = store.ReminderMetadatas.Find(due.Id);
            metadata.NextReminder = DateTime.UtcNow.AddMinutes(-1).Ticks;
            store.ReminderMetadatas.Update(metadata);

            var alarm = Assert.Single(store.GetCalendarAlarmIdentifiersForEventsWithNextReminderInThePast());
            Assert.Equal(("uid-due", folder.Id, due.Id), (alarm.ComponentIdentifier, alarm.FolderId, alarm.EventId));
            var pair = Assert.Single(store.GetEventsWithLastReminderNextReminderOrSnoozed());
            Assert.Equal(due.Id, pair.Value.Id);
        }

        [Fact]
        public void InsertingAnEventWithAChildOfAnotherEvent_IsRefused()
        {
            Folder folder = AddFolder("Calendar");
            CalendarEvent first = NewEvent(folder, "uid-first", Monday);
            first.Reminders.Add(new CalendarReminder { Action = "DISPLAY", TriggerDuration = -60 });
            store.Events.Insert(first);

            CalendarEvent second = NewEvent(folder, "uid-second", Monday);
            second.Reminders.Add(first.Reminders.Single());

            Assert.Throws<InvalidOperationException>(() => store.Events.Insert(second));
            Assert.Empty(store.Events.FindEventsByComponentIdAndFolder("uid-second", folder.Id));
        }

        [Fact]
        public void SyncFlagLookups_MatchAnyBitOfTheFlag()
        {
            Folder folder = AddFolder("Calendar");
            CalendarEvent updated = NewEvent(folder, "uid-updated", Monday);
            updated.SyncFlag = SyncFlag.Updated | SyncFlag.SendEmail;
            updated.Reminders.Add(new CalendarReminder { Action = "DISPLAY", SyncFlag = SyncFlag.New | SyncFlag.Updated });
            CalendarEvent clean = NewEvent(folder, "uid-clean", Monday);
            clean.Reminders.Add(new CalendarReminder { Action = "DISPLAY", SyncFlag = SyncFlag.New });
            store.Events.Insert(new[] { updated, clean });

            Assert.Equal(new[] { updated.Id }, store.Events.FindEventsBySyncFlag(SyncFlag.Updated | SyncFlag.Removed).Select(e => e.Id));
            Assert.Equal(new[] { updated.Id }, store.Reminders.FindEventIdsBySyncFlag(SyncFlag.Updated));
            Assert.Equal(new[] { updated.Id, clean.Id }, store.Reminders.FindEventIdsBySyncFlag(SyncFlag.New).OrderBy(id => id));
        }

        [Fact]
        public void OperationQueue_ItemsAboveAnId_LeaveOutTheItemOfThatId()
        {
            // The indexer asks again from the id of the last item it took; that item must not come back.
            Folder folder = AddFolder("Calendar");
            store.Events.Insert(NewEvent(folder, "uid-first", Monday));
            ulong lastTaken = store.OperationQueue.FindByKeyAndAboveId("INDEX", 0).Last().Id;
            store.Events.Insert(NewEvent(folder, "uid-second", Monday.AddHours(1)));

            var next = store.OperationQueue.FindByKeyAndAboveId("INDEX", lastTaken);

            Assert.DoesNotContain(next, item => item.Id == lastTaken);
            Assert.NotEmpty(next);
        }

        [Fact]
        public void Folders_CountTheirSubfoldersAndLetThemGoWhenDeleted()
        {
            Folder root = AddFolder("Account");
            Folder work = AddFolder("Work", root.Id);
            AddFolder("Home", root.Id);
            Assert.Equal(2ul, store.Folders.Find(root.Id).SubfoldersCount);

            Folder project = AddFolder("Project", work.Id);
            store.Folders.Delete(store.Folders.Find(work.Id));

            Assert.Equal(1ul, store.Folders.Find(root.Id).SubfoldersCount);
            Assert.Null(store.Folders.Find(project.Id).ParentFolderId);
        }

        /// <summary>
        /// The account's folder service: a calendar the user creates is New until the server has it, so a rename keeps
        /// it New; one already on the server is marked Modified when it is renamed or moved under another parent.
        /// </summary>
        [Fact]
        public void FolderService_MarksSyncedCalendarsModifiedWhenRenamedOrMoved_AndKeepsNewOnesNew()
        {
            var folders = new OfficeSuite.Calendar.Core.Services.FolderDataService(null, null, new AccountAddress(), store);
            Folder root = AddFolder("Account");
            Folder work = AddFolder("Work", root.Id);
            Folder synced = AddFolder("Team", root.Id);

            Folder created = folders.CreateNewFolder("Trips", root.Id, "#336699");
            Assert.True(folders.RenameFolder(created.Id, "Holidays"));
            Assert.Equal(FolderFlags.New, folders.GetFolder(created.Id).FolderFlags);

            folders.MoveFolders(work.Id, new[] { synced.Id, created.Id });

            Folder moved = folders.GetFolder(synced.Id);
            Assert.Equal(work.Id, moved.ParentFolderId);
            Assert.Equal(FolderFlags.Modified, moved.FolderFlags);
            Assert.Equal(FolderFlags.New, folders.GetFolder(created.Id).FolderFlags);
            Assert.Equal(new[] { "Holidays", "Team" }, folders.GetSubFolders(work.Id).Select(f => f.Name).OrderBy(n => n));
        }

        /// <summary>
        /// The account's default calendar is the user's own writable calendar of lowest order, also when a calendar shared
        /// with the user has the same order.
        /// </summary>
        [Fact]
        public void FolderService_DefaultCalendarIsTheUsersOwnOfLowestOrder()
        {
            var folders = new OfficeSuite.Calendar.Core.Services.FolderDataService(null, null, new AccountAddress(), store);
            Folder Calendar(string name, bool mine) => new Folder { Name = name, OrderIndex = 1, IsCurrentPrincipal = mine, Components = CalendarComponents.VEvent,
                ResourceTypes = ResourceTypes.Collection | ResourceTypes.Calendar, UserPrivileges = UserPrivileges.Write };

            Assert.Equal("Mine", folders.GetDefaultFolder(new[] { Calendar("Shared", false), Calendar("Mine", true) }).Name);
        }

        [Fact]
        public void SearchListKeys_OfTheStoresSortedQueryAndOfTheListsHelper_Agree()
        {
            // The calendar search list places and finds a created or changed event by the keys that
            // ListDataManagerHelper builds from it; they must equal those that the store's sorted query reads.
            Folder folder = AddFolder("Calendar");
            CalendarEvent standUp = NewEvent(folder, "uid-standup", Monday);
            standUp.Location = "Room 1";
            store.Events.Insert(standUp);

            var sort = new[] { SortPropertyType.Subject, SortPropertyType.EventStartDate, SortPropertyType.EventDuration,
                    SortPropertyType.EventLocation, SortPropertyType.CalendarFolder, SortPropertyType.EventSummary }
                .Select(t => new SortProperty(t, SortDirection.Ascending)).ToArray();
            IComparable[] stored = Assert.Single(store.AppointmentsLight.GetAppointments(sort, "1 = 1"));
            AppointmentLight light = store.AppointmentsLight.GetAppointmentsData(new[] { standUp.Id }).Values.Single();
            IComparable[] listed = OfficeSuite.Organizer.Wpf.DataVirtualization.ListDataManagerHelper.GetComparables(sort, light);

            Assert.Equal(TimeSpan.FromMinutes(15), stored[2]);
            Assert.Equal(new ListItemId(account, (int)standUp.Id), stored[5]);
            Assert.All(Enumerable.Range(0, sort.Length), i => Assert.Equal(0, stored[i].CompareTo(listed[i])));
        }
    }
}
