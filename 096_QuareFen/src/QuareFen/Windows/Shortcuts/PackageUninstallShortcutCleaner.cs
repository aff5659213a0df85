using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows.Appx;
using QuareFen.Windows.Packages;
using System.Globalization;

namespace QuareFen.Windows.Shortcuts;

/// <summary>
/// Implements <see cref="IPackageUninstallConsumer"/> to clean up this package's shortcuts on uninstall.
///
/// On <see cref="OnPackageUninstalling"/> the method wipes the package's shortcut registry tree
/// via <see cref="IWindowsShortcutRegistryService"/>, enumerates the package's Desktop shortcuts via
/// <see cref="IPackageShortcutDiscovery"/>, deletes those .lnk files in parallel via
/// <see cref="IShortcutFileEraser"/> and finally unpins the package from the taskbar.
/// </summary>
public sealed class PackageUninstallShortcutCleaner : IPackageUninstallConsumer
{
    private readonly ILogger logger;
    private readonly IShortcutFileEraser shortcutFileEraser;
    private readonly IPackageShortcutDiscovery shortcutDiscovery;
    private readonly IWindowsShortcutRegistryService shortcutRegistryService;
    private readonly IRegistryPackageInfo registryPackageInfo;

    /// <summary>
    /// Unpins this package's AUMIDs from the user's taskbar during uninstall.
    /// </summary>
    private readonly ITaskbarPinUnpinner taskbarPinUnpinner;

    public PackageUninstallShortcutCleaner(
        ILogger logger,
        IShortcutFileEraser shortcutFileEraser,
        IPackageShortcutDiscovery shortcutDiscovery,
        IWindowsShortcutRegistryService shortcutRegistryService,
        IRegistryPackageInfo registryPackageInfo,
        ITaskbarPinUnpinner taskbarPinUnpinner)
    {
        this.logger = logger;
        this.shortcutFileEraser = shortcutFileEraser;
        this.shortcutDiscovery = shortcutDiscovery;
        this.shortcutRegistryService = shortcutRegistryService;
        this.registryPackageInfo = registryPackageInfo;
        this.taskbarPinUnpinner = taskbarPinUnpinner;
    }

    /// <summary>
    /// The isUpdate flag is ignored, so cleanup runs on updates as well as on full uninstalls.
    /// </summary>
    public void OnPackageUninstalling(bool isUpdate)
    {
        try
        {
            RunCleanup();
        }
        catch (Exception ex)
        {
            // Never propagate during uninstall.
            logger.LogWarn("PackageUninstallShortcutCleaner.OnPackageUninstalling: cleanup failed; shortcuts may remain.", ex);
        }
    }

    private void RunCleanup()
    {
        // The full name is read here only for the summary log message.
        string packageFullName = registryPackageInfo.FullName;

        // Per-package registry tree wipe runs FIRST.
        try
        {
            // A failed registry wipe is logged and does not stop the file deletion that follows.
            shortcutRegistryService.DeletePackageRegistryTree(registryPackageInfo);
        }
        catch (Exception ex)
        {
            logger.LogWarn("PackageUninstallShortcutCleaner: failed to wipe per-package shortcut registry tree; proceeding to file deletion regardless.", ex);
        }

        IReadOnlyList<string> shortcutPathsToDelete = shortcutDiscovery.GetShortcutFilePathsForCurrentPackage();

        // This call guards itself. Discovery returns an empty list rather than throwing, so
        // nothing is erased when discovery fails.
        shortcutFileEraser.EraseAllAndNotifyShell(shortcutPathsToDelete);

        // The count is of shortcuts that deletion was requested for, not of files actually
        // removed.
        logger.LogInfo(string.Format(
            CultureInfo.InvariantCulture,
            "PackageUninstallShortcutCleaner: requested deletion of {0} desktop shortcut(s) for uninstall of '{1}'.",
            shortcutPathsToDelete.Count,
            packageFullName));

        // Taskbar-pin cleanup runs AFTER shortcut .lnk removal; each call is guarded separately.
        try
        {
            taskbarPinUnpinner.UnpinManifestAumidsForCurrentPackage();
        }
        catch (Exception ex)
        {
            logger.LogError("PackageUninstallShortcutCleaner: UnpinManifestAumidsForCurrentPackage threw.", ex);
        }

        // Guarded separately, so a failure in the manifest unpin does not skip the apps-folder
        // unpin.
        try
        {
            taskbarPinUnpinner.UnpinAppsFolderAumidsForCurrentPackageFamily();
        }
        catch (Exception ex)
        {
            logger.LogError("PackageUninstallShortcutCleaner: UnpinAppsFolderAumidsForCurrentPackageFamily threw.", ex);
        }
    }
}
