namespace Spreadsheet.Settings.Migrations
{
    using MiraLor.Settings.Migrations;
    using OfficeSuite.Settings.Migrations;

    /// <summary>
    /// Runs the spreadsheet's settings migrations, taking both the binary and the JSON settings file paths.
    /// </summary>
    internal class SheetsSettingsMigrator
        : DynamicSettingsMigrator, IApplicationSettingsMigrator
    {
        private static readonly IMigrationDefinition[] migrations = {
            new MigrationDefinition<SheetsSettingsMigration_1>(1),
        };

        public SheetsSettingsMigrator(string sharedSettingsFilePath, string moduleSettingsFilePath, string jsonSharedSettingsFilePath, string jsonModuleSettingsFilePath)
            : base(sharedSettingsFilePath, moduleSettingsFilePath, jsonSharedSettingsFilePath, jsonModuleSettingsFilePath, migrations)
        {
        }
    }
}
