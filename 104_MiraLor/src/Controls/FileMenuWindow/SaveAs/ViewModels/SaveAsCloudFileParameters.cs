/*
 * Immutable bundle for a cloud save-as: parent id, file id, file name, a first file path and a
 * source-directory deletion flag, all fixed at construction.
 */
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;


public class SaveAsCloudFileParameters
{
    /// <summary>
    /// Callers that omit the last argument get true.
    /// </summary>
    public SaveAsCloudFileParameters(string parentId,
        CloudFileId fileId, string fileName, string firstFilePath,
        bool shouldDeleteSorceDirectory = true)
    {
        ParentId = parentId;
        FileId = fileId;
        FileName = fileName;
        FirstFilePath = firstFilePath;
        ShouldDeleteSorceDirectory = shouldDeleteSorceDirectory;
    }

    public string ParentId { get; }
    public CloudFileId FileId { get; }
    public string FileName { get; }
    public string FirstFilePath { get; }
    public bool ShouldDeleteSorceDirectory { get; }
}
