using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Data;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Storage;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.Registrations;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Configuration;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Exchange;
using OfficeSuite.Organizer.Exchange.Calendar;
using OfficeSuite.Organizer.Exchange.Contacts;
using OfficeSuite.Organizer.Shell.Data;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Tests.Mail;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;
using Account = OfficeSuite.Organizer.Common.Data.Account;
using IAccountCredentials = OfficeSuite.Mail.Core.IAccountCredentials;
using IServiceProvider = OfficeSuite.DependencyInjection.IServiceProvider;
using Ews = Microsoft.Exchange.WebServices.Data;

namespace OfficeSuite.Tests.Organizer.Exchange
{
    /// <summary>
    /// An account whose settings name Exchange for its mail, calendar and contacts, as the Organizer's composition root joins
    /// it (071's core, 098's mail core, 066's AddOrganizerShellApplicationServices): the contacts scope that the shell makes
    /// gives the Exchange contacts account, and a calendar scope configured as the shell configures it gives the Exchange
    /// calendar account, both on their Exchange spoolers. The test gives what the program's own registrations give (settings,
    /// logger, storage, the main thread, the Exchange settings, the indexers' word extractor).
    /// </summary>
    [Collection("ServiceLocator")]
    public class ExchangeCalendarContactsAccountTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();
        private readonly Nito.AsyncEx.AsyncContextThread mainThread = new Nito.AsyncEx.AsyncContextThread();
        private readonly Account account = new Account(11, "5f0c2d1e-0000-4000-8000-000000000011");
        private IDisposable container;

        public void Dispose()
        {
            container?.Dispose();
            mainThread.Dispose();
            fixture.Dispose();
        }

        private sealed class ExchangeSettings : IExchangeSettings
        {
            public int MaxNumberOfExchangeWorkers => 2;
            public int MaxNumberOfParallelExchangeConnections => 2;
        }

