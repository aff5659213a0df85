/*
 * Resolves the absolute paths that shortcut code needs: the desktop, taskbar and WindowsApps
 * folders, a package family's alias folder and alias paths, and the executable and icon paths.
 * Executable and icon paths join a package's installed location with a relative path; the local
 * app data variant resolves the icon's relative path there instead.
 */
namespace QuareFen.Windows.Shortcuts;

public interface IShortcutPathProvider
{
    string GetDesktopFolderPath();
    string GetTaskbarFolderPath();
    string GetAliasAbsolutePath(string packageFamilyName, string alias);
    string GetAliasFolderForPackage(string packageFamilyName);
    string GetAppExecutableAbsolutePath(string packageInstalledLocation, string appExecutableRelativePath);
    string GetIconAbsolutePath(string packageInstalledLocation, string iconRelativePath);
    string GetIconLocalAppDataAbsolutePath(string iconRelativePath);
    string GetWindowsAppsFolderPath();
}
