using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Credentials;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.Registrations;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Configuration;
using OfficeSuite.Mail.Storage;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.OAuth2;
using OfficeSuite.OAuth2.Providers;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Tests.Helpers;
using OfficeSuite.Tests.Organizer.Storage;
using QuareFen.Telemetry;
using Xunit;
using Account = OfficeSuite.Organizer.Common.Data.Account;
using ListItemId = OfficeSuite.Organizer.Core.Data.ListItemId;
using SearchServiceQuery = OfficeSuite.Organizer.Core.SearchServiceQuery;
using IServiceProvider = OfficeSuite.DependencyInjection.IServiceProvider;

namespace OfficeSuite.Tests.Mail
{
    /// <summary>
    /// A mail account as the Organizer's container makes it: the application's core and mail services
    /// (AddOrganizerCoreApplicationServices, AddMailCoreApplicationServices), the organizer account's core
    /// services (AddOrganizerCoreOrganizerAccountServices), the account's scope (AddCoreMailAccountServices with the IMAP
    /// command handlers) and the account resolved for its stored kind (CreateMailAccount), against Debian's
    /// dovecot on 127.0.0.1. The test adds what the program's own registrations give (settings, logger,
    /// storage, the main thread).
    /// </summary>
    [Collection("ServiceLocator")]
    public class MailAccountRegistrationTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();
        private readonly Account account = new Account(6, "5f0c2d1e-0000-4000-8000-000000000006");
        private readonly Nito.AsyncEx.AsyncContextThread mainThread = new Nito.AsyncEx.AsyncContextThread();

        public void Dispose()
        {
            mainThread.Dispose();
            fixture.Dispose();
        }

        private sealed class MemoryCredentialsStore : ICredentialsStore
        {
            private readonly Dictionary<string, NetworkCredential> credentials = new Dictionary<string, NetworkCredential>();

            public bool SaveCredentials(string username, string password, string credentialId)
            {
                credentials[credentialId] = new NetworkCredential(username, password);
                return true;
            }

            public bool DeleteCredentials(string credentialId) => credentials.Remove(credentialId);

            public NetworkCredential GetCredentials(string credentialId) => credentials.TryGetValue(credentialId, out var credential) ? credential : null;
        }

        /// <summary>
        /// The user of the free tier: the tests stay behind the premium checks.
        /// </summary>
        internal sealed class FreeUserManager : IUserManager, IUser
        {
            public IUser User => this;
            public SubscriptionType SubscriptionType => SubscriptionType.Free;
            public event EventHandler<SubscriptionTypeChangedEventArgs> SubscriptionTypeChanged { add { } remove { } }
        }

        private sealed class ImapSettings : IImapSettings
        {
            public bool EnableImapProtocolLog => false;
            public bool UseLegacyImapSpooler => false;
            public int NumberOfImapWorkers => 1;
        }

        private sealed class CalendarSettings : OfficeSuite.Calendar.Core.Configuration.ICalendarSettings
        {
            public bool AutoRespondToInvitations => false;
            public string AutoRespondToInvitationsDeclineComment => string.Empty;
            public string AutoRespondToInvitationsAcceptComment => string.Empty;
            public int AutoRespondToInvitationsAcceptMaxConflicts => 0;
            public bool SyncSharedCalendars => false;
        }

        /// <summary>
        /// The program's main thread: callbacks run on a thread of its own.
        /// </summary>
        internal sealed class MainThreadDispatcher(Nito.AsyncEx.AsyncContextThread thread) : IDispatcher
        {
            public Task InvokeAsync(Action callback) => thread.Factory.StartNew(callback);
            public Task InvokeAsync(Action callback, DispatcherPriority priority) => InvokeAsync(callback);
            public Task<T> InvokeAsync<T>(Func<T> callback) => thread.Factory.StartNew(callback);
            public Task<T> InvokeAsyncIfNecessary<T>(Func<T> callback) => CheckAccess() ? Task.FromResult(callback()) : InvokeAsync(callback);
            public bool CheckAccess() => Nito.AsyncEx.AsyncContext.Current == thread.Context;
            public void VerifyAccess() { if (!CheckAccess()) throw new InvalidOperationException("Not on the main thread."); }
        }

