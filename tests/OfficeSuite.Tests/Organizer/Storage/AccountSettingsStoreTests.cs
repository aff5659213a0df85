using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Migrations;
using Xunit;

namespace OfficeSuite.Tests.Organizer.Storage
{
    // The Organizer's container sets the process-wide ServiceLocator: these tests share its collection.
    [Collection("ServiceLocator")]
    public class AccountSettingsStoreTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();

        public void Dispose() => fixture.Dispose();

        [Fact]
        public void AccountSettingsLiveInTheAccountsOwnFolder()
        {
            var account = new OfficeSuite.Organizer.Common.Data.Account(7, "d3b07384-d9a0-4c9b-8a0e-000000000007");
            string file = fixture.FileProvider.GetAccountStoreFileName(account, DbContextType.AccountSettingsStore);
            Directory.CreateDirectory(Path.GetDirectoryName(file));

            var results = new AccountSettingsStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest().ToList();
            Assert.True(Assert.Single(results).IsSuccessful);
            Assert.Equal(Path.Combine(fixture.Settings.DataDirectory, account.Guid, "account_settings.dat"), file);

            using (var settings = new AccountSettingsDbContext(new DataSource(file, "main"), DataConnectionOptions.Blocking, fixture.Logger))
            {
                settings.AccountSettings.InsertOrUpdate("SyncInterval", "15");
            }

            using (var settings = new AccountSettingsDbContext(new DataSource(file, "main"), DataConnectionOptions.Blocking, fixture.Logger))
            {
                Assert.True(settings.AccountSettings.TryFindByKey("SyncInterval", out string interval));
                Assert.Equal("15", interval);
            }
        }

        /// <summary>
        /// A new account's stores as the account wizard's Finish makes them, through the Organizer's own storage manager
        /// (099's container): every store migrates, the full-text index stores too, and a word written into the mail index
        /// store is found by its full-text search on the connection that the storage's provider gives.
        /// </summary>
        [Fact]
        public void A_new_accounts_stores_all_migrate_and_its_mail_index_finds_a_word()
        {
            using var home = new TempDataHome("account-stores-");
            using var container = OfficeSuite.Organizer.App.Config.DependencyConfig.CreateServiceProvider();
            // The data folder, which the start's bootstrapper (066's ApplicationBootstrapper) makes before the stores.
            Directory.CreateDirectory(container.ServiceProvider.GetService<OfficeSuite.Organizer.Configuration.IGlobalSettings>().DataDirectory);
            var storage = container.ServiceProvider.GetService<OfficeSuite.Organizer.Core.Interfaces.IStorageManager>();
            var account = new OfficeSuite.Organizer.Common.Data.Account(7, Guid.NewGuid().ToString());

            Assert.All(storage.MigrateApplicationStorage(), r => Assert.True(r.IsSuccessful));
            var results = storage.MigrateAccountStorage(account).ToList();
            Assert.All(results, r => Assert.True(r.IsSuccessful));
            Assert.Subset(results.Select(r => r.DatabaseType).ToHashSet(), new[] { DbContextType.MailAccountIndexStore, DbContextType.CalendarAccountIndexStore, DbContextType.ContactsAccountIndexStore }.ToHashSet());

            using var connection = (SQLiteConnection)container.ServiceProvider.GetService<IDbConnectionProvider>().GetAccountStoreConnection(account, DbContextType.MailAccountIndexStore);
            using var insert = new SQLiteCommand("INSERT INTO [MailMessageSubjectIndex] ([SummaryId], [Content]) VALUES (1, @content);", connection);
            insert.Parameters.AddWithValue("@content", "Lunch on Friday");
            insert.ExecuteNonQuery();
            using var search = new SQLiteCommand("SELECT [SummaryId] FROM [MailMessageSubjectIndex] WHERE [Content] MATCH @word;", connection);
            search.Parameters.AddWithValue("@word", "lunch");
            Assert.Equal(1L, search.ExecuteScalar());
        }
    }
}
