using LinqToDB;
using QuareFen.Storage.SQLite.Migrations;
using Synchronizer.Storage.Data;
using System.Collections.Generic;

namespace Synchronizer.Storage.Migrations
{
    /// <summary>
    /// Migration chain for the settings database.
    /// </summary>
    public class SettingsMigrationDefinitions : IMigrationsDefinition
    {
        private const string Schema = "main";
        private const string MigrationResourcesPath = "Synchronizer.Storage.Migrations.Definitions";
        private static List<Migration> migrations;

        public IReadOnlyList<Migration> GetMigrations()
        {
            // Rebuilt on every call, so the static field never holds stale or duplicated steps.
            migrations = new List<Migration>();

            // Creates the settings table from an embedded script.
            migrations.Add(new Migration(0, 1, MigrationResourcesPath, 
                "settings_data_Migration_0_1.sql", Schema));

            //Initial database for SyncDb starts from version 1, because of that we are having missing version 2
            //We dont need this scripts but we should have a chain of version 0 -> 1 -> 2 -> 3 ... etc
            migrations.Add(new Migration(1, 2, MigrationResourcesPath, null, Schema));

            return migrations;
        }
    }
}