        /// <summary>
        /// The application's registrations as the composition root joins them, with the account's stores migrated and its
        /// settings as the account wizard writes them for an Exchange server.
        /// </summary>
        private (ApplicationServiceScope Scope, IServiceProvider Provider) Application()
        {
            var scope = MailAccountRegistrationTests.ApplicationServices(fixture, mainThread);
            scope.Services.AddSingleton<IExchangeSettings>(new ExchangeSettings());
            // 073's registrations, which give each mail account the indexer of its kind (an Exchange account's MailAccountIndexer).
            OfficeSuite.Mail.Wpf.RegistrationExtensions.AddMailPresentationServices(scope.Services);
            OfficeSuite.Contacts.Wpf.RegistrationExtensions.AddContactsPresentationServices(scope.Services);
            scope.AddOrganizerShellApplicationServices();
            new ApplicationStoreMigrationService(fixture.LocalAccount, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest().ToList();
            var built = scope.BuildContainer();
            container = built;

            Assert.All(built.ServiceProvider.GetService<OfficeSuite.Organizer.Core.Interfaces.IStorageManager>().MigrateAccountStorage(account), r => Assert.True(r.IsSuccessful));
            using (var store = new AccountSettingsDbContext(new DataSource(fixture.FileProvider.GetAccountStoreFileName(account, DbContextType.AccountSettingsStore, "main"), "AccountSettingsStore"),
                DataConnectionOptions.Blocking, fixture.Logger))
            {
                var settings = new AccountSettingsService(fixture.Logger, store);
                settings.SetValue(AccountSettingsDefinitions.AccountType, AccountType.Mail | AccountType.Contacts);
                settings.SetValue(MailAccountSettingsDefinitions.MailAccountType, MailAccountType.Exchange);
                settings.SetValue(CalendarAccountSettingsDefinitions.CalendarAccountType, CalendarAccountType.Exchange);
                settings.SetValue(ContactsAccountSettingsDefinitions.ContactsAccountType, ContactsAccountType.Exchange);
                settings.SetValue(MailAccountSettingsDefinitions.MailAddress, "ann@example.org");
                settings.SetValue(MailAccountSettingsDefinitions.IncomingServerAddress, "localhost");
            }
            built.ServiceProvider.GetService<Func<Account, IAccountCredentials>>()(account).SaveIncomingCredentials("ann", "secret");
            return (scope, built.ServiceProvider);
        }

        /// <summary>
        /// The account's calendar scope, made as the shell makes an organizer account's (AddShellOrganizerAccountServices) and
        /// configures its calendar scope (ConfigureCalendarAccountScope), with its calendar account.
        /// </summary>
        private (IServiceProvider Services, ICalendarAccount Calendar) ExchangeCalendar()
        {
            IServiceProvider calendarServices = null;
            Application().Scope.CreateChildScope<IOrganizerAccount>(organizerScope =>
            {
                var services = organizerScope.Services;
                services.AddSingleton(account);
                services.AddSingleton<IAccountSettingsDbContext>(new AccountSettingsDbContext(new DataSource(fixture.FileProvider.GetAccountStoreFileName(account, DbContextType.AccountSettingsStore, "main"), "AccountSettingsStore"),
                    DataConnectionOptions.Blocking, fixture.Logger));
                services.AddSingleton<IAccountSettingsService, AccountSettingsService>();
                services.AddSingleton<IAccountEmailAddressService, AccountEmailAddressService>();
                services.AddSingleton<IAccessToken, AccessTokenSource>();
                organizerScope.AddOrganizerCoreOrganizerAccountServices(isExchange: true);
                organizerScope.RegisterOrganizerExchangeAccountServices();
                organizerScope.AddCalendarStorageOrganizerAccountServices();
                organizerScope.AddCalendarCoreOrganizerAccountServices(CalendarAccountType.Exchange);
                calendarServices = organizerScope.CreateChildScope<ICalendarAccount>(calendarScope =>
                {
                    var context = new CalendarAccountScopeRegistrationContext(CalendarAccountType.Exchange);
                    calendarScope.AddCoreCalendarAccountServices(context).AddCalendarCredentialComponents(context);
                    var mappings = new OfficeSuite.Organizer.Core.Sync.Data.CommandHandlerMapRegistrator();
                    mappings.RegisterCalendarExchangeCommandHandlerMappings();
                    calendarScope.RegisterExchangeAccountServices();
                    calendarScope.Services.AddSingleton(mappings.BuildProvider());
                });
            });
            // The program makes its accounts on its main thread, which their dispatchers belong to.
            return (calendarServices, mainThread.Factory.StartNew(() => calendarServices.CreateCalendarAccount(account)).Result);
        }

        /// <summary>
        /// The application with the Exchange account added, as the program adds it on its main thread, and the account's scope.
        /// </summary>
        private (IApplication Application, IServiceProvider AccountServices) AddedExchangeAccount()
        {
            var (_, provider) = Application();
            var adding = mainThread.Factory.StartNew(() =>
            {
                var made = provider.GetService<IMailApplication>();
                made.AddAccount(account);
                return made;
            });
            Assert.True(adding.Wait(TimeSpan.FromSeconds(60)));
            return (adding.Result, provider.GetService<ServiceProviderMap<Account>>()[account]);
        }

        /// <summary>
        /// The calendar of an Exchange account is the Exchange calendar account: a calendar that the server's folder tree
        /// gives (a folder with its remote id) lands in its folders, and the account hands the folder's subscription to its
        /// Exchange spooler (a spooler of another kind fails the account's cast).
        /// </summary>
        [Fact]
        public void An_Exchange_accounts_calendar_is_the_Exchange_calendar_account_which_takes_the_servers_calendars()
        {
            var (calendarServices, made) = ExchangeCalendar();
            var calendar = Assert.IsType<ExchangeCalendarAccount>(made);
            var store = calendarServices.GetService<ICalendarAccountDbContext>();

            var work = new OfficeSuite.Calendar.Storage.Entities.Folder { Name = "Work", RemoteId = "work-id", IsCurrentPrincipal = true };
            mainThread.Factory.StartNew(() => store.Folders.Insert(new[] { work })).Wait();

            Assert.Equal("work-id", calendar.Folders.GetFolder(work.Id).RemoteId);
        }

        /// <summary>
        /// An Exchange calendar's folder-tree and server-to-client passes, through the handlers that the calendar's map names
        /// and the synchronizers that the calendar scope makes for the spooler's service: both reach the server (the unreachable
        /// server's error goes to the spooler) and the account's last sync time stays unwritten.
        /// </summary>
        [Fact]
        public async Task An_Exchange_calendars_folder_tree_and_content_passes_reach_the_server_through_the_scopes_synchronizers()
        {
            var (calendarServices, _) = ExchangeCalendar();
            var store = calendarServices.GetService<ICalendarAccountDbContext>();
            var work = new OfficeSuite.Calendar.Storage.Entities.Folder { Name = "Work", RemoteId = "work-id", IsCurrentPrincipal = true };
            mainThread.Factory.StartNew(() => store.Folders.Insert(new[] { work })).Wait();
            var context = new OfficeSuite.Organizer.Exchange.Dispatching.ExchangeCommandExecutionContext(new Ews.ExchangeService(), 1);

            await Assert.ThrowsAsync<Ews.ServiceRequestException>(() => calendarServices.GetService<OfficeSuite.Organizer.Exchange.Calendar.Handlers.SyncFolderTreeCommandHandler>()
                .Execute(new OfficeSuite.Calendar.Core.Sync.Commands.SyncFolderTreeCommand(), context, CancellationToken.None, CancellationToken.None));
            await Assert.ThrowsAsync<Ews.ServiceRequestException>(() => calendarServices.GetService<OfficeSuite.Organizer.Exchange.Calendar.Handlers.SyncFolderServerToClientCommandHandler>()
                .Execute(new OfficeSuite.Calendar.Core.Sync.Commands.SyncFolderServerToClientCommand(work.Id), context, CancellationToken.None, CancellationToken.None));
            Assert.Equal(DateTime.MinValue, calendarServices.GetService<IAccountSettingsService>().GetValue(CalendarAccountSettingsDefinitions.LastSyncDateTimeUTC));
        }

        /// <summary>
        /// An event that the user makes in an Exchange calendar, and one that the user deletes there, through the client-to-server
        /// handler that the calendar's map names and the synchronizer that the calendar scope makes for the spooler's service:
        /// the new event is written into an appointment that is saved in its calendar, the deleted one is looked up by its remote
        /// id to be deleted; the unreachable server refuses both, which the upload logs, and the events stay flagged for the next pass.
        /// </summary>
        [Fact]
        public async Task Events_made_and_deleted_in_an_Exchange_calendar_are_sent_to_the_server_by_its_client_to_server_pass()
        {
            var (calendarServices, _) = ExchangeCalendar();
            var store = calendarServices.GetService<ICalendarAccountDbContext>();
            var work = new OfficeSuite.Calendar.Storage.Entities.Folder { Name = "Work", RemoteId = "work-id", IsCurrentPrincipal = true };
            mainThread.Factory.StartNew(() => store.Folders.Insert(new[] { work })).Wait();
            var context = new OfficeSuite.Organizer.Exchange.Dispatching.ExchangeCommandExecutionContext(new Ews.ExchangeService(), 1);
            var handler = calendarServices.GetService<OfficeSuite.Organizer.Exchange.Calendar.Handlers.SyncClientToServerCommandHandler>();
            var client = calendarServices.GetService<OfficeSuite.Calendar.Core.Sync.Services.Data.ClientToServer.IClientDatasetService>();
            Task Pass() => handler.Execute(new OfficeSuite.Calendar.Core.Sync.Commands.SyncClientToServerCommand(), context, CancellationToken.None, CancellationToken.None);
            OfficeSuite.Calendar.Storage.Data.EventDataset Event(string summary, string remoteId)
            {
                var start = new DateTime(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc);
                return new OfficeSuite.Calendar.Storage.Data.EventDataset(new[] { new OfficeSuite.Calendar.Storage.Entities.CalendarEvent
                {
                    FolderId = work.Id, ComponentIdentifier = summary, RemoteId = remoteId, Summary = summary,
                    StartDate = start.Ticks, StartDateTimeZoneId = "UTC", EndDate = start.AddMinutes(15).Ticks, EndDateTimeZoneId = "UTC",
                } });
            }
            void AssertRefused(string summary, string remoteId)
            {
                var entries = fixture.Logger.Entries;
                int failed = entries.LastIndexOf($"Error: ExchangeDatasetToServerSynchronizer.Synchronize: Failed to synchronize dataset {summary} with RemoteId {remoteId}. Exception:");
                Assert.True(failed >= 0, string.Join("\n", entries));
                Assert.Equal("Exception: The request failed: no Exchange server can be reached.", entries[failed + 1]);
            }

            Assert.True(mainThread.Factory.StartNew(() => client.Insert(Event("Review", null), new OfficeSuite.Calendar.Core.Sync.Services.Data.Options.InsertOptions())).Result);
            await Pass();

            AssertRefused("Review", null);
            Assert.True(Assert.Single(store.Events.FindEventsByComponentIdAndFolder("Review", work.Id)).SyncFlag.HasFlag(SyncFlag.New));

            var synced = Event("Retro", "appointment-id");
            mainThread.Factory.StartNew(() => store.Events.Insert(synced.Single())).Wait();
            Assert.True(mainThread.Factory.StartNew(() => client.Delete(synced, new OfficeSuite.Calendar.Core.Sync.Services.Data.Options.DeleteOptions())).Result);
            await Pass();

            AssertRefused("Retro", "appointment-id");
            Assert.True(Assert.Single(store.Events.FindEventsByComponentIdAndFolder("Retro", work.Id)).SyncFlag.HasFlag(SyncFlag.Removed));
        }

        /// <summary>
        /// A weekly series that the server gives with a moved occurrence, through the dataset factory that the calendar scope
        /// makes: the master is the recurring root (its days, count and deleted dates), the moved occurrence its overridden event.
        /// </summary>
        [Fact]
        public void An_Exchange_weekly_series_reads_as_a_recurring_root_with_its_days_and_deleted_dates_and_an_overridden_occurrence()
        {
            var (calendarServices, _) = ExchangeCalendar();
            var service = new Ews.ExchangeService();
            var factory = calendarServices.GetService<OfficeSuite.Organizer.Exchange.EntityFactories.IExchangeEventDatasetFactory>(DependencyOverride.With(service));
            var start = new DateTime(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc);
            var master = new Ews.Appointment(service)
            {
                Id = new Ews.ItemId("series-id"), ICalUid = "series-uid", Subject = "Standup", Body = "Daily", Start = start, End = start.AddMinutes(15),
                StartTimeZone = TimeZoneInfo.Utc, EndTimeZone = TimeZoneInfo.Utc,
                Recurrence = new Ews.Recurrence.WeeklyPattern(start, 1, Ews.DayOfTheWeek.Monday, Ews.DayOfTheWeek.Wednesday) { NumberOfOccurrences = 10 },
                DeletedOccurrences = new Ews.DeletedOccurrenceInfoCollection { new Ews.DeletedOccurrenceInfo { OriginalStart = start.AddDays(7) } },
            };
            var moved = new Ews.Appointment(service)
            {
                Id = new Ews.ItemId("moved-id"), ICalUid = "series-uid", Subject = "Standup", Body = "Daily", Start = start.AddDays(2).AddHours(1), End = start.AddDays(2).AddHours(1).AddMinutes(15),
                StartTimeZone = TimeZoneInfo.Utc, EndTimeZone = TimeZoneInfo.Utc, ICalRecurrenceId = start.AddDays(2),
            };

            var dataset = factory.Create(account, 7, new[] { master, moved });

            Assert.Equal(EventRecurrenceType.Recurring, dataset.Root.RecurrenceType);
            Assert.Equal(RecurrenceFrequency.Weekly, dataset.Root.Frequency);
            Assert.Equal(10, dataset.Root.RecurrenceCount);
            Assert.Equal(new OfficeSuite.Calendar.Storage.Collections.SingleDayOfWeekCollection { new WeekDay(DayOfWeek.Monday, 0), new WeekDay(DayOfWeek.Wednesday, 0) }.SerializedValue, dataset.Root.ByDay);
            Assert.Equal(new OfficeSuite.Storage.Collections.SingleColumnLongCollection { start.AddDays(7).Ticks }.SerializedValue, dataset.Root.DeletedOcurrences);
            Assert.Equal("moved-id", Assert.Single(dataset.Children).RemoteId);
            Assert.Equal(EventRecurrenceType.Overridden, dataset.Children[0].RecurrenceType);
        }

        /// <summary>
        /// A meeting that the server gives with an attendee that has a name but no address (a room it could not resolve), through
        /// the dataset factory that the calendar scope makes: the meeting reads with the attendees that have one.
        /// </summary>
        [Fact]
        public void An_Exchange_meeting_with_an_attendee_without_an_address_reads_with_its_other_attendees()
        {
            var (calendarServices, _) = ExchangeCalendar();
            var service = new Ews.ExchangeService();
            var factory = calendarServices.GetService<OfficeSuite.Organizer.Exchange.EntityFactories.IExchangeEventDatasetFactory>(DependencyOverride.With(service));
            var start = new DateTime(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc);
            var meeting = new Ews.Appointment(service)
            {
                Id = new Ews.ItemId("meeting-id"), ICalUid = "meeting-uid", Subject = "Review", Body = "Plans", Start = start, End = start.AddHours(1),
                StartTimeZone = TimeZoneInfo.Utc, EndTimeZone = TimeZoneInfo.Utc,
            };
            meeting.RequiredAttendees.Add(new Ews.Attendee("Ann", "ann@example.org"));
            meeting.RequiredAttendees.Add(new Ews.Attendee("Board room", null));

            var dataset = factory.Create(account, 7, new[] { meeting });

            Assert.Equal("Ann", Assert.Single(dataset.Root.Attendees).DisplayName);
        }

        /// <summary>
        /// An attendees' free/busy query of an Exchange calendar, through the handler that the calendar's map names and the
        /// provider that the calendar scope makes for the spooler's service: an unreachable server answers no free/busy
        /// rather than failing the query; a server's legacy statuses read as the calendar's, time with no data as busy.
        /// </summary>
        [Fact]
        public void An_Exchange_calendars_free_busy_query_answers_none_from_an_unreachable_server_and_reads_no_data_as_busy()
        {
            var (calendarServices, _) = ExchangeCalendar();
            var handler = calendarServices.GetService<OfficeSuite.Organizer.Exchange.Calendar.Handlers.QueryFreeBusyCommandHandler>();
            var start = new DateTime(2026, 3, 2, 8, 0, 0, DateTimeKind.Utc);

            var answer = handler.Execute(new OfficeSuite.Calendar.Core.Sync.Commands.QueryFreeBusyCommand(start, start.AddHours(8), "ann@example.org", new[] { "bob@example.org" }),
                new OfficeSuite.Organizer.Exchange.Dispatching.ExchangeCommandExecutionContext(new Ews.ExchangeService(), 1), CancellationToken.None, CancellationToken.None).Result;

            Assert.Empty(answer);
            var provider = calendarServices.GetService<Func<Ews.ExchangeService, OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.IFreeBusyDataProvider>>()(new Ews.ExchangeService());
            var statuses = Assert.IsType<OfficeSuite.Organizer.Exchange.Calendar.Services.ExchangeFreeBusyDataProvider>(provider);
            Assert.Equal(new[] { FreeBusyStatus.Free, FreeBusyStatus.BusyTentative, FreeBusyStatus.BusyUnavailable, FreeBusyStatus.Busy },
                new[] { Ews.LegacyFreeBusyStatus.Free, Ews.LegacyFreeBusyStatus.Tentative, Ews.LegacyFreeBusyStatus.OOF, Ews.LegacyFreeBusyStatus.NoData }.Select(statuses.LegacyFreeBusyStatusToFreeBusyStatus).ToArray());
        }

        /// <summary>
        /// The contacts of an Exchange account are the Exchange contacts account: an address book that the server gives
        /// lands in its folders, its subscription handed to the account's Exchange spooler. Its server-to-client pass, through
        /// the handler that the contacts map names and the content synchronizer that the scope makes, hands the unreachable
        /// server's error to the spooler and leaves the account's last sync time unwritten.
        /// </summary>
        [Fact]
        public async Task An_Exchange_accounts_contacts_are_the_Exchange_contacts_account_which_takes_the_servers_address_books()
        {
            var (application, accountServices) = AddedExchangeAccount();
            var contacts = Assert.IsType<ExchangeContactsAccount>(application.GetAccount<IContactsAccount>(account));
            var store = accountServices.GetService<OfficeSuite.Contacts.Storage.Persistence.IContactsAccountDbContext>();

            var people = new OfficeSuite.Contacts.Storage.Entities.Folder { Name = "People", RemoteId = "people-id" };
            mainThread.Factory.StartNew(() => store.Folders.Insert(new[] { people })).Wait();

            Assert.Equal("people-id", contacts.Folders.GetFolder(people.Id).RemoteId);

            var contactsServices = accountServices.GetService<ServiceProviderMap<AccountType>>()[AccountType.Contacts];
            await Assert.ThrowsAsync<Ews.ServiceRequestException>(() => contactsServices.GetService<OfficeSuite.Organizer.Exchange.Contacts.Handlers.SyncFolderServerToClientCommandHandler>()
                .Execute(new OfficeSuite.Contacts.Core.Sync.Commands.SyncFolderServerToClientCommand(people.Id),
                    new OfficeSuite.Organizer.Exchange.Dispatching.ExchangeCommandExecutionContext(new Ews.ExchangeService(), 1), CancellationToken.None, CancellationToken.None));
            Assert.Equal(DateTime.MinValue, accountServices.GetService<IAccountSettingsService>().GetValue(ContactsAccountSettingsDefinitions.LastSyncDateTimeUTC));
        }
    
        /// <summary>
        /// A contact that the user makes in an Exchange address book, through the client-to-server handler that the contacts'
        /// map names and the synchronizer that the contacts scope makes for the spooler's service (the contacts core's pass on
        /// the Exchange contact synchronizers): the new contact goes to the server, which refuses it, and it stays flagged for the
        /// next pass.
        /// </summary>
        [Fact]
        public async Task A_contact_made_in_an_Exchange_address_book_is_sent_by_its_client_to_server_pass()
        {
            var (_, accountServices) = AddedExchangeAccount();
            var store = accountServices.GetService<OfficeSuite.Contacts.Storage.Persistence.IContactsAccountDbContext>();
            var people = new OfficeSuite.Contacts.Storage.Entities.Folder { Name = "People", RemoteId = "people-id" };
            mainThread.Factory.StartNew(() => store.Folders.Insert(new[] { people })).Wait();
            var ada = new OfficeSuite.Contacts.Storage.Entities.Contact { FolderId = people.Id, ComponentIdentifier = "ada", DisplayName = "Ada Lovelace", FirstName = "Ada", SyncFlag = SyncFlag.New };
            mainThread.Factory.StartNew(() => store.Contacts.Insert(ada)).Wait();
            var contactsServices = accountServices.GetService<ServiceProviderMap<AccountType>>()[AccountType.Contacts];

            var handler = contactsServices.GetService<OfficeSuite.Organizer.Exchange.Contacts.Handlers.SyncClientToServerCommandHandler>();
            await handler.Execute(new OfficeSuite.Contacts.Core.Sync.Commands.SyncClientToServerCommand(),
                new OfficeSuite.Organizer.Exchange.Dispatching.ExchangeCommandExecutionContext(new Ews.ExchangeService(), 1), CancellationToken.None, CancellationToken.None);

            Assert.Contains(fixture.Logger.Entries, e => e.StartsWith("Error: ExchangeContactSynchronizer.SynchronizeInternal: Failed to synchronize contact"));
            Assert.True(mainThread.Factory.StartNew(() => store.Contacts.Find(ada.Id)).Result.SyncFlag.HasFlag(SyncFlag.New));
        }
}
}
