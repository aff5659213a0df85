/*
 * Declares an internal settings contract holding one integer Version under the
 * SettingsMigrationInfo category.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace OfficeSuite.Settings.Migrations
{
    [GenerateSettingsRepositoryExtensionMethods("SettingsMigrationInfo")]
    interface ISettingsMigrationInfo : ISettings
    {
        int Version { get; set; }
    }
}
