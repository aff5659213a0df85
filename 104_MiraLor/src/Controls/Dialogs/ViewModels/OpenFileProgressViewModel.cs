/*
 * One progress dialog object acts as the sink for open-file, download and initial-sync progress,
 * handing itself out through DownloadProgress and InitialCollaborationSyncProgress. Download
 * reports set Progress, and the start of initial sync switches the bar to indeterminate. The
 * dialog closes when a download finishes with no collaboration changes pending, or when
 * CompleteOpenFile is called. The Cancel command cancels the token exposed to the opening work
 * before closing.
 */
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;
using MiraLor.ViewModels;
using System;
using System.Threading;

namespace MiraLor.Controls.Dialogs.ViewModels
{
    public class OpenFileProgressViewModel
        : ProgressViewModelBase, IOpenFileProgress, IDownloadProgress, IInitialCollaborationSyncProgress
    {
        public IDownloadProgress DownloadProgress => this;

        public IInitialCollaborationSyncProgress InitialCollaborationSyncProgress => this;

        public CancellationToken CancellationToken => cts.Token;

        private readonly CancellationTokenSource cts = new();

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            Title = EldaNix.ApplicationName;
            Text = SharedStrings.OpeningDocument;
        }

        protected override void Cancel()
        {
            // The token is cancelled before the close request, so work observing CancellationToken
            // sees the cancellation.
            cts.Cancel();
            RaiseRequestClose(null);
        }

        public override void OnDialogClosed()
        {
            // The source is disposed when the dialog closes, so it serves a single open of the
            // dialog.
            cts.Dispose();
        }

        #region Implementation of IProgress<int>, IDownloadProgress

        public void Report(int value)
        {
            Progress = value;
        }

        #endregion

        #region Implementation of IInitialCollaborationSyncProgress

        public void BeginInitialSync()
        {
            // Must do this so that cooperative initial sync result (cancel/proceed further)
            // does not exit this closure in case there are no local changes.
            IsIndeterminate = true;
        }

        public void CompleteInitialSync() { }

        #endregion

        #region Implementation of IDownloadProgress

        public void CompleteDownload(bool hasCollaborationChangesPending)
        {
            // If hasCollaborationChangesPending, we will control the close of this dialog.
            if (!hasCollaborationChangesPending)
            {
                RaiseRequestClose(null);
            }
        }

        #endregion

        public void CompleteOpenFile() => RaiseRequestClose(null);
    }
}
