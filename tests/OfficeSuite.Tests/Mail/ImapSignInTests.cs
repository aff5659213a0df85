using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Credentials;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.EventArguments;
using OfficeSuite.Mail.Core.Imap;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Mail.Core.Imap.Handlers;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Mail.Core.Smtp;
using OfficeSuite.Mail.Storage;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Migrations;
using OfficeSuite.OAuth2;
using OfficeSuite.OAuth2.Providers;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Tests.Helpers;
using OfficeSuite.Tests.Organizer.Storage;
using QuareFen.Telemetry;
using Xunit;
using Account = OfficeSuite.Organizer.Common.Data.Account;
using IServiceProvider = OfficeSuite.DependencyInjection.IServiceProvider;

namespace OfficeSuite.Tests.Mail
{
    /// <summary>
    /// The IMAP sign-in of a mail account at Debian's dovecot on 127.0.0.1: the server and its security come from the
    /// account's settings store, the user name and password from the account's mail credentials.
    /// </summary>
    [Collection("ServiceLocator")]
    public class ImapSignInTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();
        private readonly Account account = new Account(4, "5f0c2d1e-0000-4000-8000-000000000004");
        private readonly List<MailOperationState> states = new List<MailOperationState>();

        /// <summary>
        /// The Windows credential vault is not there under Mono: the credentials live in memory for the test.
        /// </summary>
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

        public void Dispose()
        {
            mainThread.Dispose();
            fixture.Dispose();
        }

        private (ImapConnector Connector, ImapConnection Connection) SignInServices(DovecotServer mail, string password)
        {
            var provider = AccountServices(mail, password, null);
            var connection = provider.GetService<ImapConnection>();
            var connector = new ImapConnector(fixture.Logger, connection, null, provider.GetService<IAccountSettingsService>(), provider.GetService<IOAuthAccessTokenProvider>(),
                provider.GetService<ICertificatesSettingsHelper>(), provider.GetService<IAccountCredentials>(), System.Reactive.Observer.Create<MailOperationStateChangedEventArgs>(e => states.Add(e.State)));
            return (connector, connection);
        }

        /// <summary>
        /// The account's services in its own scope below the application's, its settings at the local dovecot; with
        /// <paramref name="accountServices"/>, what a test adds to the account's scope.
        /// </summary>
        private IServiceProvider AccountServices(DovecotServer mail, string password, Action<IServiceScope<IOrganizerAccount>> accountServices)
        {
            var scope = ServiceScope.CreateApplicationScope();
            IServiceCollection services = scope.Services;
            services.AddSingleton<ILogger>(fixture.Logger);
            services.AddSingleton<IGlobalSettings>(fixture.Settings);
            services.AddSingleton<ITelemetry, NullTelemetry>();
            services.AddSingleton<IOAuthRedirectUrlProvider, OAuthRedirectUrlProvider>();
            services.AddOAuth2Services();
            services.AddApplicationOrganizerStorageServices();
            services.AddSingleton<Account>(account);
            services.AddSingleton<IAccountSettingsDbContext>(sp => new AccountSettingsDbContext(
                new DataSource(sp.GetService<IStorageFileProvider>().GetAccountStoreFileName(account, DbContextType.AccountSettingsStore, "main"), "AccountSettingsStore"),
                DataConnectionOptions.Blocking, sp.GetService<ILogger>()));
            services.AddSingleton<IAccountSettingsService, AccountSettingsService>();
            services.AddSingleton<IOAuthAccessTokenProvider, OAuthAccessTokenProvider>();
            services.AddSingleton<ICredentialsStore>(new MemoryCredentialsStore());
            services.AddTransient<IMailCredentialsManager, MailCredentialsManager>();
            services.AddTransient<IAccountCredentials, AccountCredentials>();
            services.AddTransient<ICertificatesSettingsHelper, CertificatesSettingsHelper>();
            services.AddSingleton<ImapConnection>();
            // The account's indexer, to which the folder syncs hand the messages that they store (nothing here searches).
            services.AddSingleton<IMailAccountIndexer, OfficeSuite.Mail.Core.Indexing.NullMailAccountIndexer>();
            IServiceProvider provider = accountServices == null ? scope.BuildContainer().ServiceProvider : scope.CreateChildScope(accountServices);

            Directory.CreateDirectory(fixture.FileProvider.GetFolderFullPath(account));
            Assert.All(new AccountSettingsStoreMigrationService(account, provider.GetService<IDbConnectionProvider>(), fixture.Logger, fixture.FileProvider).MigrateToLatest(), r => Assert.True(r.IsSuccessful));
            var settings = provider.GetService<IAccountSettingsService>();
            settings.SetValue(MailAccountSettingsDefinitions.IncomingServerAddress, "127.0.0.1");
            settings.SetValue(MailAccountSettingsDefinitions.IncomingServerPort, mail.ImapPort);
            settings.SetValue(MailAccountSettingsDefinitions.IncomingSecureConnection, MailSecureSocketOptions.None);
            provider.GetService<IAccountCredentials>().SaveIncomingCredentials("ann", password);
            return provider;
        }

        /// <summary>
        /// The account's IMAP spooler as its scope joins it: its connector signs in on the spooler's thread and reports
        /// its states to the spooler.
        /// </summary>
        private ImapSpooler Spooler(DovecotServer mail, string password)
        {
            Directory.CreateDirectory(fixture.FileProvider.GetFolderFullPath(account));
            Assert.All(new MailAccountStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest(), r => Assert.True(r.IsSuccessful));
            var provider = AccountServices(mail, password, scope =>
            {
                scope.AddMailStorageOrganizerAccountServices();
                var services = scope.Services;
                services.AddSingletonObservableSubjectRegistration<MailOperationStateChangedEventArgs>();
                services.AddSingletonObservableSubjectRegistration<UnseenMessagesCreatedEventArgs>();
                services.AddSingletonObservableSubjectRegistration<FolderSynchronizationCompletedEventArgs>();
                services.AddSingleton<IDispatcher, InlineDispatcher>();
                services.AddSingleton<IInboundConnection>(sp => sp.GetService<ImapConnection>());
                services.AddSingleton<IInboundConnectionConnector>(sp => new ImapConnector(fixture.Logger, sp.GetService<IInboundConnection>(), null, sp.GetService<IAccountSettingsService>(),
                    sp.GetService<IOAuthAccessTokenProvider>(), sp.GetService<ICertificatesSettingsHelper>(), sp.GetService<IAccountCredentials>(), sp.GetService<IObserver<MailOperationStateChangedEventArgs>>()));
                services.AddSingleton<ImapSpooler>();
                services.AddSingleton<IUnsolicitedMessageQueueDispatcher>(sp => sp.GetService<ImapSpooler>());
                services.AddTransient<IIdleListener, ImapIdleListener>();
                services.AddTransient<Func<RemoteFolder, ExecuteUnsolicitedMessageQueueCommand>>(sp => folder => new ExecuteUnsolicitedMessageQueueCommand(folder, sp.GetService<IInboundConnection>()));
            });
            return provider.GetService<ImapSpooler>();
        }

        private sealed class InlineDispatcher : IDispatcher
        {
            public Task InvokeAsync(Action callback) { callback(); return Task.CompletedTask; }
            public Task InvokeAsync(Action callback, DispatcherPriority priority) => InvokeAsync(callback);
            public Task<T> InvokeAsync<T>(Func<T> callback) => Task.FromResult(callback());
            public Task<T> InvokeAsyncIfNecessary<T>(Func<T> callback) => Task.FromResult(callback());
            public bool CheckAccess() => true;
            public void VerifyAccess() { }
        }

