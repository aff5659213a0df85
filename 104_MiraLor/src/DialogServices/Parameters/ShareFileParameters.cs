using OfficeSuite.BrivoVia.Data;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Opens the share dialog on a file that is already on the signed-in user's drive.
    /// </summary>
    public class ShareDriveFileParameters : IDialogParameters
    {
        public ShareDriveFileParameters(bool exportToPdfSupported, FileId fileId)
        {
            ExportToPdfSupported = exportToPdfSupported;
            FileId = fileId;
        }

        public bool ExportToPdfSupported { get; }

        public FileId FileId { get; }
    }

    /// <summary>
    /// Opens the share dialog on a file that is not on the drive yet: SaveInDriveRoot uploads it
    /// under the name the user gives before it is shared.
    /// </summary>
    public class ShareNewFileParameters : IDialogParameters
    {
        public ShareNewFileParameters(string fileName, bool exportToPdfSupported, SaveFileInDriveRootCallback saveInDriveRoot)
        {
            FileName = fileName;
            ExportToPdfSupported = exportToPdfSupported;
            SaveInDriveRoot = saveInDriveRoot;
        }

        public string FileName { get; }

        public bool ExportToPdfSupported { get; }

        public SaveFileInDriveRootCallback SaveInDriveRoot { get; }
    }
}
