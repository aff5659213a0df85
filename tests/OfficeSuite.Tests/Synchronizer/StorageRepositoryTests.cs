using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LinqToDB;
using QuareFen.Storage.SQLite.Migrations;
using Synchronizer.Common;
using Synchronizer.Storage;
using Synchronizer.Storage.Configuration;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Converters;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;
using Synchronizer.Storage.Migrations;
using Synchronizer.Storage.Repository;
using Xunit;

namespace OfficeSuite.Tests.Synchronizer
{
    /// <summary>
    /// The synchroniser's repositories on SQLite files that the migrations create, as the program
    /// starts them.
    /// </summary>
    public class StorageRepositoryTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "officesuite-sync-" + Guid.NewGuid().ToString("N"));
        private readonly Configuration configuration;

        public StorageRepositoryTests()
        {
            Directory.CreateDirectory(folder);
            configuration = new Configuration(folder);
            Migrate(new SynchronizerDatabaseDefinitionsProvider(new SyncMigrationsScriptLoader(), configuration));
        }

        public void Dispose()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Directory.Delete(folder, true);
        }

        private static void Migrate(IDatabaseDefinitionsProvider provider) =>
            new MigrationsExecutor(new MigrationService(new SQLiteDbMigrationConnectionProvider(), null), provider).Migrate();

        private SyncDbContextFactory SyncDb => new SyncDbContextFactory(configuration);

        [Fact]
        public void MigratingAgainKeepsTheData()
        {
            var settings = new SettingsRepository(new SettingsDbContextFactory(configuration));
            settings.SetSyncPaused(true);

            Migrate(new SynchronizerDatabaseDefinitionsProvider(new SyncMigrationsScriptLoader(), configuration));

            Assert.True(settings.GetSyncPaused());
        }

        [Fact]
        public void SyncPausedIsUnsetUntilWrittenAndThenKeepsTheLastValue()
        {
            var settings = new SettingsRepository(new SettingsDbContextFactory(configuration));
            Assert.Null(settings.GetSyncPaused());

            settings.SetSyncPaused(true);
            settings.SetSyncPaused(false);

            Assert.False(settings.GetSyncPaused());
        }

        [Fact]
        public void SettingOtherThanOneOrZeroThrows()
        {
            using (var context = new SettingsDbContextFactory(configuration).Create())
            {
                context.InsertOrReplace(new Setting { Key = "SyncPaused", Value = "yes" });
            }

            Assert.Throws<InvalidCastException>(() => new SettingsRepository(new SettingsDbContextFactory(configuration)).GetSyncPaused());
        }

        [Fact]
        public void UploadSessionsOlderThanTheCutoffAreDeleted()
        {
            var repository = new UploadSessionRepository(SyncDb, new DbUploadSessionConverter(), null);
            var cutoff = new DateTime(2024, 5, 1, 12, 0, 0);
            var old = new UploadSession("old") { SessionId = Guid.NewGuid(), LastUploadDate = cutoff.AddMinutes(-1) };
            repository.InsertUploadSession(old);
            repository.InsertUploadSession(new UploadSession("at-cutoff") { SessionId = Guid.NewGuid(), LastUploadDate = cutoff });

            Assert.Equal(old.SessionId, repository.GetUploadSession("old").SessionId);
            Assert.Equal(1, repository.DeleteSessions(cutoff));
            Assert.Null(repository.GetUploadSession("old"));
            Assert.NotNull(repository.GetUploadSession("at-cutoff"));
            Assert.False(repository.DeleteUploadSession("old"));
            Assert.Throws<System.Data.SQLite.SQLiteException>(() => repository.InsertUploadSession(new UploadSession("at-cutoff") { SessionId = Guid.NewGuid() }));
        }

        [Fact]
        public void PendingCloudItemBlockedOnAPendingLocalItemIsNamedOnce()
        {
            var repository = new PendingNodeRepository(SyncDb, null);
            repository.Insert(new PendingLocalNode { LocalRelativePath = "a.txt", Name = "a.txt", SyncedCloudKey = "k1", Reason = PendingLocalReason.Locked });
            repository.Insert(new PendingCloudNode { CloudNodeKey = "k1", Name = "a.txt", NotAccessibleLocalRelativePath = "a.txt" });
            repository.Insert(new PendingCloudNode { CloudNodeKey = "k2", Name = "b.txt", NotAccessibleLocalRelativePath = "a.txt" });

            Assert.Equal(new[] { "a.txt", "b.txt" }, repository.GetAllPendingNodeNames().OrderBy(x => x));
            Assert.Equal(2, repository.GetNumberOfPendingNodes());

            repository.SetLockedNodesErrorResolved("a.txt");

            Assert.True(repository.GetPendingLocalNode("a.txt").IsErrorResolved);
            Assert.All(repository.GetPendingCloudNodesWithNotAccessibleLocalRelativePath("a.txt"), node => Assert.True(node.IsErrorResolved));
            Assert.False(repository.DeletePendingLocalNodeWithReason("a.txt", PendingLocalReason.NotEnoughCloudSpace));
            Assert.True(repository.DeletePendingLocalNodeWithReason("a.txt", PendingLocalReason.Locked));
        }

        [Fact]
        public void WriteOperationsCountIsSetNotAdded()
        {
            var repository = new WriteOperationsCountRepository(SyncDb);
            Assert.Null(repository.GetWriteOperationsCount());

            repository.SetWriteOperationsCount(5);
            repository.SetWriteOperationsCount(7);

            Assert.Equal(7, repository.GetWriteOperationsCount());
        }

        [Fact]
        public void AccountInfoAndCloudStorageAreReadBack()
        {
            var accounts = new AccountInfoRepository(SyncDb);
            Assert.Null(accounts.Read());
            Assert.True(accounts.Write(new AccountInfo { Account = "ann", Path = "/sync", IndexNode = 42 }));
            Assert.Equal(42UL, accounts.Read().IndexNode);

            var storage = new CloudStorageRepository(SyncDb);
            storage.SetCloudStorage(new DbCloudStorage { Maximum = 100, Size = 30 });
            Assert.Equal(30, storage.GetCloudStorage().Size);
            storage.DeleteAll();
            Assert.Null(storage.GetCloudStorage());
        }

        [Fact]
        public void BatchWithADuplicateKeyInsertsNothing()
        {
            var repository = new CloudDirectoryRepository(SyncDb);
            repository.InsertOrReplace(new CloudDirectory { Key = "d1", Name = "Docs" });

            Assert.ThrowsAny<Exception>(() => repository.InsertBatch(new[] { new CloudDirectory { Key = "d2" }, new CloudDirectory { Key = "d1" } }));

            Assert.Equal(new[] { "d1" }, repository.GetCloudDirectories().Select(x => x.Key));
            Assert.True(repository.Delete("d1"));
            Assert.False(repository.Delete("d1"));
        }

        [Fact]
        public void SelectiveSyncDeletesOnlySelectedFolders()
        {
            var repository = new SelectiveSyncRepository(SyncDb);
            repository.SetSelectiveSyncSelected(new Dictionary<string, bool> { ["a"] = true, ["b"] = false });

            Assert.False(repository.DeleteSelected("b"));
            Assert.True(repository.DeleteSelected("a"));
            Assert.Equal(1, repository.Delete(new[] { "b", "b", "missing" }));
            Assert.Empty(repository.GetSelectiveSyncDirectories());
        }

        [Fact]
        public void RecentFilesDatabaseReachesItsLastVersionWithTheAddedColumns()
        {
            var recentFilesDefinition = new DatabaseDefinition(configuration.RecentFilesDbConnectionString, new RecentFilesMigrationDefinition(), new SyncMigrationsScriptLoader());
            new MigrationService(new SQLiteDbMigrationConnectionProvider(), null).Migrate(recentFilesDefinition);
            var repository = new RecentRepository(new RecentFilesDbContextFactory(configuration));

            repository.InsertOrReplaceRange(new[] { new DbCloudRecentFile { Key = "r1", Name = "report.docx", Category = "doc", IsShared = true, Date = new DateTime(2024, 1, 2) } });

            DbCloudRecentFile stored = repository.GetByKey("r1");
            Assert.Equal("doc", stored.Category);
            Assert.True(stored.IsShared);
        }

        [Fact]
        public void CacheKeepsOneInAppStatusesValue()
        {
            var repository = new CacheRepository(new CacheDbContextFactory(configuration));
            Assert.Null(repository.GetInAppStatuses());

            repository.SetInAppStatuses("a");
            repository.SetInAppStatuses("b");

            Assert.Equal("b", repository.GetInAppStatuses());
        }

        [Fact]
        public void MissingScriptStopsTheMigration()
        {
            var definition = new DatabaseDefinition(configuration.RecentFilesDbConnectionString, new MissingScript(), new SyncMigrationsScriptLoader());

            Assert.Throws<FileNotFoundException>(() => new MigrationService(new SQLiteDbMigrationConnectionProvider(), null).Migrate(definition));
        }

        [Fact]
        public void MovedFolderTakesItsStatusesAlong()
        {
            var storage = new LocalNodeStatusStorage();
            storage.SetStatus("C:\\Sync\\A", Status.UpToDate);
            storage.SetStatus("C:\\Sync\\A\\f.txt", Status.Syncing);
            storage.ChangeSyncingChildrenCount("C:\\Sync\\A", 1);

            Assert.Equal(Status.Syncing, storage.GetStatusWithChildren("c:\\sync\\a"));
            Assert.Equal(Status.UpToDate, storage.GetStatus("C:\\Sync\\A"));

            storage.ReplacePath("C:\\Sync\\A", "C:\\Sync\\B");

            Assert.Equal(Status.Syncing, storage.GetStatus("C:\\Sync\\B\\f.txt"));
            Assert.Equal(Status.None, storage.GetStatus("C:\\Sync\\A\\f.txt"));

            // The time the synchroniser last wrote the folder stays when the count of its syncing children changes.
            var written = new DateTime(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc);
            storage.SetDateModifiedBySynchronizer("C:\\Sync\\B", written);
            storage.ChangeSyncingChildrenCount("C:\\Sync\\B", -1);
            Assert.Equal(written, storage.GetDateModifiedBySynchronizer("C:\\Sync\\B"));
        }

        private sealed class MissingScript : IMigrationsDefinition
        {
            public IReadOnlyList<Migration> GetMigrations() =>
                new[] { new Migration(0, 1, "Synchronizer.Storage.Migrations.Definitions", "no_such_script.sql") };
        }

        internal sealed class Configuration : IDbConfiguration
        {
            private readonly string folder;

            public Configuration(string folder)
            {
                this.folder = folder;
            }

            public string SyncDbConnectionString => Source("sync.db");
            public string SettingsDbConnectionString => Source("settings.db");
            public string GcmDBConnectionString => Source("gcm.db");
            public string CacheDbConnectionString => Source("cache.db");
            public string RecentFilesDbConnectionString => Source("recent.db");

            private string Source(string file) => "Data Source=" + Path.Combine(folder, file);
        }
    }
}
