/*
 * Result holding the path of one chosen local file, set once in the constructor.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.Dialogs.Results
{
    public class LocalFileSelectedResult : IDialogResult
    {
        public LocalFileSelectedResult(string filePath)
        {
            this.FilePath = filePath;
        }

        public string FilePath { get; }
    }
}
