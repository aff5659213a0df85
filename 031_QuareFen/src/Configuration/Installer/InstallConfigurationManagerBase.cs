/*
 * Resolves install configuration data for a product through a chain. It first asks the per-path
 * source made by installConfigurationDataSourceFactory, then the AppInstaller source, then the
 * global file store, which generates data when it has none. Whatever a fallback returns is written
 * back through a non-transient store for the same path. A later lookup for that product can then
 * be answered at the first step. Subclasses choose the product and path and expose them through
 * CreateConfigurationData and Exists.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Data;

namespace QuareFen.Configuration.Installer
{
    public abstract class InstallConfigurationManagerBase : IInstallConfigurationManager
    {
        protected readonly ILogger logger;
        protected readonly IInstallConfigurationDataSourceFactory installConfigurationDataSourceFactory;
        protected readonly IInstallConfigurationNonTransientDataStoreFactory installConfigurationNonTransientDataStoreFactory;
        protected readonly IFileInstallConfigurationDataStore globalInstallConfigurationDataStore;
        private readonly IAppInstallerInstallConfigurationDataSource appInstallerConfigurationDataSource;

        public InstallConfigurationManagerBase(
            ILogger logger,
            IInstallConfigurationDataSourceFactory installConfigurationDataSourceFactory,
            IInstallConfigurationNonTransientDataStoreFactory installConfigurationNonTransientDataStoreFactory,
            IFileInstallConfigurationDataStore globalInstallConfigurationDataStore,
            IAppInstallerInstallConfigurationDataSource appInstallerConfigurationDataSource)
        {
            this.logger = logger;
            this.installConfigurationDataSourceFactory = installConfigurationDataSourceFactory;
            this.installConfigurationNonTransientDataStoreFactory = installConfigurationNonTransientDataStoreFactory;
            this.globalInstallConfigurationDataStore = globalInstallConfigurationDataStore;
            this.appInstallerConfigurationDataSource = appInstallerConfigurationDataSource;
        }

        public abstract InstallConfigurationData CreateConfigurationData();

        protected InstallConfigurationData CreateConfigurationDataForProduct(string productName, string registryPath)
        {
            logger.LogInfo($"InstallConfigurationManager: Reading InstallConfigurationData for {productName}...");
            InstallConfigurationData installConfigurationData = null;

            // Each call creates a fresh source and store from the factories, and this class caches
            // nothing between calls.
            if (!installConfigurationDataSourceFactory.Create(registryPath).TryRead(out installConfigurationData))
            {
                logger.LogInfo($"InstallConfigurationManager: No InstallConfigurationData found for {productName} in registry '{registryPath}'.");
                logger.LogInfo($"InstallConfigurationManager: Reading InstallConfigurationData from global storage...");
                installConfigurationData = GetInstallConfigurationData();
                logger.LogInfo($"InstallConfigurationManager: Writing InstallConfigurationData for {productName} to registry '{registryPath}'...");
                // Even data that came from the global file is persisted per path. A later call
                // takes the else branch, as long as the source reads back what this store wrote.
                installConfigurationNonTransientDataStoreFactory.Create(registryPath).Store(installConfigurationData);
            }
            else
            {
                logger.LogInfo($"InstallConfigurationManager: InstallConfigurationData found for {productName} in registry '{registryPath}'.");
            }

            return installConfigurationData;
        }

        /// <summary>
        /// AppInstaller data takes precedence. The global file store is used only when AppInstaller
        /// has nothing, and it then returns stored or newly generated data.
        /// </summary>
        private InstallConfigurationData GetInstallConfigurationData()
        {
            if (!appInstallerConfigurationDataSource.TryRead(out var installConfigurationData))
            {
                logger.LogInfo("Could not load installation data from AppInstaller. Falling back to install-configuration-data.json");
                installConfigurationData = globalInstallConfigurationDataStore.CreateAndStore();
            }

            return installConfigurationData;
        }

        public abstract bool Exists();
        /// <summary>
        /// A false result here says nothing about AppInstaller or the global file, which
        /// CreateConfigurationDataForProduct would still fall back to.
        /// </summary>
        protected bool Exists(string registryPath)
        {
            return installConfigurationDataSourceFactory.Create(registryPath).Exists();
        }
    }
}
