/*
 * Contract with one method that produces a new InstallConfigurationData instance.
 */
namespace QuareFen.Data;

public interface IInstallConfigurationDataGenerator
{
    InstallConfigurationData Generate();
}
