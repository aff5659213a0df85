/*
 * Persisted usage data: the name of the last used module and a count of app startups.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IApplicationUsageSettings")]
    public interface IApplicationUsageSettings : ISettings
    {
        string LastUsedModule { get; set; }
        int AppStartups { get; set; }
    }
}
