using System;
using System.IO;
using System.Linq;
using System.Threading;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Sync.Services;
using OfficeSuite.Calendar.Core.Sync.Services.Data.ClientToServer;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Protocols.Http;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Tests.Helpers;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;

namespace OfficeSuite.Tests.Calendar.Core
{
    /// <summary>
    /// A CalDAV calendar account's client-to-server pass (003's ClientToServerSynchronizer as RegisterCalDavServices
    /// registers it, in the calendar scope that the shell makes for a CalDAV account) against a radicale server that the
    /// test run starts on 127.0.0.1: the calendar's folder stands as the folder-tree sync leaves it. The test gives what
    /// the program's start gives (settings, logger, storage, the application, the DAV client, the account's login).
    /// </summary>
    [Collection("ServiceLocator")]
    public class CalDavEventSyncTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();
        private readonly RadicaleServer dav = new RadicaleServer();
        private readonly Account account = new Account(9, "c1a7e5d2-0000-4000-8000-000000000009");
        private readonly ICalendarAccountDbContext store;
        private readonly IClientDatasetService client;
        private readonly IClientToServerSynchronizer toServer;
        private readonly Folder work = new Folder { Name = "Work", RemoteId = "/ann/work/" };

        public CalDavEventSyncTests()
        {
            Directory.CreateDirectory(fixture.FileProvider.GetFolderFullPath(account));
            Assert.All(new CalendarAccountStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest()
                .Concat(new AccountSettingsStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest()),
                r => Assert.True(r.IsSuccessful));
            var settings = new AccountSettingsService(fixture.Logger, new AccountSettingsDbContext(
                new DataSource(fixture.FileProvider.GetAccountStoreFileName(account, DbContextType.AccountSettingsStore, "main"), nameof(DbContextType.AccountSettingsStore)),
                DataConnectionOptions.Blocking, fixture.Logger));
            settings.SetValue(CalendarAccountSettingsDefinitions.CalendarAccountType, CalendarAccountType.CalDav);
            settings.SetValue(CalendarAccountSettingsDefinitions.CalendarServerAddress, dav.Url + "ann/");

            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddSingleton<ILogger>(fixture.Logger);
            scope.Services.AddSingleton<IStorageFileProvider>(fixture.FileProvider);
            scope.Services.AddSingleton<Account>(account);
            scope.Services.AddSingleton<IAccountEmailAddressService>(new AccountAddress());
            scope.Services.AddSingleton<IApplication>(new OfficeSuite.Organizer.Shell.OrganizerApplication(fixture.Logger, null, null, null, a => null, null, null, null, null, null, null));
            scope.Services.RegisterCardDav();
            // As the organizer core's application services give it.
            scope.Services.AddSingleton<OfficeSuite.Framework.Interfaces.IMemoryStreamFactory, RecyclableMemoryStreamFactory>();
            scope.AddCalendarCoreApplicationServices();
            scope.Services.AddTransient<OfficeSuite.Organizer.Core.Interfaces.IHtmlToTextConverter, OfficeSuite.Mail.Core.Mime.HtmlToTextConverter>();
            scope.Services.AddTransient<OfficeSuite.Organizer.Core.Interfaces.IPlainTextToHtmlConverter, OfficeSuite.Mail.Core.Mime.PlainTextToHtmlConverter>();
            OfficeSuite.DependencyInjection.IServiceProvider calendar = null;
            scope.CreateChildScope<IOrganizerAccount>(organizerScope =>
            {
                organizerScope.Services.AddSingleton<IAccountSettingsService>(settings);
                // As 071's organizer account services give it to a DAV account.
                organizerScope.Services.AddTransient<OfficeSuite.Organizer.Core.Sync.Interfaces.ISynchronizationOperationExecutor, OfficeSuite.Organizer.Core.Sync.Protocols.Dav.Services.DavSynchronizationOperationExecutor>();
                organizerScope.AddCalendarCoreOrganizerAccountServices(CalendarAccountType.CalDav).AddCalendarStorageOrganizerAccountServices();
                calendar = organizerScope.CreateChildScope<ICalendarAccount>(s =>
                {
                    s.AddCoreCalendarAccountServices(new CalendarAccountScopeRegistrationContext(CalendarAccountType.CalDav));
                    s.RegisterCalDavServices();
                    // The account's login, as AddCalendarCredentialComponents builds it from the stored credentials.
                    s.Services.AddSingleton<IAuthenticationProvider>(new BasicAuthenticationProvider("ann", "secret"));
                });
            }).GetService<ICalendarAccountDbContext>();
            store = calendar.GetService<ICalendarAccountDbContext>();
            client = calendar.GetService<IClientDatasetService>();
            toServer = calendar.GetService<IClientToServerSynchronizer>();
            store.Folders.Insert(new[] { work });

            using var http = Http();
            var mkcalendar = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("MKCALENDAR"), dav.Url + "ann/work/")
            {
                Content = new System.Net.Http.StringContent("<?xml version=\"1.0\" encoding=\"utf-8\"?><C:mkcalendar xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:caldav\">" +
                    "<D:set><D:prop><D:displayname>Work</D:displayname></D:prop></D:set></C:mkcalendar>", System.Text.Encoding.UTF8, "application/xml")
            };
            Assert.True(http.SendAsync(new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("PROPFIND"), dav.Url + "ann/")).Result.StatusCode < System.Net.HttpStatusCode.BadRequest);
            Assert.Equal(System.Net.HttpStatusCode.Created, http.SendAsync(mkcalendar).Result.StatusCode);
        }

        public void Dispose()
        {
            store.Dispose();
            dav.Dispose();
            fixture.Dispose();
        }

        private sealed class AccountAddress : IAccountEmailAddressService
        {
            public string GetCurrentAccountEmailAddress() => "ann@example.org";

            public string GetCurrentAccountDisplayName() => "Ann";
        }

        private System.Net.Http.HttpClient Http()
        {
            var http = new System.Net.Http.HttpClient();
            http.DefaultRequestHeaders.Add("Authorization", "Basic " + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("ann:secret")));
            return http;
        }

        private string OnServer()
        {
            using var http = Http();
            return http.GetStringAsync(dav.Url + "ann/work/").Result;
        }

        private EventDataset StandUp(string summary)
        {
            var start = new DateTime(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc);
            return new EventDataset(new[]
            {
                new CalendarEvent
                {
                    FolderId = work.Id, ComponentIdentifier = "stand-up-1", Summary = summary,
                    StartDate = start.Ticks, StartDateTimeZoneId = "UTC", EndDate = start.AddMinutes(15).Ticks, EndDateTimeZoneId = "UTC",
                }
            });
        }

        /// <summary>
        /// An event that the user makes in the calendar is put on the server by the next client-to-server pass, which
        /// stores the address that the server gives it and clears its flag; changed, it is sent again as a change of
        /// the same resource; deleted, it is deleted on the server.
        /// </summary>
        [Fact]
        public void An_event_made_changed_and_deleted_in_a_caldav_calendar_reaches_the_server()
        {
            Assert.True(client.Insert(StandUp("Stand-up"), new InsertOptions()));

            toServer.Synchronize(CancellationToken.None, CancellationToken.None).Wait();

            Assert.Contains("SUMMARY:Stand-up", OnServer());
            var sent = Assert.Single(store.Events.FindEventsByComponentIdAndFolder("stand-up-1", work.Id));
            Assert.Equal("/ann/work/stand-up-1.ics", sent.RemoteId);
            Assert.Equal(SyncFlag.None, sent.SyncFlag);

            Assert.True(client.Update(StandUp("Daily stand-up"), new UpdateOptions()));
            toServer.Synchronize(CancellationToken.None, CancellationToken.None).Wait();

            var events = OnServer();
            Assert.Contains("SUMMARY:Daily stand-up", events);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(events, "BEGIN:VEVENT"));
            var changed = Assert.Single(store.Events.FindEventsByComponentIdAndFolder("stand-up-1", work.Id));
            Assert.Equal(SyncFlag.None, changed.SyncFlag);

            // Deleted, it goes from the server, then from the calendar.
            Assert.True(client.Delete(new EventDataset(new[] { changed }), new DeleteOptions()));
            toServer.Synchronize(CancellationToken.None, CancellationToken.None).Wait();

            Assert.DoesNotContain("BEGIN:VEVENT", OnServer());
            Assert.Empty(store.Events.FindEventsByComponentIdAndFolder("stand-up-1", work.Id));
        }
    }
}
