/*
 * Result for a chosen cloud file: its identifier, its display name and a User value. All three are
 * set once in the constructor and cannot change.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.Dialogs.Login.Bag;
using OfficeSuite.BrivoVia.Data;

namespace PDFEditorApp.Dialogs.Results
{
    public class CloudFileSelectedResult : IDialogResult
    {
        public CloudFileSelectedResult(FileId fileId, string fileName, User user)
        {
            this.FileId = fileId;
            this.FileName = fileName;
            this.User = user;
        }

        public FileId FileId { get; }

        public string FileName { get; }

        public User User { get; }
    }
}
