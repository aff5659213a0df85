using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Tests.QuareFen;
using Synchronizer.Common;
using Synchronizer.Core;
using Synchronizer.Core.Comparison;
using Synchronizer.Core.ReservedNames;
using Synchronizer.Drive;
using Synchronizer.Drive.Notification;
using Synchronizer.Drive.Notification.EventArguments;
using Synchronizer.FileSystem.Extensions;
using Xunit;

namespace OfficeSuite.Tests.Synchronizer.Engine
{
    /// <summary>
    /// The rules under the sync runs: how a listing is compared with the stored state, where a
    /// conflict copy goes, how the drive is listed and how a push message is read.
    /// </summary>
    public class SynchronizerRulesTests
    {
        private static CloudNode Cloud(string key, string parentKey, string name, string checksum, bool isDirectory = false) =>
            new CloudNode(key, isDirectory) { ParentKey = parentKey, Name = name, Checksum = checksum, Size = 1, CloudRelativePath = name };

        [Fact]
        public void AListingIsComparedWithTheStoredStateByKeyThenByPath()
        {
            var stored = new[] { Cloud("k1", null, "same.txt", "a"), Cloud("k2", null, "old.txt", "b"), Cloud("k3", null, "replaced.txt", "c"), Cloud("k4", null, "kind", "d") };
            var same = Cloud("k1", null, "same.txt", "a");
            var renamed = Cloud("k2", null, "new.txt", "b");
            var replacement = Cloud("k5", null, "replaced.txt", "other");
            var added = Cloud("k6", null, "added.txt", "e");
            var kindChanged = Cloud("k4", null, "kind", null, isDirectory: true);

            var states = new CloudSynchronizationComparer().Compare(new[] { same, renamed, replacement, added, kindChanged },
                stored.ToDictionary(x => x.CloudRelativePath), stored.ToDictionary(x => x.Key), CancellationToken.None);

            Assert.Equal(NodeChangeType.None, states[same].ChangeType);
            Assert.Equal(NodeChangeType.Rename, states[renamed].ChangeType);
            Assert.Equal(NodeChangeType.ContentChange, states[replacement].ChangeType);
            Assert.Same(stored[2], states[replacement].BaseNode);
            Assert.Equal(NodeChangeType.New, states[added].ChangeType);
            Assert.Null(states[added].BaseNode);
            Assert.Equal(NodeChangeType.TypeChange, states[kindChanged].ChangeType);
        }

