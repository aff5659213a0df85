using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuareFen.Storage.SQLite.Migrations;
using Synchronizer.Common;
using Synchronizer.Common.Events;
using Synchronizer.Core.Storage;
using Synchronizer.Core.Messages;
using Synchronizer.Storage;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Converters;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;
using Synchronizer.Storage.Migrations;
using Synchronizer.Storage.Repository;
using SynchronizerApp.Events;
using SynchronizerApp.Upgrade;
using Xunit;
using StorageConfiguration = OfficeSuite.Tests.Synchronizer.StorageRepositoryTests.Configuration;

namespace OfficeSuite.Tests.SynchronizerApp
{
    /// <summary>
    /// The desktop program's recent files list and the cleaning of the sync database when a new
    /// sync folder is chosen, on the databases that the migrations create.
    /// </summary>
    public class SynchronizerAppStorageTests : IDisposable, IObserver<RepositoryNotification<DbRecentFile>>
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "officesuite-syncapp-" + Guid.NewGuid().ToString("N"));
        private readonly SyncDbContextFactory syncDb;
        private readonly LimitedRecentRepository recent;
        private readonly List<RepositoryNotification<DbRecentFile>> notifications = new List<RepositoryNotification<DbRecentFile>>();

        public SynchronizerAppStorageTests()
        {
            Directory.CreateDirectory(folder);
            var configuration = new StorageConfiguration(folder);
            new MigrationsExecutor(new MigrationService(new SQLiteDbMigrationConnectionProvider(), null),
                new SynchronizerDatabaseDefinitionsProvider(new SyncMigrationsScriptLoader(), configuration)).Migrate();
            syncDb = new SyncDbContextFactory(configuration);
            recent = new LimitedRecentRepository(syncDb);
            recent.Subscribe(this);
        }

        public void Dispose()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Directory.Delete(folder, true);
        }

        private static DbRecentFile File(string key, int minute) =>
            new DbRecentFile { CloudFileKey = key, RelativePath = key + ".txt", Occurred = new DateTime(2024, 1, 1).AddMinutes(minute), Status = RecentStatus.Added };

        [Fact]
        public void AddingAKeyTwiceReportsAnAddThenAChange()
        {
            recent.Add(File("a", 0));
            var again = File("a", 1);
            again.Status = RecentStatus.Modified;
            recent.Add(again);

            Assert.Equal(new[] { ActionType.Add, ActionType.Update }, notifications.Select(n => n.Action).ToArray());
            Assert.Equal(RecentStatus.Modified, Assert.Single(recent.GetAll()).Status);
        }

        [Fact]
        public void TheOldestEntriesBeyondTheLimitAreDroppedAndReported()
        {
            for (int i = 0; i <= LimitedRecentRepository.MaxCount; i++)
            {
                recent.Add(File("k" + i, i));
            }

            Assert.Equal(LimitedRecentRepository.MaxCount, recent.GetAll().Count);
            Assert.Null(recent.GetByKey("k0"));
            var removal = notifications.Last();
            Assert.Equal(ActionType.Remove, removal.Action);
            Assert.Equal("k0", Assert.Single(removal.NewItems).CloudFileKey);
        }

        [Fact]
        public void RemovingKeysReportsOnlyTheEntriesThatWereThere()
        {
            recent.Add(File("a", 0));
            recent.Add(File("b", 1));
            notifications.Clear();

            recent.RemoveByKeys(new[] { "a", "missing" });
            recent.RemoveByKey("missing");

            Assert.Equal("a", Assert.Single(Assert.Single(notifications).NewItems).CloudFileKey);
            Assert.Equal("b", Assert.Single(recent.GetAll()).CloudFileKey);
        }

        [Fact]
        public void CleaningEmptiesTheSyncStateButKeepsTheAccount()
        {
            var accounts = new AccountInfoRepository(syncDb);
            accounts.Write(new AccountInfo { Account = "user", Path = folder });
            var pending = new PendingNodeRepository(syncDb, null);
            pending.Insert(new PendingLocalNode { LocalRelativePath = "a.txt", Name = "a.txt", Reason = PendingLocalReason.Locked });
            recent.Add(File("a", 0));
            var events = new EventPublisher();
            var cleared = false;
            using var subscription = events.GetEvent<DeletedAllEvent>().Subscribe(_ => cleared = true);

            new DBCleaner(new SyncedNodeObservableRepository(new SyncedNodeRepository(syncDb), new DbSyncedNodeConverter(), events, null), new UploadSessionRepository(syncDb, null, null), recent, pending,
                new WriteOperationsCountRepository(syncDb), new CloudStorageRepository(syncDb)).Clean();

            Assert.Empty(recent.GetAll());
            Assert.Equal(0, pending.GetNumberOfPendingNodes());
            Assert.True(cleared);
            Assert.Equal("user", accounts.Read().Account);
        }

        [Theory]
        [InlineData(79.9, false)]
        [InlineData(80, true)]
        public void UsedSpaceBoundaryIsReachedAtThePercentage(double usedSpace, bool reached) =>
            Assert.Equal(reached, UsedSpaceHelper.IsUsedSpaceBoundaryReached(usedSpace, 100, 80));

        public void OnNext(RepositoryNotification<DbRecentFile> value) => notifications.Add(value);

        public void OnError(Exception error) { }

        public void OnCompleted() { }
    }
}
