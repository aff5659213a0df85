namespace QuareFen.Windows;

/// <summary>
/// Utility class for detecting Windows version
/// </summary>
public class WindowsVersion
{
    /// <summary>
    /// Build 19045 is the minimum; support checks compare major and build separately.
    /// </summary>
    public static Version MinSupportedVersion = new (10, 0, 19045, 0);

    /// <summary>
    /// The OS version is read once; PublicationOnly lets racing threads compute it and keeps the
    /// first stored value.
    /// </summary>
    private static Lazy<Version> CurrentVersionLazy = new (() =>
            Environment.OSVersion.Version, LazyThreadSafetyMode.PublicationOnly);

    /// <summary>
    /// Checks to see if this computer is running a specific version of Windows or higher.
    /// </summary>
    public static bool IsWindows10OrHigher() => Current.Major >= 10;

    public static bool IsWindows10 => IsWindows10OrHigher() && !IsWindows11orHigher();

    public static bool IsWindows11 => IsWindows11orHigher();

    /// <summary>
    /// Checks to see if this computer is running Windows 11 or higher.
    /// </summary>
    public static bool IsWindows11orHigher()
    {
        var currentVersion = Current;

        // Windows 11 still reports major 10, so it is told apart by build 22000 and above.
        return currentVersion.Major >= 10 && currentVersion.Build >= 22000;
    }

    public static bool IsCurrentWindowsVersionSupported()
    {
        var version = Current;
        
        return version.Major >= MinSupportedVersion.Major &&
            version.Build >= MinSupportedVersion.Build;
    }

    public static Version Current => CurrentVersionLazy.Value;
}
