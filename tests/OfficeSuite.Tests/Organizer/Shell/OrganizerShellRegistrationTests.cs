using System;
using System.Linq;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Migrations;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Tests.Mail;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;
using Account = OfficeSuite.Organizer.Common.Data.Account;

namespace OfficeSuite.Tests.Organizer.Shell
{
    /// <summary>
    /// The Organizer's application as its composition root joins it (071's core, 098's mail core, then 066's
    /// AddOrganizerShellApplicationServices): an account added to the application gets its own scope, its organizer
    /// account and the mail account that its settings name. The test adds what the program's own registrations give
    /// (settings, logger, storage, the main thread).
    /// </summary>
    [Collection("ServiceLocator")]
    public class OrganizerShellRegistrationTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();
        private readonly Account account = new Account(8, "5f0c2d1e-0000-4000-8000-000000000008");
        private readonly Nito.AsyncEx.AsyncContextThread mainThread = new Nito.AsyncEx.AsyncContextThread();

        public void Dispose()
        {
            mainThread.Dispose();
            fixture.Dispose();
        }

        [Fact]
        public void An_account_added_to_the_application_lands_in_its_list_with_the_mail_account_its_settings_name()
        {
            var scope = MailAccountRegistrationTests.ApplicationServices(fixture, mainThread);
            // 073's account registration indexes an IMAP account with an indexer that stays out of the build.
            scope.Services.AddSingleton<IMailAccountIndexer, OfficeSuite.Mail.Core.Indexing.NullMailAccountIndexer>();
            scope.AddOrganizerShellApplicationServices();

            // The stores as the program's start leaves them, the account's settings as the account wizard writes them.
            new ApplicationStoreMigrationService(fixture.LocalAccount, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest().ToList();
            System.IO.Directory.CreateDirectory(fixture.FileProvider.GetFolderFullPath(account));
            Assert.All(new AccountSettingsStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest(), r => Assert.True(r.IsSuccessful));
            Assert.All(new MailAccountStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest(), r => Assert.True(r.IsSuccessful));
            using (var store = new AccountSettingsDbContext(new DataSource(fixture.FileProvider.GetAccountStoreFileName(account, DbContextType.AccountSettingsStore, "main"), "AccountSettingsStore"),
                DataConnectionOptions.Blocking, fixture.Logger))
            {
                var settings = new AccountSettingsService(fixture.Logger, store);
                settings.SetValue(AccountSettingsDefinitions.AccountType, AccountType.Mail);
                settings.SetValue(MailAccountSettingsDefinitions.MailAccountType, MailAccountType.Imap);
                settings.SetValue(MailAccountSettingsDefinitions.MailAddress, "ann@example.org");
            }

            using var container = scope.BuildContainer();
            var provider = container.ServiceProvider;
            // The program makes its application and accounts on its main thread, which their dispatchers belong to.
            var adding = mainThread.Factory.StartNew(() =>
            {
                var made = provider.GetService<IMailApplication>();
                made.AddAccount(account);
                return made;
            });
            Assert.True(adding.Wait(TimeSpan.FromSeconds(60)));
            IMailApplication application = adding.Result;

            Assert.Equal(new[] { account }, application.AllAccounts);
            Assert.Same(account, application.DefaultAccount);
            Assert.IsType<ImapMailAccount>(application.GetMailAccount(account));
            Assert.Equal("ann@example.org", application.GetMailAddress(account));
            Assert.Equal(account.Guid, provider.GetService<IApplicationSettingsService>().GetValue(ApplicationSettingsDefinitions.DefaultAccountGuid));
        }
    }
}
