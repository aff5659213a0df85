using MiraLor.FileSystemInteractions.XmlSerialization;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Results
{
    /// <summary>
    /// Result of the Save As dialog for a file on this computer: the path, the chosen extension
    /// (".docx") and the save extension key it came from. The caller saves.
    /// </summary>
    public class SaveAsLocalFileDialogResult : IDialogResult
    {
        public SaveAsLocalFileDialogResult(string filePath, string fileType, string saveExtension)
        {
            FilePath = filePath;
            FileType = fileType;
            SaveExtension = saveExtension;
        }

        public string FilePath { get; }

        public string FileType { get; }

        public string SaveExtension { get; }
    }

    /// <summary>
    /// Result of the Save As dialog for the drive: the folder, the existing drive file (null for a
    /// new one), the name, the shown path, the chosen extension and its key. The caller saves.
    /// </summary>
    public class SaveAsCloudFileDialogResult : IDialogResult
    {
        public SaveAsCloudFileDialogResult(string parentId, CloudFileId fileKey, string cloudFileName, string cloudPath, string fileType, string saveExtension)
        {
            ParentId = parentId;
            FileKey = fileKey;
            CloudFileName = cloudFileName;
            CloudPath = cloudPath;
            FileType = fileType;
            SaveExtension = saveExtension;
        }

        public string ParentId { get; }

        public CloudFileId FileKey { get; }

        public string CloudFileName { get; }

        public string CloudPath { get; }

        public string FileType { get; }

        public string SaveExtension { get; }
    }
}
