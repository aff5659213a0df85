using System;
using System.Diagnostics;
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
}
