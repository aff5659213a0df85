using System;
using System.IO;
using AutoUpdate.TagManager;
using OfficeSuite.Settings;
using Xunit;

namespace OfficeSuite.Tests.AutoUpdate
{
    /// <summary>
    /// The updater's tag-manager download (089's AutoUpdateApplication hands the periodic downloader an
    /// AutoUpdateTagManagerSettingsStorage): when it last checked, kept in the application settings in UTC.
    /// </summary>
    public class TagManagerCheckTimeTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "tm-check-" + Guid.NewGuid().ToString("N"));

        public TagManagerCheckTimeTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public void NeverChecked_ReadsTheEarliestTime_ACheckIsStoredInUtcAndReadBack()
        {
            string file = Path.Combine(folder, "application.db");
            using (var repository = new ApplicationSettingsRepository(file, null))
            {
                var storage = new AutoUpdateTagManagerSettingsStorage(repository);
                Assert.Equal(DateTime.MinValue, storage.GetLastCheckTime());

                DateTime before = DateTime.UtcNow;
                storage.SetLastCheckTime();
                DateTime after = DateTime.UtcNow;

                DateTime stored = storage.GetLastCheckTime();
                Assert.InRange(stored, before, after);
            }

            using (var reopened = new ApplicationSettingsRepository(file, null))
            {
                Assert.NotEqual(DateTime.MinValue, new AutoUpdateTagManagerSettingsStorage(reopened).GetLastCheckTime());
            }
        }
    }
}

namespace OfficeSuite.Tests.AutoUpdate
{
    using System.Collections.Concurrent;
    using System.Threading;
    using System.Threading.Tasks;
    using global::OfficeSuite.TagManager.GarnoVia;
    using global::OfficeSuite.TagManager.GarnoVia.Fetch;
    using global::OfficeSuite.TagManager.GarnoVia.Serialization;

    /// <summary>
    /// The updater's periodic tag-manager download: the server is asked for a container newer than the one in the
    /// file only once the recheck time has passed, and a check counts as done only when the download ran through.
    /// </summary>
    public class TagManagerPeriodicDownloadTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "tm-periodic-" + Guid.NewGuid().ToString("N"));

        public TagManagerPeriodicDownloadTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        private sealed class Storage : ITagManagerSettingsStorage
        {
            public DateTime LastCheck;
            public DateTime GetLastCheckTime() => LastCheck;
            public void SetLastCheckTime() => LastCheck = DateTime.UtcNow;
        }

        private sealed class Server : ITagManagerFileDownloader
        {
            public readonly BlockingCollection<long> Asked = new BlockingCollection<long>();
            public bool Fails;

            public Task Download(long containerVersion, CancellationToken ct)
            {
                Asked.Add(containerVersion);
                return Fails ? Task.FromException(new IOException("Config hash check failed")) : Task.CompletedTask;
            }
        }

        private sealed class Log : ITagManagerLogger
        {
            public void LogDebug(string message) { }
            public void LogInfo(string message) { }
            public void LogInfo(string message, Exception exception) { }
            public void LogError(string message, Exception exception) { }
        }

        private long? FirstLook(Storage storage, Server server)
        {
            string json = Path.Combine(folder, "TagManager.json");
            File.WriteAllText(json, "{\"containerId\":\"GTM-1\",\"containerVersionId\":7}");
            var config = new DownloaderConfiguration("http://127.0.0.1/", "GTM-1", json, json + ".tmp", json + ".zip", 60, Path.Combine(folder, ".lock"));
            using (var downloader = new TagManagerFilePeriodicDownloader(config, server, new TagManagerJsonLoaderWithFallback(), storage, new Log()))
            {
                downloader.Start(SyncMode.UpdateOnlyIfExpired);
                return server.Asked.TryTake(out long version, 10000) ? version : (long?)null;
            }
        }

        [Fact]
        public void ExpiredCheckAsksForANewerContainerThanTheFileAndIsStored()
        {
            var storage = new Storage { LastCheck = DateTime.UtcNow.AddMinutes(-61) };

            Assert.Equal(7, FirstLook(storage, new Server()));
            SpinWait.SpinUntil(() => storage.LastCheck > DateTime.UtcNow.AddMinutes(-1), 2000);
            Assert.InRange(storage.LastCheck, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
        }

        [Fact]
        public void RecentCheckDoesNotAskAndAFailedDownloadIsNotCountedAsACheck()
        {
            Assert.Null(FirstLook(new Storage { LastCheck = DateTime.UtcNow.AddMinutes(-5) }, new Server()));

            var storage = new Storage { LastCheck = DateTime.MinValue };
            Assert.Equal(7, FirstLook(storage, new Server { Fails = true }));
            Thread.Sleep(200);
            Assert.Equal(DateTime.MinValue, storage.LastCheck);
        }
    }
}
