/*
 * Registers or unregisters the sync root and sets the root folder's icon.
 */
namespace SynchronizerApp.SystemIntegration;

public interface IExplorerIntegration
{
    bool TryUnregisterSyncRoot();

    void SetRootFolderIcon(string folderPath);

    Task<bool> TryRegisterSyncRoot(string syncFolderPath);
}
