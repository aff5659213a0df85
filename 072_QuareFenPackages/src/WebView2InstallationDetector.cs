using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;

namespace QuareFen.Packages;

/// <summary>
/// Looks for the WebView2 Runtime only through EdgeUpdate client registry keys, first machine-wide
/// and then per user.
/// </summary>
public class WebView2InstallationDetector : IWebView2InstallationDetector
{
    private readonly ILogger logger;
    private readonly ITelemetry telemetry;

    public WebView2InstallationDetector(ILogger logger, ITelemetry telemetry)
    {
        this.logger = logger;
        this.telemetry = telemetry;
    }

    /// <summary>
    /// Client key of the Runtime itself; the developer and browser keys listed below are not
    /// checked.
    /// </summary>
    private const string WebView2RuntimeGuid = "{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";

    /// <summary>
    /// Determines whether the Microsoft WebView2 Runtime is installed and retrieves its version.
    /// </summary>
    /// <param name="installedVersion">
    /// When this method returns <c>true</c>, contains the version of the installed WebView2 Runtime.
    /// <para><c>Null</c> if the runtime is not installed or the version cannot be determined.</para>
    /// </param>
    /// <returns>
    /// <c>true</c> if the WebView2 Runtime is installed and its version is successfully retrieved;  
    /// otherwise, <c>false</c>.
    /// </returns>
    /// <remarks>
    /// <para><b>Important:</b> This method checks only for the <b>Runtime</b>, not the developer or browser versions. To distinguish them:</para>
    /// <list type="bullet">
    /// <item>Runtime: <c>{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}</c></item>
    /// <item>Developer (EdgeWebView): <c>{0D50BFEC-CD6A-4F9A-964C-C7416E3ACB10}</c></item>
    /// <item>Browser (Evergreen): <c>{2CD8A007-E189-409D-A2C8-9AF4EF3C72AA}</c></item>
    /// </list>
    /// </remarks>
    [SuppressMessage("Security", "CA1416:Validate platform compatibility")]
    public bool IsWebView2Installed(out Version? installedVersion)
    {
        logger.LogInfo("Checking if WebView2 is installed");
        // Reset first so that every false return leaves the version null, as the interface
        // promises.
        installedVersion = null;

        // Determine the registry subkey path based on process architecture.
        string bitnessPath = Environment.Is64BitProcess
            ? $@"SOFTWARE\WOW6432Node\Microsoft\EdgeUpdate\Clients\{WebView2RuntimeGuid}"
            : $@"SOFTWARE\Microsoft\EdgeUpdate\Clients\{WebView2RuntimeGuid}";

        // Some installations register under HKCU only.
        string userPath = $@"SOFTWARE\Microsoft\EdgeUpdate\Clients\{WebView2RuntimeGuid}";

        // Try LocalMachine hive first.
        if (TryGetWebView2VersionFromRegistry(RegistryHive.LocalMachine, bitnessPath, out installedVersion))
        {
            // The machine-wide install is preferred, so its version wins when both hives have one.
            logger.LogInfo("WebView2 is installed in LM hive");
            return true;
        }

        // Then try CurrentUser hive.
        if (TryGetWebView2VersionFromRegistry(RegistryHive.CurrentUser, userPath, out installedVersion))
        {
            logger.LogInfo("WebView2 is installed in CU hive");
            return true;
        }
        
        logger.LogInfo("WebView2 is not installed");
        return false;
    }

    /// <summary>
    /// Attempts to read the WebView2 Runtime version from the configured registry locations.
    /// If found and successfully parsed, sets <paramref name="version"/> and returns <c>true</c>;
    /// otherwise returns <c>false</c>.
    /// </summary>
    /// <param name="hive">Registry hive (e.g., LocalMachine, CurrentUser).</param>
    /// <param name="version">Detected version if successful; otherwise <c>null</c>.</param>
    /// <returns>True if the runtime version is detected; otherwise false.</returns>
    [SuppressMessage("Security", "CA1416:Validate platform compatibility")]
    private bool TryGetWebView2VersionFromRegistry(RegistryHive hive, string subKeyPath, out Version? version)
    {
        // A key with no "pv" value, a value that does not parse as a version, or an all-zero
        // version, counts as not installed.
        version = null;

        // Registry failures such as denied access are logged and reported, then treated as not
        // installed, so detection never throws.
        try
        {
            using RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default);
            using RegistryKey? subKey = baseKey.OpenSubKey(subKeyPath, writable: false);

            // The key is missing when the runtime was never installed in this hive.
            if (subKey is null)
                return false;

            // "pv" holds the product version if present.
            if (subKey.GetValue("pv") is string versionString && Version.TryParse(versionString, out var ver)
                && !(ver.Major == 0 && ver.Minor == 0 && ver.Build <= 0 && ver.Revision <= 0))
            {
                version = ver;
                return true;
            }

            return false;
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
            telemetry.SendException(ex, false);
            return false;
        }
    }
}
