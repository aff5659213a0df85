using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Tests.QuareFen;
using QuareFen.Storage.SQLite.Migrations;
using Synchronizer.Common.Events;
using Synchronizer.Core;
using Synchronizer.Core.NameAdjustment;
using Synchronizer.Core.Data;
using Synchronizer.Core.Pending;
using Synchronizer.Common;
using Synchronizer.Core.Storage;
using Synchronizer.Core.Synchronization;
using Synchronizer.Drive;
using Synchronizer.FileSystem.FilesHashing;
using Synchronizer.Storage;
using Synchronizer.Storage.Configuration;
using Synchronizer.Storage.Converters;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;
using Synchronizer.WCF.Services;
using Synchronizer.Storage.Migrations;
using Synchronizer.Storage.Repository;
using Xunit;

namespace OfficeSuite.Tests.Synchronizer.Engine
{
    /// <summary>
    /// Whole sync runs of the engine, joined as the synchroniser app joins it, between a local folder,
    /// its SQLite state and the fake drive on 127.0.0.1.
    /// </summary>
    public class SyncEngineTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "officesuite-engine-" + Guid.NewGuid().ToString("N"));
        private readonly string root;
        private readonly FakeDrive drive = new FakeDrive();
        private readonly SyncEngine engine;
        private readonly SyncedNodeObservableRepository syncedNodes;
        private readonly SyncDbContextFactory db;
        private readonly SyncUser user;

        public SyncEngineTests()
        {
            root = Path.Combine(folder, "Drive");
            Directory.CreateDirectory(root);
            var configuration = new StorageRepositoryTests.Configuration(folder);
            new MigrationsExecutor(new MigrationService(new SQLiteDbMigrationConnectionProvider(), null),
                new SynchronizerDatabaseDefinitionsProvider(new SyncMigrationsScriptLoader(), configuration)).Migrate();
            db = new SyncDbContextFactory(configuration);
            var logger = new RecordingLogger();
            // The root ends with its separator: SyncUser trims only Windows separators off relative paths.
            user = new SyncUser("account", "token", "user", root + Path.DirectorySeparatorChar);
            var fileSystem = new UnixIndexFileSystemFacade();
            var converter = new FileResultConverter();
            syncedNodes = new SyncedNodeObservableRepository(new SyncedNodeRepository(db), new DbSyncedNodeConverter(), new Publisher(), logger);
            var uploadSessions = new UploadSessionRepository(db, new DbUploadSessionConverter(), logger);
            var pending = new PendingNodeRepository(db, logger);
            var commands = new CommandsFactory(syncedNodes, uploadSessions, fileSystem, converter, null, drive, new HttpFileTransfer(logger), logger, user,
                new WriteOperationsCountRepository(db), pending, new ConflictPathGenerator(fileSystem), new WindowsFileNameAdjustment(fileSystem, syncedNodes), new ChecksumCalculator());
            engine = new SyncEngine(new DriveDiscovery(drive, converter, logger), new LocalDiscovery(user, fileSystem, logger), fileSystem, syncedNodes,
                uploadSessions, commands, new CommandsExecutor(logger), pending, user, logger);
        }

        public void Dispose()
        {
            drive.Dispose();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Directory.Delete(folder, true);
        }

        private Task Sync() => engine.Start(new EngineContext(drive.Count, true), CancellationToken.None);

        private string Local(string name) => Path.Combine(root, name);

        [Fact]
        public async Task ALocalFileIsUploadedToTheDrive()
        {
            File.WriteAllText(Local("notes.txt"), "local text");

            await Sync();

            Assert.Equal("local text", drive.Content("notes.txt"));
            Assert.NotNull(syncedNodes.GetNodeByRelativeLocalPath("notes.txt"));
        }

        [Fact]
        public async Task ADriveFileIsDownloaded()
        {
            drive.AddFile("report.txt", "remote text");

            await Sync();

            Assert.Equal("remote text", File.ReadAllText(Local("report.txt")));
        }

        [Fact]
        public async Task AnEditOnEitherSideReachesTheOther()
        {
            File.WriteAllText(Local("a.txt"), "one");
            string key = drive.AddFile("b.txt", "two");
            await Sync();

            File.WriteAllText(Local("a.txt"), "one, edited here");
            drive.ChangeFile(key, "two, edited on the drive");
            await Sync();

            Assert.Equal("one, edited here", drive.Content("a.txt"));
            Assert.Equal("two, edited on the drive", File.ReadAllText(Local("b.txt")));
        }

        [Fact]
        public async Task ALocalDeleteAndRenameReachTheDrive()
        {
            File.WriteAllText(Local("old.txt"), "old");
            File.WriteAllText(Local("draft.txt"), "draft");
            await Sync();

            File.Delete(Local("old.txt"));
            File.Move(Local("draft.txt"), Local("final.txt"));
            await Sync();

            Assert.Equal(new[] { "final.txt" }, drive.Names());
            Assert.Equal("draft", drive.Content("final.txt"));
            Assert.Null(syncedNodes.GetNodeByRelativeLocalPath("old.txt"));
        }

        [Fact]
        public async Task ADeleteAndARenameOnTheDriveReachTheFolder()
        {
            string gone = drive.AddFile("gone.txt", "gone");
            string renamed = drive.AddFile("before.txt", "kept");
            await Sync();

            drive.DeleteFile(gone);
            drive.RenameFile(renamed, "after.txt");
            await Sync();

            Assert.Equal(new[] { "after.txt" }, Directory.GetFiles(root).Select(Path.GetFileName));
            Assert.Equal("kept", File.ReadAllText(Local("after.txt")));
        }

        [Fact]
        public async Task BothSidesChangedKeepsTheLocalVersionAsAConflictCopy()
        {
            File.WriteAllText(Local("doc.txt"), "first");
            await Sync();
            string key = syncedNodes.GetNodeByRelativeLocalPath("doc.txt").Cloud.Key;
            File.WriteAllText(Local("doc.txt"), "local second");
            drive.ChangeFile(key, "drive second");

            await Sync();

            Assert.Equal("drive second", File.ReadAllText(Local("doc.txt")));
            Assert.Equal("local second", File.ReadAllText(Local("doc (conflict).txt")));
            Assert.Equal("local second", drive.Content("doc (conflict).txt"));

            drive.Calls.Clear();
            await Sync();
            Assert.Equal(new[] { "ListAll" }, drive.Calls);
        }

        [Fact]
        public async Task StoredNodesGiveTheirLocalPathsAndGoWithTheirFolder()
        {
            Directory.CreateDirectory(Local("Work"));
            File.WriteAllText(Path.Combine(Local("Work"), "plan.txt"), "plan");
            await Sync();
            SyncedNode folderNode = syncedNodes.GetNodeByRelativeLocalPath("WORK");

            Assert.Equal(Path.Combine("Work", "plan.txt"), syncedNodes.GetRelativeLocalPath(syncedNodes.GetNodeByRelativeLocalPath(Path.Combine("work", "PLAN.txt")).Cloud.Key));
            Assert.Equal(string.Empty, syncedNodes.GetRelativeLocalPath(null));

            Assert.True(syncedNodes.DeleteNodeRecursive(folderNode.Cloud.Key));
            Assert.Null(syncedNodes.GetNodeByRelativeLocalPath(Path.Combine("Work", "plan.txt")));
            Assert.False(syncedNodes.DeleteNodeRecursive(folderNode.Cloud.Key));
        }

        [Fact]
        public async Task TheServiceAnswersForSyncedFilesUnderTheRootOnly()
        {
            File.WriteAllText(Local("shared.txt"), "text");
            await Sync();
            new AccountInfoRepository(db).Write(new AccountInfo { Account = "account", Path = root });
            var service = new SynchronizerService(new AccountInfoRepository(db), syncedNodes, null);

            Assert.Equal(syncedNodes.GetNodeByRelativeLocalPath("shared.txt").Cloud.Key, service.GetLastKnownSyncedFileByPath("account", Local("shared.txt")).Key);
            Assert.True(service.GetVersion() >= 1);
            Assert.Throws<FaultException>(() => service.GetSyncedFileByPath("account", Path.Combine(folder, "elsewhere.txt")));
            Assert.Throws<FaultException>(() => service.GetSyncedFileByPath("other", Local("shared.txt")));
        }

        [Fact]
        public void AccessDeniedItemsAreKeptUntilResolved()
        {
            var pendings = new PendingsManager(new PendingNodeRepository(db, new RecordingLogger()), null, new UnixIndexFileSystemFacade(), user, new RecordingLogger());
            pendings.AddPendingLocalNode("locked.txt", "k1", 7, PendingLocalReason.AccessDeniedLocalFile);

            Assert.Equal(new[] { "locked.txt" }, pendings.GetUnresolvedPendingAccessDeniedPaths().Select(x => x.LocalRelativePath));
            Assert.Equal(new ulong[] { 7 }, pendings.GetPendingAccessDeniedNodeIndexes());
            Assert.False(pendings.HasResolvedAccessDeniedDirectories());
        }

        private sealed class Publisher : IEventPublisher
        {
            public void Publish<TEvent>(TEvent sampleEvent) { }

            public IObservable<TEvent> GetEvent<TEvent>() => Observable.Empty<TEvent>();
        }
    }
}
