/*
 * Unpins the current package's taskbar entries, either by its manifest AUMIDs or by the
 * apps-folder AUMIDs of its package family.
 */
namespace QuareFen.Windows.Shortcuts;

public interface ITaskbarPinUnpinner
{
    void UnpinManifestAumidsForCurrentPackage();
    void UnpinAppsFolderAumidsForCurrentPackageFamily();
}
