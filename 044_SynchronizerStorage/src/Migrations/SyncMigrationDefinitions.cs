/*
 * Lists the sync database's migration steps as a chain from version 0 to 3, each step naming an
 * embedded SQL script under one resource path and the main schema.
 */
using LinqToDB;
using QuareFen.Storage.SQLite.Migrations;
using Synchronizer.Storage.Data;
using System.Collections.Generic;

namespace Synchronizer.Storage.Migrations
{
    public class SyncMigrationDefinitions : IMigrationsDefinition
    {
        private const string Schema = "main";
        private const string MigrationResourcesPath = "Synchronizer.Storage.Migrations.Definitions";
        private static List<Migration> migrations;

        public IReadOnlyList<Migration> GetMigrations()
        {
            // The static list is rebuilt on every call, so each call returns a freshly filled list
            // of three steps.
            migrations = new List<Migration>();

            migrations.Add(new Migration(0, 1, MigrationResourcesPath, 
                "sync_data_Migration_0_1.sql", Schema));

            migrations.Add(new Migration(1, 2, MigrationResourcesPath,
                "sync_data_Migration_1_2.sql", Schema));

            migrations.Add(new Migration(2, 3, MigrationResourcesPath,
                "sync_data_Migration_2_3.sql", Schema));

            return migrations;
        }
    }
}
