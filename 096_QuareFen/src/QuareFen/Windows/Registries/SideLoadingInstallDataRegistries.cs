/*
 * Handles install-data registry values for side-loaded deployments: the base is built with the
 * side-loading root and the pair's product name, and per-product data lives in the
 * InstallationData sub-key of the pair's registry path. That path is resolved on first use, and
 * resolving it makes sure the install configuration data exists first. Reads of the EULA version
 * and the update channel try the sub-key first and then the value under the product key, copying
 * any value found there into the sub-key so later reads find it.
 */
using Microsoft.Win32;
using QuareFen.Configuration.Installer;
using QuareFen.Constants.Analytics;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Constants;
using QuareFen.Utils;

namespace QuareFen.Windows.Registries;

public class SideLoadingInstallDataRegistries : InstallDataRegistries
{
    private readonly ProductRegistryPair productRegistryPair;
    protected readonly IInstallConfigurationManager installConfigurationManager;
    /// <summary>
    /// Cached sub-key path; null until the property getter first runs.
    /// </summary>
    private string installDataSubKeyPath = null;

    public SideLoadingInstallDataRegistries(ProductRegistryPair productRegistryPair
        , IInstallConfigurationManager installConfigurationManager
        , DefaultAnalyticsConfiguration defaultAnalyticsConfiguration
        , ILogger logger)
        : base(MsRegistryKeyNameProvider.QuareFenSideLoading, productRegistryPair.ProductName, defaultAnalyticsConfiguration, logger)
    {
        this.productRegistryPair = productRegistryPair;
        this.installConfigurationManager = installConfigurationManager;
    }

    protected override string InstallDataPerProductSubKeyPath
    {
        get
        {
            // Resolved once; the configuration check and creation run only on this first access.
            if (string.IsNullOrEmpty(installDataSubKeyPath))
            {
                // Configuration data is created before the path is returned, so callers that read
                // or write install data find it there.
                if (!installConfigurationManager.Exists())
                {
                    installConfigurationManager.CreateConfigurationData();
                }

                installDataSubKeyPath = productRegistryPair.RegistryPath + "\\InstallationData";
            }

            return installDataSubKeyPath;
        }
    }

    public override bool TryWriteEulaVersion(int eulaVersion)
    {
        // The hive comes from the base's GetEulaRegistryHive; reading the property can create
        // configuration data on first use.
        return RegistryStore.TryWriteRegistry(GetEulaRegistryHive(), InstallDataPerProductSubKeyPath, EulaVersionAcceptedRegistryName, eulaVersion);
    }

    public override bool TryReadEulaVersion(out int eulaVarsion)
    {
        eulaVarsion = -1;
        RegistryHive registryHive = GetEulaRegistryHive();
        bool result = RegistryStore.TryReadRegistry(registryHive, InstallDataPerProductSubKeyPath, EulaVersionAcceptedRegistryName, out eulaVarsion);
        // If the install data holds no EULA version, fall back to the value stored directly under the product key
        // and migrate it to the install data path.
        if (!result || eulaVarsion == 0)
        {
            // The product-key value is read as text and parsed, so a stored "3" moves over as 3;
            // non-numeric text keeps the first read's outcome.
            if (RegistryStore.TryReadRegistry(registryHive,
                    productRegistryPath,
                    EulaVersionAcceptedRegistryName,
                    out string eulaCapabilities)
                && int.TryParse(eulaCapabilities, out int parsedEulaVersion))
            {
                // The product-key version is taken only if copying it into install data succeeds;
                // otherwise the first read's value and result are returned as they were.
                if (TryWriteEulaVersion(parsedEulaVersion))
                {
                    eulaVarsion = parsedEulaVersion;
                    result = true;
                }
            }
        }

        return result;
    }

    public override UpdateChannel GetUpdateChannel()
    {
        // Try to read current value from Install data path
        bool updateChannelRead = TryGetUpdateChannel(InstallDataPerProductSubKeyPath, out int updateChannelValue);
        if (!updateChannelRead)
        {
            // The product key is checked only when install data has no readable channel.
            updateChannelRead = TryGetUpdateChannel(productRegistryPath, out updateChannelValue);
            if (updateChannelRead)
            {
                // migrate the legacy value to the install data path
                TryWriteUpdateChannel((UpdateChannel)updateChannelValue);
            }
        }

        // Fall back to the stable channel when no value is recorded
        if (!updateChannelRead)
            return UpdateChannel.Release;

        // The stored integer is cast directly to UpdateChannel.
        return (UpdateChannel)updateChannelValue;
    }

    public override bool TryWriteUpdateChannel(UpdateChannel updateChannel)
    {
        // Always writes to CurrentUser, while the EULA version uses the hive from
        // GetEulaRegistryHive.
        return RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser, InstallDataPerProductSubKeyPath, UpdateChannelRegistryName, (int)updateChannel);
    }
}
