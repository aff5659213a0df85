using System.Security;

using Microsoft.Win32;

using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Windows.Packages;

/// <summary>
/// Keeps update state as string values in one HKCU key; only access-denied errors are caught and
/// logged, any other registry error is passed to the caller.
/// </summary>
public class PackageUpdateRepository : IPackageUpdateRepository
{
    private readonly ILogger logger;

    // The folder (under HKCU) this app uses for all of its small settings: the package version and
    // the package update data below.
    private readonly string registryKeyPath;

    private const string LastKnownVersionValueName = "LastKnownVersion";
    private const string StagedPackageUpdateDateTimeValueName = "StagedUpdateDateTime";
    private const string StagedPackageUpdateVersionValueName = "StagedUpdateVersion";
    private const string UninstallAttemptPackageUpdateDateTimeValueName = "UninstallAttemptPackageUpdate";

    /// <param name="registryKeyPath">The settings folder (under HKCU) holding the package version and the package update data, e.g. <c>@"Software\Quarefen\OfficeSuite"</c>.</param>
    public PackageUpdateRepository(ILogger logger, string registryKeyPath)
    {
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        this.registryKeyPath = registryKeyPath ?? throw new ArgumentNullException(nameof(registryKeyPath));
    }

    // Reads a date/time setting. Returns false if it has never been written.
    private bool TryReadDateTime(out DateTimeOffset dateTimeOffset, string valueName)
    {
        dateTimeOffset = default;
        bool result = false;
        try
        {
            using RegistryKey? key = Registry.CurrentUser.OpenSubKey(registryKeyPath);
            if (key is not null)
            {
                if (key.GetValue(valueName) is { } value)
                {
                    // A value that is present but fails to parse returns false, the same as a
                    // missing value.
                    result = DateTimeOffset.TryParse(value.ToString(), out dateTimeOffset);
                }
            }
        }
        catch (Exception exception) when (IsAccessDenied(exception))
        {
            LogAccessDenied("read " + valueName, exception);
        }

        return result;
    }

    // Writes a date/time setting, creating the folder if needed.
    private void WriteDateTime(DateTimeOffset stagedDateTime, string valueName)
    {
        try
        {
            using RegistryKey? key = Registry.CurrentUser.CreateSubKey(registryKeyPath);
            if (key is not null)
            {
                // Round-trip "o" format keeps the offset, so TryParse restores the same instant.
                key.SetValue(valueName, stagedDateTime.ToString("o"), RegistryValueKind.String);
            }
        }
        catch (Exception exception) when (IsAccessDenied(exception))
        {
            LogAccessDenied("write " + valueName, exception);
        }
    }

    // The update recorded earlier as "waiting for the next app launch". Returns false if nothing is recorded.
    public bool TryReadStagedUpdateInfo(out PackageUpdateInfo? packageUpdateInfo)
    {
        packageUpdateInfo = null;

        try
        {
            using RegistryKey? key = Registry.CurrentUser.OpenSubKey(registryKeyPath);
            string? dateTimeText = key?.GetValue(StagedPackageUpdateDateTimeValueName)?.ToString();
            string? versionText = key?.GetValue(StagedPackageUpdateVersionValueName)?.ToString();

            // Both values must be present and parse; if one is missing or bad, nothing is
            // returned, so a half-written pair reads as no staged update.
            if (!DateTimeOffset.TryParse(dateTimeText, out DateTimeOffset stagedDateTime)
                || !Version.TryParse(versionText, out Version? stagedVersion))
            {
                return false;
            }

            packageUpdateInfo = new PackageUpdateInfo(stagedDateTime, stagedVersion);
            return true;
        }
        catch (Exception exception) when (IsAccessDenied(exception))
        {
            LogAccessDenied("read the staged update", exception);
            return false;
        }
    }

