using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows.Appx;
using System.Globalization;

namespace QuareFen.Windows.Shortcuts;

/// <summary>
/// Desktop shortcut discovery.
/// Single responsibility: given the current package context, return the on-disk .lnk files that
/// actually point at this package. No file deletion — that lives in <see cref="ShortcutFileEraser"/>.
/// Shortcuts are filtered by target path, so Desktop shortcuts pointing elsewhere are excluded.
/// </summary>
public sealed class PackageShortcutDiscovery : IPackageShortcutDiscovery
{
    private readonly ILogger logger;
    private readonly IShortcutPathProvider shortcutPathProvider;
    private readonly IShortcutFileInfoProvider shortcutFileInfoProvider;
    private readonly IRegistryPackageInfo registryPackageInfo;

    public PackageShortcutDiscovery(
        ILogger logger,
        IShortcutPathProvider shortcutPathProvider,
        IShortcutFileInfoProvider shortcutFileInfoProvider,
        IRegistryPackageInfo registryPackageInfo)
    {
        this.logger = logger;
        this.shortcutPathProvider = shortcutPathProvider;
        this.shortcutFileInfoProvider = shortcutFileInfoProvider;
        this.registryPackageInfo = registryPackageInfo;
    }

    public IReadOnlyList<string> GetShortcutFilePathsForCurrentPackage()
    {
        try
        {
            string desktopPath = shortcutPathProvider.GetDesktopFolderPath();
            if (string.IsNullOrEmpty(desktopPath))
                return Array.Empty<string>();

            string windowsAppsPath = shortcutPathProvider.GetWindowsAppsFolderPath();
            string packageName = registryPackageInfo.Name;
            string publisherId = registryPackageInfo.PublisherId;

            if (string.IsNullOrEmpty(windowsAppsPath) ||
                string.IsNullOrEmpty(packageName) ||
                string.IsNullOrEmpty(publisherId))
            {
                // Without all three pieces we cannot disambiguate our package from another family
                // member's, and a wrong match would silently delete another app's shortcut.
                logger.LogWarn("PackageShortcutDiscovery: missing required filter inputs (WindowsApps path / package name / publisher id); returning empty.");
                return Array.Empty<string>();
            }

            string packageFullPackageName = string.Format(
                CultureInfo.InvariantCulture,
                "{0}_{1}",
                packageName,
                publisherId);

            // The alias folder is looked up by the "<packageName>_<publisherId>" name. For
            // example, package "App" with publisher "abc" gives "App_abc".
            string packageAliasFolderName = shortcutPathProvider.GetAliasFolderForPackage(packageFullPackageName);

            // A .lnk matches our package if EITHER:
            //   (a) target is under our alias folder, or
            //   (b) target is in a WindowsApps folder whose name starts with "<packageName>_" and contains publisherId.
            string packageAliasBasePath = packageAliasFolderName;
            // The trailing underscore keeps "App" from matching a target in the folder of a
            // package such as "AppPro".
            string packageFolderFilter = string.Format(CultureInfo.InvariantCulture, "{0}_", packageName);

            if (string.IsNullOrEmpty(packageAliasBasePath))
            {
                logger.LogWarn("PackageShortcutDiscovery: GetAliasFolderForPackage returned null/empty; returning empty.");
                return Array.Empty<string>();
            }

            // Only the top level of the Desktop folder is searched, and links whose target cannot
            // be resolved are already left out.
            IReadOnlyList<ShortcutFileInfo> shortcutFiles = shortcutFileInfoProvider.GetShortcutFiles(desktopPath);
            if (shortcutFiles == null || shortcutFiles.Count == 0)
                return Array.Empty<string>();

            List<string> matchedPaths = new List<string>();
            foreach (ShortcutFileInfo info in shortcutFiles)
            {
                if (info == null)
                    continue;

                string target = info.TargetPath ?? string.Empty;
                // A prefix test alone means a sibling folder whose name starts with the alias path
                // would also match.
                bool isAliasFolderPath = target.StartsWith(packageAliasBasePath, StringComparison.OrdinalIgnoreCase);

                // WindowsApps filter requires all three pieces:
                //   - starts with the WindowsApps root,
                //   - the package folder name starts with the package family prefix "<packageName>_",
                //   - contains the publisher id.
                bool isPackageFolderMatch = target.StartsWith(windowsAppsPath, StringComparison.OrdinalIgnoreCase)
                    && target.Substring(windowsAppsPath.Length).TrimStart('\\', '/').StartsWith(packageFolderFilter, StringComparison.OrdinalIgnoreCase)
                    && target.IndexOf(publisherId, StringComparison.OrdinalIgnoreCase) >= 0;

                bool matches = isAliasFolderPath || isPackageFolderMatch;
                // A matching link with no file path is skipped, because there is nothing to
                // delete.
                if (matches && !string.IsNullOrEmpty(info.FilePath))
                    matchedPaths.Add(info.FilePath);
            }

            return matchedPaths;
        }
        catch (Exception ex)
        {
            logger.LogWarn("PackageShortcutDiscovery.GetShortcutFilePathsForCurrentPackage: enumeration failed.", ex);
            return Array.Empty<string>();
        }
    }
}
