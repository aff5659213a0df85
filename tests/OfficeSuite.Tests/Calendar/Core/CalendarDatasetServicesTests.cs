using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Calendar.Core.Sync.Services;
using OfficeSuite.Calendar.Core.Sync.Services.Events;
using OfficeSuite.Calendar.Core.Sync.Services.Folders;
using OfficeSuite.Calendar.Core.Sync.Services.Data.ClientToServer;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Core.Sync.Services.Data.ServerToClient;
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
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;

namespace OfficeSuite.Tests.Calendar.Core
{
    /// <summary>
    /// 003's dataset services in a CalDAV calendar account's scope, registered as the shell's calendar scope registers them
    /// (AddCoreCalendarAccountServices in the organizer account's scope, over the calendar store): the user's edits go
    /// through the client dataset service, which stores them flagged for the account's client-to-server sync.
    /// </summary>
    // CreateApplicationScope sets the process-wide ServiceLocator: these tests share its collection.
    [Collection("ServiceLocator")]
    public class CalendarDatasetServicesTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();
        private readonly Account account = new Account(7, "c1a7e5d2-0000-4000-8000-000000000007");
        private readonly ICalendarAccountDbContext store;
        private readonly IClientDatasetService client;
        private readonly IServerDatasetService server;
        private readonly OfficeSuite.DependencyInjection.IServiceProvider calendarScope;
        private readonly Folder work = new Folder { Name = "Work", RemoteId = "/anna/work/" };

