/*
 * Migrates mail settings by passing the base DynamicSettingsMigrator the shared and module file
 * paths, their JSON counterparts, and a fixed list of numbered migrations.
 */
using MiraLor.Settings.Migrations;
using OfficeSuite.Settings;
using OfficeSuite.Settings.Migrations;

namespace OfficeSuite.Organizer.App.Settings.Migrations;

internal class MailSettingsMigrator : DynamicSettingsMigrator, IApplicationSettingsMigrator
{
    public MailSettingsMigrator(
        string sharedSettingsFilePath,
        string moduleSettingsFilePath,
        string jsonSharedSettingsFilePath,
        string jsonModuleSettingsFilePath)
        : base(
            sharedSettingsFilePath,
            moduleSettingsFilePath,
            jsonSharedSettingsFilePath,
            jsonModuleSettingsFilePath,
            migrations)
    {
    }

    /// <summary>
    /// Because this array is static, it is set before any constructor passes it to the base. Each
    /// migration step is paired with its version number, 1 and then 2.
    /// </summary>
    private static readonly IMigrationDefinition[] migrations =
    {
        new MigrationDefinition<MailSettingsMigration_1>(1),
        new MigrationDefinition<MailSettingsMigration_2>(2)
    };
}
