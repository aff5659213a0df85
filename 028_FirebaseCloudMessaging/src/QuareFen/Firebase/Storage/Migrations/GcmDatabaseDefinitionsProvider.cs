using System.Collections.Generic;
using QuareFen.Storage.SQLite.Migrations;
using Synchronizer.Storage.Migrations;

namespace QuareFen.Firebase.Storage.Migrations
{
    /// <summary>
    /// The one database the updater migrates: the push registration database, with the GCM
    /// migrations read under QuareFen.Firebase.Storage.Migrations.Definitions.
    /// </summary>
    public class GcmDatabaseDefinitionsProvider : DatabaseDefinitionsProviderBase
    {
        private readonly List<IDatabaseDefinition> databaseDefinitions = new List<IDatabaseDefinition>();

        public GcmDatabaseDefinitionsProvider(IMigrationsScriptLoader migrationsScriptLoader, string connectionString)
        {
            databaseDefinitions.Add(new DatabaseDefinition(connectionString, new SynchronizerGcmMigrationDefinitions(), migrationsScriptLoader));
        }

        public override IReadOnlyList<IDatabaseDefinition> GetDatabaseDefinitions() => databaseDefinitions;
    }
}
