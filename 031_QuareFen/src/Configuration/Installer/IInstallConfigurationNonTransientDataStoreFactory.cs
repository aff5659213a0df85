/*
 * Builds a non-transient install configuration store for a given registry key path.
 */
namespace QuareFen.Configuration.Installer
{
    public interface IInstallConfigurationNonTransientDataStoreFactory
    {
        IInstallConfigurationNonTransientDataStore Create(string registryKeyPath);
    }
}
