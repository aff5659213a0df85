/*
 * Sets up the document module's settings migrator: a fixed table of four migration steps, each
 * keyed by a version number, passed with the binary and JSON paths for shared and module settings
 * to DynamicSettingsMigrator.
 */
namespace WordApp.Settings.Migrations
{
    using MiraLor.Settings.Migrations;
    using OfficeSuite.Settings;
    using OfficeSuite.Settings.Migrations;

    internal class DocumentsSettingsMigrator
        : DynamicSettingsMigrator, IApplicationSettingsMigrator
    {
        /// <summary>
        /// Version numbers rise from 1 to 4 in step with the class suffixes.
        /// </summary>
        private static readonly IMigrationDefinition[] migrations = {
            new MigrationDefinition<DocumentsSettingsMigration_1>(1),
            new MigrationDefinition<DocumentsSettingsMigration_2>(2),
            new MigrationDefinition<DocumentsSettingsMigration_3>(3),
            new MigrationDefinition<DocumentsSettingsMigration_4>(4),
        };

        public DocumentsSettingsMigrator(string sharedSettingsFilePath, string moduleSettingsFilePath, string jsonSharedSettingsFilePath, string jsonModuleSettingsFilePath)
            : base(sharedSettingsFilePath, moduleSettingsFilePath, jsonSharedSettingsFilePath, jsonModuleSettingsFilePath, migrations)
        {
        }
    }
}
