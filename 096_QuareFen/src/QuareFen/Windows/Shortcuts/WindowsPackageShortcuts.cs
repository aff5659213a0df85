/*
 * Creates and refreshes desktop and taskbar shortcuts for the current package, but only when no
 * registry entry exists yet for the current package. EnsureShortcuts may first wait, then reads
 * application entries from the installed AppxManifest and turns them into shortcut definitions. It
 * copies their icons into local app data and scans the shortcut files already in the desktop and
 * taskbar folders. It then builds one IWindowsShortcut per definition through the injected factory
 * and has each ensure its shortcuts and clear older-version registry data. Finally it refreshes
 * shell icons and removes shortcuts and registry data of other package versions whose app ids are
 * no longer defined.
 */
using System.IO;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using QuareFen.Windows.Appx;

namespace QuareFen.Windows.Shortcuts;

public class WindowsPackageShortcuts : IWindowsPackageShortcuts
{
    /// <summary>
    /// Up to 10 attempts with a 100 ms pause between them, so one icon waits at most 9 × 100 = 900
    /// ms before its copy is given up.
    /// </summary>
    private const int IconCopyMaxAttempts = 10;
    private const int IconCopyRetryDelayMs = 100;

    private readonly ILogger logger;

    private readonly ITelemetry telemetry;

    private readonly IDesktopShortcutPackageInfo desktopShortcutPackageInfo;

    private readonly IRegistryPackageInfo registryPackageInfo;

    private readonly IPackageDesktopShortcutsRegistry packageDesktopShortcutsRegistry;

    private readonly IShortcutDefinitionsProvider shortcutDefinitionsProvider;

    private readonly IShortcutPathProvider shortcutPathProvider;

    private readonly IShortcutFileInfoProvider shortcutFileInfoProvider;

    private readonly IWindowsShortcutRegistryService windowsShortcutRegistryService;

    /// <summary>
    /// Called once per shortcut definition with both scanned file lists and the two package info
    /// objects, producing the object that does the per-app shortcut work.
    /// </summary>
    private readonly Func<WindowsShortcutDefinition, IReadOnlyList<ShortcutFileInfo>, IReadOnlyList<ShortcutFileInfo>, IRegistryPackageInfo, IDesktopShortcutPackageInfo, IWindowsShortcut> windowsShortcutFactory;
    private readonly IWindowsVersionDetector windowsVersionDetector;

    /// <summary>
    /// Compared in WaitDeleteOfOldShortcutFilesIfNeeded: a detected version at or above
    /// 10.0.19045.0 gets the startup delay, and anything lower does not.
    /// </summary>
    private readonly Version firstKnownWindowsVersionWhereMsixShortcutsWork = new(10, 0, 19045, 0);

    public WindowsPackageShortcuts(ILogger logger,
        ITelemetry telemetry,
        IDesktopShortcutPackageInfo desktopShortcutPackageInfo,
        IRegistryPackageInfo registryPackageInfo,
        IPackageDesktopShortcutsRegistry packageDesktopShortcutsRegistry,
        IShortcutDefinitionsProvider shortcutDefinitionsProvider,
        IShortcutPathProvider shortcutPathProvider,
        IShortcutFileInfoProvider shortcutFileInfoProvider,
        IWindowsShortcutRegistryService windowsShortcutRegistryService,
        Func<WindowsShortcutDefinition, IReadOnlyList<ShortcutFileInfo>, IReadOnlyList<ShortcutFileInfo>, IRegistryPackageInfo, IDesktopShortcutPackageInfo, IWindowsShortcut> windowsShortcutFactory,
        IWindowsVersionDetector windowsVersionDetector)
    {
        this.logger = logger;
        this.telemetry = telemetry;
        this.desktopShortcutPackageInfo = desktopShortcutPackageInfo;
        this.registryPackageInfo = registryPackageInfo;
        this.packageDesktopShortcutsRegistry = packageDesktopShortcutsRegistry;
        this.shortcutDefinitionsProvider = shortcutDefinitionsProvider;
        this.shortcutPathProvider = shortcutPathProvider;
        this.shortcutFileInfoProvider = shortcutFileInfoProvider;
        this.windowsShortcutRegistryService = windowsShortcutRegistryService;
        this.windowsShortcutFactory = windowsShortcutFactory;
        this.windowsVersionDetector = windowsVersionDetector;
    }

