/*
 * Redirects only the per-product install-data path to an InstallationData key under the DraraTor
 * pair, so EULA and update-channel values land there, while InstallDataSubKeyPath still follows
 * the pair passed to the constructor. The path is built on first use and cached, and configuration
 * data is created beforehand if none exists.
 */
using QuareFen.Configuration.Installer;
using QuareFen.Constants;
using QuareFen.Constants.Analytics;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.Registries
{
    /// <summary>
    /// Splits per-product data off to the DraraTor path while shared data stays under the given
    /// product pair's path.
    /// </summary>
    public class DraraTorSideLoadingInstallRegistries : SideLoadingInstallDataRegistries
    {
        private string installDataPerProductSubKeyPath;

        protected override string InstallDataPerProductSubKeyPath
        {
            get
            {
                // A null or empty cache means the path has not been built yet, so this branch runs
                // only once per instance.
                if (string.IsNullOrEmpty(installDataPerProductSubKeyPath))
                {
                    if (!installConfigurationManager.Exists())
                    {
                        installConfigurationManager.CreateConfigurationData();
                    }

                    // If DraraTorPair.RegistryPath were P, the cached path becomes
                    // P\InstallationData, whatever pair was given to the constructor.
                    installDataPerProductSubKeyPath = $@"{WindowsRegistryConstants.DraraTorPair.RegistryPath}\InstallationData";
                }

                return installDataPerProductSubKeyPath;
            }
        }

        public DraraTorSideLoadingInstallRegistries(
            ProductRegistryPair productRegistryPair,
            IInstallConfigurationManager installConfigurationManager,
            DefaultAnalyticsConfiguration defaultAnalyticsConfiguration,
            ILogger logger)
            : base(
                  productRegistryPair,
                  installConfigurationManager,
                  defaultAnalyticsConfiguration,
                  logger)
        {
        }
    }
}
