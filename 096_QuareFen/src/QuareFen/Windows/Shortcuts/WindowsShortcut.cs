using System.IO;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows.Appx;

namespace QuareFen.Windows.Shortcuts;

/// <summary>
/// Keeps desktop and taskbar shortcut files aimed at this package's current alias path and records
/// the result in the registry so the next version can find them.
/// </summary>
public class WindowsShortcut : IWindowsShortcut
{
    private readonly WindowsShortcutDefinition windowsShortcutDefinition;
    private readonly IReadOnlyList<ShortcutFileInfo> desktopShortcutFileInfos;
    private readonly IReadOnlyList<ShortcutFileInfo> taskbarShortcutFileInfos;
    private readonly ILogger logger;
    private readonly IRegistryPackageInfo registryPackageInfo;
    private readonly IDesktopShortcutPackageInfo desktopShortcutPackageInfo;
    private readonly IWindowsShortcutRegistryService windowsShortcutRegistryService;
    private readonly IShortcutPathProvider shortcutPathProvider;
    private readonly IShortcutFileService shortcutFileService;

    public WindowsShortcut(WindowsShortcutDefinition windowsShortcutDefinition,
        IReadOnlyList<ShortcutFileInfo> desktopShortcutFileInfos,
        IReadOnlyList<ShortcutFileInfo> taskbarShortcutFileInfos,
        ILogger logger,
        IRegistryPackageInfo registryPackageInfo,
        IDesktopShortcutPackageInfo desktopShortcutPackageInfo,
        IWindowsShortcutRegistryService windowsShortcutRegistryService,
        IShortcutPathProvider shortcutPathProvider,
        IShortcutFileService shortcutFileService)
    {
        this.windowsShortcutDefinition = windowsShortcutDefinition;
        this.desktopShortcutFileInfos = desktopShortcutFileInfos;
        this.taskbarShortcutFileInfos = taskbarShortcutFileInfos;
        this.logger = logger;
        this.registryPackageInfo = registryPackageInfo;
        this.desktopShortcutPackageInfo = desktopShortcutPackageInfo;
        this.windowsShortcutRegistryService = windowsShortcutRegistryService;
        this.shortcutPathProvider = shortcutPathProvider;
        this.shortcutFileService = shortcutFileService;
    }

    /// <summary>
    /// Updates every desktop shortcut that points at the previously recorded target, or creates one
    /// when none is found, then always records the current alias path.
    /// </summary>
    public void EnsureDesktopShortcuts()
    {
        logger.LogInfo($"Ensuring desktop shortcuts for AppId: '{windowsShortcutDefinition.ApplicationId}'");

        // Find the shortcut file info for FactoryService.
        var previousShortcutInfo = windowsShortcutRegistryService.GetPreviousRegistryShortcutInfo(registryPackageInfo, windowsShortcutDefinition.ApplicationId);

        IReadOnlyList<ShortcutFileInfo> shortcutToTheOldService = FindShortcutFileInfos(desktopShortcutFileInfos, previousShortcutInfo);
        // Despite its name this is true when no matching shortcut was found, so the condition
        // below skips work only when the registry entry exists, has no ShortcutPath and matching
        // shortcuts exist.
        bool shortcutToTheOldServiceExists = shortcutToTheOldService.Count == 0;

        // Get and store the current FactoryService shortcut path.
        string currentAliasPath = shortcutPathProvider.GetAliasAbsolutePath(registryPackageInfo.FamilyName, windowsShortcutDefinition.Alias);

        var packageShortcutPaths = new List<string>();

        // If this is the first execution after install or protocol file association no changes
        // should be made to the existing shortcut.
        if (previousShortcutInfo == null || !string.IsNullOrEmpty(previousShortcutInfo.ShortcutPath) || !shortcutToTheOldServiceExists)
        {
            // Get the absolute path for the icon on LocalAppData.
            string iconAbsolutePath = GetIconAbsolutePath();

            if (shortcutToTheOldService.Count > 0)
            {
                logger.LogInfo("Attempting to update desktop shortcuts.");

                // A shortcut to the old FactoryService alias exists, update.
                foreach (var shortcutFileInfo in shortcutToTheOldService)
                {
                    try
                    {
                        // The AUMID ties the updated shortcut to this package's application so the
                        // shell groups it with the running app.
                        shortcutFileService.UpdateShortcut(shortcutFileInfo.FilePath, currentAliasPath, iconAbsolutePath, windowsShortcutDefinition.Description, GetAumId());

                        // Only paths that were actually written are recorded; a failed update
                        // leaves that path out of the registry.
                        packageShortcutPaths.Add(shortcutFileInfo.FilePath);
                    }
                    catch (Exception ex)
                    {
                        // When a user disables the app within Task Manager -> Settings the desktop shortcut gets deleted.
                        // Therefore, it will remain unchanged on the file system and cannot be updated.
                        logger.LogError($"Failed to update shortcut '{shortcutFileInfo.FilePath}'.", ex);
                    }
                }
            }
            else
            {
                logger.LogInfo("Attempting to create desktop shortcut.");

                string desktopFolderPath = shortcutPathProvider.GetDesktopFolderPath();
                // Never overwrites an existing desktop file; a free "Name (n)" variant is chosen
                // instead.
                string desktopServiceShortcutAbsolutePath = GetAvailableFilePath(desktopFolderPath, windowsShortcutDefinition.FileName);

                // No FactoryService shortcut exists, create a new one.
                try
                {
                    shortcutFileService.CreateShortcut(desktopServiceShortcutAbsolutePath, currentAliasPath, iconAbsolutePath, windowsShortcutDefinition.Description, GetAumId());

                    packageShortcutPaths.Add(desktopServiceShortcutAbsolutePath);
                }
                catch (Exception ex)
                {
                    // When a user disables the app within Task Manager -> Settings the desktop shortcut gets deleted.
                    // Therefore, it will remain unchanged on the file system and cannot be updated.
                    logger.LogError($"Failed to create shortcut '{desktopServiceShortcutAbsolutePath}'.", ex);
                }
            }
        }

        // Only the first written path is stored, so with several updated shortcuts the registry
        // keeps one of them; empty string when none succeeded.
        string shortcutFilePath = packageShortcutPaths.FirstOrDefault() ?? string.Empty;

        // Always store current AliasPath to registry
        windowsShortcutRegistryService.StoreShortcutInfoToRegistry(registryPackageInfo, windowsShortcutDefinition.ApplicationId, currentAliasPath, shortcutFilePath);
    }

