using System.IO;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.DialogServices.Results;
using MiraLor.Utils;
using QuareFen.Framework.Wpf.DialogService;
using Xunit;

namespace OfficeSuite.Tests.PDFEditor
{
    // The PDF programs' save-as (conversion, export to images, split) asks FileSaver.TryGetFilePath, which shows the
    // Save As dialog (WPF, not run here) and turns the choice its panels close with into a path and cloud parameters.
    public class PdfSaveAsToDriveTests
    {
        [Fact]
        public void Choosing_the_drive_answers_the_cloud_parameters_and_a_fresh_folder_to_write_in()
        {
            IDialogResult closedWith = null;
            var drivePanel = new SaveAsCloudDialogViewModel(null, null, new SupportedFileTypes("*.docx"), null, null,
                result => closedWith = result, null, null, null, null);
            drivePanel.FileName = "report";
            drivePanel.SaveCommand.Execute(null);

            Assert.True(SaveAsDialogResultReader.TryGetFilePath(closedWith, out string path, out SaveAsCloudFileParameters cloud));
            try
            {
                Assert.Equal("report.docx", cloud.FileName);
                Assert.Null(cloud.FileId);
                Assert.Equal(path, cloud.FirstFilePath);
                Assert.Equal("report.docx", Path.GetFileName(path));
                // The upload takes every file of the folder and then deletes it: the folder is the save's own.
                Assert.Empty(Directory.GetFileSystemEntries(Path.GetDirectoryName(path)));
                Assert.True(cloud.ShouldDeleteSorceDirectory);
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(path), true);
            }

            // A place on this computer answers its path and no cloud parameters; a dialog closed without a choice, none.
            Assert.True(SaveAsDialogResultReader.TryGetFilePath(new SaveAsLocalFileDialogResult("/home/user/report.docx", ".docx", "*.docx"), out path, out cloud));
            Assert.Equal("/home/user/report.docx", path);
            Assert.Null(cloud);
            Assert.False(SaveAsDialogResultReader.TryGetFilePath(null, out _, out _));
        }
    }
}
