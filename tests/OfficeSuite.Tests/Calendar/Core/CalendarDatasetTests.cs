using System;
using System.IO;
using System.Linq;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Storage.Enums;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;
using CalendarComponents = OfficeSuite.Calendar.Domain.CalendarComponents;

namespace OfficeSuite.Tests.Calendar.Core
{
    /// <summary>
    /// 003's CalendarDataset, the CalDAV folder tree's merge: a principal's calendars as the server lists them, merged
    /// into the account's calendar store (049's, over the calendar core's organizer-account and application services).
    /// </summary>
    // CreateApplicationScope sets the process-wide ServiceLocator: these tests share its collection.
    [Collection("ServiceLocator")]
    public class CalendarDatasetTests : IDisposable
    {
        private const string Principal = "/anna/";

        private readonly StorageFixture fixture = new StorageFixture();
        private readonly Account account = new Account(5, "c1a7e5d2-0000-4000-8000-000000000005");
        private readonly ICalendarAccountDbContext store;

        public CalendarDatasetTests()
        {
            string file = fixture.FileProvider.GetAccountStoreFileName(account, DbContextType.CalendarAccountStore);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var migration = new CalendarAccountStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider);
            Assert.True(Assert.Single(migration.MigrateToLatest()).IsSuccessful);

            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddSingleton<ILogger>(fixture.Logger);
            scope.Services.AddSingleton<IStorageFileProvider>(fixture.FileProvider);
            scope.Services.AddSingleton<Account>(account);
            scope.Services.AddSingleton<IAccountEmailAddressService>(new AccountAddress());
            scope.AddCalendarCoreApplicationServices();
            var accountScope = scope.CreateChildScope<IOrganizerAccount>(s =>
                s.AddCalendarCoreOrganizerAccountServices(CalendarAccountType.CalDav).AddCalendarStorageOrganizerAccountServices());
            store = accountScope.GetService<ICalendarAccountDbContext>();
        }

        public void Dispose()
        {
            store.Dispose();
            fixture.Dispose();
        }

        private sealed class AccountAddress : IAccountEmailAddressService
        {
            public string GetCurrentAccountEmailAddress() => "anna@example.org";

            public string GetCurrentAccountDisplayName() => "Anna";
        }

        private static Folder Calendar(string name, CalendarComponents components = CalendarComponents.VEvent) => new Folder
        {
            Name = name,
            RemoteId = Principal + name.ToLowerInvariant() + "/",
            RemoteVersionId = "ctag-" + name,
            Components = components,
            ResourceTypes = ResourceTypes.Collection | ResourceTypes.Calendar,
            UserPrincipal = Principal,
            Color = "#FF0000FF",
        };

        /// <summary>
        /// A calendar new on the server is added under the root and awaits its events; a to-do list is flagged as tasks;
        /// a stored calendar that the server no longer lists is deleted, a local calendar is kept.
        /// </summary>
        [Fact]
        public void The_servers_calendars_are_added_under_the_root_and_those_it_no_longer_lists_deleted_except_local_ones()
        {
            var root = new Folder { Name = "anna", RemoteId = Principal, UserPrincipal = Principal, ResourceTypes = ResourceTypes.Collection };
            var gone = Calendar("Gone");
            var local = new Folder { Name = "On this computer", Local = true, UserPrincipal = Principal, ResourceTypes = ResourceTypes.Collection | ResourceTypes.Calendar };
            store.Folders.Insert(new[] { root, gone, local });
            gone.ParentFolderId = local.ParentFolderId = root.Id;
            store.Folders.Update(new[] { gone, local });

            var server = new CalendarDataset(
                new Folder { Name = "anna", RemoteId = Principal, RemoteVersionId = "ctag-root", ResourceTypes = ResourceTypes.Collection },
                null, null, new[] { Calendar("Work"), Calendar("Chores", CalendarComponents.VToDo) }, Principal);
            new CalendarDataset(root, null, null, new[] { gone, local }, Principal).Update(server, store, true);

            var folders = store.Folders.AsEnumerable().ToDictionary(f => f.Name);
            Assert.Equal(new[] { "Chores", "On this computer", "Work", "anna" }, folders.Keys.OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal(root.Id, folders["Work"].ParentFolderId);
            Assert.Equal(SyncStatus.SyncServerToClient, folders["Work"].SyncStatus);
            Assert.False(folders["Work"].FolderFlags.HasFlag(FolderFlags.Tasks));
            Assert.True(folders["Chores"].FolderFlags.HasFlag(FolderFlags.Tasks));
            Assert.Equal("ctag-root", folders["anna"].RemoteVersionId);
        }
    }
}
