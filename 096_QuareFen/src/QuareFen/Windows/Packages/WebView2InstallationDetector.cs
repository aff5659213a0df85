using System;
using Microsoft.Win32;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;

namespace QuareFen.Windows.Packages;

/// <summary>
/// Detects the WebView2 runtime from the EdgeUpdate client key and its "pv" version value.
/// </summary>
public class WebView2InstallationDetector : IWebView2InstallationDetector
{
    private const string WebView2RuntimeGuid = "{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";

    private readonly ILogger logger;
    private readonly ITelemetry telemetry;

    public WebView2InstallationDetector(ILogger logger, ITelemetry telemetry)
    {
        this.logger = logger;
        this.telemetry = telemetry;
    }

    /// <summary>
    /// Determines whether WebView2 is installed by querying the EdgeUpdate "Clients" registry key in both LM and CU hives.
    /// </summary>
    public bool IsWebView2Installed(out Version? installedVersion)
    {
        logger.LogInfo("Checking if WebView2 is installed");
        
        installedVersion = null;

        // A 64-bit process reads the 32-bit registry view through WOW6432Node explicitly, because
        // OpenBaseKey uses RegistryView.Default.
        string wow6432SubKey = Environment.Is64BitProcess
            ? "SOFTWARE\\WOW6432Node\\Microsoft\\EdgeUpdate\\Clients\\" + WebView2RuntimeGuid
            : "SOFTWARE\\Microsoft\\EdgeUpdate\\Clients\\" + WebView2RuntimeGuid;

        // For per-user installations they are registered in HKEY_CURRENT_USER (CU)  "Software\\Microsoft\\EdgeUpdate\\Clients\\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}"
        // For per-machine installations they are registered in HKEY_LOCAL_MACHINE (LM): "Software\\Microsoft\\EdgeUpdate\\Clients\\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}"
        string baseSubKey = @"SOFTWARE\Microsoft\EdgeUpdate\Clients\" + WebView2RuntimeGuid;

        // In some scenarios (or accessibility limitations), reading under HKLM may not succeed.
        // To be more robust and align with other detector behavior, try HKLM then HKCU.
        if (TryGetWebView2VersionFromRegistry(RegistryHive.LocalMachine, wow6432SubKey, out installedVersion))
        {
            logger.LogInfo("WebView2 is installed in LM hive");
            return true;
        }

        if (TryGetWebView2VersionFromRegistry(RegistryHive.CurrentUser, baseSubKey, out installedVersion))
        {
            logger.LogInfo("WebView2 is installed in CU hive");
            return true;
        }

        logger.LogInfo("WebView2 is not installed");

        return false;
    }

    /// <summary>
    /// Tries to read the WebView2 runtime version from a specific registry hive.
    /// </summary>
    private bool TryGetWebView2VersionFromRegistry(RegistryHive hive, string subKeyPath, out Version? version)
    {
        version = null;

        try
        {
            using RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default);
            using RegistryKey? key = baseKey.OpenSubKey(subKeyPath, writable: false);
            if (key == null)
            {
                return false;
            }

            object? pv = key.GetValue("pv");
            // A present key with a missing, malformed or all-zero "pv" counts as not installed.
            if (pv is string versionString && Version.TryParse(versionString, out Version? parsedVersion)
                && !(parsedVersion.Major == 0 && parsedVersion.Minor == 0 && parsedVersion.Build <= 0 && parsedVersion.Revision <= 0))
            {
                version = parsedVersion;
                return true;
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
            telemetry.SendException(ex);
        }

        return false;
    }
}
