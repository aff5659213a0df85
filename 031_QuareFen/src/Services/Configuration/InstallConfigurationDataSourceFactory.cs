/*
 * Builds a registry-backed install configuration data source for a given key path and passes the
 * logger supplied at construction to each source it creates.
 */
using QuareFen.Configuration.Installer;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Data;

namespace QuareFen.Services.Configuration
{
    public class InstallConfigurationDataSourceFactory : IInstallConfigurationDataSourceFactory
    {
        private readonly ILogger logger;

        public InstallConfigurationDataSourceFactory(ILogger logger)
        {
            this.logger = logger;
        }

        public IInstallConfigurationDataSource Create(string registryKeyPath)
        {
            // Each call creates a new source, and no source is cached or reused.
            return new WindowsRegistryInstallConfigurationDataSource(this.logger, registryKeyPath);
        }
    }
}
