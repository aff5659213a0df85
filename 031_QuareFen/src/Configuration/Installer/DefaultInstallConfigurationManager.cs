/*
 * Binds the generic install-configuration lookup in InstallConfigurationManagerBase to the one
 * product name and registry path held in the ProductRegistryPair given at construction. Both
 * overrides pass those values to the base class, so reading, falling back and writing back all
 * happen there.
 */
using QuareFen.Constants;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Data;

namespace QuareFen.Configuration.Installer
{
    public class DefaultInstallConfigurationManager : InstallConfigurationManagerBase
    {
        private readonly ProductRegistryPair productRegistryPair;

        public DefaultInstallConfigurationManager(
            ILogger logger,
            IInstallConfigurationDataSourceFactory installConfigurationDataSourceFactory,
            IInstallConfigurationNonTransientDataStoreFactory installConfigurationNonTransientDataStoreFactory,
            IFileInstallConfigurationDataStore globalInstallConfigurationDataStore,
            IAppInstallerInstallConfigurationDataSource appInstallerConfigurationDataSource,
            ProductRegistryPair productRegistryPair) : base(logger, installConfigurationDataSourceFactory, installConfigurationNonTransientDataStoreFactory, globalInstallConfigurationDataStore, appInstallerConfigurationDataSource)
        {
            this.productRegistryPair = productRegistryPair;
        }

        public override InstallConfigurationData CreateConfigurationData()
        {
            // Tries the per-product source for RegistryPath first; on a miss the base fills it
            // from AppInstaller or the global file store.
            return CreateConfigurationDataForProduct(productRegistryPair.ProductName, productRegistryPair.RegistryPath);
        }

        public override bool Exists()
        {
            // Checks only the per-product source, not AppInstaller or the global file.
            return Exists(productRegistryPair.RegistryPath);
        }
    }
}