        [Fact]
        public void AConflictCopyTakesTheFirstFreeNumberedName()
        {
            string folder = Path.Combine(Path.GetTempPath(), "officesuite-conflict-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "photos.2024"));
            try
            {
                var generator = new ConflictPathGenerator(new UnixIndexFileSystemFacade());
                File.WriteAllText(Path.Combine(folder, "a (conflict).txt"), "");

                Assert.Equal(Path.Combine(folder, "a (conflict 2).txt"), generator.GetConflictPath(Path.Combine(folder, "a.txt"), false));
                Assert.Equal(Path.Combine(folder, "photos.2024 (conflict)"), generator.GetConflictPath(Path.Combine(folder, "photos.2024"), true));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task TheDriveIsListedPageByPageWithoutReservedNames()
        {
            using var drive = new FakeDrive();
            for (int i = 0; i < 150; i++)
            {
                drive.AddFile("file" + i + ".txt", "x");
            }

            drive.AddFile("desktop.ini", "x");
            var facade = new DriveFacade(drive, new FileResultConverter(), new ReservedFileSystemNames(), new RecordingLogger());

            IReadOnlyList<CloudNode> nodes = await facade.GetAllDirectoriesAndFilesRecursiveAsync(new MSUser("account", "token", "user"), false, CancellationToken.None);

            Assert.Equal(150, nodes.Count);
            Assert.DoesNotContain(nodes, x => x.Name == "desktop.ini");
            Assert.Equal(2, drive.Calls.Count(x => x == "ListAll"));
        }

        [Fact]
        public void ADriveRecordBecomesANodeWithItsChecksumInHex()
        {
            var node = new FileResultConverter().ToNode(new OfficeSuite.BrivoVia.Data.FileResult
            {
                Key = "k", Name = "a.txt", Parent = new OfficeSuite.BrivoVia.Data.FileId { Key = "p" },
                MD5 = Convert.ToBase64String(new byte[] { 1, 171 }), Modified = 86400, Created = long.MaxValue
            });

            Assert.Equal("01ab", node.Checksum);
            Assert.Equal("p", node.ParentKey);
            Assert.Equal(new DateTime(1970, 1, 2), node.Modified);
            Assert.Equal(DateTime.MinValue, node.Created);
        }

        [Fact]
        public void PushMessagesBecomeFileAndFolderActions()
        {
            var listener = new Listener();
            var received = new List<PushInfoEventArg>();
            listener.NotificationReceived += (sender, e) => received.Add(e);

            listener.Receive(Message("rename", false, "{\\\"old-name\\\":\\\"Old\\\",\\\"write-ops-count\\\":5}"));
            listener.Receive(Message("create", true, "{\\\"write-ops-count\\\":6}"));
            listener.Receive(Message("createThumb", true, "{}"));
            listener.Receive("not json");

            Assert.Equal(new[] { NotificationAction.DirectoryRenamed, NotificationAction.FileCreatedOrChanged }, received.Select(x => x.Action).ToArray());
            Assert.Equal("Old", received[0].OldName);
            Assert.Equal(6, received[1].WriteOperationsCount);
            Assert.Equal("k1", received[1].Entry.Key);
        }

        [Fact]
        public void AMovePushCarriesItsDestinationParent()
        {
            var listener = new Listener();
            var received = new List<PushInfoEventArg>();
            listener.NotificationReceived += (sender, e) => received.Add(e);

            listener.Receive("{\"data\":{\"type\":\"filesystem\",\"payload\":\"{\\\"action\\\":\\\"move\\\",\\\"file\\\":true,"
                + "\\\"entry\\\":{\\\"account\\\":\\\"a\\\",\\\"key\\\":\\\"k1\\\"},\\\"srcParent\\\":{\\\"account\\\":\\\"a\\\",\\\"key\\\":\\\"p1\\\"},"
                + "\\\"dstParent\\\":{\\\"account\\\":\\\"a\\\",\\\"key\\\":\\\"p2\\\"},\\\"metadata\\\":{}}\"}}");

            Assert.Equal(NotificationAction.FileMoved, Assert.Single(received).Action);
            Assert.Equal("p1", received[0].SourceParent.Key);
            Assert.Equal("p2", received[0].DestinationParent?.Key);
        }

        [Fact]
        public void OnlyDriveAndSharePathsTakeTheDosDevicePrefix()
        {
            Assert.Equal(@"\\?\C:\a\b.txt", @"C:\a\b.txt".ToDosDevicePath());
            Assert.Equal(@"\\?\UNC\server\share\b.txt", @"\\server\share\b.txt".ToDosDevicePath());
            Assert.Equal(@"\\?\C:\a", @"\\?\C:\a".ToDosDevicePath());
            Assert.Equal("/home/a.txt", "/home/a.txt".ToDosDevicePath());
        }

        private static string Message(string action, bool isFile, string metadata) =>
            "{\"data\":{\"type\":\"filesystem\",\"payload\":\"{\\\"action\\\":\\\"" + action + "\\\",\\\"file\\\":" + (isFile ? "true" : "false")
            + ",\\\"entry\\\":{\\\"account\\\":\\\"a\\\",\\\"key\\\":\\\"k1\\\",\\\"name\\\":\\\"New\\\"},\\\"metadata\\\":" + metadata + "}\"}}";

        private sealed class Listener : MSCNotificationListener
        {
            public Listener() : base(new RecordingLogger())
            {
            }

            public void Receive(string json) => ProcessMessage(json);

            public override void Start()
            {
            }

            public override void Stop()
            {
            }
        }
    }
}
