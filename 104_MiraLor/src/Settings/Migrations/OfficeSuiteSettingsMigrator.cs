/*
 * Runs settings migrations 1 and 2 against a shared settings file. The migration source counts as
 * present only when that file exists. Before each migration runs, it receives one SharedSettings
 * instance, created the first time it is needed, so all migrations work on the same object.
 */
using System.IO;
using MiraLor.Utils.SharedSettings;
using OfficeSuite.Settings;
using OfficeSuite.Settings.Migrations;

namespace MiraLor.Settings.Migrations
{
    public class OfficeSuiteSettingsMigrator : SettingsMigrator, IOfficeSuiteSettingsMigrator
    {
        private static readonly IMigrationDefinition[] migrations =
        {
            new MigrationDefinition<OfficeSuiteSettingsMigration_1>(1),
            new MigrationDefinition<OfficeSuiteSettingsMigration_2>(2)
        };
        
        private readonly string sharedSettingsFilePath;
        
        private SharedSettings sharedSettings;

        public OfficeSuiteSettingsMigrator(string sharedSettingsFilePath)
            : base(migrations)
        {
            this.sharedSettingsFilePath = sharedSettingsFilePath;
        }
        
        protected override bool DoesMigrationSourceExists()
        {
            return File.Exists(sharedSettingsFilePath);
        }

        protected override void OnMigrationExecuting(ISettingsMigration settingsMigration)
        {
            // Every migration passed in must be a DynamicSettingsMigration; otherwise the cast
            // throws InvalidCastException.
            if (sharedSettings == null)
            {
                sharedSettings = new SharedSettings(sharedSettingsFilePath);
            }

            ((DynamicSettingsMigration)settingsMigration)
                .DynamicSettings = sharedSettings;
        }
    }
}
