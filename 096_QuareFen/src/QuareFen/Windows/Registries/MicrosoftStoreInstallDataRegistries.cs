/*
 * Sets up install-data registry access for a Microsoft Store build by handing the base class a
 * fixed store key name and the product name from the given pair.
 */
using QuareFen.Constants;
using QuareFen.Constants.Analytics;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Windows.Registries
{
    public class MicrosoftStoreInstallDataRegistries : InstallDataRegistries
    {
        public MicrosoftStoreInstallDataRegistries(ProductRegistryPair productRegistryPair,
            DefaultAnalyticsConfiguration defaultAnalyticsConfiguration, ILogger logger) : base(
            "QuareFenMicrosoftStore", productRegistryPair.ProductName,
            defaultAnalyticsConfiguration, logger)
        {
        }

        /// <summary>
        /// The per-product install-data subkey is productRegistryPath itself, with no further path
        /// segment added.
        /// </summary>
        protected override string InstallDataPerProductSubKeyPath => productRegistryPath;
    }
}
