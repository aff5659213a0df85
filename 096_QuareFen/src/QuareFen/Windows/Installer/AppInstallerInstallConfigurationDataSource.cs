/*
 * Reads install configuration passed through the installation_data query parameter of the App
 * Installer file URI that the current package was installed from. Exists walks a chain of checks
 * and logs which link is missing: current package, then OS version 10.0.17763 or later, then App
 * Installer info, then the parameter. TryRead repeats the version check, calls Exists, then
 * fetches the URI again through MSPackage.Current and decodes the parameter. Any exception in
 * TryRead is logged and sent to telemetry instead of thrown, so callers only see a false result.
 */
using System.Text;
using System.Text.Json;
using System.Web;
using QuareFen.Configuration.Installer;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Data;
using QuareFen.Telemetry;

namespace QuareFen.Windows.Installer;

/// <inheritdoc />
public class AppInstallerInstallConfigurationDataSource(ILogger logger, ITelemetry telemetry) : IAppInstallerInstallConfigurationDataSource, IInstallConfigurationDataSource
{
    /// <summary>
    /// Returns true only when every link in the chain is present; a missing link logs a reason and
    /// leaves the result false. A parameter that is present but empty still counts as present.
    /// </summary>
    public bool Exists()
    {
        logger.LogInfo($"Checking if installation data exists in AppInstaller data");
        bool isInstallationMetadataPresent = false;

        if (MSPackage.TryGetCurrent(out var package))
        {
            if (Environment.OSVersion.Version >= new Version(10, 0, 17763))
            {
                var appInstallerInfo = package.GetAppInstallerInfo();
                if (appInstallerInfo is not null)
                {
                    // Uri.Query keeps the leading '?' and the escaped text, which ParseQueryString
                    // splits and URL-decodes; a parameter absent from the query gives null.
                    var queryParams = HttpUtility.ParseQueryString(new Uri(appInstallerInfo.Uri.AbsoluteUri).Query);
                    var installationData = queryParams["installation_data"];

                    if (installationData is not null)
                    {
                        logger.LogInfo($"installation_data parameter found");
                        isInstallationMetadataPresent = true;
                    }
                    else
                    {
                        logger.LogInfo($"installation_data is not set to a valid value");
                    }
                }
                else
                {
                    logger.LogInfo($"MSPackage.Current.GetAppInstallerInfo returned null");
                }
            }
            else
            {
                logger.LogInfo($"Windows is below 10.0.17763");
            }
        }
        else
        {
            logger.LogInfo($"MSPackage.Current is unavailable");
        }

        return isInstallationMetadataPresent;
    }

    public bool TryRead(out InstallConfigurationData installConfigurationData)
    {
        logger.LogInfo($"Getting install configuration data from AppInstaller");
        // Cleared first so every failure path, including the catch, returns false with a null out
        // value.
        installConfigurationData = null;

        // These highly depend on the Windows version.
        // https://developer.mozilla.org/en-US/docs/Web/URI/Reference/Schemes/ms-appinstaller

        // ms-appinstaller only supports query string parameters(this is how UWP implemented it),
        // https://learn.microsoft.com/en-us/windows/msix/app-installer/url-for-web-sites#authoring-guidelines-and-considerations-for-constructing-the-file-url
        // so we need to look for a param e.g. https://example.com/galletra.appinstaller?installation_data=eyJuYW1lIjoidGVzdCJ9

        try
        {
            if (Environment.OSVersion.Version >= new Version(10, 0, 17763))
            {
                if (this.Exists())
                {
                    // Relies on Exists having just found a current package with non-null App
                    // Installer info.
                    var queryParams = HttpUtility.ParseQueryString(new Uri(MSPackage.Current.GetAppInstallerInfo().Uri.AbsoluteUri).Query);
                    var installationData = queryParams["installation_data"];

                    if (installationData is not null)
                    {
                        // The value (URL-decoded by ParseQueryString) is Base64-decoded into UTF-8
                        // JSON, and then parsed case-insensitively into InstallConfigurationData.
                        var data = Encoding.UTF8.GetString(Convert.FromBase64String(installationData));
                        logger.LogDebug($"Found uri install data: {data}");
                        // Deserialize returns null for the JSON literal null, which makes TryRead
                        // return false; malformed Base64 or JSON throws and is handled by the
                        // catch.
                        installConfigurationData = JsonSerializer.Deserialize(data, CaseInsensitiveJsonSourceGenerationContext.Default.InstallConfigurationData);
                        logger.LogInfo("AppInstaller install configuration data processed successfully");
                    }
                    else
                    {
                        logger.LogInfo($"installation_data param not found in AppInstall Uri");
                    }
                }
            }
            else
            {
                logger.LogInfo($"Windows is below 10.0.17763, skipping");
            }
        }
        catch (Exception e)
        {
            logger.LogError("Failed to read InstallConfigurationData from Package Uri", e);
            telemetry.SendException(e, false);
        }

        // True only when decoding produced an object; an empty parameter decodes to an empty
        // string, which fails JSON parsing and is caught.
        return installConfigurationData is not null;
    }
}
