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
using OfficeSuite.Mail.Core.Interfaces;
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
using OfficeSuite.Organizer.Exchange;
using OfficeSuite.Organizer.Exchange.Mail;
using OfficeSuite.Organizer.Exchange.Mail.Dispatching;
using OfficeSuite.Organizer.Exchange.Mail.Services;
using OfficeSuite.Tests.Mail;
using OfficeSuite.Tests.Helpers;
using OfficeSuite.Tests.Organizer.Storage;
using QuareFen.Telemetry;
using Xunit;
using Account = OfficeSuite.Organizer.Common.Data.Account;
using IServiceProvider = OfficeSuite.DependencyInjection.IServiceProvider;
using Ews = Microsoft.Exchange.WebServices.Data;
using Folder = OfficeSuite.Mail.Storage.Entities.Folder;

namespace OfficeSuite.Tests.Organizer.Exchange
{
    /// <summary>
    /// An Exchange mail account as the shell's mail scope makes it for an account whose stored kind is Exchange (the core mail
    /// services, the Exchange command handlers and account services), resolved through CreateMailAccount.
    /// </summary>
    [Collection("ServiceLocator")]
    public class ExchangeMailAccountTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();
        private readonly Nito.AsyncEx.AsyncContextThread mainThread = new Nito.AsyncEx.AsyncContextThread();
        private readonly Account account = new Account(7, "5f0c2d1e-0000-4000-8000-000000000007");

        public void Dispose()
        {
            mainThread.Dispose();
            fixture.Dispose();
        }

        private sealed class ExchangeSettings : IExchangeSettings
        {
            public int MaxNumberOfExchangeWorkers => 2;
            public int MaxNumberOfParallelExchangeConnections => 2;
        }

        private IServiceProvider ExchangeAccountScope()
        {
            IServiceProvider provider = null;
            MailAccountRegistrationTests.ApplicationServices(fixture, mainThread).CreateChildScope<IOrganizerAccount>(organizerScope =>
            {
                organizerScope.AddOrganizerCoreOrganizerAccountServices(isExchange: true);
                organizerScope.AddMailStorageOrganizerAccountServices();
                var services = organizerScope.Services;
                services.AddSingleton<Account>(account);
                services.AddSingleton<IAccountSettingsDbContext>(sp => new AccountSettingsDbContext(
                    new DataSource(sp.GetService<IStorageFileProvider>().GetAccountStoreFileName(account, DbContextType.AccountSettingsStore, "main"), "AccountSettingsStore"),
                    DataConnectionOptions.Blocking, sp.GetService<OfficeSuite.Framework.ILogger>()));
                services.AddSingleton<IAccountSettingsService, AccountSettingsService>();
                services.AddSingleton<IAccountEmailAddressService, AccountEmailAddressService>();
                services.AddSingleton<IOAuthAccessTokenProvider, OAuthAccessTokenProvider>();
                services.AddSingleton<IAccessToken, AccessTokenSource>();
                services.AddSingleton<IExchangeSettings>(new ExchangeSettings());
                organizerScope.RegisterOrganizerExchangeAccountServices();
                provider = organizerScope.CreateChildScope<IMailAccount>(mailScope =>
                {
                    mailScope.AddCoreMailAccountServices(new MailAccountScopeRegistrationContext(MailAccountType.Exchange));
                    var handlers = new CommandHandlerMapRegistrator();
                    handlers.RegisterMailExchangeCommandHandlerMappings();
                    mailScope.RegisterExchangeAccountServices();
                    mailScope.Services.AddSingleton(handlers.BuildProvider());
                    // 073's account registration gives an Exchange account its MailAccountIndexer.
                    mailScope.Services.AddSingleton<IMailAccountIndexer, OfficeSuite.Mail.Wpf.Services.MailAccountIndexer>();
                });
            });
            Directory.CreateDirectory(fixture.FileProvider.GetFolderFullPath(account));
            Assert.All(new AccountSettingsStoreMigrationService(account, provider.GetService<IDbConnectionProvider>(), fixture.Logger, fixture.FileProvider).MigrateToLatest(), r => Assert.True(r.IsSuccessful));
            Assert.All(new MailAccountStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest(), r => Assert.True(r.IsSuccessful));
            var settings = provider.GetService<IAccountSettingsService>();
            settings.SetValue(MailAccountSettingsDefinitions.MailAccountType, MailAccountType.Exchange);
            settings.SetValue(MailAccountSettingsDefinitions.MailAddress, "ann@example.org");
            settings.SetValue(MailAccountSettingsDefinitions.IncomingServerAddress, "127.0.0.1");
            return provider;
        }

