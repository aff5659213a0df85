/*
 * Backs a banderol about a crashed process that lets the user send or export the crash reports
 * queued for that process. The constructor derives the queue directory once, from the product's
 * app-data name and the crashed process id, and both commands use it. Sending removes the banderol
 * afterwards, whether or not it succeeded, while exporting leaves the banderol in place. Failures
 * in either path are logged and swallowed.
 */
using QuareFen.IO;
using QuareFen.Logging;
using QuareFen.Windows;
using MiraLor.FileDialogs;
using MiraLor.Utils;
using MiraLor.Utils.Products;
using System;
using System.Globalization;
using System.Windows.Input;

namespace MiraLor.Banderols.UI.CrashReloadBanderol
{
    public class CrashReloadBanderolViewModel : BanderolViewModel
    {
        private readonly IBanderolsViewModel banderolsViewModel;
        private readonly ISaveFilePicker saveFilePicker;
        private readonly string reportQueueDirectory;
        private readonly int crashedProcessId;

        public CrashReloadBanderolViewModel(int crashedProcessId, IBanderolsViewModel banderolsViewModel, ISaveFilePicker saveFilePicker)
        {
            this.crashedProcessId = crashedProcessId;
            this.banderolsViewModel = banderolsViewModel ?? throw new ArgumentNullException(nameof(banderolsViewModel));
            this.saveFilePicker = saveFilePicker ?? throw new ArgumentNullException(nameof(saveFilePicker));
            reportQueueDirectory = CrashReportQueuePaths.GetProcessQueueDirectory(new ProductIdentifier().Identify().AppDataName, crashedProcessId);

            SendReportCommand = new DelegateCommand(_ => SendReport());
            ExportReportCommand = new DelegateCommand(_ => ExportReport());
        }

        public ICommand SendReportCommand { get; }

        public ICommand ExportReportCommand { get; }

        private void SendReport()
        {
            try
            {
                ErrorReporting.SendPendingReports(reportQueueDirectory);
            }
            catch (Exception exception)
            {
                Log.WriteError(nameof(CrashReloadBanderolViewModel), $"Sending the crash report failed: {exception}");
            }

            // This runs after the try/catch, so a failed send still removes the banderol.
            banderolsViewModel.RemoveBanderol<CrashReloadBanderolViewModel>();
        }

        private void ExportReport()
        {
            try
            {
                // The suggested file name embeds the process id in invariant culture, for example
                // crash-report-1234, so it has no culture-specific digit grouping.
                var destinationFolder = saveFilePicker.PickSavePath(
                    $"crash-report-{crashedProcessId.ToString(CultureInfo.InvariantCulture)}",
                    ".zip",
                    "Zip archive|*.zip");
                // When the picker returns null, nothing is archived and the banderol stays.
                if (destinationFolder is not null)
                {
                    CrashReportArchive.TryCreate(reportQueueDirectory, destinationFolder);
                }
            }
            catch (Exception exception)
            {
                Log.WriteError(nameof(CrashReloadBanderolViewModel), $"Exporting the crash report failed: {exception}");
            }
        }
    }
}
