/*
 * Persisted collaboration settings: a proxy port, and the file ids with auto-save disabled held
 * together in one string.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("ICollaborationSettings")]
    public interface ICollaborationSettings : ISettings
    {
        int ProxyPort { get; set; }
        string FileIdsWithDisabledAutoSave { get; set; }
    }
}
