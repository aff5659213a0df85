/*
 * Persisted default zoom level; nullable, so an unset level differs from any number.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("DefaultZoomSettings")]
    public interface IDefaultZoomSettings : ISettings
    {
        int? DefaultZoomLevel { get; set; }
    }
}