        /// <summary>
        /// The IMAP account of ann at the local dovecot, made by the registration.
        /// </summary>
        /// <summary>
        /// The application's core and mail services as the Organizer's container joins them, with what the program's own
        /// registrations give.
        /// </summary>
        internal static ApplicationServiceScope ApplicationServices(StorageFixture fixture, Nito.AsyncEx.AsyncContextThread mainThread, bool credentialsInMemory = true)
        {
            var scope = ServiceScope.CreateApplicationScope();
            scope.AddOrganizerCoreApplicationServices();
            IServiceCollection services = scope.Services;
            services.AddSingleton<ILogger>(fixture.Logger);
            services.AddSingleton<IGlobalSettings>(fixture.Settings);
            services.AddSingleton<ITelemetry, NullTelemetry>();
            services.AddSingleton<IImapSettings>(new ImapSettings());
            services.AddSingleton<OfficeSuite.Calendar.Core.Configuration.ICalendarSettings>(new CalendarSettings());
            services.AddSingleton<IDispatcher>(new MainThreadDispatcher(mainThread));
            services.AddSingleton<IOAuthRedirectUrlProvider, OAuthRedirectUrlProvider>();
            services.AddOAuth2Services();
            services.AddApplicationOrganizerStorageServices();
            // In place of 071's CredentialsStore, on Windows' credential manager (advapi32), which Mono lacks.
            if (credentialsInMemory)
                services.AddSingleton<ICredentialsStore>(new MemoryCredentialsStore());
            services.AddSingleton<IUserManager>(new FreeUserManager());
            scope.AddMailCoreApplicationServices();
            // The Organizer's presentation services (005), which the composition root adds after the mail core (the
            // indexers' word extractor among them); the test's main thread and free user stay in place of the window's.
            services.AddOrganizerPresentationServices();
            services.AddSingleton<IDispatcher>(new MainThreadDispatcher(mainThread));
            services.AddSingleton<IUserManager>(new FreeUserManager());
            return scope;
        }

        private (IServiceProvider Provider, IMailAccount Account) ImapAccount(DovecotServer mail, string password)
        {
            var scope = ApplicationServices(fixture, mainThread);
            IServiceProvider provider = null;
            scope.CreateChildScope<IOrganizerAccount>(organizerScope =>
            {
                organizerScope.AddOrganizerCoreOrganizerAccountServices(isExchange: false);
                organizerScope.AddMailStorageOrganizerAccountServices();
                var accountServices = organizerScope.Services;
                accountServices.AddSingleton<Account>(account);
                accountServices.AddSingleton<IAccountSettingsDbContext>(sp => new AccountSettingsDbContext(
                    new DataSource(sp.GetService<IStorageFileProvider>().GetAccountStoreFileName(account, DbContextType.AccountSettingsStore, "main"), "AccountSettingsStore"),
                    DataConnectionOptions.Blocking, sp.GetService<ILogger>()));
                accountServices.AddSingleton<IAccountSettingsService, AccountSettingsService>();
                accountServices.AddSingleton<IAccountEmailAddressService, AccountEmailAddressService>();
                accountServices.AddSingleton<IOAuthAccessTokenProvider, OAuthAccessTokenProvider>();
                accountServices.AddSingleton<IAccessToken, AccessTokenSource>();
                provider = organizerScope.CreateChildScope<IMailAccount>(mailScope =>
                {
                    mailScope.AddCoreMailAccountServices(new MailAccountScopeRegistrationContext(MailAccountType.Imap));
                    var handlers = new CommandHandlerMapRegistrator();
                    handlers.RegisterImapCommandHandlerMappings();
                    mailScope.Services.AddSingleton(handlers.BuildProvider());
                    // 073's account registration gives an IMAP account its MailAccountIndexer.
                    mailScope.Services.AddSingleton<IMailAccountIndexer, OfficeSuite.Mail.Wpf.Services.MailAccountIndexer>();
                });
            });

            Directory.CreateDirectory(fixture.FileProvider.GetFolderFullPath(account));
            Assert.All(new AccountSettingsStoreMigrationService(account, provider.GetService<IDbConnectionProvider>(), fixture.Logger, fixture.FileProvider).MigrateToLatest(), r => Assert.True(r.IsSuccessful));
            Assert.All(new MailAccountStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest(), r => Assert.True(r.IsSuccessful));
            Assert.All(new MailAccountIndexMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest(), r => Assert.True(r.IsSuccessful));
            var settings = provider.GetService<IAccountSettingsService>();
            settings.SetValue(MailAccountSettingsDefinitions.MailAccountType, MailAccountType.Imap);
            settings.SetValue(MailAccountSettingsDefinitions.MailAddress, "ann@example.org");
            ServerSettings(settings, mail);
            provider.GetService<IAccountCredentials>().SaveIncomingCredentials("ann", password);
            provider.GetService<IAccountCredentials>().SaveOutgoingCredentials("ann", password);

            // The program makes its accounts on its main thread, which their dispatchers belong to.
            return (provider, mainThread.Factory.StartNew(() => provider.CreateMailAccount(account)).Result);
        }

