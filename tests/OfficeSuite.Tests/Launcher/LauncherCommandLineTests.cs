using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OfficeSuite.ApplicationLauncher.CommandLine;
using OfficeSuite.ApplicationLauncher.CommandLine.ModuleRunners;
using OfficeSuite.ApplicationLauncher.Logging;
using QuareFen.Modules;
using Xunit;

namespace OfficeSuite.Tests.Launcher
{
    public class LauncherCommandLineTests
    {
        private class RecordingModuleRunner : IModuleRunner
        {
            public readonly List<Tuple<Modules, string>> Runs = new List<Tuple<Modules, string>>();

            public Task Run(Modules module, string arguments)
            {
                Runs.Add(Tuple.Create(module, arguments));
                return Task.CompletedTask;
            }
        }

        // The launcher's command line names a shared file; the module that opens its extension starts with the link's arguments.
        [Fact]
        public async Task SharedLinkStartsTheModuleOfTheFileExtension()
        {
            var runner = new RecordingModuleRunner();
            var command = new StartupCommandFactory().CreateStartupCommand(
                "OfficeSuiteProtocol:open-shared-link?file-account=owner%40example.org&file-key=K1&file-name=Budget%202026.xlsx");

            await command.Execute(runner);

            var run = Assert.Single(runner.Runs);
            Assert.Equal(Modules.Sheets, run.Item1);
            Assert.Contains("open-shared-link", run.Item2);
            Assert.Contains("Budget 2026.xlsx", run.Item2);
            Assert.Contains("owner@example.org", run.Item2);
        }

        // A drive file: .pdf is in several lists, and the PDF module wins.
        [Fact]
        public async Task DriveFileOfAPdfStartsThePdfModule()
        {
            var runner = new RecordingModuleRunner();
            var command = new StartupCommandFactory().CreateStartupCommand(
                "OfficeSuiteProtocol:open-drive-file?account=a&file-key=k&file-account=b&file-path=%2FDocs&file-name=x.PDF&xchange=CODE");

            await command.Execute(runner);

            var run = Assert.Single(runner.Runs);
            Assert.Equal(Modules.Pdf, run.Item1);
            Assert.Contains("CODE", run.Item2);
        }

        // An unknown command, another scheme or a file that no module opens starts nothing.
        [Fact]
        public async Task UnknownCommandsAndFilesAreRefused()
        {
            var factory = new StartupCommandFactory();
            Assert.Throws<ArgumentException>(() => factory.CreateStartupCommand("OfficeSuiteProtocol:open-everything?file-name=a.docx"));
            Assert.Throws<ArgumentException>(() => factory.CreateStartupCommand("http://example.org/open-shared-link"));

            var runner = new RecordingModuleRunner();
            var command = factory.CreateStartupCommand("OfficeSuiteProtocol:open-shared-link?file-account=a&file-key=k&file-name=archive.zip");
            await Assert.ThrowsAsync<InvalidOperationException>(() => command.Execute(runner));
            Assert.Empty(runner.Runs);
        }

        private class NullLogger : ILogger
        {
            public void Log(LogType logtype, string message, params object[] details) { }
            public void Log(LogType logtype, string message) { }
            public void Log(string message) { }
            public void LogException(Exception ex) { }
        }

        // The desktop runner starts only a module that has a program beside the launcher.
        [Fact]
        public async Task DesktopRunnerRefusesAModuleWithoutAProgram()
        {
            var runner = new WpfModuleRunner(new NullLogger());
            await Assert.ThrowsAsync<InvalidOperationException>(() => runner.Run(Modules.Drive, null));
        }
    }
}
