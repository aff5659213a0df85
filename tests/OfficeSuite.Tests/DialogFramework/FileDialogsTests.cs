using System;
using System.IO;
using MiraLor.AutoUpdate.UI;
using MiraLor.Controls.Dialogs.ViewModels;
using MiraLor.DialogServices.Results;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;
using QuareFen.Presentation.FileNames;
using Xunit;

namespace OfficeSuite.Tests.DialogFramework
{
    /// <summary>
    /// The new-folder and rename dialogs' name rules (ManageFileViewModelBase with the local and drive
    /// validators), and the update dialog's choice handed back through the dialog service.
    /// </summary>
    public class FileDialogsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "FileDialogsTests" + Guid.NewGuid().ToString("N"));

        public FileDialogsTests()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "report.txt"), "x");
            Directory.CreateDirectory(Path.Combine(folder, "Archive"));
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void RenamingALocalFileRefusesIllegalAndTakenNamesAndAcceptsAFreeOne()
        {
            var rename = new NameDialog(new LocalNameValidator(folder, ".txt"));

            rename.Name = "report";
            Assert.False(rename.OkCommand.CanExecute(null));
            Assert.Equal(SharedStrings.FileOrFolderAlreadyExistMessage, rename.InvalidMessage);

            rename.Name = "a:b";
            Assert.False(rename.OkCommand.CanExecute(null));
            Assert.Equal(SharedStrings.FileNameNotValidMessage, rename.InvalidMessage);

            rename.Name = "con";
            Assert.False(rename.OkCommand.CanExecute(null));

            rename.Name = "   ";
            Assert.False(rename.OkCommand.CanExecute(null));
            Assert.Null(rename.InvalidMessage);

            rename.Name = "  summary ";
            Assert.True(rename.OkCommand.CanExecute(null));
            Assert.Null(rename.InvalidMessage);
        }

        [Fact]
        public void ANewLocalFolderClashesWithAFolderOfThatName()
        {
            var newFolder = new NameDialog(new LocalNameValidator(folder));

            newFolder.Name = "Archive";
            Assert.False(newFolder.OkCommand.CanExecute(null));

            newFolder.Name = "Archive 2";
            Assert.True(newFolder.OkCommand.CanExecute(null));
        }

        [Fact]
        public void ADriveFileNameClashesWithTheNamesBesideItWhateverTheirCase()
        {
            var rename = new NameDialog(new CloudNameValidator(new[] { "Budget.DOCX", "Notes.docx" }, ".docx"));

            rename.Name = "budget";
            Assert.False(rename.OkCommand.CanExecute(null));
            Assert.Equal(SharedStrings.FileOrFolderAlreadyExistMessage, rename.InvalidMessage);

            rename.Name = "Budget 2024";
            Assert.True(rename.OkCommand.CanExecute(null));
        }

        [Fact]
        public void TheUpdateDialogClosesWithTheUsersChoice()
        {
            var service = new HeadlessDialogService();
            var install = new ReleaseNotesViewModel("1.2: faster start");
            bool closed = false;

            service.Show(install, null, result => closed = true);
            install.InstallCommand.Execute(null);

            Assert.True(closed);
            Assert.Equal(UpdateDialogResult.Install, install.Result);

            var skip = new ReleaseNotesViewModel("1.2");
            service.Show(skip, null, result => { });
            skip.SkipCommand.Execute(null);

            Assert.Equal(UpdateDialogResult.Skip, skip.Result);
        }

        private sealed class NameDialog : ManageFileViewModelBase
        {
            public NameDialog(INameValidation nameValidation)
            {
                validator = nameValidation;
            }
        }

        private sealed class HeadlessDialogService : DialogServiceBase
        {
            public void Show(object viewModel, IDialogParameters parameters, Action<IDialogResult> closedCallback)
            {
                DialogHandOver handOver = null;
                handOver = Open(viewModel, parameters, closedCallback, () => handOver.Closed());
            }
        }
    }
}
