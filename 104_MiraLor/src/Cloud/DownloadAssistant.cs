using System;
using System.Threading.Tasks;

namespace MiraLor.Cloud
{
    internal class DownloadAssistant
    {
        internal async Task DownloadCloudFile(string account, string fileKey, string downloadFileName)
        {
            var viewModel = new CloudFileDownloadViewModel(account, fileKey, downloadFileName);
            var holderWindow = new ProgressDialog(viewModel);
            // ShowDialog blocks until the dialog closes. The await then observes the operation's
            // outcome, including its exceptions.
            holderWindow.ShowDialog();
            await holderWindow.GetOperationTask();
        }
    }
}
