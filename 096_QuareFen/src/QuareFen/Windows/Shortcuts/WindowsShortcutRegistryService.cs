/*
 * Keeps, per package version and application id, the alias path and shortcut file path recorded
 * for a shortcut, using IPackageDesktopShortcutsRegistry for storage. Lookups read the previous
 * records, and the second overload picks the one whose AppId matches. Storing finds or creates the
 * current package record, then the application record inside it, and overwrites both values.
 * Cleanup clears one application's values in every other version of the same family and removes
 * each container only when it is empty, while DeletePackageRegistryTree deletes every package
 * record of the family outright. Apart from argument checks, failures are logged, not thrown.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows.Appx;

namespace QuareFen.Windows.Shortcuts;

public class WindowsShortcutRegistryService : IWindowsShortcutRegistryService
{
    private readonly ILogger logger;
    private readonly IPackageDesktopShortcutsRegistry packageDesktopShortcutsRegistry;

    public WindowsShortcutRegistryService(ILogger logger, IPackageDesktopShortcutsRegistry packageDesktopShortcutsRegistry)
    {
        this.logger = logger;
        this.packageDesktopShortcutsRegistry = packageDesktopShortcutsRegistry;
    }

    public RegistryShortcutInfo? GetPreviousRegistryShortcutInfo(IRegistryPackageInfo registryPackageInfo)
    {
        // Ignores the application id: gives the first previous record of any app, or null when
        // there are none.
        return packageDesktopShortcutsRegistry.GetPreviousShortcutInfos(registryPackageInfo).FirstOrDefault();
    }

    public RegistryShortcutInfo? GetPreviousRegistryShortcutInfo(IRegistryPackageInfo registryPackageInfo, string appId)
    {
        // The == match on AppId is ordinal and case-sensitive, and the result is null when no
        // previous record has that id.
        return packageDesktopShortcutsRegistry.GetPreviousShortcutInfos(registryPackageInfo).FirstOrDefault(x => x.AppId == appId);
    }

    public void StoreShortcutInfoToRegistry(IRegistryPackageInfo registryPackageInfo, string appId, string aliasPath, string? shortcutFilePath)
    {
        // These checks sit outside the try, so they are the only exceptions that reach the caller;
        // failures below are logged.
        if (string.IsNullOrEmpty(appId))
        {
            throw new ArgumentException($"'{nameof(appId)}' cannot be null or empty.", nameof(appId));
        }
        if (string.IsNullOrEmpty(aliasPath))
        {
            throw new ArgumentException($"'{nameof(aliasPath)}' cannot be null or empty.", nameof(aliasPath));
        }

        try
        {
            PackageRegistry? packageRegistry = packageDesktopShortcutsRegistry.GetCurrentPackageRegistry(registryPackageInfo);

            // The first store for a package version creates its record from FullName, so a later
            // lookup finds it.
            if (packageRegistry == null)
            {
                packageRegistry = packageDesktopShortcutsRegistry.CreatePackageRegistry(registryPackageInfo.FullName);
            }

            ApplicationRegistry? applicationRegistry =
                packageRegistry.Applications.Where(x =>
                    x.AppId == appId
                ).FirstOrDefault();

            if (applicationRegistry == null)
            {
                applicationRegistry = packageRegistry.CreateApplicationRegistry(appId);
            }

            applicationRegistry.AliasPath = aliasPath;
            // A null file path is stored as empty. WindowsShortcut passes empty when no desktop
            // shortcut was created or updated.
            applicationRegistry.ShortcutFilePath = shortcutFilePath ?? string.Empty;
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }
    }

    public void DeletePreviousPackageVersionsRegistryData(IRegistryPackageInfo registryPackageInfo, string appId)
    {
        var packageRegistries = packageDesktopShortcutsRegistry.GetPackageRegistries(registryPackageInfo.FamilyName);

        foreach (var packageRegistry in packageRegistries)
        {
            // Only versions other than the current one are cleaned. For example, with 1.1 and 1.2
            // recorded and 1.2 installed, only 1.1 is touched.
            if (packageRegistry.PackageInfo.Version != registryPackageInfo.Version)
            {
                DeleteApplicationsAndPackageRegistry(packageRegistry, appId);
            }
        }
    }

    private void DeleteApplicationsAndPackageRegistry(PackageRegistry packageRegistry, string appId)
    {
        // Only this app's entry is removed. Entries of other apps keep the package record from
        // being deleted below.
        ApplicationRegistry? applicationRegistry = packageRegistry.Applications.FirstOrDefault(a => a.AppId == appId);
        if (applicationRegistry != null)
        {
            DeleteApplicationRegistry(applicationRegistry);
        }

        try
        {
            packageRegistry.DeleteIfEmpty();
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }
    }

    /// <summary>
    /// Deletes the Windows registry subtree stored for the given package family.
    /// </summary>
    /// <param name="registryPackageInfo">The package info.</param>
    public void DeletePackageRegistryTree(IRegistryPackageInfo registryPackageInfo)
    {
        // The null check runs before the try, so this is thrown, not logged.
        if (registryPackageInfo == null)
        {
            throw new ArgumentNullException(nameof(registryPackageInfo));
        }

        try
        {
            // ToList finishes the enumeration before any record is deleted.
            var packageRegistries = packageDesktopShortcutsRegistry.GetPackageRegistries(registryPackageInfo.FamilyName).ToList();

            foreach (var packageRegistry in packageRegistries)
            {
                // Each deletion has its own try, so one failure does not skip the remaining
                // versions.
                try
                {
                    packageRegistry.Delete();
                }
                catch (Exception ex)
                {
                    logger.LogError(ex);
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }
    }

    public void DeleteApplicationRegistry(ApplicationRegistry applicationRegistry)
    {
        // Each value is deleted in its own try, so one failure does not stop the others.
        // DeleteIfEmpty runs last, once the values are gone.
        try
        {
            applicationRegistry.DeleteShortcutPathValue();
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }

        try
        {
            applicationRegistry.DeleteAliasPathValue();
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }

        try
        {
            applicationRegistry.DeleteShortcutFilePathValue();
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }

        try
        {
            applicationRegistry.DeleteIfEmpty();
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }
    }
}
