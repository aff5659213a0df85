using System;
using System.Threading;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.Dialogs.Results;
using PDFEditorApp.WIAScanners;
using QuareFen.Framework.Wpf.DialogService;
using Xunit;

namespace OfficeSuite.Tests.PDFEditor
{
    // The editor's scanning (092's WIAScanners) on the WIA stand-ins, where no scanner is attached.
    public class ScanningTests
    {
        [Fact]
        public void Scanning_from_a_device_that_is_not_attached_fails_with_the_devices_that_are()
        {
            var manager = new ScannersManager();

            Assert.Empty(manager.GetDevices());
            var error = Assert.Throws<Exception>(() => manager.Scan("{6BDD1FC6-810F-11D0-BEC7-08002BE2092F}\\0001", null, null, CancellationToken.None));
            Assert.StartsWith("The device with provided ID could not be found. Available Devices:", error.Message);
        }

        [Fact]
        public void The_finish_dialog_scans_again_only_when_asked_and_never_on_cancel()
        {
            IDialogResult Close(bool continueScanning, bool cancel)
            {
                var viewModel = new FinishScanningViewModel();
                IDialogResult result = null;
                viewModel.RequestClose += r => result = r;
                viewModel.OnDialogOpened(new ScanningDialogsParameters(new ScannersManager(), "Insert from scanner", continueScanning));
                Assert.Equal("Insert from scanner", viewModel.Title);
                (cancel ? viewModel.CancelCommand : viewModel.FinishScanningCommand).Execute(null);
                return result;
            }

            Assert.True(((FinishScanningResult)Close(continueScanning: true, cancel: false)).ContinueScanning);
            Assert.False(((FinishScanningResult)Close(continueScanning: false, cancel: false)).ContinueScanning);
            Assert.False(((FinishScanningResult)Close(continueScanning: true, cancel: true)).ContinueScanning);
        }
    }
}