        /// <summary>
        /// The account's IMAP and submission servers: the local dovecot, without TLS.
        /// </summary>
        internal static void ServerSettings(IAccountSettingsService settings, DovecotServer mail)
        {
            settings.SetValue(MailAccountSettingsDefinitions.IncomingServerAddress, "127.0.0.1");
            settings.SetValue(MailAccountSettingsDefinitions.IncomingServerPort, mail.ImapPort);
            settings.SetValue(MailAccountSettingsDefinitions.IncomingSecureConnection, MailSecureSocketOptions.None);
            settings.SetValue(MailAccountSettingsDefinitions.OutgoingServerAddress, "127.0.0.1");
            settings.SetValue(MailAccountSettingsDefinitions.OutgoingServerPort, mail.SubmissionPort);
            settings.SetValue(MailAccountSettingsDefinitions.OutgoingSecureConnection, MailSecureSocketOptions.None);
        }

        internal static MailKit.Net.Imap.ImapClient Deliver(DovecotServer mail, string subject)
        {
            var client = new MailKit.Net.Imap.ImapClient();
            client.Connect("127.0.0.1", mail.ImapPort, MailKit.Security.SecureSocketOptions.None);
            client.Authenticate("ann", "secret");
            var message = new MimeKit.MimeMessage();
            message.From.Add(new MimeKit.MailboxAddress("Bob", "bob@example.org"));
            message.To.Add(new MimeKit.MailboxAddress("Ann", "ann@example.org"));
            message.Subject = subject;
            message.Body = new MimeKit.TextPart("plain") { Text = "The minutes are attached in the next mail." };
            client.Inbox.Append(new MailKit.AppendRequest(message));
            return client;
        }

        internal static void GoOnline(Nito.AsyncEx.AsyncContextThread mainThread, IMailAccount mailAccount)
        {
            var online = new ManualResetEventSlim();
            mailAccount.NetworkStatusChanged += (sender, e) =>
            {
                if (mailAccount.NetworkStatus == OfficeSuite.Organizer.Common.NetworkStatus.Online)
                    online.Set();
            };
            mainThread.Factory.StartNew(() => mailAccount.GoOnlineAsync(CancellationToken.None)).Unwrap().Wait();
            Assert.True(online.Wait(TimeSpan.FromSeconds(60)));
        }

