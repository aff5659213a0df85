/*
 * Lists the recent-files database's schema steps from version 0 to 5 in the main schema, under one
 * resource path. The first and the last step name SQL scripts; the steps between them do not.
 */
using System.Collections.Generic;
using QuareFen.Storage.SQLite.Migrations;
using Synchronizer.Storage.Migrations;

namespace Synchronizer.Storage.Migrations;

public class RecentFilesMigrationDefinition : IMigrationsDefinition
{
    // Constants for migration resources
    private const string MigrationResourcesPath = "Synchronizer.Storage.Migrations.Definitions";

    // MigrationResource fields
    private static List<Migration> migrations;

    public IReadOnlyList<Migration> GetMigrations()
    {
        // Rebuilt on every call, so each call gets a new list with the same five entries.
        migrations = new List<Migration>();

        migrations.Add(new Migration(0, 1, MigrationResourcesPath, "recent_files_Migration_0_1.sql", "main"));
        migrations.Add(new Migration(1, 2, MigrationResourcesPath, schema: "main"));
        migrations.Add(new Migration(2, 3, MigrationResourcesPath, schema: "main"));
        migrations.Add(new Migration(3, 4, MigrationResourcesPath, schema: "main"));
        // This 4→5 step names the script recent_files_Migration_1_2.sql.
        migrations.Add(new Migration(4, 5, MigrationResourcesPath, "recent_files_Migration_1_2.sql", "main"));

        return migrations;
    }
}
