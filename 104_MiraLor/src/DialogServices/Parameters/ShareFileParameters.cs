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

    /// <summary>
    /// Opens the link-sharing dialog on a drive file or folder: the signed-in account and its
    /// token, the file's key and name, its owner's name, its public link (empty when it is not
    /// shared) with the access that link gives, and whether it is a folder.
    /// </summary>
    public class ShareFileParameters : IDialogParameters
    {
        public ShareFileParameters(string account, string token, string key, string documentName, string userName,
            string shareLink, string publicAccess, bool isDirectory)
        {
            Account = account;
            Token = token;
            Key = key;
            DocumentName = documentName;
            UserName = userName;
            ShareLink = shareLink;
            PublicAccess = publicAccess;
            IsDirectory = isDirectory;
        }

        public string Account { get; }

        public string Token { get; }

        public string Key { get; }

        public string DocumentName { get; }

        public string UserName { get; }

        public string ShareLink { get; }

        public string PublicAccess { get; }

        public bool IsDirectory { get; }
    }
}
