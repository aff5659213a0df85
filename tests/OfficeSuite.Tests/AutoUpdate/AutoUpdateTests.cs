using System;
using System.Diagnostics;
using OfficeSuite.Tests.Helpers;
using OfficeSuite.Settings;
using MiraLor.AutoUpdate;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using AutoUpdate;
using Xunit;

namespace OfficeSuite.Tests.AutoUpdate
{
    public class PipeServerTests
    {
        private static void Send(string pipeName, string message)
        {
            using (var client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
            {
                client.Connect(5000);
                var bytes = Encoding.UTF8.GetBytes(message);
                client.Write(bytes, 0, bytes.Length);
                client.Flush();
            }
        }

        // The updater stops when the main process sends the quit command on its pipe.
        [Fact]
        public void QuitCommandOnThePipeStopsTheUpdater()
        {
            var pipeName = "autoupdate-" + Guid.NewGuid().ToString("N");
            var server = new PipeServer(pipeName);
            var quit = new ManualResetEventSlim();
            server.QuitCommandReceived += () => quit.Set();
            server.Start();

            Send(pipeName, "Quit!");

            Assert.True(quit.Wait(5000));
        }
    }

    public class AppActivationCheckerTests
    {
        // The updater finds the suite's running applications by process name.
        [Fact]
        public void FindsRunningAppsByProcessName()
        {
            var current = Process.GetCurrentProcess();

            // Under Mono a process's name is read when asked for, so one that ends during the scan throws: scan again.
            Process[] apps = null;
            for (var attempt = 0; apps == null; attempt++)
            {
                try { apps = AppActivationChecker.GetRunningOfficeSuiteApps(new[] { current.ProcessName, "NoSuchApp" }).ToArray(); }
                catch (InvalidOperationException) when (attempt < 5) { }
            }

            Assert.Contains(apps, p => p.Id == current.Id);
            Assert.All(apps, p => Assert.Equal(current.ProcessName, p.ProcessName));
        }

        [Fact]
        public void NoRunningAppToActivateThrows()
        {
            Assert.Throws<InvalidOperationException>(() => AppActivationChecker.GetAppToActivate(Enumerable.Empty<Process>(), "Word"));
        }
    }

    public class VersionHelperTests
    {
        [Fact]
        public void MissingRevisionBecomesZeroAndAGivenOneStays()
        {
            Assert.Equal(new Version(2, 1, 5, 0), VersionHelper.AddZeroRevisionIfNotSpecified(new Version(2, 1, 5)));
            Assert.Equal(new Version(2, 1, 5, 7), VersionHelper.AddZeroRevisionIfNotSpecified(new Version(2, 1, 5, 7)));
        }
    }
    // The found version is read back through the process-wide ServiceLocator, as the updater's start reads it.
    [Collection(nameof(CommonServiceLocator.ServiceLocator))]
    public class AutoUpdateServiceTests
    {
        private static string Feed(params (string Version, string Url)[] items) =>
            "<rss version=\"2.0\" xmlns:sparkle=\"http://www.andymatuschak.org/xml-namespaces/sparkle\"><channel>" +
            string.Concat(items.Select(i => $"<item><title>{i.Version}</title><enclosure url=\"{i.Url}\" sparkle:version=\"{i.Version}\" type=\"application/octet-stream\" /></item>")) +
            "</channel></rss>";

        // Runs one check of the feed that the server gives; true when an update was announced.
        private static bool Check(string feed, ISharedSettingsRepository settings, out AutoUpdateService service)
        {
            using var server = new LocalHttpServer(request => request.StartsWith("GET /feed") ? (200, feed) : (200, "installer of " + request.Split(' ')[1]));
            service = new AutoUpdateService(server.Url + "feed/app", settings);
            var found = new ManualResetEventSlim();
            var checkedAt = new ManualResetEventSlim();
            service.UpdateFound += () => found.Set();
            service.CheckForUpdateExecuted += (sender, e) => checkedAt.Set();
            Assert.True(service.StartService());
            try
            {
                Assert.True(checkedAt.Wait(10000));
                return found.Wait(3000);
            }
            finally
            {
                service.StopService();
            }
        }

        // The newest version above the running one has its installer downloaded before it is announced, and is
        // the pending version that a /ui start reads (so it does not say "up to date").
        [Fact]
        public void NewestNewerUpdateIsDownloadedAndAnnounced()
        {
            string folder = Path.Combine(Path.GetTempPath(), "officesuite-update-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using var settings = new SharedSettingsRepository(Path.Combine(folder, "shared.db"), null);
                var container = new Unity.UnityContainer();
                Unity.UnityContainerExtensions.RegisterInstance<ISharedSettingsRepository>(container, settings);
                CommonServiceLocator.ServiceLocator.SetLocatorProvider(() => new Unity.ServiceLocation.UnityServiceLocator(container));
                Assert.True(Check(Feed(("0.0.1.0", "old.msi"), ("0.9", "two-part.msi"), ("999.2.0", "/files/new.msi"), ("999.1.0.5", "mid.exe")), settings, out var service));

                Assert.Equal("999.2.0.0", service.UpdateVersion);
                Assert.True(service.SilentInstallSupported);
                var state = settings.Read<IAutoUpdateSettings>();
                Assert.Equal("999.2.0.0", state.DownloadedVersion);
                Assert.Equal("installer of /files/new.msi", File.ReadAllText(state.DownloadedUpdate));
                Assert.Equal("999.2.0.0", AutoUpdateSettings.PendingUpdateVersion);
            }
            finally
            {
                CommonServiceLocator.ServiceLocator.SetLocatorProvider(null);
                Directory.Delete(folder, true);
            }
        }

        // Nothing is offered when the feed holds only older versions, or the newer one was skipped.
        [Fact]
        public void OlderOrSkippedVersionIsNotOffered()
        {
            string folder = Path.Combine(Path.GetTempPath(), "officesuite-update-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using var settings = new SharedSettingsRepository(Path.Combine(folder, "shared.db"), null);
                Assert.False(Check(Feed(("0.0.1.0", "old.exe")), settings, out _));

                Assert.True(Check(Feed(("999.0.0.0", "new.exe")), settings, out var service));
                Assert.False(service.SilentInstallSupported);
                service.SkipThisUpdate();
                Assert.False(Check(Feed(("999.0.0.0", "new.exe")), settings, out _));
                Assert.True(Check(Feed(("999.0.0.0", "new.exe"), ("999.0.1.0", "newer.exe")), settings, out service));
                Assert.Equal("999.0.1.0", service.UpdateVersion);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
