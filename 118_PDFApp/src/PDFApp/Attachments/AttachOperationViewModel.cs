/*
 * Runs a file attach on a FileAttachmentView as a cancellable operation with progress. The
 * constructor sets localized text and the application title as the caption. StartAsync passes the
 * file name, a fresh cancellation token and a progress sink to the view, and each report becomes a
 * whole percentage.
 */
using System;
using System.Threading.Tasks;
using MiraLor;
using MiraLor.Cloud;
using OfficeSuite.Localization;
using PDF.Controls.Annotations;

namespace PDFApp.Attachments
{
    public class AttachOperationViewModel : OperationViewModel
    {
        private FileAttachmentView view;
        private string fileName;

        public AttachOperationViewModel( FileAttachmentView view, string fileName )
        {
            this.view = view;
            this.fileName = fileName;
            Text = LocalizersRegistry.Localize("AttachingFileText");
            Title = EldaNix.ApplicationName;
        }

        public override Task StartAsync()
        {
            var tokenSource = CreateNewCancellationToken();
            var progress = new Progress<double>();
            progress.ProgressChanged += Progress_ProgressChanged;
            return view.AttachFileAsync( fileName, tokenSource.Token, progress );
        }

        private void Progress_ProgressChanged(object sender, double e)
        {
            // A reported fraction of 0.375 becomes 37, because the cast truncates rather than
            // rounds.
            Progress = (int) (e * 100);
        }
    }
}
