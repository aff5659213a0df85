using System;
using System.IO;
using System.Linq;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Migrations;
using Xunit;

namespace OfficeSuite.Tests.Organizer.Storage
{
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
    }
}
