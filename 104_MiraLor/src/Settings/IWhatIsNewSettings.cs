/*
 * Persisted version string for which the what's-new content was shown.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IWhatIsNewSettings")]
    public interface IWhatIsNewSettings : ISettings
    {
        string ShowedVersion { get; set; }
    }
}