        public CalendarDatasetServicesTests()
        {
            Directory.CreateDirectory(fixture.FileProvider.GetFolderFullPath(account));
            Assert.All(new CalendarAccountStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest()
                .Concat(new AccountSettingsStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest()),
                r => Assert.True(r.IsSuccessful));
            var settings = new AccountSettingsService(fixture.Logger, new AccountSettingsDbContext(
                new DataSource(fixture.FileProvider.GetAccountStoreFileName(account, DbContextType.AccountSettingsStore, "main"), nameof(DbContextType.AccountSettingsStore)),
                DataConnectionOptions.Blocking, fixture.Logger));
            settings.SetValue(CalendarAccountSettingsDefinitions.CalendarAccountType, CalendarAccountType.CalDav);

            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddSingleton<ILogger>(fixture.Logger);
            scope.Services.AddSingleton<IStorageFileProvider>(fixture.FileProvider);
            scope.Services.AddSingleton<Account>(account);
            scope.Services.AddSingleton<IAccountEmailAddressService>(new AccountAddress());
            scope.AddCalendarCoreApplicationServices();
            // As the mail core's application services give it.
            scope.Services.AddTransient<OfficeSuite.Organizer.Core.Interfaces.IHtmlToTextConverter, OfficeSuite.Mail.Core.Mime.HtmlToTextConverter>();
            scope.Services.AddTransient<OfficeSuite.Organizer.Core.Interfaces.IPlainTextToHtmlConverter, OfficeSuite.Mail.Core.Mime.PlainTextToHtmlConverter>();
            OfficeSuite.DependencyInjection.IServiceProvider calendar = null;
            scope.CreateChildScope<IOrganizerAccount>(organizerScope =>
            {
                organizerScope.Services.AddSingleton<IAccountSettingsService>(settings);
                organizerScope.AddCalendarCoreOrganizerAccountServices(CalendarAccountType.CalDav).AddCalendarStorageOrganizerAccountServices();
                calendar = organizerScope.CreateChildScope<ICalendarAccount>(s => s.AddCoreCalendarAccountServices(new CalendarAccountScopeRegistrationContext(CalendarAccountType.CalDav)));
            }).GetService<ICalendarAccountDbContext>();
            calendarScope = calendar;
            store = calendarScope.GetService<ICalendarAccountDbContext>();
            client = calendarScope.GetService<IClientDatasetService>();
            server = calendarScope.GetService<IServerDatasetService>();
            store.Folders.Insert(new[] { work });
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

        private EventDataset StandUp(string summary = "Stand-up")
        {
            var start = new DateTime(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc);
            var standUp = new CalendarEvent
            {
                FolderId = work.Id, ComponentIdentifier = "stand-up-1", Summary = summary,
                StartDate = start.Ticks, StartDateTimeZoneId = "UTC", EndDate = start.AddMinutes(15).Ticks, EndDateTimeZoneId = "UTC",
            };
            standUp.Attendees.Add(new CalendarAttendee { Address = "mailto:bob@example.org" });
            return new EventDataset(new[] { standUp });
        }

        private CalendarEvent Stored() => Assert.Single(store.Events.FindEventsByComponentIdAndFolder("stand-up-1", work.Id));

        /// <summary>
        /// An event saved through the client dataset service lands in the calendar store flagged new, with its attendee
        /// asked to reply and the invitation mail due; the same event again is refused.
        /// </summary>
        [Fact]
        public void An_event_saved_by_the_user_lands_in_the_store_flagged_for_the_server()
        {
            Assert.True(client.Insert(StandUp(), new InsertOptions { SendEmailOptions = SendEmailOptions.SendEmail }));
            Assert.False(client.Insert(StandUp(), new InsertOptions()));

            var stored = Stored();
            Assert.Equal("Stand-up", stored.Summary);
            Assert.True(stored.SyncFlag.HasFlag(SyncFlag.New | SyncFlag.SendEmail));
            var bob = Assert.Single(store.Attendees.AsEnumerable());
            Assert.Equal(ParticipationStatus.NeedsAction, bob.ParticipationStatusEnum);
            Assert.True(bob.SyncFlag.HasFlag(SyncFlag.New | SyncFlag.SendEmail));
        }

        /// <summary>
        /// A user's change and deletion are flagged for the server, not carried out on the store alone: the deleted event
        /// stays until the server has it.
        /// </summary>
        [Fact]
        public void A_changed_and_a_deleted_event_are_flagged_for_the_server()
        {
            Assert.True(client.Insert(StandUp(), new InsertOptions()));
            store.Events.Update(new[] { Stored() }.Select(e => { e.SyncFlag = SyncFlag.None; return e; }).ToList());

            Assert.True(client.Update(StandUp("Daily stand-up"), new UpdateOptions()));
            Assert.Equal("Daily stand-up", Stored().Summary);
            Assert.True(Stored().SyncFlag.HasFlag(SyncFlag.Updated));

            Assert.True(client.Delete(new EventDataset(new[] { Stored() }), new DeleteOptions()));
            Assert.True(Stored().SyncFlag.HasFlag(SyncFlag.Removed));
        }

        /// <summary>
        /// The server's version of an event is applied only if the user has not changed the event since it was fetched
        /// (the client's change would be lost); applied, it is not queued back to the server.
        /// </summary>
        [Fact]
        public void A_server_change_is_dropped_when_the_user_changed_the_event_since_the_fetch()
        {
            Assert.True(client.Insert(StandUp(), new InsertOptions()));
            var fetched = new EventDataset(new[] { Stored() });
            Assert.True(client.Update(StandUp("Daily stand-up"), new UpdateOptions()));

            Assert.False(server.UpdateIfUnchanged(fetched, StandUp("Team stand-up"), new UpdateOptions()));
            Assert.Equal("Daily stand-up", Stored().Summary);

            Assert.True(server.UpdateIfUnchanged(new EventDataset(new[] { Stored() }), StandUp("Team stand-up"), new UpdateOptions()));
            Assert.Equal("Team stand-up", Stored().Summary);
            Assert.Equal(SyncFlag.None, Stored().SyncFlag);
        }
    
        /// <summary>
        /// An event saved with its invitation due gives the request mail (003's e-mail data provider) from its organizer,
        /// the account, to the attendees flagged for it.
        /// </summary>
        [Fact]
        public void An_event_saved_with_its_invitation_due_gives_the_request_mail_to_its_attendees()
        {
            var dataset = StandUp();
            dataset.Root.SetOrganizerEmail("anna@example.org", "Anna");
            Assert.True(client.Insert(dataset, new InsertOptions { SendEmailOptions = SendEmailOptions.SendEmail }));

            var saved = calendarScope.GetService<OfficeSuite.Calendar.Core.DataProviders.IDatasetProvider>().GetByComponentIdAndFolder("stand-up-1", work.Id);
            var mail = calendarScope.GetService<OfficeSuite.Calendar.Core.Interfaces.IEmailDataProvider>().CreateRequestEmailData(saved);
            Assert.Equal("bob@example.org", Assert.Single(mail.To).Address);
            Assert.Equal("anna@example.org", Assert.Single(mail.From).Address);
            Assert.Contains("Stand-up", mail.Subject);
        }

        /// <summary>
        /// Once the server has stored a sent series, an occurrence that its reply no longer lists is deleted from the store,
        /// also when the rest of the series is unchanged.
        /// </summary>
        [Fact]
        public void An_occurrence_the_servers_reply_no_longer_lists_is_deleted()
        {
            var root = StandUp().Single();
            var moved = StandUp("Stand-up (moved)").Single();
            moved.RecurrenceId = new DateTime(2026, 3, 3, 9, 0, 0, DateTimeKind.Utc).Ticks;
            foreach (var stored in new[] { root, moved })
            {
                stored.RemoteId = "/anna/work/stand-up-1.ics";
                stored.RemoteVersionId = "\"e1\"";
                store.Events.Insert(stored);
            }

            bool changed = server.TrySetRemoteIdAndETag("stand-up-1", work.Id, new Dictionary<long, CalendarEventResourceMetadata>
                { [0] = new CalendarEventResourceMetadata { ResourceAddress = "/anna/work/stand-up-1.ics", ResourceVersion = "\"e1\"" } });

            Assert.Equal("Stand-up", Stored().Summary);
            Assert.True(changed);
        }

        /// <summary>
        /// Records what the client-to-server pass hands on, in place of the CalDAV event synchronizers (which CalDavEventSyncTests
        /// follows to radicale) and the folder synchronizer.
        /// </summary>
        private sealed class SentChanges : INewDatasetSynchronizer, IUpdatedDatasetSynchronizer, IRemovedDatasetSynchronizer, IFolderSynchronizer
        {
            public List<string> Sent { get; } = new List<string>();

            Task INewDatasetSynchronizer.Synchronize(string componentId, ulong folderId, CancellationToken cancellationToken) => Record("New " + componentId);

            Task IUpdatedDatasetSynchronizer.Synchronize(string componentId, ulong folderId, CancellationToken cancellationToken, CancellationToken shutdownToken) => Record("Updated " + componentId);

            Task IRemovedDatasetSynchronizer.Synchronize(string componentId, ulong folderId, CancellationToken cancellationToken) => Record("Removed " + componentId);

            public Task Synchronize(ulong folderId, FolderFlags folderFlags, CancellationToken cancellationToken) => Record("Folder " + folderId);

            private Task Record(string change)
            {
                Sent.Add(change);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// The account's client-to-server pass (003's ClientToServerSynchronizer, with the dataset synchronizer that picks the
        /// change from the flag): an event already on the server that the user edits is sent as a change, not created again
        /// nor skipped; an event that never reached the server is sent as new.
        /// </summary>
        [Fact]
        public async Task An_edited_event_that_the_server_has_is_sent_as_a_change_and_a_new_one_as_new()
        {
            Assert.True(client.Insert(StandUp(), new InsertOptions()));
            store.Events.Update(new[] { Stored() }.Select(e => { e.SyncFlag = SyncFlag.None; e.RemoteId = "/anna/work/stand-up-1.ics"; return e; }).ToList());
            store.Attendees.Update(store.Attendees.AsEnumerable().Select(a => { a.SyncFlag = SyncFlag.None; return a; }).ToList());
            Assert.True(client.Update(StandUp("Daily stand-up"), new UpdateOptions()));
            var review = StandUp("Review");
            review.First().ComponentIdentifier = "review-1";
            Assert.True(client.Insert(review, new InsertOptions()));

            var sent = new SentChanges();
            await new ClientToServerSynchronizer(store, fixture.Logger, new DatasetSynchronizer(fixture.Logger, sent, sent, sent), sent,
                calendarScope.GetService<ICalendarAccountSettings>()).Synchronize(CancellationToken.None, CancellationToken.None);

            Assert.Equal(new[] { "New review-1", "Updated stand-up-1" }, sent.Sent.OrderBy(c => c));
        }
    }
}
