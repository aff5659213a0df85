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
    
        [Fact]
        public void SignaturesAreFoundByTheirFlagsAndKeepTheirChanges()
        {
            Migrate();
            using (var store = Open())
            {
                store.Signatures.Insert(new[]
                {
                    new Signature { Name = "Work", Type = SignatureFlags.UserDefined, Content = "<p>Regards</p>" },
                    new Signature { Name = "Default", Type = SignatureFlags.SystemDefault, Content = "<p>Sent</p>" },
                });
            }

            using (var store = Open())
            {
                Signature work = Assert.Single(store.Signatures.FindByFlags(SignatureFlags.UserDefined | SignatureFlags.Deleted));
                Assert.Equal("<p>Regards</p>", work.Content);
                work.Type = SignatureFlags.UserDefined | SignatureFlags.Deleted;
                store.Signatures.Update(work);
                store.Signatures.Delete(store.Signatures.FindByFlags(SignatureFlags.SystemDefault));
            }

            using (var store = Open())
            {
                Signature work = Assert.Single(store.Signatures.AsEnumerable());
                Assert.Equal(SignatureFlags.UserDefined | SignatureFlags.Deleted, work.Type);
                Assert.Equal("Work", work.Name);
            }
        }

        [Fact]
        public void IgnoredAddressIsFoundByNameAndEmailOrByEmailAlone()
        {
            Migrate();
            using var store = Open();
            store.IgnoredEmailAddresses.Insert(new[]
            {
                new IgnoredEmailAddress { DisplayName = "News", Email = "news@example.org" },
                new IgnoredEmailAddress { Email = "noreply@example.org" },
            });

            Assert.Single(store.IgnoredEmailAddresses.FindByDisplayNameAndEmail("News", "news@example.org"));
            Assert.Empty(store.IgnoredEmailAddresses.FindByDisplayNameAndEmail("Other", "news@example.org"));
            Assert.Single(store.IgnoredEmailAddresses.FindByDisplayNameAndEmail(null, "noreply@example.org"));
        }

        [Fact]
        public void AccountsGetTheirIdsFromTheStoreAndAreFoundByGuid()
        {
            Migrate();
            using var store = Open();
            var first = new AccountEntity { Guid = "6c1f8d0e-0000-0000-0000-000000000001" };
            var second = new AccountEntity { Guid = "6c1f8d0e-0000-0000-0000-000000000002" };
            store.Accounts.Insert(new[] { first, second });

            Assert.NotEqual(0ul, first.Id);
            Assert.NotEqual(first.Id, second.Id);
            Assert.Equal(second.Id, Assert.Single(store.Accounts.Find(AccountEntityColumn.Guid, second.Guid)).Id);
            Assert.Equal(first.Guid, store.Accounts.Find(first.Id).ToAccount().Guid);
        }
}
}
