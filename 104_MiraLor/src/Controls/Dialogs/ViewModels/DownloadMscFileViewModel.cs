/*
 * Runs a download through a BrivoViaFileDownloader as soon as the progress dialog opens, then
 * closes the dialog with a DownloadMscFileDialogResult. OnDialogOpened starts the download with
 * the shared cancellation token. Cancel signals that token and closes early. OnDialogClosed
 * disposes the token source.
 */
using System.Threading;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;
using MiraLor.Cloud;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using MiraLor.BrivoVia;
using MiraLor.ViewModels;
using OfficeSuite.BrivoVia.Contracts;

namespace MiraLor.Controls.Dialogs.ViewModels
{
    public class DownloadMscFileViewModel : ProgressViewModelBase, IDownloadProgress
    {
        /// <summary>
        /// Created once and passed to every RaiseRequestClose call, so the caller gets the same
        /// object after success, failure or cancellation.
        /// </summary>
        private readonly DownloadMscFileDialogResult dialogResult;
        private readonly BrivoViaFileDownloader brivoViaFileDownloader;
        private readonly CancellationTokenSource cts = new CancellationTokenSource();

        public DownloadMscFileViewModel(IBrivoVia brivoVia, IFileDownloader downloader)
        {
            this.dialogResult = new DownloadMscFileDialogResult();
            this.brivoViaFileDownloader = new BrivoViaFileDownloader(brivoVia, downloader);
        }

        public override async void OnDialogOpened(IDialogParameters parameters)
        {
            try
            {
                DownloadMscFileDialogParameters dialogParameters = (DownloadMscFileDialogParameters) parameters;
                this.Title = dialogParameters.Title;

                Text = SharedStrings.CloudFileDownloading;

                if (dialogParameters.User != null &&
                    !string.IsNullOrEmpty(dialogParameters.User.Account) &&
                    !string.IsNullOrEmpty(dialogParameters.User.Token))
                {
                    var downloadTask = brivoViaFileDownloader.Download(dialogParameters.User,
                        dialogParameters.StartCollaborationOnBrivoVia,
                        dialogParameters.FileId,
                        dialogParameters.Version,
                        dialogParameters.MaxCollabModelVersion,
                        dialogParameters.FileName,
                        dialogParameters.CollaborationMode, this, cts.Token);

                    // Stored before the await, so a result handed back by Cancel still holds the
                    // running task.
                    dialogResult.DownloadTask = downloadTask;

                    dialogResult.OpenedSession = await downloadTask;
                }
            }
            catch
            {
            }

            // Reached on success, after any exception the empty catch discards (such as a failed
            // parameter cast), or when the user has no account or token; in that last case
            // DownloadTask and OpenedSession stay unset.
            RaiseRequestClose(dialogResult);
        }

        protected override void Cancel()
        {
            cts.Cancel();
            RaiseRequestClose(dialogResult);
        }

        public override void OnDialogClosed()
        {
            cts.Dispose();
        }

        /// <summary>
        /// The downloader calls this because the view model passes itself as the IDownloadProgress
        /// argument.
        /// </summary>
        public void Report(int value)
        {
            Progress = value;
        }
    }
}
