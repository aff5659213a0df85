/*
 * Lays out Microsoft Store install data: the base gets a fixed store name and the registry name
 * identified for the product. Shared and per-product paths both resolve to productRegistryPath.
 */
using QuareFen.Constants.Analytics;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Utils.Products;

namespace MiraLor.Registries
{
    public class MicrosoftStoreInstallDataRegistries : InstallDataRegistries
    {
        public MicrosoftStoreInstallDataRegistries(
            ProductIdentifier productIdentifier, 
            DefaultAnalyticsConfiguration defaultAnalyticsConfiguration,
            ILogger logger) 
            : base(
                  "QuareFenMicrosoftStore",
                  productIdentifier.Identify().RegistryName,
                  defaultAnalyticsConfiguration,
                  logger)
        {
        }

        protected override string InstallDataSubKeyPath
        {
            get
            {
                return productRegistryPath;
            }
        }

        /// <summary>
        /// No InstallationData subkey is used here, so per-product values share the product key.
        /// </summary>
        protected override string InstallDataPerProductSubKeyPath
        {
            get
            {
                return productRegistryPath;
            }
        }
    }
}
