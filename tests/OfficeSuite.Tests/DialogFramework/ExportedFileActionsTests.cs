using System.Collections.Generic;
using System.Threading.Tasks;
using MiraLor.Cloud;
using MiraLor.Utils;
using QuareFen.Modules;
using QuareFen.Platform;
using QuareFen.Windows.Installations;
using Xunit;

namespace OfficeSuite.Tests.DialogFramework
{
    /// <summary>
    /// What the dialog after an export does with the file: its folder, its app, or the app's offer.
    /// </summary>
    public class ExportedFileActionsTests
    {
        [Fact]
        public async Task ExportedFileOpensInItsInstalledAppOrThroughItsOfferAndShowsItsFolder()
        {
            var processes = new RecordingProcessStarter();
            var installed = new HashSet<Modules> { Modules.Documents };
            var opened = new List<(string, Modules)>();
            int officeOffers = 0;
            bool pdfAnswer = false;
            var actions = new ExportedFileActions(processes, new InstalledApps(installed),
                (path, module) => { opened.Add((path, module)); return Task.CompletedTask; },
                () => officeOffers++, () => pdfAnswer);

            await actions.ExecuteAsync(ExportedFileAction.Open, "a.docx", Modules.Documents);
            await actions.ExecuteAsync(ExportedFileAction.Open, "a.xlsx", Modules.Sheets);
            await actions.ExecuteAsync(ExportedFileAction.Open, "a.pdf", Modules.PdfExtra);
            pdfAnswer = true;
            await actions.ExecuteAsync(ExportedFileAction.Open, "b.pdf", Modules.PdfExtra);
            await actions.ExecuteAsync(ExportedFileAction.OpenFileLocation, "c.pdf", Modules.PdfExtra);
            await actions.ExecuteAsync(ExportedFileAction.Close, "d.pdf", Modules.PdfExtra);

            Assert.Equal(new[] { ("a.docx", Modules.Documents), ("b.pdf", Modules.PdfExtra) }, opened);
            Assert.Equal(1, officeOffers);
            Assert.Equal(new[] { "c.pdf" }, processes.Shown);
            Assert.True(actions.CanOpen(Modules.Sheets));
            Assert.False(actions.CanOpen(null));

            var withoutOffers = new ExportedFileActions(processes, new InstalledApps(installed), (path, module) => Task.CompletedTask, null, null);
            Assert.False(withoutOffers.CanOpen(Modules.Sheets));
            Assert.True(withoutOffers.CanOpen(Modules.Documents));
        }

        private sealed class RecordingProcessStarter : IProcessStarter
        {
            public List<string> Shown { get; } = new List<string>();

            public void OpenFileUsingAssociatedApplication(string path)
            {
            }

            public Task OpenFileUsingAssociatedApplicationAsync(string fileName) => Task.CompletedTask;

            public void ShowSelectedFileOrFolderInWindowsExplorer(string path) => Shown.Add(path);
        }

        private sealed class InstalledApps : IAppInstallStateChecker
        {
            private readonly HashSet<Modules> installed;

            public InstalledApps(HashSet<Modules> installed) => this.installed = installed;

            public bool IsAnyProductInstalled(Modules module) => installed.Contains(module);

            public bool IsTelreZoInstalled(DeploymentType deploymentType) => false;

            public bool IsOfficeSuiteInstalled(DeploymentType deploymentType) => false;

            public bool IsPdfExtraInstalled(DeploymentType deploymentType) => false;
        }
    }
}
