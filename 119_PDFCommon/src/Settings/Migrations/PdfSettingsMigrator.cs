/*
 * Passes the four settings file paths and two numbered migrations to DynamicSettingsMigrator.
 */
using MiraLor.Settings.Migrations;
using OfficeSuite.Settings.Migrations;

namespace PDFCommon.Settings.Migrations
{
    internal class PdfSettingsMigrator : DynamicSettingsMigrator, IApplicationSettingsMigrator
    {
        private static readonly IMigrationDefinition[] migrations;

        public PdfSettingsMigrator(string sharedSettingsFilePath, string moduleSettingsFilePath,
            string jsonSharedSettingsFilePath, string jsonModuleSettingsFilePath)
            : base(sharedSettingsFilePath, moduleSettingsFilePath, jsonSharedSettingsFilePath, jsonModuleSettingsFilePath,
                migrations)
        {
        }

        /// <summary>
        /// The static constructor runs before any instance is built, so migrations is already set
        /// when the constructor passes it to the base class.
        /// </summary>
        static PdfSettingsMigrator()
        {
            migrations = new IMigrationDefinition[]
            {
                new MigrationDefinition<PdfSettingsMigration_1>(1),
                new MigrationDefinition<PdfSettingsMigration_2>(2)
            };
        }
    }
}