        /// <summary>
        /// The account's IMAP client, signed in, its store migrated, with an Inbox folder that names the server's INBOX.
        /// </summary>
        private (IServiceProvider Provider, IImapClient Client, Folder Inbox) SyncServices(DovecotServer mail, Action<IServiceCollection> accountServices = null)
        {
            Directory.CreateDirectory(fixture.FileProvider.GetFolderFullPath(account));
            Assert.All(new MailAccountStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest(), r => Assert.True(r.IsSuccessful));
            var provider = AccountServices(mail, "secret", scope =>
            {
                scope.AddMailStorageOrganizerAccountServices();
                scope.Services.AddSingleton<IAccessToken, AccessTokenSource>();
                scope.Services.AddSingletonObservableSubjectRegistration<OfficeSuite.Organizer.Core.EventArguments.SpoolerFolderSynchronizationCompleted>();
                scope.Services.AddTransient<Func<string, MailKit.IProtocolLogger>>(sp => name => new MailKit.NullProtocolLogger());
                scope.Services.AddTransient<Func<MailKit.Net.Imap.ImapFolderConstructorArgs, MailKit.Net.Imap.ImapFolder>>(sp => args => new RemoteFolder(fixture.Logger, args));
                accountServices?.Invoke(scope.Services);
            });
            var client = provider.GetService<ImapClientImpl>(DependencyOverride.With<IThreadIdentity>(new SpoolerContextThread("ann", fixture.Logger, null)),
                DependencyOverride.With<IAuthenticationInfo>(provider.GetService<MailAuthenticationInfo>(DependencyOverride.With(MailConnectionDirection.Incoming))));
            client.Connect(CancellationToken.None);
            client.AuthenticateAsync(CancellationToken.None).Wait();
            var inbox = new Folder { Name = "Inbox", RemoteName = "INBOX", FolderAttributes = MailFolderAttributes.Inbox };
            provider.GetService<IMailAccountDbContext>().Folders.Insert(inbox);
            return (provider, client, inbox);
        }

        /// <summary>
        /// Delivers a message to ann's INBOX as another client would, and gives a client for looking at the server.
        /// </summary>
        private static MailKit.Net.Imap.ImapClient Deliver(DovecotServer mail, string subject)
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

        /// <summary>
        /// Runs a command through its handler as the account's container makes it.
        /// </summary>
        private static void Run<THandler, TCommand>(IServiceProvider provider, IImapClient client, TCommand command)
            where THandler : OfficeSuite.Organizer.Core.Sync.CommandHandlers.ICommandHandler<TCommand, ImapCommandExecutionContext>
            where TCommand : OfficeSuite.Organizer.Core.Sync.Commands.ICommand
            => provider.GetService<THandler>()
                .Execute(command, new ImapCommandExecutionContext(client), CancellationToken.None, CancellationToken.None).Wait();

        [Fact]
        public void SyncServerToClient_StoresTheMessagesDeliveredToTheServerWithTheirParts()
        {
            using var mail = new DovecotServer();
            using var other = Deliver(mail, "Minutes of Monday");
            var (provider, client, inbox) = SyncServices(mail);

            Run<SyncFolderServerToClientCommandHandler, SyncFolderServerToClientCommand>(provider, client, new SyncFolderServerToClientCommand((int)inbox.Id, true));

            var store = provider.GetService<IMailAccountDbContext>();
            var summary = Assert.Single(store.MailMessageSummaries.Find(MailMessageSummaryColumn.RemoteFolderId, inbox.Id));
            Assert.Equal("Minutes of Monday", summary.Subject);
            Assert.Equal("1", summary.RemoteId);
            Assert.Equal(MailMessageFlags.None, summary.OriginalFlags);
            var part = Assert.Single(store.MailMessageParts.Find(MailMessagePartColumn.SummaryId, summary.Id));
            Assert.Equal("plain", part.ContentMediaSubType);
            client.Disconnect(true);
        }

        /// <summary>
        /// The account's IMAP spooler chain as the account's scope joins it: the spooler's own thread, one spool worker
        /// with its IMAP client on a dispatcher thread of its own, the folder and account queues, and the IMAP command
        /// handlers.
        /// </summary>
        private (IServiceProvider Provider, IImapSpooler Spooler, Folder Inbox) SpoolerChain(DovecotServer mail, string password = "secret", Action<IServiceCollection> accountServices = null)
        {
            Directory.CreateDirectory(fixture.FileProvider.GetFolderFullPath(account));
            Assert.All(new MailAccountStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest(), r => Assert.True(r.IsSuccessful));
            var provider = AccountServices(mail, password, scope =>
            {
                scope.AddMailStorageOrganizerAccountServices();
                var services = scope.Services;
                services.AddSingleton<IAccessToken, AccessTokenSource>();
                services.AddSingleton<IDispatcher, InlineDispatcher>();
                services.AddTransient<Func<string, MailKit.IProtocolLogger>>(sp => name => new MailKit.NullProtocolLogger());
                services.AddTransient<Func<MailKit.Net.Imap.ImapFolderConstructorArgs, MailKit.Net.Imap.ImapFolder>>(sp => args => new RemoteFolder(fixture.Logger, args));
                services.AddSingletonObservableSubjectRegistration<OfficeSuite.Organizer.Core.EventArguments.SpoolerFolderSynchronizationCompleted>();
                services.AddTransient<Func<string, OfficeSuite.Organizer.Core.Threading.IDispatcherThread>>(sp => name => new OfficeSuite.Organizer.Core.Threading.DispatcherThread(name));
                services.AddSingleton<IImapSpoolerContextThread>(sp => sp.GetService<ImapSpoolerContextThread>(ConstructorParameterOverride.With("name", "ann")));
                services.AddSingleton<IImapSpoolerDispatcher>(sp => sp.GetService<IImapSpoolerContextThread>());
                services.AddSingleton<IImapSpoolerThreadIdentity>(sp => sp.GetService<IImapSpoolerContextThread>());
                services.AddSingleton<IImapCommandMetadata, ImapCommandMetadata>();
                var handlers = new OfficeSuite.Organizer.Core.Sync.Data.CommandHandlerMapRegistrator();
                handlers.Map<SyncFolderServerToClientCommand, SyncFolderServerToClientCommandHandler>();
                handlers.Map<SyncFolderTreeCommand, SyncFolderTreeCommandHandler>();
                services.AddSingleton(handlers.BuildProvider());
                services.AddTransient<OfficeSuite.Organizer.Core.Sync.Execution.ICommandBus, OfficeSuite.Organizer.Core.Sync.Execution.CommandBus>();
                services.AddTransient<ISynchronizationFolders, SynchronizationFolders>();
                services.AddTransient<ISynchronizationAccount, SynchronizationAccount>();
                services.AddTransient<IImapSpoolWorker, ImapSpoolWorker>();
                services.AddTransient(sp => new Func<int, SynchronizationFolder>(folderId =>
                    sp.GetService<SynchronizationFolder>(ConstructorParameterOverride.With(nameof(folderId), folderId))));
                services.AddTransient(sp => new Func<string, int, IImapSpoolWorker>((workerId, keepAliveTimerInterval) =>
                    sp.GetService<IImapSpoolWorker>(ConstructorParameterOverride.With(nameof(workerId), workerId),
                        ConstructorParameterOverride.With(nameof(keepAliveTimerInterval), keepAliveTimerInterval))));
                services.AddTransient<Func<IReadOnlyList<IImapSpoolWorker>, OfficeSuite.Mail.Core.Imap.ImapSpoolWorkersBehavior.IImapSpoolWorkersBehavior>>(sp => workers =>
                    sp.GetService<OfficeSuite.Mail.Core.Imap.ImapSpoolWorkersBehavior.OneSpoolWorkersBehavior>(DependencyOverride.With(workers)));
                services.AddTransient(sp => new Func<IThreadIdentity, IImapClient>(workerThreadIdentity =>
                    sp.GetService<ImapClientImpl>(ConstructorParameterOverride.With(nameof(workerThreadIdentity), workerThreadIdentity),
                        DependencyOverride.With<IAuthenticationInfo>(sp.GetService<MailAuthenticationInfo>(DependencyOverride.With(MailConnectionDirection.Incoming))))));
                services.AddSingleton(sp => new Func<CancellationToken, IImapAccountSpooler>(shutdownToken =>
                    sp.GetService<ImapAccountSpooler>(DependencyOverride.With(shutdownToken), DependencyOverride.With(1))));
                services.AddSingleton<IImapSpooler>(sp => sp.GetService<ImapSpooler2>(ConstructorParameterOverride.With("name", "ImapSpooler ann")));
                accountServices?.Invoke(services);
            });
            var inbox = new Folder { Name = "Inbox", RemoteName = "INBOX", FolderAttributes = MailFolderAttributes.Inbox };
            provider.GetService<IMailAccountDbContext>().Folders.Insert(inbox);
            return (provider, provider.GetService<IImapSpooler>(), inbox);
        }

