/*
 * Contract that creates install configuration data and reports whether it exists.
 */
using QuareFen.Data;

namespace QuareFen.Configuration.Installer;

public interface IInstallConfigurationManager
{
    InstallConfigurationData CreateConfigurationData();

    bool Exists();
}
