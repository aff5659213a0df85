/*
 * Result of creating a document from images; it carries only whether the operation succeeded.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.Dialogs.Results
{
    public class CreateFileFromImageResult : IDialogResult
    {
        public CreateFileFromImageResult(bool isSuccesful)
        {
            this.IsSuccesful = isSuccesful;
        }

        public bool IsSuccesful { get; }
    }
}
