/*
 * Opens local files, cloud drive files or shared links; the single-item methods report success as
 * a bool.
 */
using MiraLor.FileOpening;

namespace MiraLor.Controls.FileMenuWindow.Home;

public interface ILocalFileOpener
{
    Task OpenOrRecoverLocalFiles(IEnumerable<string> fileNames);
    Task<bool> OpenOrRecoverLocalFile(string filePath);
    Task<bool> OpenOrRecoverCloudFile(DriveFile driveFile);
    Task<bool> OpenOrRecoverSharedLink(string account, string fileKey, string name, string ownerName, string access);
}
