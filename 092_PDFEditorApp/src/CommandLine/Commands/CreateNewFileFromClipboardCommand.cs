/*
 * Startup command that creates a new document from the clipboard by showing a progress dialog, and
 * closes the starting window when the dialog reports an unsuccessful result.
 */
using System.Threading.Tasks;
using CommonServiceLocator;
using QuareFen.Framework.Wpf.DialogService;
using Prism.Events;
using PDFCommon;
using PDFCommon.CommandLine.Commands;
using PDFEditorApp.Controls;
using PDFEditorApp.Dialogs;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.Dialogs.Results;

namespace PDFEditorApp.CommandLine.Commands
{
    public class CreateNewFileFromClipboardCommand : CreateNewFileCommand
    {
        public CreateNewFileFromClipboardCommand(PDFCommon.PDFMainWindow window) : base(window)
        {
        }

        protected override Task Create()
        {
            return this.CreateFromClipboard();
        }

        private Task CreateFromClipboard()
        {
            var dialogService = new PdfEditorDialogService();

            // The callback runs when the dialog reports a result; a successful result, or one of
            // another type, leaves the window open.
            dialogService.ShowCreateFileFromClipboardProgressDialog(null, ir =>
            {
                if (ir is CreateFileFromImageResult result && !result.IsSuccesful)
                {
                    this.window.Close();
                }
            });

            // The returned task is already complete, so it does not track the dialog.
            return Task.CompletedTask;
        }
    }
}
