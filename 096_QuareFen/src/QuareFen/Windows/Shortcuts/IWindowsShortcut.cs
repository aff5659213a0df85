/*
 * Ensures desktop and taskbar shortcuts and removes the registry data left by earlier package
 * versions.
 */
namespace QuareFen.Windows.Shortcuts;

public interface IWindowsShortcut
{
    void EnsureDesktopShortcuts();
    void EnsureTaskbarShortcuts();
    void DeletePreviousPackageVersionsRegistryData();
}
