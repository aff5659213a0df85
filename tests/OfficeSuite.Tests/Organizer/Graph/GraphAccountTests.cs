using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GraphServer;
using Newtonsoft.Json.Linq;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Storage;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.OAuth2;
using OfficeSuite.Organizer.App.Wizard;
using OfficeSuite.Organizer.App.Wizard.Services;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Graph;
using OfficeSuite.Organizer.Graph.Mail;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Calendar.Core;
using OfficeSuite.DependencyInjection.Registrations;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Shell.Data;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Tests.Mail;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;
using Account = OfficeSuite.Organizer.Common.Data.Account;
using IServiceProvider = OfficeSuite.DependencyInjection.IServiceProvider;

namespace OfficeSuite.Tests.Organizer.Graph
{
    /// <summary>
    /// A Microsoft 365 (Graph) account as the first-run wizard sets it up (099's Graph wizard context and configuration
    /// factory) and the Organizer's composition root joins it (071's core, 098's mail core, 066's shell), against the Graph
    /// stand-in (stubs/GraphServer) on 127.0.0.1, whose address the account's server setting names. The test gives what the
    /// program's own registrations give (settings, logger, storage, the main thread, the indexers' word extractor).
    /// </summary>
    [Collection("ServiceLocator")]
    public class GraphAccountTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();
        private readonly Nito.AsyncEx.AsyncContextThread mainThread = new Nito.AsyncEx.AsyncContextThread();
        private readonly GraphStandIn server = new GraphStandIn("ann@example.org", "at-1");
        private readonly HttpClient http = new HttpClient();
        private IDisposable container;

        public GraphAccountTests()
        {
            http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", "at-1");
        }

        public void Dispose()
        {
            container?.Dispose();
            server.Dispose();
            mainThread.Dispose();
            fixture.Dispose();
        }

        private sealed class AutoConfigurationSettings : OfficeSuite.Mail.AutoConfiguration.IAutoConfigurationSettings
        {
            public bool EnableAutoConfigurationProtocolLog => false;
            public bool LogAutoConfigurationExceptions => true;
        }

