/*
 * Result for a chosen shared file, carrying its identifier and name. Unlike the cloud-file result,
 * it holds no user.
 */
using QuareFen.Framework.Wpf.DialogService;
using OfficeSuite.BrivoVia.Data;

namespace PDFEditorApp.Dialogs.Results
{
    internal class SharedFileSelectedResult : IDialogResult
    {
        public SharedFileSelectedResult(FileId fileId, string fileName)
        {
            this.FileId = fileId;
            this.FileName = fileName;
        }

        public FileId FileId { get; }

        public string FileName { get; }
    }
}
