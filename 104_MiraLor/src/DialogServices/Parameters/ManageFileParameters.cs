using System.Collections.Generic;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Opens the new-folder dialog on a local directory: the folder is made under RootDirectory.
    /// </summary>
    public class NewLocalFolderParameters : IDialogParameters
    {
        public NewLocalFolderParameters(string rootDirectory)
        {
            RootDirectory = rootDirectory;
        }

        public string RootDirectory { get; }
    }

    /// <summary>
    /// Opens the rename dialog on a local file or folder given by its full path.
    /// </summary>
    public class RenameLocalFileOrFolderParameters : IDialogParameters
    {
        public RenameLocalFileOrFolderParameters(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    /// <summary>
    /// Opens the new-folder dialog on a drive folder: ExistingNames are the names already in it.
    /// </summary>
    public class NewCloudFolderParameters : IDialogParameters
    {
        public NewCloudFolderParameters(string parentFolderId, IEnumerable<string> existingNames)
        {
            ParentFolderId = parentFolderId;
            ExistingNames = existingNames;
        }

        public string ParentFolderId { get; }

        public IEnumerable<string> ExistingNames { get; }
    }

    /// <summary>
    /// Opens the rename dialog on a drive file or folder: its key, its current name and the names
    /// beside it.
    /// </summary>
    public class RenameCloudFileOrFolderParameters : IDialogParameters
    {
        public RenameCloudFileOrFolderParameters(string key, string name, IEnumerable<string> existingNames)
        {
            Key = key;
            Name = name;
            ExistingNames = existingNames;
        }

        public string Key { get; }

        public string Name { get; }

        public IEnumerable<string> ExistingNames { get; }
    }
}