        /// <summary>
        /// The wizard's choice of Microsoft 365 (Graph) after the sign-in: its mail, calendar and contacts settings on the
        /// server (here the stand-in's address), made into the account's configuration and created by the application;
        /// <paramref name="listen"/> subscribes to the application before.
        /// </summary>
        private (IMailApplication Application, Account Account, IServiceProvider AccountServices, ApplicationServiceScope Scope) AccountFromTheWizard(Action<IMailApplication> listen = null)
        {
            var scope = MailAccountRegistrationTests.ApplicationServices(fixture, mainThread);
            // 073's registrations, which give each mail account the indexer of its kind (a Graph account's MailAccountIndexer).
            OfficeSuite.Mail.Wpf.RegistrationExtensions.AddMailPresentationServices(scope.Services);
            scope.Services.AddSingleton<OfficeSuite.Mail.AutoConfiguration.IAutoConfigurationSettings>(new AutoConfigurationSettings());
            scope.Services.AddSingleton<IHtmlWordExtractor>(provider => provider.GetService<OfficeSuite.Organizer.Wpf.Services.HtmlWordExtractor>(
                ConstructorParameterOverride.With("serviceProcessName", "OfficeSuite.Mail.Indexer")));
            OfficeSuite.Contacts.Wpf.RegistrationExtensions.AddContactsPresentationServices(scope.Services);
            scope.AddOrganizerShellApplicationServices();
            new ApplicationStoreMigrationService(fixture.LocalAccount, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest().ToList();
            var built = scope.BuildContainer();
            container = built;
            IServiceProvider provider = built.ServiceProvider;

            var wizard = new AccountWizardContext { IsOAuth = true, IsKnownServer = true, ServerProviderType = ServerProviderType.Microsoft365Graph };
            wizard.MailPersonalData.EmailAddress = "ann@example.org";
            wizard.MailPersonalData.DisplayName = "Ann";
            wizard.OAuthResult = new OAuthResult(ServerProviderType.Microsoft365Graph) { Token = "at-1", RefreshToken = "rt-1", ExpiresIn = 3600 };
            var graphSettings = new GraphAccountWizardContextService();
            graphSettings.SetMailSettings(wizard, wizard.IsOAuth, server.Url);
            graphSettings.SetCalendarAndContactsSettings(wizard, wizard.IsOAuth);
            var context = new AccountConfigurationContextFactory(provider.GetService<ISignatureService>()).CreateAccountContext(wizard);

            var application = mainThread.Factory.StartNew(() => provider.GetService<IMailApplication>()).Result;
            listen?.Invoke(application);
            var creating = mainThread.Factory.StartNew(() => application.CreateNewAccount(context)).Unwrap();
            Assert.True(creating.Wait(TimeSpan.FromSeconds(60)));
            return (application, creating.Result, provider.GetService<ServiceProviderMap<Account>>()[creating.Result], scope);
        }

        private JObject Call(HttpMethod method, string path, string body = null, string contentType = "application/json")
        {
            var request = new HttpRequestMessage(method, server.Url + "/me/" + path);
            if (body != null)
                request.Content = new StringContent(body, Encoding.UTF8, contentType);
            string answer = http.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
            return string.IsNullOrEmpty(answer) ? null : JObject.Parse(answer);
        }

        /// <summary>
        /// Another sender's message arrives in the mailbox's inbox (posted in MIME, as Graph takes it).
        /// </summary>
        private void Deliver(string subject)
        {
            var message = new MimeKit.MimeMessage();
            message.From.Add(new MimeKit.MailboxAddress("Bob", "bob@example.org"));
            message.To.Add(new MimeKit.MailboxAddress("Ann", "ann@example.org"));
            message.Subject = subject;
            message.Body = new MimeKit.TextPart("plain") { Text = "The minutes follow." };
            var content = new MemoryStream();
            message.WriteTo(content);
            Call(HttpMethod.Post, "mailFolders/inbox/messages", Convert.ToBase64String(content.ToArray()), "text/plain");
        }

        private void Wait(Task task) => Assert.True(task.Wait(TimeSpan.FromSeconds(60)));

        [Fact]
        public void A_Microsoft_365_account_from_the_wizard_brings_its_folders_and_mail_and_sends_its_changes_and_mail_to_the_server()
        {
            Deliver("Minutes of Monday");
            // The mail folder tree builds the account's root node when it is added.
            Folder rootWhenAdded = null;
            var (application, created, accountServices, _) = AccountFromTheWizard(made => made.AccountAdded += (sender, e) => rootWhenAdded = made.GetMailAccount(e.Account).Folders.RootFolder);
            Assert.Equal("ann@example.org", rootWhenAdded?.Name);
            var mailAccount = Assert.IsType<GraphMailAccount>(application.GetMailAccount(created));
            MailAccountRegistrationTests.GoOnline(mainThread, mailAccount);
            Wait(mainThread.Factory.StartNew(() => mailAccount.SynchronizeAsync(CancellationToken.None)).Unwrap());

            var store = accountServices.GetService<ServiceProviderMap<AccountType>>()[AccountType.Mail].GetService<IMailAccountDbContext>();
            var folders = store.Folders.AsEnumerable().ToList();
            var inbox = Assert.Single(folders, f => f.FolderAttributes == MailFolderAttributes.Inbox);
            // The server's folders come under that root.
            Assert.Equal(rootWhenAdded.Id, inbox.ParentFolderId);
            var sent = Assert.Single(folders, f => f.FolderAttributes == MailFolderAttributes.Sent);
            var archive = Call(HttpMethod.Post, "mailFolders/msgfolderroot/childFolders", "{\"displayName\":\"Archive\"}");
            // The server's outbox is the account's one outbox.
            Assert.Equal((string)Call(HttpMethod.Get, "mailFolders/outbox")["id"], Assert.Single(folders, f => f.IsOutbox()).RemoteId);
            var summary = Assert.Single(store.MailMessageSummaries.Find(MailMessageSummaryColumn.RemoteFolderId, inbox.Id));
            Assert.Equal("Minutes of Monday", mailAccount.MailMessageLoader.LoadAsync(summary.Id).Result.Subject);

            // Read and flagged set here are set on the server; the message moved to a new folder is moved there.
            Wait(mainThread.Factory.StartNew(() => mailAccount.ModifyFlags(mailAccount.MailMessages.GetMailMessageSummariesLight(new[] { summary.Id }),
                MailMessageFlags.Seen | MailMessageFlags.Flagged, FlagOperation.Set)).Unwrap());
            var onServer = Call(HttpMethod.Get, "messages/" + summary.RemoteId);
            Assert.Equal((true, "flagged"), ((bool)onServer["isRead"], (string)onServer["flag"]["flagStatus"]));
            Wait(mainThread.Factory.StartNew(() => mailAccount.SynchronizeAsync(CancellationToken.None)).Unwrap());
            var archiveFolder = store.Folders.AsEnumerable().Single(f => f.RemoteId == (string)archive["id"]);
            mailAccount.MailMessages.MoveMessagesTo(inbox.Id, archiveFolder.Id, new[] { summary.Id });
            Wait(mainThread.Factory.StartNew(() => mailAccount.ExecuteCommandsQueueAsync()).Unwrap());
            Assert.Empty(Call(HttpMethod.Get, "mailFolders/inbox/messages")["value"]);
            var moved = store.MailMessageSummaries.Find(summary.Id);
            Assert.Equal((string)Assert.Single(Call(HttpMethod.Get, $"mailFolders/{archive["id"]}/messages")["value"])["id"], moved.RemoteId);

            // A deleted message leaves the server.
            mailAccount.MailMessages.MarkMessagesAsDeleted(new[] { summary.Id }, archiveFolder.Id);
            Wait(mainThread.Factory.StartNew(() => mailAccount.SyncFolderClientToServerAsync(archiveFolder.Id, ExecutionPriority.HighUI)).Unwrap());
            Assert.Empty(Call(HttpMethod.Get, $"mailFolders/{archive["id"]}/messages")["value"]);

            // A mail put in the outbox is sent, and then lists in Sent.
            var message = new MimeKit.MimeMessage();
            message.From.Add(new MimeKit.MailboxAddress("Ann", "ann@example.org"));
            message.To.Add(new MimeKit.MailboxAddress("Bob", "bob@example.org"));
            message.Subject = "Lunch on Friday";
            message.Body = new MimeKit.TextPart("plain") { Text = "See you at noon." };
            var stream = new MemoryStream();
            message.WriteTo(stream);
            stream.Position = 0;
            var composed = mailAccount.MailMessages.SaveStreamAsSummary(stream);
            Assert.NotEqual(0UL, mailAccount.MailMessages.MoveToOutbox(composed.Id));
            Wait(mainThread.Factory.StartNew(() => mailAccount.SendOutboxMessages()).Unwrap());
            Assert.Equal("Lunch on Friday", (string)Assert.Single(Call(HttpMethod.Get, "mailFolders/sentitems/messages")["value"])["subject"]);
            Wait(mainThread.Factory.StartNew(() => mailAccount.SynchronizeAsync(CancellationToken.None)).Unwrap());
            Assert.Equal("Lunch on Friday", Assert.Single(store.MailMessageSummaries.Find(MailMessageSummaryColumn.RemoteFolderId, sent.Id)).Subject);
        }

        /// <summary>
        /// The server refuses the account's token: the account goes offline for the refused sign-in and tells its listeners,
        /// the request to sign in again. The wizard's server test tells the refused token too.
        /// </summary>
        [Fact]
        public void A_refused_token_takes_the_account_offline_with_the_request_to_sign_in_again()
        {
            var (application, created, accountServices, _) = AccountFromTheWizard();
            var mailAccount = application.GetMailAccount(created);
            var authenticationError = new ManualResetEventSlim();
            mailAccount.AuthenticationError += (sender, e) => authenticationError.Set();
            server.AccessToken = "at-2";

            Wait(mainThread.Factory.StartNew(() => mailAccount.GoOnlineAsync(CancellationToken.None)).Unwrap());

            Assert.True(authenticationError.Wait(TimeSpan.FromSeconds(60)));
            Assert.Equal(OfflineReason.AuthenticationFailed, mailAccount.OfflineReason);
            var tester = accountServices.GetService<Func<ServerType, OfficeSuite.Mail.Core.Interfaces.IConnectionTester>>()(ServerType.Graph);
            var settings = new OfficeSuite.Mail.Core.MailConnectionSettings(new GraphServerSettings(server.Url, null), true, true, Enumerable.Empty<string>(), true);
            Assert.True(tester.TestAuthenticateAsync(settings, "ann@example.org", "at-1", Enumerable.Empty<string>(), CancellationToken.None).Result.IsAuthenticationError);
            Assert.True(tester.TestAuthenticateAsync(settings, "ann@example.org", "at-2", Enumerable.Empty<string>(), CancellationToken.None).Result.IsSuccessful);
        }

        /// <summary>
        /// The account's contacts and calendar, named "Graph" by the wizard's settings: the address books and a contact come
        /// from the server and a contact made in the Organizer goes up to it; the calendars and an event come from the server
        /// into the calendar store and an event made in the Organizer goes up with its own UID.
        /// </summary>
        [Fact]
        public void A_Microsoft_365_accounts_contacts_and_calendar_bring_the_servers_folders_contact_and_event_and_send_up_new_items()
        {
            var calendarId = (string)Call(HttpMethod.Get, "calendars")["value"][0]["id"];
            var contactFolderId = (string)Call(HttpMethod.Get, "contactFolders")["value"][0]["id"];
            Call(HttpMethod.Post, $"calendars/{calendarId}/events",
                "{\"subject\":\"Planning\",\"start\":{\"dateTime\":\"2026-03-02T09:00:00\",\"timeZone\":\"UTC\"},\"end\":{\"dateTime\":\"2026-03-02T10:00:00\",\"timeZone\":\"UTC\"}}");
            Call(HttpMethod.Post, $"contactFolders/{contactFolderId}/contacts",
                "{\"givenName\":\"Bob\",\"surname\":\"Stone\",\"displayName\":\"Bob Stone\",\"emailAddresses\":[{\"address\":\"bob@example.org\"}],\"mobilePhone\":\"+1 555 0100\"}");
            var (application, created, accountServices, _) = AccountFromTheWizard();
            var kinds = accountServices.GetService<ServiceProviderMap<AccountType>>();

            var contactsServices = kinds[AccountType.Contacts];
            var contactsCommands = contactsServices.GetService<OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Dispatching.IContactsSpooler>();
            Assert.IsType<OfficeSuite.Organizer.Graph.Contacts.GraphContactsAccount>(application.GetAccount<IContactsAccount>(created));
            Wait(contactsCommands.ActivateAsync(CancellationToken.None));
            Wait(contactsCommands.ExecuteCommandAsync(new OfficeSuite.Contacts.Core.Sync.Commands.SyncFolderTreeCommand(), ExecutionPriority.Foreground));
            var contactsStore = contactsServices.GetService<OfficeSuite.Contacts.Storage.Persistence.IContactsAccountDbContext>();
            var addressBook = contactsStore.Folders.AsEnumerable().Single(f => f.RemoteId == contactFolderId);
            Wait(contactsCommands.ExecuteCommandAsync(new OfficeSuite.Contacts.Core.Sync.Commands.SyncFolderServerToClientCommand(addressBook.Id), ExecutionPriority.Foreground));
            var bob = Assert.Single(contactsServices.GetService<OfficeSuite.Contacts.Core.DataProviders.IContactsProvider>().GetByFolderId(addressBook.Id));
            Assert.Equal(("Bob Stone", "bob@example.org"), (bob.DisplayName, Assert.Single(bob.Emails).Email));

            // A contact made here goes up.
            Assert.True(contactsServices.GetService<OfficeSuite.Contacts.Core.Sync.Services.ClientToServer.IClientContactsDataService>().Insert(new OfficeSuite.Contacts.Storage.Entities.Contact
            {
                FolderId = addressBook.Id, ComponentIdentifier = "carol-uid", FirstName = "Carol", DisplayName = "Carol", Type = OfficeSuite.Contacts.VCardParser.Types.Kind.Contact,
            }));
            Wait(contactsCommands.ExecuteCommandAsync(new OfficeSuite.Contacts.Core.Sync.Commands.SyncClientToServerCommand(), ExecutionPriority.Foreground));
            var carol = Call(HttpMethod.Get, $"contactFolders/{contactFolderId}/contacts")["value"].Single(c => (string)c["displayName"] == "Carol");
            Assert.Equal((string)carol["id"], contactsServices.GetService<OfficeSuite.Contacts.Core.DataProviders.IContactsProvider>().GetByComponentIdAndFolder("carol-uid", addressBook.Id).RemoteId);

            var calendarServices = kinds[AccountType.Calendar];
            var calendarCommands = calendarServices.GetService<OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Dispatching.ICalendarSpooler>();
            Assert.IsType<OfficeSuite.Organizer.Graph.Calendar.GraphCalendarAccount>(application.GetAccount<OfficeSuite.Calendar.Core.ICalendarAccount>(created));
            Wait(calendarCommands.ActivateAsync(CancellationToken.None));
            Wait(calendarCommands.ExecuteCommandAsync(new OfficeSuite.Calendar.Core.Sync.Commands.SyncFolderTreeCommand(), ExecutionPriority.Foreground));
            var calendarStore = calendarServices.GetService<OfficeSuite.Calendar.Storage.Persistance.ICalendarAccountDbContext>();
            var calendar = calendarStore.Folders.AsEnumerable().Single(f => f.RemoteId == calendarId);
            Wait(calendarCommands.ExecuteCommandAsync(new OfficeSuite.Calendar.Core.Sync.Commands.SyncFolderServerToClientCommand(calendar.Id), ExecutionPriority.Foreground));
            var planning = Assert.Single(calendarServices.GetService<OfficeSuite.Calendar.Core.DataProviders.IDatasetProvider>().GetByFolderId(calendar.Id)).Root;
            Assert.Equal(("Planning", new DateTime(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc)), (planning.Summary, planning.StartDateTime));

            // An event made here goes up, with its own UID, and takes the server's id.
            var review = new OfficeSuite.Calendar.Storage.Entities.CalendarEvent
            {
                FolderId = calendar.Id, ComponentIdentifier = "review-uid", Summary = "Review", RecurrenceType = OfficeSuite.Calendar.Domain.EventRecurrenceType.Single,
                StartDate = new DateTime(2026, 3, 3, 14, 0, 0).Ticks, EndDate = new DateTime(2026, 3, 3, 15, 0, 0).Ticks, StartDateTimeZoneId = "UTC", EndDateTimeZoneId = "UTC",
            };
            Assert.True(calendarServices.GetService<OfficeSuite.Calendar.Core.Sync.Services.Data.ClientToServer.IClientDatasetService>()
                .Insert(new OfficeSuite.Calendar.Storage.Data.EventDataset(new[] { review }), new OfficeSuite.Calendar.Core.Sync.Services.Data.Options.InsertOptions()));
            Wait(calendarCommands.ExecuteCommandAsync(new OfficeSuite.Calendar.Core.Sync.Commands.SyncClientToServerCommand(), ExecutionPriority.Foreground));
            var reviewOnServer = Call(HttpMethod.Get, $"calendars/{calendarId}/events")["value"].Single(e => (string)e["subject"] == "Review");
            Assert.Equal(new DateTime(2026, 3, 3, 14, 0, 0), (DateTime)reviewOnServer["start"]["dateTime"]);
            Assert.Equal((string)reviewOnServer["id"], calendarServices.GetService<OfficeSuite.Calendar.Core.DataProviders.IDatasetProvider>().GetByComponentIdAndFolder("review-uid", calendar.Id).RemoteId);
        }
    }
}
