/*
 * Startup command that builds a new document from scanned image files. It shows a progress dialog
 * with the file list and DPI values. When the dialog completes, the window is closed on failure.
 * Otherwise, if text recognition was requested, the locked-feature gate is checked, and then
 * recognition runs on the active document in the given languages. The fields hold the command-line
 * values until the dialog callback needs them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Events;
using PDFCommon;
using PDFCommon.CommandLine.Commands;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.Dialogs.Results;
using PDFEditorApp.Dialogs;
using PDFEditorApp.ViewModels;
using CommonServiceLocator;
using PDFEditorApp.Controls;
using MiraLor.LockedFeatures;
using MiraLor.Utils.Analytics;
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.CommandLine.Commands
{
    internal class CreateNewFileFromScannerCommand : CreateNewFileCommand
    {
        private readonly IEnumerable<string> sourceFiles;
        private readonly double horizontalDpi;
        private readonly double verticalDpi;
        private readonly IEnumerable<string> languages;
        private bool shouldRecognizeText;

        public CreateNewFileFromScannerCommand(PDFCommon.PDFMainWindow window, IEnumerable<string> sourceFiles, double horizontalDpi, double verticalDpi, bool shouldRecognizeText, IEnumerable<string> languages) : base(window)
        {
            this.sourceFiles = sourceFiles;
            this.horizontalDpi = horizontalDpi;
            this.verticalDpi = verticalDpi;
            this.shouldRecognizeText = shouldRecognizeText;
            this.languages = languages;
        }

        protected override Task Create()
        {
            var dialogService = new PdfEditorDialogService();

            // Recognition is not started here; it runs afterwards from
            // OnCreateFileFromScannerCompleted.
            dialogService.ShowCreateFileFromScannerProgressDialog(new CreateFileFromImageParameters(this.sourceFiles, this.horizontalDpi, this.verticalDpi, false), this.OnCreateFileFromScannerCompleted);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns false only when the locked-feature dialog was shown and the user chose not to
        /// continue. When no dialog was needed, recognition proceeds.
        /// </summary>
        private static bool CheckLockedFeatureRecognizeText()
        {
            var result = MiraLor.EldaNix.Current.LockedFeaturesDialogService.ShowLockedFeatureDialogIfNeeded("Recognize Text", null, TriggeredBySource.NotDefined);
            if (result.IsDisplayed && !result.Continue)
            {
                return false;
            }

            return true;
        }

        private void OnCreateFileFromScannerCompleted(IDialogResult ir)
        {
            // A failed result closes the window and returns, so no recognition is attempted;
            // results of other types fall through.
            if (ir is CreateFileFromImageResult result && !result.IsSuccesful)
            {
                this.window.Close();
                return;
            }

            // Because of short-circuiting, the locked-feature dialog appears only when recognition
            // was requested. If the active document is not a PdfExtraDocumentViewModel, the
            // null-conditional call skips recognition without error.
            if (this.shouldRecognizeText && CheckLockedFeatureRecognizeText())
            {
                (PDFCommon.PDFApplication.ActivePdfDocumentViewModel as PdfExtraDocumentViewModel)?.RecognizeText(this.languages, null);
            }
        }
    }
}