    /// <summary>
    /// Taskbar shortcuts are only updated, never created, because a missing taskbar pin is left as
    /// the user chose.
    /// </summary>
    public void EnsureTaskbarShortcuts()
    {
        logger.LogInfo($"Ensuring taskbar shortcuts for AppId: '{windowsShortcutDefinition.ApplicationId}'");

        // Find the shortcut file info for FactoryService.
        var previousShortcutInfo = windowsShortcutRegistryService.GetPreviousRegistryShortcutInfo(registryPackageInfo, windowsShortcutDefinition.ApplicationId);

        IReadOnlyList<ShortcutFileInfo> shortcutToTheOldService = FindShortcutFileInfos(taskbarShortcutFileInfos, previousShortcutInfo);

        if (shortcutToTheOldService.Count > 0)
        {
            logger.LogInfo("Attempting to update taskbar shortcuts.");

            // A shortcut to the old FactoryService alias exists, update.
            // Get and store the current FactoryService shortcut path.
            string currentAliasPath = shortcutPathProvider.GetAliasAbsolutePath(registryPackageInfo.FamilyName, windowsShortcutDefinition.Alias);

            // Get the absolute path for the icon on LocalAppData.
            string iconAbsolutePath = GetIconAbsolutePath();

            foreach (var shortcutFileInfo in shortcutToTheOldService)
            {
                try
                {
                    shortcutFileService.UpdateShortcut(shortcutFileInfo.FilePath, currentAliasPath, iconAbsolutePath, windowsShortcutDefinition.Description, GetAumId());
                }
                catch (Exception ex)
                {
                    // When a user disables the apps within Task Manager -> Settings the taskbar shortcut gets deleted.
                    // Therefore, it will remain unchanged on the file system and cannot be updated.
                    logger.LogError($"Failed to update shortcut '{shortcutFileInfo.FilePath}'.", ex);
                }
            }
        }
    }

    public void DeletePreviousPackageVersionsRegistryData()
    {
        logger.LogInfo($"Deleting previous package versions registry data for shortcut with AppId: '{windowsShortcutDefinition.ApplicationId}'");

        windowsShortcutRegistryService.DeletePreviousPackageVersionsRegistryData(registryPackageInfo, windowsShortcutDefinition.ApplicationId);
    }