    public void EnsureShortcuts()
    {
        PackageRegistry? packageRegistry =
            packageDesktopShortcutsRegistry.GetCurrentPackageRegistry(registryPackageInfo);
        bool hasApplicationRegistries = packageRegistry is not null;
        // A non-null registry for the current package makes the whole method a no-op; every step
        // below runs only when none is found.
        if (hasApplicationRegistries == false)
        {
            // Any delay happens before the manifest is read and before the shortcut folders are
            // scanned, so the scans see the folders as they are after the wait.
            WaitDeleteOfOldShortcutFilesIfNeeded();
            AppxManifestParser manifestParser = new(desktopShortcutPackageInfo.InstalledLocation);
            IEnumerable<AppxApplicationEntry> appEntries = manifestParser.GetApplicationEntries();
            IReadOnlyList<WindowsShortcutDefinition> shortcutDefinitions =
                shortcutDefinitionsProvider.GetShortcutDefinitions(appEntries);

            // Icons are copied before any shortcut object is built. A failed copy is logged and
            // reported but does not stop shortcut creation.
            CopyIconsToLocalAppDataFolder(shortcutDefinitions);

            string desktopFolderPath = shortcutPathProvider.GetDesktopFolderPath();
            IReadOnlyList<ShortcutFileInfo> desktopShortcutFileInfos = shortcutFileInfoProvider.GetShortcutFiles(desktopFolderPath);
            string taskbarFolderPath = shortcutPathProvider.GetTaskbarFolderPath();
            // When the taskbar folder path is null or empty, the empty list means no taskbar
            // shortcut can match later, both here and during stale-entry cleanup.
            IReadOnlyList<ShortcutFileInfo> taskbarShortcutFileInfos = Array.Empty<ShortcutFileInfo>();
            if (string.IsNullOrEmpty(taskbarFolderPath) == false)
            {
                taskbarShortcutFileInfos = shortcutFileInfoProvider.GetShortcutFiles(taskbarFolderPath);
            }

            // ToList runs the factory for every definition once, before the loop starts, rather
            // than lazily on each enumeration.
            List<IWindowsShortcut> windowsShortcuts = shortcutDefinitions
                .Select(def => windowsShortcutFactory.Invoke(def, desktopShortcutFileInfos, taskbarShortcutFileInfos,
                    registryPackageInfo,
                    desktopShortcutPackageInfo))
                    .ToList();

            foreach (IWindowsShortcut windowsShortcut in windowsShortcuts)
            {
                // An exception in one step skips that shortcut's remaining steps. For example, a
                // taskbar failure also skips its registry cleanup, but later shortcuts are still
                // processed.
                try
                {
                    windowsShortcut.EnsureDesktopShortcuts();
                    windowsShortcut.EnsureTaskbarShortcuts();
                    windowsShortcut.DeletePreviousPackageVersionsRegistryData();
                }
                catch (Exception e)
                {
                    logger.LogError(e);
                    telemetry.SendException(e);
                }
            }

            // Runs after every shortcut has been handled and before stale entries are removed,
            // whether or not individual shortcuts failed.
            ShellNotifier.RefreshGlobalIcons();

            try
            {
                // Cleanup works from the file lists scanned before shortcuts were ensured, so
                // files created in this run are not part of those lists.
                DeleteShortcutsAndRegistryDataForAppEntriesNotPresentAnymore(shortcutDefinitions,
                    desktopShortcutFileInfos, taskbarShortcutFileInfos);
            }
            catch (Exception e)
            {
                logger.LogError(e);
                telemetry.SendException(e);
            }
        }
    }

    private void CopyIconsToLocalAppDataFolder(IReadOnlyList<WindowsShortcutDefinition> shortcutDefinitions)
    {
        // With no definitions there is nothing to copy, and not even the info log entry is
        // written.
        if (shortcutDefinitions.Count <= 0)
        {
            return;
        }

        // CopyIconWithRetry handles its own copy failures, so this catch only sees exceptions from
        // the path provider, and such an exception stops the remaining icons from being copied.
        try
        {
            logger.LogInfo("Copying icons to local app data folder...");

            foreach (WindowsShortcutDefinition shortcutDefinition in shortcutDefinitions)
            {
                string sourceIconPath = shortcutPathProvider.GetIconAbsolutePath(
                    desktopShortcutPackageInfo.InstalledLocation,
                    shortcutDefinition.IconRelativePathWindows10);
                string destinationIconPath = shortcutPathProvider.GetIconLocalAppDataAbsolutePath(
                    shortcutDefinition.IconRelativePathWindows10);

                CopyIconWithRetry(sourceIconPath, destinationIconPath);
            }
        }
        catch (Exception e)
        {
            logger.LogError(e);
            telemetry.SendException(e);
        }
    }

