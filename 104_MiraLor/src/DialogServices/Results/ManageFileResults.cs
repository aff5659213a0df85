using OfficeSuite.BrivoVia.Data;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Results
{
    /// <summary>
    /// The local folder that the new-folder dialog made.
    /// </summary>
    public class NewLocalFolderResult : IDialogResult
    {
        public NewLocalFolderResult(string newDirectory)
        {
            NewDirectory = newDirectory;
        }

        public string NewDirectory { get; }
    }

    /// <summary>
    /// The new full path of a renamed local file or folder.
    /// </summary>
    public class RenameLocalFileOrFolderResult : IDialogResult
    {
        public RenameLocalFileOrFolderResult(string newPath)
        {
            NewPath = newPath;
        }

        public string NewPath { get; }
    }

    /// <summary>
    /// The drive folder that the new-folder dialog made, as the service returned it.
    /// </summary>
    public class NewCloudFolderResult : IDialogResult
    {
        public NewCloudFolderResult(FileResult folder)
        {
            Folder = folder;
        }

        public FileResult Folder { get; }
    }

    /// <summary>
    /// The new name of a renamed drive file or folder.
    /// </summary>
    public class RenameCloudFileOrFolderResult : IDialogResult
    {
        public RenameCloudFileOrFolderResult(string newName)
        {
            NewName = newName;
        }

        public string NewName { get; }
    }
}
