/*
 * Contract with one method that persists a given InstallConfigurationData instance.
 */
using QuareFen.Data;

namespace QuareFen.Configuration.Installer;

public interface IInstallConfigurationNonTransientDataStore
{
    void Store(InstallConfigurationData MsAppConfigurationData);
}
