/*
 * Result of combining files: a success flag and the source file path, both fixed at construction.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.Dialogs.Results
{
    public class CombineFilesResult : IDialogResult
    {
        public CombineFilesResult(bool isSuccesful, string sourceFilePath)
        {
            this.IsSuccesful = isSuccesful;
            this.SourceFilePath = sourceFilePath;
        }

        public bool IsSuccesful { get; }

        public string SourceFilePath { get; }
    }
}
