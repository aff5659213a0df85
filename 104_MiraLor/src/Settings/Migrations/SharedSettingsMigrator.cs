/*
 * Migrates the shared settings file through five numbered migrations, SharedSettingsMigration_1 to
 * SharedSettingsMigration_5. Only the binary and JSON shared-settings paths go to
 * DynamicSettingsMigrator, and both module paths are null. So these migrations get
 * DynamicSettings, but ModuleSettings is never assigned.
 */
#nullable enable
using OfficeSuite.Settings;
using OfficeSuite.Settings.Migrations;

namespace MiraLor.Settings.Migrations
{
    internal class SharedSettingsMigrator : DynamicSettingsMigrator, ISharedSettingsMigrator, ISettingsMigrator
    {
        private static readonly IMigrationDefinition[] migrations = new IMigrationDefinition[5]
        {
            new MigrationDefinition<SharedSettingsMigration_1>(1),
            new MigrationDefinition<SharedSettingsMigration_2>(2),
            new MigrationDefinition<SharedSettingsMigration_3>(3),
            new MigrationDefinition<SharedSettingsMigration_4>(4),
            new MigrationDefinition<SharedSettingsMigration_5>(5)
        };
        public SharedSettingsMigrator(string sharedSettingsFilePath, string jsonSharedSettingsFilePath)
            : base(sharedSettingsFilePath, null, jsonSharedSettingsFilePath, null, migrations)
        {
        }
    }
}
