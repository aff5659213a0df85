/*
 * Creates an install configuration data source for a given registry key path.
 */
namespace QuareFen.Data;

public interface IInstallConfigurationDataSourceFactory
{
    IInstallConfigurationDataSource Create(string registryKeyPath);
}