    /// <summary>
    /// Chooses the search target: the recorded alias path, the empty-family alias path for registry
    /// data that has only ShortcutPath, or with no registry data both the current alias and any
    /// MSIX package executable path.
    /// </summary>
    private IReadOnlyList<ShortcutFileInfo> FindShortcutFileInfos(IReadOnlyList<ShortcutFileInfo> shortcutFileInfos, RegistryShortcutInfo? registryShortcutInfo)
    {
        IReadOnlyList<ShortcutFileInfo> foundShortcutFileInfos = new List<ShortcutFileInfo>();

        if (registryShortcutInfo != null)
        {
            if (!string.IsNullOrEmpty(registryShortcutInfo.AliasPath))
            {
                foundShortcutFileInfos = FindShortcutFileInfosInternal(shortcutFileInfos, registryShortcutInfo.AliasPath);
            }
            else if (!string.IsNullOrEmpty(registryShortcutInfo.ShortcutPath))
            {
                logger.LogInfo("RegistryShortcutInfo.ShortcutPath is present, will search by old service's AliasPath.");

                // An empty family name yields the alias path used by the old service format before
                // family-specific paths were recorded.
                string oldServiceAliasPath = shortcutPathProvider.GetAliasAbsolutePath(string.Empty, windowsShortcutDefinition.Alias);
                foundShortcutFileInfos = FindShortcutFileInfosInternal(shortcutFileInfos, oldServiceAliasPath);
            }
        }
        else
        {
            // If previousExecutablePath is null, then it's first time implementing the registry format or registry was deleted.
            string aliasAbsolutePath = shortcutPathProvider.GetAliasAbsolutePath(registryPackageInfo.FamilyName, windowsShortcutDefinition.Alias);

            IReadOnlyList<ShortcutFileInfo> currentAppShortcutFileInfos =
                FindShortcutFileInfosInternal(shortcutFileInfos, aliasAbsolutePath);

            IReadOnlyList<ShortcutFileInfo> msixPackageShortcutFileInfos = FindMsixPackageShortcutFileInfos(shortcutFileInfos);

            // Union removes entries found by both searches so the same file is not updated twice;
            // it relies on ShortcutFileInfo equality.
            foundShortcutFileInfos = currentAppShortcutFileInfos.Union(msixPackageShortcutFileInfos).ToList();
        }

        return foundShortcutFileInfos;
    }

    private IReadOnlyList<ShortcutFileInfo> FindShortcutFileInfosInternal(IReadOnlyList<ShortcutFileInfo> shortcutFileInfos, string aliasPath)
    {
        var filteredShortcutFileInfos =
            shortcutFileInfos
            .Where(sfi => string.Equals(sfi.TargetPath, aliasPath, StringComparison.OrdinalIgnoreCase))
            .ToList();

        if (filteredShortcutFileInfos.Count > 0)
        {
            logger.LogInfo($"Found {filteredShortcutFileInfos.Count} shortcuts with target '{aliasPath}'.");
        }

        return filteredShortcutFileInfos;
    }

    private IReadOnlyList<ShortcutFileInfo> FindMsixPackageShortcutFileInfos(IReadOnlyList<ShortcutFileInfo> shortcutFileInfos)
    {
        string windowsAppsFolderPath = shortcutPathProvider.GetWindowsAppsFolderPath();

        var filteredShortcutFileInfos =
            shortcutFileInfos
            .Where(sfi => sfi.TargetPath.StartsWith(windowsAppsFolderPath, StringComparison.OrdinalIgnoreCase)
                    && sfi.TargetPath.Contains(registryPackageInfo.Name)
                    && sfi.TargetPath.Contains(registryPackageInfo.PublisherId)
                    && sfi.TargetPath.EndsWith(windowsShortcutDefinition.AppExecutableRelativePath, StringComparison.OrdinalIgnoreCase)
            ).ToList();

        if (filteredShortcutFileInfos.Count > 0)
        {
            logger.LogInfo($"Found {filteredShortcutFileInfos.Count} MSIX package shortcuts with the following targets:{Environment.NewLine}{string.Join(Environment.NewLine, filteredShortcutFileInfos.Select(sfi => sfi.TargetPath))}");
        }

        return filteredShortcutFileInfos;
    }

    /// <summary>
    /// Returns the first unused path, e.g. "App.lnk", then "App (2).lnk", "App (3).lnk" while
    /// earlier names exist.
    /// </summary>
    private string GetAvailableFilePath(string folderPath, string baseFileName)
    {
        // Combine to get the full baseFilePath.
        string desktopServiceShortcutAbsolutePath = Path.Combine(folderPath, baseFileName);

        // Construct the complete file name and extension.
        string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(baseFileName);
        string fileExtension = Path.GetExtension(baseFileName);

        int count = 2;
        while (shortcutFileService.Exists(desktopServiceShortcutAbsolutePath))
        {
            // If the desktopServiceShortcutAbsolutePath exists, generate a new name.
            string incrementedFileName = $"{fileNameWithoutExtension} ({count}){fileExtension}";

            // Combine to get the full desktopServiceShortcutAbsolutePath.
            desktopServiceShortcutAbsolutePath = Path.Combine(folderPath, incrementedFileName);
            count++;
        }

        return desktopServiceShortcutAbsolutePath;
    }

    private string GetIconAbsolutePath()
    {
        return shortcutPathProvider.GetIconLocalAppDataAbsolutePath(windowsShortcutDefinition.IconRelativePathWindows10);
    }

    private string GetAumId()
    {
        // Builds the AUMID as "<family name>!<application id>".
        return $"{registryPackageInfo.FamilyName}!{windowsShortcutDefinition.ApplicationId}";
    }
}
