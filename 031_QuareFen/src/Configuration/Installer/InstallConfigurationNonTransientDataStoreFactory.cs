/*
 * Creates a new WindowsRegistryInstallConfigurationDataStore for every requested registry key path
 * and passes it the one injected logger. No store is cached or reused between calls.
 */
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Configuration.Installer;

public class InstallConfigurationNonTransientDataStoreFactory : IInstallConfigurationNonTransientDataStoreFactory
{
    private readonly ILogger logger;

    public InstallConfigurationNonTransientDataStoreFactory(ILogger logger)
    {
        this.logger = logger;
    }

    public IInstallConfigurationNonTransientDataStore Create(string registryKeyPath)
    {
        return new WindowsRegistryInstallConfigurationDataStore(logger, registryKeyPath);
    }
}
