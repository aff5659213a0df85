/*
 * Lists the cache database's schema steps from version 0 to 5, all in the main schema and all
 * under one resource path. Only the first step names a SQL script.
 */
using System.Collections.Generic;
using QuareFen.Storage.SQLite.Migrations;
using Synchronizer.Storage.Migrations;

namespace Synchronizer.Storage.Migrations;

public class CacheMigrationDefinitions : IMigrationsDefinition
{
    private static List<Migration> migrations;

    private const string Schema = "main";
    private const string MigrationResourcesPath = "Synchronizer.Storage.Migrations.Definitions";

    public IReadOnlyList<Migration> GetMigrations()
    {
        // The static list is rebuilt on every call, so each call returns a new list holding the
        // same five entries.
        migrations = new List<Migration>();

        migrations.Add(new Migration(0, 1, MigrationResourcesPath, "cache_data_Migration_0_1.sql", Schema));
        // Steps from 1→2 onward pass only the schema and no script name.
        migrations.Add(new Migration(1, 2, MigrationResourcesPath, schema: Schema));
        migrations.Add(new Migration(2, 3, MigrationResourcesPath, schema: Schema));
        migrations.Add(new Migration(3, 4, MigrationResourcesPath, schema: Schema));
        migrations.Add(new Migration(4, 5, MigrationResourcesPath, schema: Schema));

        return migrations;
    }
}
