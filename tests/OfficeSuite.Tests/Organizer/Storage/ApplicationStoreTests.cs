using System;
using System.Data.SQLite;
using System.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Migrations;
using Xunit;

namespace OfficeSuite.Tests.Organizer.Storage
{
    public class ApplicationStoreTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();

        public void Dispose() => fixture.Dispose();

        private string StoreFile => fixture.FileProvider.GetApplicationStoreFileName();

        private void Migrate()
        {
            var results = new ApplicationStoreMigrationService(fixture.LocalAccount, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest().ToList();
            Assert.All(results, result => Assert.True(result.IsSuccessful));
        }

        private AppStoreDbContext Open() => new AppStoreDbContext(new DataSource(StoreFile, "main"), DataConnectionOptions.Blocking, fixture.Logger);

        [Fact]
        public void MigrationBringsANewStoreToTheLatestVersionOnce()
        {
            var service = new ApplicationStoreMigrationService(fixture.LocalAccount, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider);

            var result = Assert.Single(service.MigrateToLatest());
            Assert.True(result.IsSuccessful);
            Assert.Equal(DbContextType.ApplicationStore, result.DatabaseType);
            Assert.Equal(27, result.NewVersion);
            using (var connection = new SQLiteConnection("Data Source=" + StoreFile))
            {
                connection.Open();
                using var command = new SQLiteCommand("PRAGMA user_version;", connection);
                Assert.Equal(27L, command.ExecuteScalar());
            }

            Assert.Empty(service.MigrateToLatest());
        }

        [Fact]
        public void ApplicationSettingIsStoredReadUpdatedAndDeleted()
        {
            Migrate();
            using (var store = Open())
            {
                store.ApplicationSettings.InsertOrUpdate("Theme", "Dark");
                store.ApplicationSettings.InsertOrUpdate("Language", "en");
            }

            using (var store = Open())
            {
                Assert.True(store.ApplicationSettings.TryFindByKey("Theme", out string theme));
                Assert.Equal("Dark", theme);
                store.ApplicationSettings.InsertOrUpdate("Theme", "Light");
                store.ApplicationSettings.DeleteByKey("Language");
            }

            using (var store = Open())
            {
                Assert.True(store.ApplicationSettings.TryFindByKey("Theme", out string theme));
                Assert.Equal("Light", theme);
                Assert.False(store.ApplicationSettings.TryFindByKey("Language", out _));
            }
        }
    }
}
