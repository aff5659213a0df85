using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Firebase.Cloud.Messaging;
using Firebase.Cloud.Messaging.Base;
using Firebase.Cloud.Messaging.Components.GcmDriver;
using Firebase.Cloud.Messaging.Engine;
using McsProto;
using QuareFen.Storage.SQLite.Migrations;
using Synchronizer.Common;
using Synchronizer.Common.Events;
using Synchronizer.Core.Storage;
using Synchronizer.Core.Messages;
using Synchronizer.Core.Synchronization;
using Synchronizer.Storage;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Converters;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;
using Synchronizer.Storage.Migrations;
using Synchronizer.Storage.Repository;
using Synchronizer.WCF.Services.Exceptions;
using SynchronizerApp.DriveNotifications.Firebase;
using SynchronizerApp.Events;
using SynchronizerApp.Services;
using SynchronizerApp.Upgrade;
using SynchronizerApp.WCF;
using Xunit;
using StorageConfiguration = OfficeSuite.Tests.Synchronizer.StorageRepositoryTests.Configuration;

namespace OfficeSuite.Tests.SynchronizerApp
{
    using RegistrationInfo = Firebase.Cloud.Messaging.Components.GcmDriver.RegistrationInfo;

    /// <summary>
    /// The desktop program's recent files list and the cleaning of the sync database when a new
    /// sync folder is chosen, on the databases that the migrations create.
    /// </summary>
    public class SynchronizerAppStorageTests : IDisposable, IObserver<RepositoryNotification<DbRecentFile>>
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "officesuite-syncapp-" + Guid.NewGuid().ToString("N"));
        private readonly SyncDbContextFactory syncDb;
        private readonly StorageConfiguration configuration;
        private readonly LimitedRecentRepository recent;
        private readonly List<RepositoryNotification<DbRecentFile>> notifications = new List<RepositoryNotification<DbRecentFile>>();

        public SynchronizerAppStorageTests()
        {
            Directory.CreateDirectory(folder);
            configuration = new StorageConfiguration(folder);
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

        // The Explorer extension's questions are answered only for the signed-in account and for paths under its
        // sync folder, and only for files that are synchronised.
        [Fact]
        public void SyncedFileLookupRefusesOtherAccountsPathsOutsideTheSyncFolderAndUnsyncedFiles()
        {
            var accounts = new AccountInfoRepository(syncDb);
            string root = Path.Combine(folder, "Drive");
            accounts.Write(new AccountInfo { Account = "user", Path = root });
            var service = new SynchronizerService(accounts, new SyncedNodeObservableRepository(new SyncedNodeRepository(syncDb), new DbSyncedNodeConverter(), new EventPublisher(), null), new SettingsRepository(new SettingsDbContextFactory(configuration)));

            Assert.Equal(root, service.GetRootFolder());
            Assert.Equal("invalid account", Assert.Throws<FaultException>(() => service.GetSyncedFileByPath("other", Path.Combine(root, "a.txt"))).Message);
            Assert.Equal("invalid root", Assert.Throws<FaultException>(() => service.GetSyncedFileByPath("user", Path.Combine(folder, "Other", "a.txt"))).Message);
            Assert.Equal("invalid root", Assert.Throws<FaultException>(() => service.GetSyncedFileByPath("user", Path.Combine(folder, "Drive2", "a.txt"))).Message);
            Assert.Equal("not synced file", Assert.Throws<FaultException>(() => service.GetSyncedFileByPath("user", Path.Combine(root, "a.txt"))).Message);
            Assert.Equal("not synced file", Assert.Throws<FaultException>(() => service.GetSyncedFileByKey("user", "k1")).Message);
        }

        // Copying a file's share link from Explorer: before the sync folder's user is known, and for a file that the
        // drive has not synchronised, the app refuses without asking the account service.
        [Fact]
        public void SharingAFileTheDriveHasNotSyncedIsRefused()
        {
            string file = Path.Combine(folder, "Drive", "a.txt");
            var share = new FileShareService(null, new SyncedNodeObservableRepository(new SyncedNodeRepository(syncDb), new DbSyncedNodeConverter(), new EventPublisher(), null), null, null, null);

            Assert.Throws<InvalidOperationException>(() => share.ShareFile(file, CancellationToken.None));
            share.SyncUser = new SyncUser("user", "token", "User", Path.Combine(folder, "Drive"));
            Assert.Throws<FileNotSyncedException>(() => share.ShareFile(file, CancellationToken.None));
        }

        // The push-messaging client's registration is kept in the GCM database; a new one replaces it and
        // Destroy forgets it.
        [Fact]
        public void PushRegistrationIsKeptInTheGcmDatabase()
        {
            var store = new GCMStore(new GcmDbContextFactory(configuration), new NullFirebaseLog());
            Assert.True(store.Load().StoreDoesNotExist);

            var validated = new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Utc);
            store.AddRegistration(new RegistrationInfo("app", 1, 2, "sender-1", new byte[] { 1 }, new byte[] { 2 }, validated));
            store.AddRegistration(new RegistrationInfo("app", 3, 4, "sender-2", new byte[] { 5, 6 }, new byte[] { 7 }, validated));

            LoadResult loaded = store.Load();
            Assert.True(loaded.Success);
            Assert.Equal(3UL, loaded.AndroidId);
            Assert.Equal(4UL, loaded.SecurityToken);
            Assert.Equal("sender-2", loaded.AuthorizedEntity);
            Assert.Equal(new byte[] { 5, 6 }, loaded.PrivateKey);
            Assert.Equal(validated, loaded.LastValidatedUtc);

            store.Destroy();
            Assert.True(store.Load().StoreDoesNotExist);
        }

        // Each category holds at most twenty outgoing messages; removing one makes room again.
        [Fact]
        public void OutgoingMessagesAreLimitedPerCategory()
        {
            var store = new GCMStore(new GcmDbContextFactory(configuration), new NullFirebaseLog());
            store.AddRegistration(new RegistrationInfo("app", 1, 2, "sender", new byte[] { 1 }, new byte[] { 2 }, DateTime.UtcNow));
            MCSMessage Message(string category) => new MCSMessage(MCSProtoTag.DataMessageStanzaTag, new DataMessageStanza { Category = category, Id = "m" });

            for (int i = 0; i < 20; i++)
            {
                Assert.True(store.AddOutgoingMessage("a" + i, Message("a"), _ => { }));
            }

            Assert.False(store.AddOutgoingMessage("a20", Message("a"), _ => { }));
            Assert.True(store.AddOutgoingMessage("b0", Message("b"), _ => { }));
            store.RemoveOutgoingMessage("a0", _ => { });
            Assert.True(store.AddOutgoingMessage("a20", Message("a"), _ => { }));

            LoadResult loaded = store.Load();
            Assert.Equal(21, loaded.OutgoingMessages.Count);
            Assert.DoesNotContain("a0", loaded.OutgoingMessages.Keys);
        }

        private sealed class NullFirebaseLog : IFirebaseLog
        {
            public void Error(string logText) { }

            public void Info(string logText) { }

            public void Warn(string logText) { }
        }

        public void OnNext(RepositoryNotification<DbRecentFile> value) => notifications.Add(value);

        public void OnError(Exception error) { }

        public void OnCompleted() { }
    }
}
