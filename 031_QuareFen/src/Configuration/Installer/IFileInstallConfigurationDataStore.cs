/*
 * Contract to create and store, regenerate over existing, or store given install configuration
 * data.
 */
using QuareFen.Data;

namespace QuareFen.Configuration.Installer;

public interface IFileInstallConfigurationDataStore
{
    InstallConfigurationData CreateAndStore();

    InstallConfigurationData GenerateAndOverwriteExisting();

    void Store(InstallConfigurationData installConfigurationData);
}