    // Records an update that was found but must be installed on a later app launch.
    public void WriteStagedUpdateInfo(PackageUpdateInfo packageUpdateInfo)
    {
        if (packageUpdateInfo is null)
        {
            throw new ArgumentNullException(nameof(packageUpdateInfo));
        }

        // Checked before writing so the stored date and version are always saved as a pair.
        if (packageUpdateInfo.StagedVersion is null)
        {
            throw new ArgumentException("The staged version is required.", nameof(packageUpdateInfo));
        }

        try
        {
            using RegistryKey? key = Registry.CurrentUser.CreateSubKey(registryKeyPath);
            if (key is not null)
            {
                // The two values are written one after the other; if the second write fails, the
                // date stays on its own and reads as nothing staged.
                key.SetValue(StagedPackageUpdateDateTimeValueName, packageUpdateInfo.StagedDateTime.ToString("o"), RegistryValueKind.String);
                key.SetValue(StagedPackageUpdateVersionValueName, packageUpdateInfo.StagedVersion.ToString(), RegistryValueKind.String);
            }
        }
        catch (Exception exception) when (IsAccessDenied(exception))
        {
            LogAccessDenied("write the staged update", exception);
        }
    }

    // Remembers the first time we tried to uninstall for an update, so we don't retry endlessly.
    public void WriteFirstUninstallAttemptDate(DateTimeOffset lastUninstallAttemptDate)
    {
        WriteDateTime(lastUninstallAttemptDate, UninstallAttemptPackageUpdateDateTimeValueName);
    }

    // When we first tried to uninstall for an update. Returns false if we never did.
    public bool TryReadFirstUninstallAttemptDate(out DateTimeOffset lastUninstallAttemptDate)
    {
        return TryReadDateTime(out lastUninstallAttemptDate, UninstallAttemptPackageUpdateDateTimeValueName);
    }

    // Gets the app version that last ran, so we can tell when it changes. Returns false if never run before.
    public bool TryReadLastKnownVersion(out Version? currentVersion)
    {
        currentVersion = null;
        bool result = false;
        try
        {
            using RegistryKey? key = Registry.CurrentUser.OpenSubKey(registryKeyPath);
            if (key is not null)
            {
                if (key.GetValue(LastKnownVersionValueName) is { } value)
                {
                    // Stored as Version.ToString(), so the same text format parses back.
                    result = Version.TryParse(value.ToString(), out currentVersion);
                }
            }
        }
        catch (Exception exception) when (IsAccessDenied(exception))
        {
            LogAccessDenied("read LastKnownVersion", exception);
        }

        return result;
    }

    // Saves the app version that is running now.
    public void WriteLastKnownVersion(Version version)
    {
        try
        {
            using RegistryKey? key = Registry.CurrentUser.CreateSubKey(registryKeyPath);
            if (key is not null)
            {
                key.SetValue(LastKnownVersionValueName, version.ToString(), RegistryValueKind.String);
            }
        }
        catch (Exception exception) when (IsAccessDenied(exception))
        {
            LogAccessDenied("write LastKnownVersion", exception);
        }
    }

    // Deletes the given settings if they exist.
    private void ClearValues(params string[] valueNames)
    {
        try
        {
            using RegistryKey? key = Registry.CurrentUser.OpenSubKey(registryKeyPath, writable: true);
            if (key is not null)
            {
                foreach (string valueName in valueNames)
                {
                    // Checked first because DeleteValue throws when the value does not exist.
                    if (key.GetValue(valueName) is not null)
                    {
                        key.DeleteValue(valueName);
                    }
                }
            }
        }
        catch (Exception exception) when (IsAccessDenied(exception))
        {
            LogAccessDenied("clear " + string.Join(", ", valueNames), exception);
        }
    }

    // Forgets the staged update (date and version), so the app stops trying to install it on startup.
    public void ClearStagedUpdateInfo()
    {
        ClearValues(StagedPackageUpdateDateTimeValueName, StagedPackageUpdateVersionValueName);
    }

    // Forgets when we last tried to uninstall for an update.
    public void ClearFirstUninstallAttemptDate()
    {
        ClearValues(UninstallAttemptPackageUpdateDateTimeValueName);
    }

    // Logs when the registry can't be used because the current user doesn't have permission (e.g. Windows Sandbox).
    private void LogAccessDenied(string operation, Exception exception)
    {
        logger.LogWarn($"{nameof(PackageUpdateRepository)}: could not {operation} in HKEY_CURRENT_USER\\{registryKeyPath}, access denied.", exception);
    }

    /// <summary>
    /// These are the exceptions registry access raises when permission is denied; everything else
    /// reaches the caller.
    /// </summary>
    private static bool IsAccessDenied(Exception exception)
    {
        return exception is SecurityException or UnauthorizedAccessException;
    }
}
