/*
 * Holds the inputs for combining files: a file path, a title for that file and a flag for adding
 * the current file. The constructor sets all three, and none can change afterwards.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.Dialogs.Parameters
{
    internal class CombineFilesParameters : IDialogParameters
    {
        public CombineFilesParameters(string filePath, string fileTitle, bool addCurrentFile)
        {
            this.FilePath = filePath;
            this.FileTitle = fileTitle;
            this.AddCurrentFile = addCurrentFile;
        }

        public string FilePath { get; }

        public string FileTitle { get; }
        public bool AddCurrentFile { get; }
    }
}
