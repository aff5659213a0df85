/*
 * Stores and cleans up shortcut records in the registry, keyed by package info and app id. Storing
 * writes an app's alias path and shortcut file path, and GetPreviousRegistryShortcutInfo reads
 * back an earlier record, either for the package or for a single app id. Deleting works at three
 * scopes: older package versions for one app, one ApplicationRegistry, or the whole package tree.
 */
using QuareFen.Windows.Appx;

namespace QuareFen.Windows.Shortcuts;

public interface IWindowsShortcutRegistryService
{
    RegistryShortcutInfo GetPreviousRegistryShortcutInfo(IRegistryPackageInfo registryPackageInfo);

    RegistryShortcutInfo GetPreviousRegistryShortcutInfo(IRegistryPackageInfo registryPackageInfo, string appId);
    
    void StoreShortcutInfoToRegistry(IRegistryPackageInfo registryPackageInfo, string appId, string aliasPath, string shortcutFilePath);
    void DeletePreviousPackageVersionsRegistryData(IRegistryPackageInfo registryPackageInfo, string appId);
    
    void DeleteApplicationRegistry(ApplicationRegistry applicationRegistry);
    
    void DeletePackageRegistryTree(IRegistryPackageInfo registryPackageInfo);
}
