/*
 * Contract that reports whether install configuration data exists and tries to read it.
 */
namespace QuareFen.Data;

public interface IInstallConfigurationDataSource
{
    bool TryRead(out InstallConfigurationData? installConfigurationData);
    bool Exists();
}
