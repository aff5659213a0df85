/*
 * Lists five schema steps, from version 0 to 5, in the main schema, taken from the
 * QuareFen.Firebase.Storage resource path rather than the Synchronizer one. Only the 0→1 step
 * names a SQL script.
 */
using System.Collections.Generic;
using QuareFen.Storage.SQLite.Migrations;
using Synchronizer.Storage.Migrations;

namespace Synchronizer.Storage.Migrations;

public class SynchronizerGcmMigrationDefinitions : IMigrationsDefinition
{
    private static List<Migration> migrations;

    private const string MigrationResourcesPath = "QuareFen.Firebase.Storage.Migrations.Definitions";

    public IReadOnlyList<Migration> GetMigrations()
    {
        // The static list is replaced on each call, so every caller gets a new list with the same
        // entries.
        migrations = new List<Migration>();

        migrations.Add(new Migration(0, 1, MigrationResourcesPath, "gcm_data_Migration_0_1.sql", "main"));
        migrations.Add(new Migration(1, 2, MigrationResourcesPath, schema: "main"));
        migrations.Add(new Migration(2, 3, MigrationResourcesPath, schema: "main"));
        migrations.Add(new Migration(3, 4, MigrationResourcesPath, schema: "main"));
        migrations.Add(new Migration(4, 5, MigrationResourcesPath, schema: "main"));

        return migrations;
    }
}
