using System;
using System.IO;
using OfficeSuite.ApplicationLauncher.CommandLine;
using QuareFen.Modules;
using Xunit;

namespace OfficeSuite.Tests.Launcher
{
    public class LauncherOutputTests
    {
        private static string OutputOf(string program) => AppDomain.CurrentDomain.BaseDirectory.Replace(
            Path.Combine("tests", "OfficeSuite.Tests"), Path.Combine("build", "apps", program));

        // The launcher starts each module program from its own folder, and each program starts the updater from its
        // own: the build puts them there.
        [Theory]
        [InlineData(Modules.Documents, "WordApp")]
        [InlineData(Modules.Sheets, "Spreadsheet")]
        [InlineData(Modules.Slides, "PowerPoint")]
        [InlineData(Modules.Pdf, "PDFViewer")]
        [InlineData(Modules.Mail, "Organizer")]
        public void TheResolverFindsEachModuleProgramInTheLaunchersOutput_AndTheUpdaterBesideIt(Modules module, string project)
        {
            var launcherFolder = OutputOf("Launcher");
            Assert.True(File.Exists(Path.Combine(launcherFolder, "OfficeSuite.ApplicationLauncher.exe")), launcherFolder);

            var program = new OfficeSuiteApplicationPathResolver(launcherFolder).ResolveByModuleType(module);

            Assert.True(File.Exists(program), program);
            Assert.True(File.Exists(Path.Combine(OutputOf(project), "OfficeSuiteAutoUpdate.exe")), project);
        }

        // The synchroniser's menu starts a new document, spreadsheet or presentation by the program's name, from beside it.
        [Fact]
        public void TheDocumentProgramsAreBesideTheSynchroniser()
        {
            var synchroniserFolder = OutputOf("SynchronizerApp");
            Assert.True(File.Exists(Path.Combine(synchroniserFolder, "TelreZo.exe")), synchroniserFolder);

            Assert.All(new[] { "Documents.exe", "Sheets.exe", "Slides.exe" }, program => Assert.True(File.Exists(Path.Combine(synchroniserFolder, program)), program));
        }
    }
}
