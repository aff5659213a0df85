/*
 * Contract for setting a synchronised root folder's Explorer icon, so callers don't depend on
 * Shell32.
 */
namespace Synchronizer.WindowsIntegration.FileExplorer;

public interface IFolderCustomSettings
{
    void SetRootFolderIcon(string folderPath);
}