        [Fact]
        public void Exchange_account_is_made_with_its_Exchange_spooler_for_both_directions()
        {
            var provider = ExchangeAccountScope();

            var mailAccount = mainThread.Factory.StartNew(() => provider.CreateMailAccount(account)).Result;

            Assert.IsType<ExchangeMailAccount>(mailAccount);
            var spooler = Assert.IsAssignableFrom<IExchangeMailSpooler>(provider.GetService<IInboundSpooler>());
            Assert.Same(spooler, provider.GetService<IOutboundSpooler>());
            Assert.Same(provider.GetService<IMailFolderStructure>(nameof(MailAccountType.Exchange)), provider.GetService<IMailFolderStructure>());
            mailAccount.Dispose();
        }
        /// <summary>
        /// The account's folder-tree synchronizer on the folders that the server gives (the EWS stand-in reaches no server).
        /// </summary>
        private sealed class GivenServerTree(IMailAccountDbContext store, IMailFolderStructure folderStructure, OfficeSuite.Framework.ILogger logger, params Ews.Folder[] tree)
            : ExchangeMailFolderHierarchySynchronizer(store, folderStructure, new Ews.ExchangeService(), logger)
        {
            protected override (Ews.Folder remoteRootFolder, IReadOnlyList<Ews.Folder> remoteFolders) GetRemoteFolders(Ews.ExchangeService exchangeService, CancellationToken cancellationToken)
                => (tree[0], tree.Skip(1).ToList());
        }

        private static Ews.Folder ServerFolder(string id, string name, string parentId, Ews.WellKnownFolderName? wellKnownName = null)
            => new Ews.Folder(new Ews.ExchangeService()) { Id = new Ews.FolderId(id), DisplayName = name, ParentFolderId = parentId == null ? null : new Ews.FolderId(parentId), WellKnownFolderName = wellKnownName, FolderClass = "IPF.Note" };

        [Fact]
        public async Task Folder_tree_sync_stores_the_servers_folders_and_takes_its_outbox_as_the_accounts()
        {
            var provider = ExchangeAccountScope();
            var store = provider.GetService<IMailAccountDbContext>();

            // The account's services are made on the program's main thread, which its folder services belong to.
            var folderStructure = mainThread.Factory.StartNew(() => provider.GetService<IMailFolderStructure>()).Result;
            var serverRoot = ServerFolder("root-id", "Top of Information Store", null, Ews.WellKnownFolderName.MsgFolderRoot);
            var serverInbox = ServerFolder("inbox-id", "Inbox", "root-id", Ews.WellKnownFolderName.Inbox);
            var serverOutbox = ServerFolder("outbox-id", "Outbox", "root-id", Ews.WellKnownFolderName.Outbox);

            // The first sync puts the server's folders under the account's root, which the folder structure makes.
            await new GivenServerTree(store, folderStructure, fixture.Logger, serverRoot, serverInbox, serverOutbox, ServerFolder("archive-id", "Archive", "root-id"))
                .SynchronizeAsync(CancellationToken.None, CancellationToken.None);
            var root = Assert.Single(store.Folders.AsEnumerable(), f => f.IsAccountRoot());
            var inbox = store.Folders.AsEnumerable().Single(f => f.RemoteId == "inbox-id");
            Assert.Equal(("ann@example.org", "root-id", (ulong?)root.Id), (root.Name, root.RemoteId, inbox.ParentFolderId));

            await new GivenServerTree(store, folderStructure, fixture.Logger, serverRoot, serverInbox, serverOutbox, ServerFolder("projects-id", "Projects", "inbox-id"))
                .SynchronizeAsync(CancellationToken.None, CancellationToken.None);

            var folders = store.Folders.AsEnumerable().ToList();
            // The root stays over the syncs.
            Assert.Equal(root.Id, Assert.Single(folders, f => f.IsAccountRoot()).Id);
            // The one outbox is the server's, where the outbox sender looks; no local one is made beside it.
            Assert.Equal("outbox-id", Assert.Single(folders, f => f.IsOutbox()).RemoteId);
            Assert.Equal(inbox.Id, folders.Single(f => f.RemoteId == "projects-id").ParentFolderId);
            Assert.Equal(MailFolderAttributes.Inbox, folders.Single(f => f.Id == inbox.Id).FolderAttributes);
            // A folder that the server no longer has leaves the store.
            Assert.DoesNotContain(folders, f => f.RemoteId == "archive-id");
        }
    }
}
