/*
 * Persisted info popup state, held as a single string value.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IInfoPopupSettings")]
    public interface IInfoPopupSettings : ISettings
    {
        string InfoPopups { get; set; }
    }
}
