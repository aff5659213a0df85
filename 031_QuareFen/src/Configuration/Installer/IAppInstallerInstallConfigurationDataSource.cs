using QuareFen.Data;

namespace QuareFen.Configuration.Installer;

/// <summary>
/// Install data handed over by the App Installer package, when the program was installed with one.
/// </summary>
public interface IAppInstallerInstallConfigurationDataSource
{
    bool TryRead(out InstallConfigurationData installConfigurationData);
}
