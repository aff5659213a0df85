using QuareFen.Core.Contracts.Interfaces;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace OfficeSuite.Calendar.Meetings.Teams.Utils;

/// <summary>
/// Finds the meeting add-in's native DLL under the per-user application data folder and loads it
/// into the process with LoadLibrary, remembering the directory that worked.
/// </summary>
internal class TeamsLibraryLoader : ITeamsLibraryLoader
{
    private string previouslyLoadedDirPath;
    private readonly ILogger logger;

    /// <summary>
    /// Limits where Windows looks for kernel32.dll itself to System32; the DLL passed to
    /// LoadLibrary is always given as a full path.
    /// </summary>
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "LoadLibraryW")]
    static extern IntPtr LoadLibrary(string dllToLoad);

    public TeamsLibraryLoader(ILogger logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Reuses the last x64 directory that loaded the DLL so later loads skip enumerating and
    /// sorting version folders.
    /// </summary>
    private bool TryLoadFromPreviouslyLoadedDirectory(string dllName)
    {
        bool libraryLoaded = false;

        if (Directory.Exists(previouslyLoadedDirPath))
        {
            libraryLoaded = LoadLibraryInternal(previouslyLoadedDirPath, dllName);
        }

        return libraryLoaded;
    }

    /// <summary>
    /// Tries to load the specified DLL from versioned directories under the given base path.
    /// It looks for subdirectories named with semantic version numbers (e.g., "1.25.00172.5"),
    /// sorts them in descending order, and attempts to load the first DLL found from any "x64" subdirectory.
    /// </summary>
    /// <param name="basePath">The base directory expected to contain version subfolders.</param>
    /// <param name="dllName">The name of the DLL to load (e.g., "EndpointLoggingManagerWrapper.dll").</param>
    /// <returns>True if the DLL was loaded successfully; otherwise, false.</returns>
    private bool TryLoadLibraryInternal(string basePath, string dllName)
    {
        // A missing base folder is the normal case for the name variants not installed, so the
        // caller simply moves on to the next variant.
        if (!Directory.Exists(basePath))
        {
            logger.LogError($"{nameof(TeamsLibraryLoader)}.{nameof(TryLoadLibrary)}: Base path '{basePath}' does not exist.");
            return false;
        }

        try
        {
            // Try to load the library from the previously successfully loaded directory.
            if (!string.IsNullOrEmpty(previouslyLoadedDirPath) && TryLoadFromPreviouslyLoadedDirectory(dllName))
            {
                logger.LogInfo($"{nameof(TeamsLibraryLoader)}.{nameof(TryLoadLibrary)}: Successfully loaded {dllName} from previously loaded directory {previouslyLoadedDirPath}");
                return true;
            }
            else
            {
                // Only folders whose names parse as a Version are kept, and Version comparison
                // sorts numerically, so "1.10.0" ranks above "1.9.0" where text order would not.
                var versionedDirectories = Directory.EnumerateDirectories(basePath)
                    .Select(dir => new
                    {
                        Path = dir,
                        VersionInfo = TryParseVersionFromDirectoryName(new DirectoryInfo(dir).Name)
                    })
                    .Where(dir => dir.VersionInfo != null)
                    .OrderByDescending(dir => dir.VersionInfo)
                    .ToList();

                // Walks versions newest first and stops at the first x64 folder that holds a DLL
                // that loads, so a broken newest install falls back to an older one.
                foreach (var versionDir in versionedDirectories)
                {
                    var versionedDirectory = Path.Combine(versionDir.Path, "x64");

                    if (Directory.Exists(versionedDirectory) && LoadLibraryInternal(versionedDirectory, dllName))
                    {
                        // Remembered only after a successful load, so a failed directory is never
                        // cached.
                        previouslyLoadedDirPath = versionedDirectory;
                        return true;
                    }
                }

                logger.LogWarn($"{nameof(TeamsLibraryLoader)}.{nameof(TryLoadLibrary)}: Failed to load {dllName}. DLL not found in any version directory.");
            }
        }
        catch (Exception ex)
        {
            logger.LogError($"{nameof(TeamsLibraryLoader)}.{nameof(TryLoadLibrary)}: An error occurred while trying to load the DLL.", ex);
        }

        return false;
    }

    /// <summary>
    /// Attempts to load a DLL from a set of known Microsoft Teams directories.
    /// This method checks multiple folder variants (e.g., "TeamsMeetingAddin", "TeamsMeetingAdd-in", "Teams")
    /// under the LocalApplicationData\Microsoft path. For each candidate directory, it tries
    /// to load the specified DLL using <see cref="TryLoadLibraryInternal"/>.
    /// </summary>
    /// <param name="dllName">
    /// The name of the DLL to attempt to load (e.g., "EndpointLoggingManagerWrapper.dll").
    /// </param>
    /// <returns>
    /// True if the DLL was successfully loaded from one of the possible Teams directories;
    /// false if none of the directories contained the DLL or all attempts failed
    /// </returns>
    public bool TryLoadLibrary(string dllName)
    {
        // Folder name variants under LocalApplicationData\Microsoft, tried in this order; the
        // first one that loads the DLL wins.
        string[] possibleFolderNames =
        [
            "TeamsMeetingAddin",
            "TeamsMeetingAdd-in",
            "Teams"
        ];

        var baseDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft");
        var loadResult = false;

        foreach (var folderName in possibleFolderNames)
        {
            var basePath = Path.Combine(baseDir, folderName);

            logger.LogInfo($"Attempting to load {dllName} from {basePath}");
            loadResult = TryLoadLibraryInternal(basePath, dllName);

            if (loadResult)
            {
                logger.LogInfo($"Attempting to load {dllName} succeeded");
                break;
            }

            logger.LogInfo($"Attempting to load {dllName} failed");
        }
        
        return loadResult;
    }

    /// <summary>
    /// Attempts to load a specified Native Teams DLL from the given directory path.
    /// If successful, logs the event and returns true. Otherwise, returns false.
    /// </summary>
    /// <param name="directory">The folder path to load the DLL from.</param>
    /// <param name="fileName">The DLL filename (e.g., "EndpointLoggingManagerWrapper.dll").</param>
    /// <returns>True if the DLL is loaded successfully, otherwise false.</returns>
    private bool LoadLibraryInternal(string directory, string fileName)
    {
        bool dllLoaded = false;
        string dllPath = Path.Combine(directory, fileName);

        // File.Exists is checked first so a version folder without the DLL is skipped quietly
        // instead of logging a load failure.
        if (File.Exists(dllPath) && TrySafeLoadAssembly(dllPath, out var module))
        {
            logger.LogInfo($"{nameof(TeamsLibraryLoader)}.{nameof(LoadLibraryInternal)}: Successfully loaded {fileName} from {dllPath}");
            dllLoaded = true;
        }

        return dllLoaded;
    }

    /// <summary>
    /// Attempts to safely load a native DLL from a specified path, handling failures gracefully.
    /// Uses the unmanaged LoadLibrary API to load the DLL from the provided absolute path.
    /// If the load fails, it logs the exception and returns false.
    /// </summary>
    /// <param name="dllPath">Absolute path to the native DLL to be loaded.</param>
    /// <param name="module">Output reference to the resolved dynamic module if loaded successfully.</param>
    /// <returns>True if the DLL was successfully loaded; otherwise, false.</returns>
    private bool TrySafeLoadAssembly(string dllPath, out DynamicModule module)
    {
        // Stays default whenever false is returned.
        module = default;

        try
        {
            // LoadLibrary returns IntPtr.Zero on failure, with the reason in the thread's last
            // Win32 error because of SetLastError = true.
            var ptr = LoadLibrary(dllPath);
            
            ValidateResourceLoaded(dllPath, ptr);

            module = new DynamicModule()
            {
                Name = Path.GetFileName(dllPath),
                Ptr = ptr,
            };

            return true;
        }
        catch (Exception ex)
        {
            logger.LogError($"{nameof(TeamsLibraryLoader)}.{nameof(TrySafeLoadAssembly)}: Failed to load assembly from {dllPath}.", ex);

            return false;
        }
    }

    private static bool IsResourceLoaded(IntPtr ptr) => ptr != IntPtr.Zero;

    /// <summary>
    /// Verifies whether a resource has been successfully loaded by validating its pointer.
    /// Throws an exception if the resource could not be loaded,
    /// including the native error code retrieved from the operating system.
    /// </summary>
    /// <param name="name">Name of the DLL or resource being validated. Used in the error message.</param>
    /// <param name="ptr">The unmanaged resource pointer to validate.</param>
    /// <exception cref="InvalidOperationException">Thrown when the resource pointer is null or otherwise invalid.</exception>
    private void ValidateResourceLoaded(string name, IntPtr ptr)
    {
        if (!IsResourceLoaded(ptr))
        {
            // Must be read straight after the LoadLibrary call, before other native calls can
            // overwrite the last error.
            var errorCode = Marshal.GetLastWin32Error();

            logger.LogError($"{nameof(TeamsLibraryLoader)}.{nameof(ValidateResourceLoaded)}: Resource failed to load with error code ${errorCode}.");

            // Thrown so TrySafeLoadAssembly's catch turns the failure into a logged false.
            throw new InvalidOperationException(
                $"Resource ${name} was not loaded. Error code: ${errorCode}.");
        }
    }

    private Version TryParseVersionFromDirectoryName(string dirName)
    {
        if (Version.TryParse(dirName, out var version))
        {
            return version;
        }

        logger.LogWarn($"{nameof(TeamsLibraryLoader)}.{nameof(TryParseVersionFromDirectoryName)}: Directory '{dirName}' was skipped because its name could not be parsed as a Version.");
        return null;
    }
}