    /// <summary>
    /// Returns after the first successful copy. Intermediate failures are logged at info level, and
    /// only the final failure goes to the error log and telemetry.
    /// </summary>
    private void CopyIconWithRetry(string sourceIconPath, string destinationIconPath)
    {
        Exception? lastException = null;
        bool copySucceeded = false;

        for (int attempt = 1; attempt <= IconCopyMaxAttempts; attempt++)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(destinationIconPath));

                // Clear read-only attribute if present to allow overwrite
                if (File.Exists(destinationIconPath))
                {
                    FileAttributes attributes = File.GetAttributes(destinationIconPath);
                    if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        // The mask removes only the read-only bit, so the file's other attributes
                        // are kept.
                        File.SetAttributes(destinationIconPath, attributes & ~FileAttributes.ReadOnly);
                    }
                }

                File.Copy(sourceIconPath, destinationIconPath, overwrite: true);
                copySucceeded = true;
                break;
            }
            catch (Exception e)
            {
                lastException = e;

                // There is no pause after the last attempt, so a copy that never succeeds takes 10
                // attempts and 9 sleeps.
                if (attempt < IconCopyMaxAttempts)
                {
                    logger.LogInfo(
                        $"Icon copy attempt {attempt}/{IconCopyMaxAttempts} failed for '{destinationIconPath}': {e.Message}. Retrying...");

                    Thread.Sleep(IconCopyRetryDelayMs);
                }
            }
        }

        // lastException is set on every failed attempt, so after 10 failures it holds the
        // exception from the final attempt.
        if (copySucceeded == false && lastException is not null)
        {
            logger.LogError(lastException);
            telemetry.SendException(lastException);
        }
    }

    /// <summary>
    /// Removes leftovers only from registries of other package versions in the same family, for app
    /// ids that are absent from the current definitions. Each app is handled in its own try so one
    /// failure does not block the rest.
    /// </summary>
    private void DeleteShortcutsAndRegistryDataForAppEntriesNotPresentAnymore(
        IReadOnlyList<WindowsShortcutDefinition> shortcutDefinitions,
        IReadOnlyList<ShortcutFileInfo> desktopShortcutFileInfos,
        IReadOnlyList<ShortcutFileInfo> taskbarShortcutFileInfos)
    {
        // Null application ids are kept in the set, so a registry app with a null id counts as
        // still present.
        HashSet<string?> appIds = shortcutDefinitions.Select(a => a.ApplicationId).ToHashSet();
        IEnumerable<PackageRegistry> packageRegistries = packageDesktopShortcutsRegistry.GetPackageRegistries(registryPackageInfo.FamilyName);
        foreach (PackageRegistry packageRegistry in packageRegistries)
        {
            // The current version's registry is skipped, so only entries left by other versions
            // are candidates for deletion.
            if (packageRegistry.PackageInfo.Version == registryPackageInfo.Version)
            {
                continue;
            }

            List<string?> packageRegistryAppIds = packageRegistry.Applications
                .Select(a => a.AppId)
                .ToList();
            foreach (string? packageRegistryAppId in packageRegistryAppIds)
            {
                if (appIds.Contains(packageRegistryAppId))
                {
                    continue;
                }
                
                // Looks the entry up again by id. If duplicate ids exist, each of them resolves to
                // the first matching application.
                ApplicationRegistry? applicationRegistry = packageRegistry.Applications.FirstOrDefault(a => a.AppId == packageRegistryAppId);
                if (applicationRegistry is null)
                {
                    continue;
                }

                try
                {
                    logger.LogInfo(
                        $"AppId '{applicationRegistry.AppId}' is no longer present in the AppxManifest or does not have a shortcut anymore. Deleting its shortcuts and registry data...");

                    DeleteShortcuts(applicationRegistry, desktopShortcutFileInfos, taskbarShortcutFileInfos);
                    windowsShortcutRegistryService.DeleteApplicationRegistry(applicationRegistry);
                    // Called after each application is removed, so the package registry is dropped
                    // as soon as its last application is gone.
                    packageRegistry.DeleteIfEmpty();
                }
                catch (Exception e)
                {
                    logger.LogError(e);
                    telemetry.SendException(e);
                }
            }
        }
    }

    /// <summary>
    /// Two matching strategies apply. With an AliasPath, every desktop and taskbar shortcut whose
    /// target equals it (case-insensitive) is deleted. Otherwise, with a ShortcutPath, the desktop
    /// file at that path supplies the target, and all desktop and taskbar shortcuts pointing to
    /// that target are deleted, including that file itself. With neither, or when no desktop file
    /// matches the path, nothing is deleted.
    /// </summary>
    private void DeleteShortcuts(ApplicationRegistry applicationRegistry, IReadOnlyList<ShortcutFileInfo> desktopShortcutFileInfos, IReadOnlyList<ShortcutFileInfo> taskbarShortcutFileInfos)
    {
        if (string.IsNullOrEmpty(applicationRegistry.AliasPath) == false)
        {
            foreach (ShortcutFileInfo desktopShortcutFileInfo in desktopShortcutFileInfos)
            {
                if (string.Equals(desktopShortcutFileInfo.TargetPath, applicationRegistry.AliasPath,
                        StringComparison.OrdinalIgnoreCase))
                {
                    Delete(desktopShortcutFileInfo.FilePath);
                }
            }
            foreach (ShortcutFileInfo taskbarShortcutFileInfo in taskbarShortcutFileInfos)
            {
                if (string.Equals(taskbarShortcutFileInfo.TargetPath, applicationRegistry.AliasPath,
                        StringComparison.OrdinalIgnoreCase))
                {
                    Delete(taskbarShortcutFileInfo.FilePath);
                }
            }
        }
        else if (string.IsNullOrEmpty(applicationRegistry.ShortcutPath) == false)
        {
            // Only the desktop list is searched for the recorded path. A taskbar file at that path
            // would not supply the target.
            ShortcutFileInfo? shortcutFileInfo = desktopShortcutFileInfos.FirstOrDefault(s =>
                string.Equals(s.FilePath, applicationRegistry.ShortcutPath, StringComparison.OrdinalIgnoreCase));
            if (shortcutFileInfo != null)
            {
                string oldAliasPath = shortcutFileInfo.TargetPath;

                foreach (ShortcutFileInfo desktopShortcutFileInfo in desktopShortcutFileInfos.Where(s =>
                             string.Equals(s.TargetPath, oldAliasPath, StringComparison.OrdinalIgnoreCase)))
                {
                    Delete(desktopShortcutFileInfo.FilePath);
                }
                foreach (ShortcutFileInfo taskbarShortcutFileInfo in taskbarShortcutFileInfos.Where(s =>
                             string.Equals(s.TargetPath, oldAliasPath, StringComparison.OrdinalIgnoreCase)))
                {
                    Delete(taskbarShortcutFileInfo.FilePath);
                }
            }
        }
    }

    /// <summary>
    /// A missing file is skipped. Failures are only logged, not sent to telemetry, and are not
    /// rethrown, so one locked file does not stop the other deletions.
    /// </summary>
    private void Delete(string shortcutFilePath)
    {
        try
        {
            logger.LogInfo($"Deleting shortcut file: '{shortcutFilePath}'");

            if (File.Exists(shortcutFilePath))
            {
                File.Delete(shortcutFilePath);
            }
        }
        catch (Exception e)
        {
            logger.LogError(e);
        }
    }

    private void WaitDeleteOfOldShortcutFilesIfNeeded()
    {
        RegistryShortcutInfo? previousRegistryShortcutInfo =
            windowsShortcutRegistryService.GetPreviousRegistryShortcutInfo(registryPackageInfo);

        // An earlier record with an empty ShortcutPath returns without delay. With no earlier
        // record, or one that has a ShortcutPath, the version check below decides.
        if (previousRegistryShortcutInfo is not null && string.IsNullOrEmpty(previousRegistryShortcutInfo.ShortcutPath))
        {
            return;
        }

        Version currentWindowsVersion = windowsVersionDetector.GetCurrent();

        // Version compares components in order. For example, 10.0.22631.0 is at or above
        // 10.0.19045.0 and is delayed, while 10.0.17763.0 is below it and is not.
        bool isWin10_22H2AndAbove = currentWindowsVersion >= firstKnownWindowsVersionWhereMsixShortcutsWork;
        if (isWin10_22H2AndAbove)
        {
            logger.LogInfo($"Running for the first time on Windows {currentWindowsVersion}. Delaying shortcut processing...");
            // Blocks the calling thread for 3 seconds before any shortcut work.
            Thread.Sleep(3_000);
        }
    }
}