        [Fact]
        public void Spooler_SyncsTheInboxThroughItsWorker_AndTheDeliveredMessageIsInTheStore()
        {
            using var mail = new DovecotServer();
            using var other = Deliver(mail, "Minutes of Monday");
            var (provider, spooler, inbox) = SpoolerChain(mail);
            spooler.ActivateAsync(CancellationToken.None).Wait();

            var sync = spooler.ExecuteCommandAsync(new SyncFolderServerToClientCommand((int)inbox.Id, true), OfficeSuite.Organizer.Core.Enums.ExecutionPriority.Foreground);

            Assert.True(sync.Wait(TimeSpan.FromSeconds(60)));
            var summary = Assert.Single(provider.GetService<IMailAccountDbContext>().MailMessageSummaries.Find(MailMessageSummaryColumn.RemoteFolderId, inbox.Id));
            Assert.Equal("Minutes of Monday", summary.Subject);
            spooler.DeactivateAsync(CancellationToken.None).Wait(TimeSpan.FromSeconds(30));
        }

        [Fact]
        public void Spooler_WithAWrongPassword_ReportsTheAuthenticationErrorAndGoesOffline()
        {
            using var mail = new DovecotServer();
            var (_, spooler, _) = SpoolerChain(mail, "wrong");
            var authenticationError = new ManualResetEventSlim();
            spooler.AuthenticationError += (sender, e) => authenticationError.Set();

            spooler.ActivateAsync(CancellationToken.None).Wait();

            // The client tries the sign-in four times, three seconds apart, before the refusal reaches the spooler.
            Assert.True(authenticationError.Wait(TimeSpan.FromSeconds(60)));
            Assert.Equal(OfficeSuite.Organizer.Common.NetworkStatus.Offline, spooler.NetworkStatus);
            spooler.DeactivateAsync(CancellationToken.None).Wait(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// The program's main thread: callbacks run on a thread of its own, and awaits there come back to it.
        /// </summary>
        private sealed class MainThreadDispatcher : IDispatcher, IDisposable
        {
            private readonly Nito.AsyncEx.AsyncContextThread thread = new Nito.AsyncEx.AsyncContextThread();
            public Task InvokeAsync(Action callback) => thread.Factory.StartNew(callback);
            public Task InvokeAsync(Action callback, DispatcherPriority priority) => InvokeAsync(callback);
            public Task<T> InvokeAsync<T>(Func<T> callback) => thread.Factory.StartNew(callback);
            public Task<T> InvokeAsyncIfNecessary<T>(Func<T> callback) => CheckAccess() ? Task.FromResult(callback()) : InvokeAsync(callback);
            public bool CheckAccess() => Nito.AsyncEx.AsyncContext.Current == thread.Context;
            public void VerifyAccess() { if (!CheckAccess()) throw new InvalidOperationException("Not on the main thread."); }
            public void Dispose() => thread.Dispose();
        }

        private readonly MainThreadDispatcher mainThread = new MainThreadDispatcher();

        /// <summary>
        /// The account's IMAP mail account over its spooler chain and store; what its sign-in path doesn't reach is left out.
        /// </summary>
        private (IServiceProvider Provider, ImapMailAccount Account) ImapAccount(DovecotServer mail, string password)
        {
            var (provider, spooler, _) = SpoolerChain(mail, password, services =>
            {
                services.AddSingletonObservableSubjectRegistration<OfficeSuite.Organizer.Core.Messages.ActivityInfo>();
                services.AddSingletonObservableSubjectRegistration<OfficeSuite.Mail.Storage.Events.MailMessagesEventArgs>();
                services.AddSingleton<IMailOperations, NullMailOperations>();
                services.AddSingleton<OfficeSuite.Organizer.Core.Threading.IMailFolderActionThreadPoolDispatcher, OfficeSuite.Mail.Core.Threading.FolderActionThreadPoolDispatcher>();
                services.AddSingleton<OfficeSuite.Mail.Core.ServiceInterfaces.IFolderDataService, OfficeSuite.Mail.Core.Services.FolderDataService>();
                services.AddSingleton<IMailFolderStructure, ImapFolderStructure>();
                // The known mail hosts' settings, which the folder tree sync reads for folders to leave out (071's registration).
                services.AddSingleton<OfficeSuite.Organizer.Common.Interfaces.IResourceProvider, OfficeSuite.Organizer.Core.Resources.CoreResourcesProvider>();
                services.AddSingleton<OfficeSuite.Mail.Core.ServiceInterfaces.IMailHostDataService, OfficeSuite.Mail.Core.Services.MailHostDataService>();
                services.AddSingleton<OfficeSuite.Mail.Core.ServiceInterfaces.IMailProviderDataService, OfficeSuite.Mail.Core.Services.MailProviderDataService>();
                services.AddSingleton<Func<IImapClient, OfficeSuite.Organizer.Core.Interfaces.IFolderHierarchySynchronizer<Folder>>>(sp =>
                    imapClient => sp.GetService<FolderHierarchySynchronizer>(DependencyOverride.With<IImapClient>(imapClient)));
                services.AddSingleton<IInboundSpooler>(sp => sp.GetService<IImapSpooler>());
                services.AddSingleton<IOutboundSpooler, NullOutboundSpooler>();
                services.AddTransient<OfficeSuite.Mail.Core.ServiceInterfaces.IRemoteService, OfficeSuite.Mail.Core.Services.MailRemoteService>();
                services.AddTransient<IMailSynchronizator, ImapSynchronizator>();
            });
            var mailAccount = new ImapMailAccount(account, null, null, provider.GetService<IAccountSettingsService>(), fixture.Logger, spooler, provider.GetService<IOutboundSpooler>(),
                null, mainThread, provider.GetService<OfficeSuite.Mail.Core.ServiceInterfaces.IFolderDataService>(), provider.GetService<IMailFolderStructure>(), null,
                provider.GetService<OfficeSuite.Mail.Core.ServiceInterfaces.IRemoteService>(), null, null, null, provider.GetService<IObservable<OfficeSuite.Organizer.Core.Messages.ActivityInfo>>(),
                provider.GetService<IMailAccountIndexDbContext>(), provider.GetService<IAccountCredentials>(), null, provider.GetService<IMailAccountIndexer>(), null, new OfficeSuite.Organizer.Core.EventsBuffer(),
                fixture.Settings, null, null, provider.GetService<IMailSynchronizator>(), null, new OfficeSuite.Mail.Core.Services.NullMailMessageThreadProcessor(), null, null, provider.GetService<IMailAccountPartContentDbContext>(),
                provider.GetService<IMailAccountDbContext>(), null, null);
            return (provider, mailAccount);
        }

        [Fact]
        public void ImapAccount_Synchronize_BringsTheServersFoldersAndTheDeliveredMessageIntoTheStore()
        {
            using var mail = new DovecotServer();
            using var other = Deliver(mail, "Minutes of Monday");
            var (provider, mailAccount) = ImapAccount(mail, "secret");
            var online = new ManualResetEventSlim();
            mailAccount.NetworkStatusChanged += (sender, e) =>
            {
                if (mailAccount.NetworkStatus == OfficeSuite.Organizer.Common.NetworkStatus.Online)
                    online.Set();
            };
            mainThread.InvokeAsync(() => mailAccount.GoOnlineAsync(CancellationToken.None)).Result.Wait();
            Assert.True(online.Wait(TimeSpan.FromSeconds(60)));

            Assert.True(mainThread.InvokeAsync(() => mailAccount.SynchronizeAsync(CancellationToken.None)).Result.Wait(TimeSpan.FromSeconds(60)));

            // The folder tree sync names the server's folders with their UIDVALIDITY; the folder sync then fetches the INBOX.
            var store = provider.GetService<IMailAccountDbContext>();
            var inbox = store.Folders.AsEnumerable().Single(f => f.RemoteName == "INBOX" && f.UidValidity > 0);
            var summary = Assert.Single(store.MailMessageSummaries.Find(MailMessageSummaryColumn.RemoteFolderId, inbox.Id));
            Assert.Equal("Minutes of Monday", summary.Subject);
            mainThread.InvokeAsync(() => mailAccount.GoOfflineAsync(OfflineReason.UserRequested, CancellationToken.None)).Result.Wait(TimeSpan.FromSeconds(30));
            mailAccount.Dispose();
        }

        [Fact]
        public void ImapAccount_WithAWrongPassword_GoesOfflineForTheFailedSignInAndReportsIt()
        {
            using var mail = new DovecotServer();
            var (_, mailAccount) = ImapAccount(mail, "wrong");
            var authenticationError = new ManualResetEventSlim();
            mailAccount.AuthenticationError += (sender, e) => authenticationError.Set();

            mainThread.InvokeAsync(() => mailAccount.GoOnlineAsync(CancellationToken.None)).Result.Wait();

            // The account goes offline before it raises the error, so a listener sees the offline state.
            Assert.True(authenticationError.Wait(TimeSpan.FromSeconds(60)));
            Assert.False(mailAccount.IsOnline);
            Assert.Equal(OfflineReason.AuthenticationFailed, mailAccount.OfflineReason);
            Assert.Equal(OfficeSuite.Organizer.Common.NetworkFailureReason.AuthenticationFailed, mainThread.InvokeAsync(() => mailAccount.LastNetworkFailureReason).Result);
            mailAccount.Dispose();
        }

        /// <summary>
        /// The account's POP3 mail account over its spooler, its synchronizator and its store.
        /// </summary>
        private (IServiceProvider Provider, Pop3MailAccount Account) Pop3Account(DovecotServer mail, Action<IServiceCollection> accountServices = null)
        {
            Directory.CreateDirectory(fixture.FileProvider.GetFolderFullPath(account));
            Assert.All(new MailAccountStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest(), r => Assert.True(r.IsSuccessful));
            var provider = AccountServices(mail, "secret", scope =>
            {
                scope.AddMailStorageOrganizerAccountServices();
                var services = scope.Services;
                services.AddSingleton<IAccessToken, AccessTokenSource>();
                services.AddSingleton<IDispatcher, InlineDispatcher>();
                services.AddSingletonObservableSubjectRegistration<OfficeSuite.Organizer.Core.EventArguments.SpoolerFolderSynchronizationCompleted>();
                services.AddSingleton<IMailMessageContentDecoder, MailMessageContentDecoder>();
                services.AddSingleton<MailMessageUtils>();
                services.AddSingleton<IMailFolderStructure, OfficeSuite.Mail.Core.Pop3.Pop3FolderStructure>();
                services.AddSingleton<IInboundConnection, OfficeSuite.Mail.Core.Pop3.Pop3Connection>();
                services.AddSingleton<IInboundConnectionConnector>(sp => sp.GetService<OfficeSuite.Mail.Core.Pop3.Pop3Connector>(DependencyOverride.With<IAuthenticationInfo>(
                    sp.GetService<MailAuthenticationInfo>(DependencyOverride.With(MailConnectionDirection.Incoming)))));
                var handlers = new OfficeSuite.Organizer.Core.Sync.Data.CommandHandlerMapRegistrator();
                handlers.Map<SyncFolderServerToClientCommand, OfficeSuite.Mail.Core.Pop3.Handlers.Pop3SyncFolderServerToClientCommandHandler>();
                services.AddSingleton(handlers.BuildProvider());
                services.AddTransient<OfficeSuite.Organizer.Core.Sync.Execution.ICommandBus, OfficeSuite.Organizer.Core.Sync.Execution.CommandBus>();
                services.AddSingleton<IInboundSpooler, OfficeSuite.Mail.Core.Pop3.Pop3Spooler>();
                services.AddSingleton<IOutboundSpooler, NullOutboundSpooler>();
                services.AddTransient<OfficeSuite.Mail.Core.ServiceInterfaces.IRemoteService, OfficeSuite.Mail.Core.Services.MailRemoteService>();
                services.AddTransient<IMailSynchronizator, OfficeSuite.Mail.Core.Pop3.Pop3Synchronizator>();
                accountServices?.Invoke(services);
            });
            provider.GetService<IAccountSettingsService>().SetValue(MailAccountSettingsDefinitions.IncomingServerPort, mail.Pop3Port);
            var mailAccount = new Pop3MailAccount(account, null, null, provider.GetService<IAccountSettingsService>(), fixture.Logger, provider.GetService<IInboundSpooler>(),
                provider.GetService<IOutboundSpooler>(), null, mainThread, null, provider.GetService<IMailFolderStructure>(), null,
                provider.GetService<OfficeSuite.Mail.Core.ServiceInterfaces.IRemoteService>(), null, null, null, null, provider.GetService<IMailAccountIndexDbContext>(),
                provider.GetService<IAccountCredentials>(), null, provider.GetService<IMailAccountIndexer>(), null, new OfficeSuite.Organizer.Core.EventsBuffer(), fixture.Settings, null, null,
                provider.GetService<IMailSynchronizator>(), null, new OfficeSuite.Mail.Core.Services.NullMailMessageThreadProcessor(), null, null, provider.GetService<IMailAccountPartContentDbContext>(), provider.GetService<IMailAccountDbContext>(), null, null);
            return (provider, mailAccount);
        }

        /// <summary>
        /// A server whose certificate the user never allowed: the POP3 spooler's sign-in fails its check, and the account
        /// tells it as its own (which the application hands on to the main layout's question), its failure the certificate's.
        /// </summary>
        [Fact]
        public void Pop3Account_AtAServerWithAnUntrustedCertificate_ReportsTheCertificateAsTheAccounts()
        {
            using var mail = new DovecotServer(selfSignedTls: true);
            var (provider, mailAccount) = Pop3Account(mail);
            provider.GetService<IAccountSettingsService>().SetValue(MailAccountSettingsDefinitions.IncomingSecureConnection, MailSecureSocketOptions.StartTls);
            string thumbprint = null;
            var certificateError = new ManualResetEventSlim();
            mailAccount.CertificateValidationError += (sender, e) =>
            {
                thumbprint = e.CertificateInfo.Thumbprint;
                certificateError.Set();
            };

            mainThread.InvokeAsync(() => mailAccount.GoOnlineAsync(CancellationToken.None)).Result.Wait();

            Assert.True(certificateError.Wait(TimeSpan.FromSeconds(60)));
            Assert.NotEmpty(thumbprint);
            Assert.Equal(OfficeSuite.Organizer.Common.NetworkFailureReason.CertificateValidationFailed, mainThread.InvokeAsync(() => mailAccount.LastNetworkFailureReason).Result);
            mailAccount.Dispose();
        }

        [Fact]
        public void Pop3Account_Synchronize_DownloadsTheDeliveredMessageIntoTheInbox()
        {
            using var mail = new DovecotServer();
            using var other = Deliver(mail, "Minutes of Monday");
            var (provider, mailAccount) = Pop3Account(mail);
            var online = new ManualResetEventSlim();
            mailAccount.NetworkStatusChanged += (sender, e) =>
            {
                if (mailAccount.NetworkStatus == OfficeSuite.Organizer.Common.NetworkStatus.Online)
                    online.Set();
            };
            mainThread.InvokeAsync(() => mailAccount.GoOnlineAsync(CancellationToken.None)).Result.Wait();
            Assert.True(online.Wait(TimeSpan.FromSeconds(60)));

            Assert.True(mainThread.InvokeAsync(() => mailAccount.SynchronizeAsync(CancellationToken.None)).Result.Wait(TimeSpan.FromSeconds(60)));

            var store = provider.GetService<IMailAccountDbContext>();
            var summary = Assert.Single(store.MailMessageSummaries.AsEnumerable());
            Assert.Equal("Minutes of Monday", summary.Subject);
            Assert.Equal(store.Folders.InboxFolder.Id, summary.FolderId);
            mainThread.InvokeAsync(() => mailAccount.GoOfflineAsync(OfflineReason.UserRequested, CancellationToken.None)).Result.Wait(TimeSpan.FromSeconds(30));
            mailAccount.Dispose();
        }

        /// <summary>
        /// The account's SMTP spooler as its scope joins it: its own handler map, which holds the send command alone.
        /// </summary>
        private static void SmtpServices(IServiceCollection services)
        {
            services.AddSingleton<IOutboundConnection, SmtpConnection>();
            services.AddSingleton<IOutboundConnectionConnector>(sp => sp.GetService<SmtpConnector>(DependencyOverride.With<IAuthenticationInfo>(
                sp.GetService<MailAuthenticationInfo>(DependencyOverride.With(MailConnectionDirection.Outgoing)))));
            services.AddSingletonObservableSubjectRegistration<MessageSentEventArgs>();
            services.AddSingletonObservableSubjectRegistration<OfficeSuite.Organizer.Core.Messages.ActivityInfo>();
            services.AddSingleton<IFailedOutboxMessagesService, FailedOutboxMessagesService>();
            var handlers = new OfficeSuite.Organizer.Core.Sync.Data.CommandHandlerMapRegistrator();
            handlers.Map<OfficeSuite.Mail.Core.Smtp.Commands.SendOutboxMessagesCommand, SendOutboxMessagesCommandHandler>();
            services.AddSingleton(handlers.BuildProvider(), "SmtpCommandHandlerMapProvider");
            services.AddSingleton<IOutboundSpooler>(sp => sp.GetService<SmtpSpooler>(DependencyOverride.With(
                sp.GetService<OfficeSuite.Organizer.Core.Sync.Data.ICommandHandlerMapProvider>("SmtpCommandHandlerMapProvider"))));
        }

        /// <summary>
        /// A message in the account's outbox, stored as the composition stores it: its summary, addresses and parts.
        /// </summary>
        private ulong PutInOutbox(IServiceProvider provider, string subject)
        {
            provider.GetService<IMailFolderStructure>().EnsureLocalFolders();
            var outbox = provider.GetService<IMailAccountDbContext>().Folders.AsEnumerable().Single(f => f.IsOutbox());
            var message = new MimeKit.MimeMessage();
            message.From.Add(new MimeKit.MailboxAddress("Ann", "ann@example.org"));
            message.To.Add(new MimeKit.MailboxAddress("Bob", "bob@example.org"));
            message.Subject = subject;
            message.Body = new MimeKit.Multipart("alternative")
            {
                new MimeKit.TextPart("plain") { Text = "See you at noon." },
                new MimeKit.TextPart("html") { Text = "<p>See you at <b>noon</b>.</p>" },
            };
            var summary = BaseEntityFactory.CreateMailMessageSummary(account, message, new string[0][]);
            summary.FolderId = outbox.Id;
            var utils = provider.GetService<MailMessageUtils>();
            utils.SaveCacheMessagesWithAddressesAndParts(new[] { summary });
            utils.SaveMessageParts(provider.GetService<OfficeSuite.Mail.Core.Mime.MimeMessageUtils>().CreateMessagePartMetadatas(message).ToList(), summary);
            return outbox.Id;
        }

        private static void SetOutgoingServer(IServiceProvider provider, DovecotServer mail, string password)
        {
            var settings = provider.GetService<IAccountSettingsService>();
            settings.SetValue(MailAccountSettingsDefinitions.OutgoingServerAddress, "127.0.0.1");
            settings.SetValue(MailAccountSettingsDefinitions.OutgoingServerPort, mail.SubmissionPort);
            settings.SetValue(MailAccountSettingsDefinitions.OutgoingSecureConnection, MailSecureSocketOptions.None);
            provider.GetService<IAccountCredentials>().SaveOutgoingCredentials("ann", password);
        }

        [Fact]
        public void Pop3Account_Synchronize_SendsTheOutboxThroughItsSmtpSpooler_AndTheMessageReachesTheServer()
        {
            using var sink = new SmtpSink();
            using var mail = new DovecotServer(sink.Port);
            var (provider, mailAccount) = Pop3Account(mail, SmtpServices);
            SetOutgoingServer(provider, mail, "secret");
            var outboxId = PutInOutbox(provider, "Lunch on Friday");
            var sent = new ManualResetEventSlim();
            provider.GetService<IOutboundSpooler>().MessageSent += (sender, e) => sent.Set();
            var online = new ManualResetEventSlim();
            mailAccount.NetworkStatusChanged += (sender, e) =>
            {
                if (mailAccount.NetworkStatus == OfficeSuite.Organizer.Common.NetworkStatus.Online)
                    online.Set();
            };
            mainThread.InvokeAsync(() => mailAccount.GoOnlineAsync(CancellationToken.None)).Result.Wait();
            Assert.True(online.Wait(TimeSpan.FromSeconds(60)));

            Assert.True(mainThread.InvokeAsync(() => mailAccount.SynchronizeAsync(CancellationToken.None)).Result.Wait(TimeSpan.FromSeconds(60)));

            var received = sink.WaitForMessage(TimeSpan.FromSeconds(10));
            Assert.Contains("Subject: Lunch on Friday", received);
            Assert.Contains("See you at noon.", received);
            Assert.Contains("multipart/alternative", received);
            Assert.True(sent.Wait(TimeSpan.FromSeconds(10)));
            Assert.DoesNotContain(provider.GetService<IMailAccountDbContext>().MailMessageSummaries.AsEnumerable(), m => m.FolderId == outboxId);
            mainThread.InvokeAsync(() => mailAccount.GoOfflineAsync(OfflineReason.UserRequested, CancellationToken.None)).Result.Wait(TimeSpan.FromSeconds(30));
            mailAccount.Dispose();
        }

        [Fact]
        public void SmtpSpooler_WithAWrongPassword_ReportsTheAuthenticationError_FailsTheSendAndKeepsTheMessage()
        {
            using var sink = new SmtpSink();
            using var mail = new DovecotServer(sink.Port);
            var (provider, _) = Pop3Account(mail, SmtpServices);
            SetOutgoingServer(provider, mail, "wrong");
            var outboxId = PutInOutbox(provider, "Lunch on Friday");
            var spooler = provider.GetService<IOutboundSpooler>();
            var authenticationError = new ManualResetEventSlim();
            spooler.AuthenticationError += (sender, e) => authenticationError.Set();
            spooler.ActivateAsync(CancellationToken.None).Wait();

            var send = provider.GetService<OfficeSuite.Mail.Core.ServiceInterfaces.IRemoteService>().SendOutboxMessagesAsync(CancellationToken.None);

            Assert.Throws<AggregateException>(() => send.Wait(TimeSpan.FromSeconds(60)));
            Assert.IsType<MailKit.Security.AuthenticationException>(send.Exception.InnerException);
            Assert.True(authenticationError.IsSet);
            Assert.Equal(OfficeSuite.Organizer.Common.NetworkStatus.Offline, spooler.NetworkStatus);
            Assert.Single(provider.GetService<IMailAccountDbContext>().MailMessageSummaries.AsEnumerable(), m => m.FolderId == outboxId);
            Assert.Null(sink.WaitForMessage(TimeSpan.FromMilliseconds(200)));
            spooler.DeactivateAsync(CancellationToken.None).Wait(TimeSpan.FromSeconds(30));
        }

        [Fact]
        public void Pop3Synchronize_CalledAgainWhileTheOutboxIsBeingSent_SendsItOnce()
        {
            var sending = new TaskCompletionSource<bool>();
            int sends = 0;
            var remote = new OfficeSuite.Tests.Calendar.CalendarDatasetEventListenerTests.Events<OfficeSuite.Mail.Core.ServiceInterfaces.IRemoteService>(call =>
            {
                if (call.MethodName != "SendOutboxMessagesAsync")
                    return Task.CompletedTask;
                sends++;
                return sending.Task;
            });
            var folders = new OfficeSuite.Tests.Calendar.CalendarDatasetEventListenerTests.Events<IMailFolderStructure>(call => null);
            var synchronizator = new OfficeSuite.Mail.Core.Pop3.Pop3Synchronizator(fixture.Logger, null, folders.Object, remote.Object, null, null);

            var first = synchronizator.SynchronizeAsync();
            var second = synchronizator.SynchronizeAsync();
            sending.SetResult(true);

            Assert.True(Task.WhenAll(first, second).Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(1, sends);
        }

        [Fact]
        public void Pop3Sync_DownloadsTheServersMessagesIntoTheInboxWithTheirParts_AndOnlyOnce()
        {
            using var mail = new DovecotServer();
            using var other = Deliver(mail, "Minutes of Monday");
            Directory.CreateDirectory(fixture.FileProvider.GetFolderFullPath(account));
            Assert.All(new MailAccountStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest(), r => Assert.True(r.IsSuccessful));
            var provider = AccountServices(mail, "secret", scope =>
            {
                scope.AddMailStorageOrganizerAccountServices();
                var services = scope.Services;
                services.AddSingleton<IAccessToken, AccessTokenSource>();
                services.AddSingletonObservableSubjectRegistration<OfficeSuite.Organizer.Core.EventArguments.SpoolerFolderSynchronizationCompleted>();
                services.AddSingleton<IMailMessageContentDecoder, MailMessageContentDecoder>();
                services.AddSingleton<MailMessageUtils>();
                services.AddSingleton<IMailFolderStructure, OfficeSuite.Mail.Core.Pop3.Pop3FolderStructure>();
                services.AddSingleton<IInboundConnection, OfficeSuite.Mail.Core.Pop3.Pop3Connection>();
                services.AddSingleton<IInboundConnectionConnector>(sp => sp.GetService<OfficeSuite.Mail.Core.Pop3.Pop3Connector>(DependencyOverride.With<IAuthenticationInfo>(
                    sp.GetService<MailAuthenticationInfo>(DependencyOverride.With(MailConnectionDirection.Incoming)))));
            });
            provider.GetService<IAccountSettingsService>().SetValue(MailAccountSettingsDefinitions.IncomingServerPort, mail.Pop3Port);
            provider.GetService<IInboundConnectionConnector>().ConnectAndAuthenticate(CancellationToken.None);
            var context = new OfficeSuite.Mail.Core.Pop3.Pop3CommandExecutionContext((OfficeSuite.Mail.Core.Pop3.Pop3Connection)provider.GetService<IInboundConnection>());
            var handler = provider.GetService<OfficeSuite.Mail.Core.Pop3.Handlers.Pop3SyncFolderServerToClientCommandHandler>();

            handler.Execute(new SyncFolderServerToClientCommand(0, true), context, CancellationToken.None, CancellationToken.None).Wait();
            handler.Execute(new SyncFolderServerToClientCommand(0, true), context, CancellationToken.None, CancellationToken.None).Wait();

            var store = provider.GetService<IMailAccountDbContext>();
            var summary = Assert.Single(store.MailMessageSummaries.AsEnumerable());
            Assert.Equal("Minutes of Monday", summary.Subject);
            Assert.Equal(store.Folders.InboxFolder.Id, summary.FolderId);
            Assert.Contains(store.MailMessageAddresses.AsEnumerable(), a => a.SummaryId == summary.Id && a.Address == "bob@example.org");
            var part = Assert.Single(store.MailMessageParts.Find(MailMessagePartColumn.SummaryId, summary.Id));
            Assert.Equal("plain", part.ContentMediaSubType);
            Assert.NotNull(store.Folders.Find(summary.FolderId).LastSyncDateUtc);
        }

        /// <summary>
        /// A POP3 sign-in that was cancelled (the account went offline while connecting) does not stop the next one.
        /// </summary>
        [Fact]
        public void Pop3Connector_AfterACancelledConnect_ConnectsOnTheNextCall()
        {
            using var mail = new DovecotServer();
            var (provider, mailAccount) = Pop3Account(mail);
            var connector = provider.GetService<IInboundConnectionConnector>();

            Assert.ThrowsAny<OperationCanceledException>(() => connector.ConnectAndAuthenticate(new CancellationToken(true)));
            connector.ConnectAndAuthenticate(CancellationToken.None);

            Assert.True(((OfficeSuite.Mail.Core.Pop3.Pop3Connection)provider.GetService<IInboundConnection>()).IsAuthenticated);
            mailAccount.Dispose();
        }

        /// <summary>
        /// The compose window's search of the server's addresses, which a POP3 account's spooler turns away: the search
        /// ends cancelled.
        /// </summary>
        [Fact]
        public void Pop3Account_FindMailAddressesRemote_EndsCancelled()
        {
            using var mail = new DovecotServer();
            var (_, mailAccount) = Pop3Account(mail);

            var search = mailAccount.FindMailAddressesRemoteAsync("bob", CancellationToken.None);

            Assert.ThrowsAny<OperationCanceledException>(() => search.GetAwaiter().GetResult());
            mailAccount.Dispose();
        }

        [Fact]
        public void SyncClientToServer_CarriesALocallySetFlagToTheServer()
        {
            using var mail = new DovecotServer();
            using var other = Deliver(mail, "Minutes of Monday");
            var (provider, client, inbox) = SyncServices(mail);
            Run<SyncFolderServerToClientCommandHandler, SyncFolderServerToClientCommand>(provider, client, new SyncFolderServerToClientCommand((int)inbox.Id, true));
            var store = provider.GetService<IMailAccountDbContext>();
            var summary = store.MailMessageSummaries.Find(MailMessageSummaryColumn.RemoteFolderId, inbox.Id).Single();
            MailMessageSummaryFlagsHelper.SetFlags(summary, MailMessageFlags.Seen | MailMessageFlags.Flagged);
            store.MailMessageSummaries.Update(summary);

            Run<SyncFolderClientToServerCommandHandler, SyncFolderClientToServerCommand>(provider, client, new SyncFolderClientToServerCommand((int)inbox.Id));

            other.Inbox.Open(MailKit.FolderAccess.ReadOnly);
            var flags = other.Inbox.Fetch(0, -1, new MailKit.FetchRequest(MailKit.MessageSummaryItems.Flags)).Single().Flags;
            Assert.Equal(MailKit.MessageFlags.Seen | MailKit.MessageFlags.Flagged, flags & ~MailKit.MessageFlags.Recent);
            var stored = store.MailMessageSummaries.Find(summary.Id);
            Assert.Equal(0, stored.ModifiedFlagsBits);
            Assert.Equal(MailMessageFlags.Seen | MailMessageFlags.Flagged, stored.OriginalFlags);
            client.Disconnect(true);
        }

        /// <summary>
        /// The account's queue of local changes as its scope joins it: the stored operations and the IMAP handlers that
        /// carry them to the server.
        /// </summary>
        private static void DependentQueueServices(IServiceCollection services)
        {
            services.AddSingletonObservableSubjectRegistration<OfficeSuite.Organizer.Core.Messages.ActivityInfo>();
            services.AddSingletonObservableSubjectRegistration<OfficeSuite.Mail.Storage.Events.MailMessagesEventArgs>();
            services.AddSingleton<IMailOperations, MailOperations>();
            services.AddSingleton<IDispatcher, InlineDispatcher>();
            services.AddSingleton<OfficeSuite.Organizer.Core.Threading.IMailFolderActionThreadPoolDispatcher, OfficeSuite.Mail.Core.Threading.FolderActionThreadPoolDispatcher>();
            var handlers = new OfficeSuite.Organizer.Core.Sync.Data.CommandHandlerMapRegistrator();
            handlers.Map<CreateFolderCommand, OfficeSuite.Mail.Core.Imap.Handlers.NewDependentCommandHandlers.CreateFolderCommandHandler>();
            handlers.Map<MoveMessageCommand, OfficeSuite.Mail.Core.Imap.Handlers.NewDependentCommandHandlers.MoveMessageCommandHandler>();
            handlers.Map<CopyMessageCommand, OfficeSuite.Mail.Core.Imap.Handlers.NewDependentCommandHandlers.CopyMessageCommandHandler>();
            handlers.Map<RenameOrMoveFolderCommand, OfficeSuite.Mail.Core.Imap.Handlers.NewDependentCommandHandlers.RenameOrMoveFolderCommandHandler>();
            handlers.Map<DeleteFolderCommand, OfficeSuite.Mail.Core.Imap.Handlers.NewDependentCommandHandlers.DeleteFolderCommandHandler>();
            services.AddSingleton(handlers.BuildProvider());
            services.AddTransient<OfficeSuite.Organizer.Core.Sync.Execution.ICommandBus, OfficeSuite.Organizer.Core.Sync.Execution.CommandBus>();
            // The indexer to which the handlers hand the messages that they store, as in AccountServices (nothing here searches).
            services.AddSingleton<IMailAccountIndexer, OfficeSuite.Mail.Core.Indexing.NullMailAccountIndexer>();
            services.AddSingleton<IMailMessageContentDecoder, MailMessageContentDecoder>();
            services.AddSingleton<IFailedOutboxMessagesService, FailedOutboxMessagesService>();
        }

        [Fact]
        public void DependentQueue_CarriesAMessageMovedLocallyToTheServersFolder()
        {
            using var mail = new DovecotServer();
            using var other = Deliver(mail, "Minutes of Monday");
            other.GetFolder(other.PersonalNamespaces[0]).Create("Archive", true);
            var (provider, client, inbox) = SyncServices(mail, DependentQueueServices);
            Run<SyncFolderServerToClientCommandHandler, SyncFolderServerToClientCommand>(provider, client, new SyncFolderServerToClientCommand((int)inbox.Id, true));
            var store = provider.GetService<IMailAccountDbContext>();
            var archive = new Folder { Name = "Archive", RemoteName = "Archive" };
            store.Folders.Insert(archive);
            var message = store.MailMessageSummaries.Find(MailMessageSummaryColumn.RemoteFolderId, inbox.Id).Single();

            provider.GetService<OfficeSuite.Mail.Core.Services.MailMessageDataService>().MoveMessagesTo(inbox.Id, archive.Id, new[] { message.Id });
            Run<ExecuteDependentQueueCommandHandler, ExecuteDependentQueueCommand>(provider, client, new ExecuteDependentQueueCommand());

            other.Inbox.Open(MailKit.FolderAccess.ReadOnly);
            Assert.Equal(0, other.Inbox.Count);
            var remoteArchive = other.GetFolder("Archive");
            remoteArchive.Open(MailKit.FolderAccess.ReadOnly);
            Assert.Equal("Minutes of Monday", remoteArchive.GetMessage(0).Subject);
            var moved = store.MailMessageSummaries.Find(message.Id);
            Assert.Equal(archive.Id, moved.RemoteFolderId);
            Assert.Equal(remoteArchive.Fetch(0, -1, new MailKit.FetchRequest(MailKit.MessageSummaryItems.UniqueId)).Single().UniqueId.Id.ToString(), moved.RemoteId);
            Assert.Empty(store.MailOperations.AsEnumerable());
            client.Disconnect(true);
        }

        [Fact]
        public void DependentQueue_CancelledAsTheAccountShutsDown_KeepsTheLocalMoveQueued()
        {
            using var mail = new DovecotServer();
            using var other = Deliver(mail, "Minutes of Monday");
            other.GetFolder(other.PersonalNamespaces[0]).Create("Archive", true);
            var (provider, client, inbox) = SyncServices(mail, DependentQueueServices);
            Run<SyncFolderServerToClientCommandHandler, SyncFolderServerToClientCommand>(provider, client, new SyncFolderServerToClientCommand((int)inbox.Id, true));
            var store = provider.GetService<IMailAccountDbContext>();
            var archive = new Folder { Name = "Archive", RemoteName = "Archive" };
            store.Folders.Insert(archive);
            var message = store.MailMessageSummaries.Find(MailMessageSummaryColumn.RemoteFolderId, inbox.Id).Single();
            provider.GetService<OfficeSuite.Mail.Core.Services.MailMessageDataService>().MoveMessagesTo(inbox.Id, archive.Id, new[] { message.Id });

            var shutdown = new CancellationToken(true);
            Assert.ThrowsAny<OperationCanceledException>(() => provider.GetService<ExecuteDependentQueueCommandHandler>()
                .Execute(new ExecuteDependentQueueCommand(), new ImapCommandExecutionContext(client), CancellationToken.None, shutdown).GetAwaiter().GetResult());

            Assert.Single(store.MailOperations.AsEnumerable());
            client.Disconnect(true);
        }

        [Fact]
        public void DependentQueue_CarriesAMessageCopiedLocallyToTheServersFolder_AndTheCopyKeepsItsServerIdentifier()
        {
            using var mail = new DovecotServer();
            using var other = Deliver(mail, "Minutes of Monday");
            other.GetFolder(other.PersonalNamespaces[0]).Create("Archive", true);
            var (provider, client, inbox) = SyncServices(mail, DependentQueueServices);
            Run<SyncFolderServerToClientCommandHandler, SyncFolderServerToClientCommand>(provider, client, new SyncFolderServerToClientCommand((int)inbox.Id, true));
            var store = provider.GetService<IMailAccountDbContext>();
            var archive = new Folder { Name = "Archive", RemoteName = "Archive" };
            store.Folders.Insert(archive);
            var message = store.MailMessageSummaries.Find(MailMessageSummaryColumn.RemoteFolderId, inbox.Id).Single();

            provider.GetService<OfficeSuite.Mail.Core.Services.MailMessageDataService>().CopyMessagesTo(inbox.Id, archive.Id, new[] { message.Id }, true);
            Run<ExecuteDependentQueueCommandHandler, ExecuteDependentQueueCommand>(provider, client, new ExecuteDependentQueueCommand());

            other.Inbox.Open(MailKit.FolderAccess.ReadOnly);
            Assert.Equal(1, other.Inbox.Count);
            var remoteArchive = other.GetFolder("Archive");
            remoteArchive.Open(MailKit.FolderAccess.ReadOnly);
            Assert.Equal("Minutes of Monday", remoteArchive.GetMessage(0).Subject);
            var copy = Assert.Single(store.MailMessageSummaries.Find(MailMessageSummaryColumn.RemoteFolderId, archive.Id));
            Assert.Equal(message.Id, copy.CopyOf);
            Assert.Equal(remoteArchive.Fetch(0, -1, new MailKit.FetchRequest(MailKit.MessageSummaryItems.UniqueId)).Single().UniqueId.Id.ToString(), copy.RemoteId);
            client.Disconnect(true);
        }

        [Fact]
        public void DependentQueue_CarriesAFolderCreatedRenamedAndDeletedLocallyToTheServer()
        {
            using var mail = new DovecotServer();
            using var other = Deliver(mail, "Minutes of Monday");
            var (provider, client, _) = SyncServices(mail, DependentQueueServices);
            var store = provider.GetService<IMailAccountDbContext>();
            // The account's top folder, which names the server's personal namespace.
            var root = new Folder { Name = "Root", RemoteName = "" };
            store.Folders.Insert(root);
            var folders = provider.GetService<OfficeSuite.Mail.Core.Services.FolderDataService>();
            string[] ServerFolders() => other.GetFolder(other.PersonalNamespaces[0]).GetSubfolders(false).Select(f => f.Name).ToArray();
            void RunQueue() => Run<ExecuteDependentQueueCommandHandler, ExecuteDependentQueueCommand>(provider, client, new ExecuteDependentQueueCommand());

            var folderId = folders.CreateNewFolder("Projects", root.Id);
            RunQueue();
            Assert.Contains("Projects", ServerFolders());
            var created = store.Folders.Find(folderId);
            Assert.Equal("Projects", created.RemoteName);
            Assert.False(created.FolderFlags.HasFlag(OfficeSuite.Organizer.Common.Enums.FolderFlags.FolderForCreate));

            Assert.True(folders.RenameFolder(folderId, "Plans"));
            RunQueue();
            Assert.Contains("Plans", ServerFolders());
            Assert.DoesNotContain("Projects", ServerFolders());
            Assert.Equal("Plans", store.Folders.Find(folderId).RemoteName);

            folders.MarkFolderAndDescendantFoldersAsDeleted(folderId);
            RunQueue();
            Assert.DoesNotContain("Plans", ServerFolders());
            Assert.Null(store.Folders.Find(folderId));
            Assert.Empty(store.MailOperations.AsEnumerable());
            client.Disconnect(true);
        }

        [Fact]
        public void SignIn_WithTheAccountsServerAndCredentials_AuthenticatesAndOpensTheInbox()
        {
            using var mail = new DovecotServer();
            var (connector, connection) = SignInServices(mail, "secret");

            connector.ConnectAndAuthenticate(CancellationToken.None);

            Assert.Equal(RemoteConnectionStatus.Authenticated, connection.Status);
            Assert.Equal("Connecting, Authenticating, Authenticated", string.Join(", ", states));
            // The connection's folders are the suite's RemoteFolders, which follow the server's changes while open.
            Assert.IsType<RemoteFolder>(connection.GetFolder("INBOX"));
            connection.Disconnect();
            Assert.Equal(RemoteConnectionStatus.Disconnected, connection.Status);
        }

        [Fact]
        public void SignIn_WithAWrongPassword_FailsAsAnAuthenticationErrorAndStaysUnauthenticated()
        {
            using var mail = new DovecotServer();
            var (connector, connection) = SignInServices(mail, "wrong");

            Assert.Throws<MailKit.Security.AuthenticationException>(() => connector.ConnectAndAuthenticate(CancellationToken.None));

            Assert.Equal(RemoteConnectionStatus.Connected, connection.Status);
            Assert.DoesNotContain(MailOperationState.Authenticated, states);
        }

        [Fact]
        public void Spooler_WithAWrongPassword_EndsInTheAuthenticationErrorStateAndStops()
        {
            using var mail = new DovecotServer();
            var spooler = Spooler(mail, "wrong");
            var spoolerStates = new List<MailOperationState>();
            var authenticationError = new ManualResetEventSlim();
            spooler.StateChanged += (sender, e) => spoolerStates.Add(e.State);
            spooler.AuthenticationError += (sender, e) => authenticationError.Set();

            spooler.Activate();

            Assert.True(authenticationError.Wait(TimeSpan.FromSeconds(30)));
            // The spooler's thread ends by itself after the refusal, closing the connection: deactivation only joins it.
            spooler.Deactivate();
            Assert.Equal("AuthenticationFailed, Disconnected", string.Join(", ", spoolerStates.Skip(spoolerStates.Count - 2)));
            Assert.DoesNotContain(MailOperationState.Authenticated, spoolerStates);
        }

        [Fact]
        public void Send_ThroughTheAccountsSmtpConnection_ReachesTheServer()
        {
            using var sink = new SmtpSink();
            using var mail = new DovecotServer(sink.Port);
            var provider = AccountServices(mail, "secret", scope =>
            {
                scope.Services.AddSingleton<IAccessToken, AccessTokenSource>();
                scope.Services.AddSingleton<IOutboundConnection, SmtpConnection>();
                scope.Services.AddSingleton<IOutboundConnectionConnector>(sp => sp.GetService<SmtpConnector>(DependencyOverride.With<IAuthenticationInfo>(
                    sp.GetService<MailAuthenticationInfo>(DependencyOverride.With(MailConnectionDirection.Outgoing)))));
            });
            var settings = provider.GetService<IAccountSettingsService>();
            settings.SetValue(MailAccountSettingsDefinitions.OutgoingServerAddress, "127.0.0.1");
            settings.SetValue(MailAccountSettingsDefinitions.OutgoingServerPort, mail.SubmissionPort);
            settings.SetValue(MailAccountSettingsDefinitions.OutgoingSecureConnection, MailSecureSocketOptions.None);
            provider.GetService<IAccountCredentials>().SaveOutgoingCredentials("ann", "secret");
            var message = new MimeKit.MimeMessage();
            message.From.Add(new MimeKit.MailboxAddress("Ann", "ann@example.org"));
            message.To.Add(new MimeKit.MailboxAddress("Bob", "bob@example.org"));
            message.Subject = "Hello from the Organizer";
            message.Body = new MimeKit.TextPart("plain") { Text = "See you at noon." };

            provider.GetService<IOutboundConnectionConnector>().ConnectAndAuthenticate(CancellationToken.None);
            var connection = provider.GetService<IOutboundConnection>();
            Assert.Equal(RemoteConnectionStatus.Authenticated, connection.Status);
            connection.Send(message, CancellationToken.None);
            connection.Disconnect();

            Assert.Contains("Subject: Hello from the Organizer", sink.WaitForMessage(TimeSpan.FromSeconds(10)));
            Assert.Equal(RemoteConnectionStatus.Disconnected, connection.Status);
        }
    }
}