        /// <summary>
        /// A call while another synchronisation runs (going online starts one) returns at once, so the test asks again
        /// until one has run and done holds (for a minute at most).
        /// </summary>
        private static void SynchronizeUntil(Nito.AsyncEx.AsyncContextThread mainThread, IMailAccount mailAccount, Func<bool> done)
        {
            for (var deadline = DateTime.UtcNow.AddSeconds(60); ; Thread.Sleep(200))
            {
                Assert.True(mainThread.Factory.StartNew(() => mailAccount.SynchronizeAsync(CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(60)));
                if (done() || DateTime.UtcNow > deadline)
                    return;
            }
        }

        private static bool InboxHasMail(IMailAccountDbContext store) =>
            store.Folders.AsEnumerable().Any(f => f.RemoteName == "INBOX" && f.UidValidity > 0 && store.MailMessageSummaries.Find(MailMessageSummaryColumn.RemoteFolderId, f.Id).Any());

        [Fact]
        public void ImapAccount_FromTheRegistration_SynchronizesAndReadsTheDeliveredMessage()
        {
            using var mail = new DovecotServer();
            using var other = Deliver(mail, "Minutes of Monday");
            var (provider, mailAccount) = ImapAccount(mail, "secret");
            Assert.IsType<ImapMailAccount>(mailAccount);
            GoOnline(mainThread, mailAccount);

            var store = provider.GetService<IMailAccountDbContext>();
            SynchronizeUntil(mainThread, mailAccount, () => InboxHasMail(store));
            var inbox = store.Folders.AsEnumerable().Single(f => f.RemoteName == "INBOX" && f.UidValidity > 0);
            var summary = Assert.Single(store.MailMessageSummaries.Find(MailMessageSummaryColumn.RemoteFolderId, inbox.Id));
            var message = mailAccount.MailMessageLoader.LoadAsync(summary.Id).Result;
            Assert.Equal("Minutes of Monday", message.Subject);
            Assert.Contains("The minutes are attached", mailAccount.MailMessageLoader.LoadHtmlBody(message));

            var found = ((ImapMailAccount)mailAccount).Search.SearchEmailsAsync(new SearchOptions { SearchText = "monday", Columns = OfficeSuite.Mail.Core.Enums.SearchColumns.Subject }).Result;
            Assert.Equal(new[] { (int)summary.Id }, found);

            // A flag set locally reaches the server at the next synchronisation.
            mailAccount.MailMessages.SetFlags(new[] { summary.Id }, MailMessageFlags.Flagged);
            bool Flagged()
            {
                other.Inbox.Open(MailKit.FolderAccess.ReadOnly);
                return other.Inbox.Fetch(0, -1, new MailKit.FetchRequest(MailKit.MessageSummaryItems.Flags)).Single().Flags.Value.HasFlag(MailKit.MessageFlags.Flagged);
            }
            SynchronizeUntil(mainThread, mailAccount, Flagged);
            Assert.True(Flagged());
            mainThread.Factory.StartNew(() => mailAccount.GoOfflineAsync(OfflineReason.UserRequested, CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30));
            mailAccount.Dispose();
        }

        /// <summary>
        /// The mail list's search (073's MailMessagesVirtualCollectionViewManager): the SQL that its SearchFolderHighlights
        /// builds from the search text runs through the account's IAccount.Search on the account's index store.
        /// </summary>
        [Fact]
        public void ImapAccount_FromTheRegistration_SearchFindsTheMessageWhoseIndexedSubjectHoldsTheWord()
        {
            using var mail = new DovecotServer();
            var (provider, mailAccount) = ImapAccount(mail, "secret");
            var store = provider.GetService<IMailAccountDbContext>();
            var inbox = new Folder { Name = "INBOX" };
            store.Folders.Insert(inbox);
            var monday = new MailMessageSummary { FolderId = inbox.Id, Subject = "Minutes of Monday" };
            var budget = new MailMessageSummary { FolderId = inbox.Id, Subject = "Budget for March" };
            store.MailMessageSummaries.Insert(new[] { monday, budget });
            provider.GetService<IMailAccountIndexDbContext>().SubjectIndexes.Insert(new[]
            {
                new MailMessageSubjectIndex { EntityId = monday.Id, Content = monday.Subject },
                new MailMessageSubjectIndex { EntityId = budget.Id, Content = budget.Subject }
            });
            var options = new OfficeSuite.Organizer.Wpf.Data.SearchOptions { SearchText = "monday" };
            var sql = new OfficeSuite.Organizer.Wpf.Services.SearchFolderHighlights(fixture.Logger, options).BuildSearchQuery(options.SearchText, new OfficeSuite.Mail.QueryLanguage.Mail.SqlQueryVisitor()).SqlQuery;
            var query = new SearchServiceQuery(options.SearchText, sql, null);
            Func<Account, ulong, ListItemId> item = (a, id) => new ListItemId(a, (int)id);

            var search = ((IAccount)mailAccount).Search;

            Assert.Equal(new[] { (int)monday.Id }, search.SearchAsync(query, LogicalOperator.And, item).Result.Select(i => i.Id));
            Assert.Equal(new[] { (int)monday.Id }, search.SatisfiesSearch(new[] { item(account, budget.Id), item(account, monday.Id) }, query, LogicalOperator.And, item).Select(i => i.Id));
            mailAccount.Dispose();
        }

        /// <summary>
        /// The account's indexer, started with its local services: a message that a folder sync stores after the indexer's
        /// first pass (three seconds after its start) is indexed, the account tells of it for the search lists, and the mail
        /// list's search finds it by its subject and its sender.
        /// </summary>
        [Fact]
        public void ImapAccount_WithItsIndexer_IndexesTheMessageThatTheFolderSyncStores()
        {
            using var mail = new DovecotServer();
            var (provider, mailAccount) = ImapAccount(mail, "secret");
            var indexed = new ManualResetEventSlim();
            mailAccount.MailMessagesIndexed += (sender, e) => { if (e.Messages.Any(m => m.Subject == "Minutes of Monday")) indexed.Set(); };
            mainThread.Factory.StartNew(() => mailAccount.StartLocalServicesAsync(CancellationToken.None)).Unwrap().Wait();
            // The indexer's first pass, over the empty store.
            Thread.Sleep(4000);
            using var other = Deliver(mail, "Minutes of Monday");
            GoOnline(mainThread, mailAccount);
            var store = provider.GetService<IMailAccountDbContext>();
            SynchronizeUntil(mainThread, mailAccount, () => InboxHasMail(store));

            Assert.True(indexed.Wait(TimeSpan.FromSeconds(30)));
            int Found(string text)
            {
                var options = new OfficeSuite.Organizer.Wpf.Data.SearchOptions { SearchText = text };
                var sql = new OfficeSuite.Organizer.Wpf.Services.SearchFolderHighlights(fixture.Logger, options).BuildSearchQuery(text, new OfficeSuite.Mail.QueryLanguage.Mail.SqlQueryVisitor()).SqlQuery;
                return ((IAccount)mailAccount).Search.SearchAsync(new SearchServiceQuery(text, sql, null), LogicalOperator.And, (a, id) => new ListItemId(a, (int)id)).Result.Count();
            }
            // By its subject and by its sender's name.
            Assert.Equal(1, Found("monday"));
            Assert.Equal(1, Found("bob"));
            mainThread.Factory.StartNew(() => mailAccount.StopLocalServicesAsync(CancellationToken.None)).Unwrap().Wait();
            mainThread.Factory.StartNew(() => mailAccount.GoOfflineAsync(OfflineReason.UserRequested, CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30));
            mailAccount.Dispose();
        }

        [Fact]
        public void ImapAccount_OpeningTheInboxAsTheFolderTreeDoes_PushesAFlagSetLocallyToTheServer()
        {
            using var mail = new DovecotServer();
            using var other = Deliver(mail, "Budget for March");
            var (provider, mailAccount) = ImapAccount(mail, "secret");
            GoOnline(mainThread, mailAccount);
            var store = provider.GetService<IMailAccountDbContext>();
            SynchronizeUntil(mainThread, mailAccount, () => InboxHasMail(store));
            var inbox = store.Folders.AsEnumerable().Single(f => f.RemoteName == "INBOX" && f.UidValidity > 0);
            var summary = Assert.Single(store.MailMessageSummaries.Find(MailMessageSummaryColumn.RemoteFolderId, inbox.Id));

            // 073's folder tree opens the account's inbox when its root is selected: the folder's
            // local changes go to the server then.
            mailAccount.MailMessages.SetFlags(new[] { summary.Id }, MailMessageFlags.Flagged);
            Assert.True(mainThread.Factory.StartNew(() => mailAccount.OpenInbox()).Unwrap().Wait(TimeSpan.FromSeconds(60)));

            other.Inbox.Open(MailKit.FolderAccess.ReadOnly);
            Assert.True(other.Inbox.Fetch(0, -1, new MailKit.FetchRequest(MailKit.MessageSummaryItems.Flags)).Single().Flags.Value.HasFlag(MailKit.MessageFlags.Flagged));
            mainThread.Factory.StartNew(() => mailAccount.GoOfflineAsync(OfflineReason.UserRequested, CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30));
            mailAccount.Dispose();
        }

        /// <summary>
        /// A server whose personal namespace is "INBOX." (the other folders under INBOX): the account's root, which its
        /// folder structure makes, stays over the folder syncs, with the INBOX under it.
        /// </summary>
        [Fact]
        public void ImapAccount_OnAServerWhoseNamespaceIsINBOX_KeepsItsRootOverTheFolderSyncs()
        {
            using var mail = new DovecotServer(namespacePrefix: "INBOX.");
            var (provider, mailAccount) = ImapAccount(mail, "secret");
            int syncs = 0;
            mailAccount.IsSynchronizingChanged += (sender, e) => { if (!mailAccount.IsSynchronizing) Interlocked.Increment(ref syncs); };
            GoOnline(mainThread, mailAccount);
            SynchronizeUntil(mainThread, mailAccount, () => Volatile.Read(ref syncs) >= 2);

            var folders = provider.GetService<IMailAccountDbContext>().Folders.AsEnumerable().ToList();
            var root = Assert.Single(folders, f => f.IsAccountRoot());
            Assert.Equal("ann@example.org", root.Name);
            Assert.Equal(root.Id, folders.Single(f => f.RemoteName == "INBOX").ParentFolderId);
            mainThread.Factory.StartNew(() => mailAccount.GoOfflineAsync(OfflineReason.UserRequested, CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30));
            mailAccount.Dispose();
        }

        [Fact]
        public void ImapAccount_FromTheRegistration_SendsTheMessageInItsOutbox_AndItReachesTheServer()
        {
            using var sink = new SmtpSink();
            using var mail = new DovecotServer(sink.Port);
            var (provider, mailAccount) = ImapAccount(mail, "secret");
            GoOnline(mainThread, mailAccount);
            // The first synchronisation brings the server's folders and makes the account's outbox.
            Assert.True(mainThread.Factory.StartNew(() => mailAccount.SynchronizeAsync(CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(60)));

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
            Assert.True(mainThread.Factory.StartNew(() => mailAccount.SynchronizeAsync(CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(60)));

            var received = sink.WaitForMessage(TimeSpan.FromSeconds(10));
            Assert.Contains("Subject: Lunch on Friday", received);
            Assert.Contains("See you at noon.", received);
            mainThread.Factory.StartNew(() => mailAccount.GoOfflineAsync(OfflineReason.UserRequested, CancellationToken.None)).Unwrap().Wait(TimeSpan.FromSeconds(30));
            mailAccount.Dispose();
        }

        [Fact]
        public void ImapAccount_FromTheRegistration_WithAWrongPassword_EndsOfflineForTheFailedSignIn()
        {
            using var mail = new DovecotServer();
            var (_, mailAccount) = ImapAccount(mail, "wrong");
            var authenticationError = new ManualResetEventSlim();
            mailAccount.AuthenticationError += (sender, e) => authenticationError.Set();

            mainThread.Factory.StartNew(() => mailAccount.GoOnlineAsync(CancellationToken.None)).Unwrap().Wait();

            Assert.True(authenticationError.Wait(TimeSpan.FromSeconds(60)));
            Assert.False(mailAccount.IsOnline);
            Assert.Equal(OfflineReason.AuthenticationFailed, mailAccount.OfflineReason);
            mailAccount.Dispose();
        }

        /// <summary>
        /// The account settings' server test, through the testers the registration maps by server kind.
        /// </summary>
        [Fact]
        public void ConnectionTesters_SignInAtTheServer_AndTellAWrongPasswordFromAnUnreachableServer()
        {
            using var mail = new DovecotServer();
            var (provider, mailAccount) = ImapAccount(mail, "secret");
            var testers = provider.GetService<Func<ServerType, OfficeSuite.Mail.Core.Interfaces.IConnectionTester>>();
            MailConnectionSettings Settings(ServerType type, int port) =>
                new MailConnectionSettings(new MailServerSettings(type, "127.0.0.1", port, MailSecureSocketOptions.None), true, false, Enumerable.Empty<string>(), true);
            var none = Enumerable.Empty<string>();

            Assert.True(testers(ServerType.Imap).TestAuthenticateAsync(Settings(ServerType.Imap, mail.ImapPort), "ann", "secret", none, CancellationToken.None).Result.IsSuccessful);
            Assert.True(testers(ServerType.Pop3).TestAuthenticateAsync(Settings(ServerType.Pop3, mail.Pop3Port), "ann", "secret", none, CancellationToken.None).Result.IsSuccessful);
            Assert.True(testers(ServerType.Smtp).TestAuthenticateAsync(Settings(ServerType.Smtp, mail.SubmissionPort), "ann", "secret", none, CancellationToken.None).Result.IsSuccessful);

            var refused = testers(ServerType.Imap).TestAuthenticateAsync(Settings(ServerType.Imap, mail.ImapPort), "ann", "wrong", none, CancellationToken.None).Result;
            Assert.False(refused.IsSuccessful);
            Assert.True(refused.IsAuthenticationError);

            var unreachable = testers(ServerType.Pop3).TestConnectAsync(Settings(ServerType.Pop3, 1), none, CancellationToken.None).Result;
            Assert.False(unreachable.IsSuccessful);
            Assert.False(unreachable.IsAuthenticationError);
            mailAccount.Dispose();
        }
    }
}
