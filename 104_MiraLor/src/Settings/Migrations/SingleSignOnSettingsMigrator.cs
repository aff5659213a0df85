/*
 * Sets up the dynamic settings migrator for the single sign-on settings file with one migration,
 * SingleSignOnSettingsMigration_1, registered as number 1; every instance shares the static array.
 */
using OfficeSuite.Settings;
using OfficeSuite.Settings.Migrations;

namespace MiraLor.Settings.Migrations
{
    internal class SingleSignOnSettingsMigrator : DynamicSettingsMigrator, ISingleSignOnSettingsMigrator
    {
        private static readonly IMigrationDefinition[] migrations =
        {
            new MigrationDefinition<SingleSignOnSettingsMigration_1>(1)
        };

        public SingleSignOnSettingsMigrator(string singleSignOnFilePath) :
            base(migrations: migrations,
                singleSignOnPath: singleSignOnFilePath)
        {
        }
    }
}
