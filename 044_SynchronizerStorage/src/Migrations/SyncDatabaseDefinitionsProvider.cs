/*
 * Builds two database definitions, one for the sync database and one for the settings database,
 * each pairing a configured connection string with its own migration set and the shared script
 * loader, and returns them as a read-only list.
 */
using System.Collections.Generic;
using QuareFen.Storage.SQLite.Migrations;
using Synchronizer.Storage.Configuration;

namespace Synchronizer.Storage.Migrations
{
    public class SyncDatabaseDefinitionsProvider : DatabaseDefinitionsProviderBase
    {
        /// <summary>
        /// Filled only in the constructor, sync before settings, and returned as is, so callers see
        /// the definitions in that order.
        /// </summary>
        private readonly List<IDatabaseDefinition> databaseDefinitions =
            new List<IDatabaseDefinition>();

        public SyncDatabaseDefinitionsProvider(IMigrationsScriptLoader migrationsScriptLoader, IDbConfiguration dbConfiguration)
        {
            var syncDatabaseDefinition = new DatabaseDefinition(dbConfiguration.SyncDbConnectionString,
                new SyncMigrationDefinitions(),
                migrationsScriptLoader);
            databaseDefinitions.Add(syncDatabaseDefinition);

            var settingsDatabaseDefinition = new DatabaseDefinition(dbConfiguration.SettingsDbConnectionString,
                new SettingsMigrationDefinitions(),
                migrationsScriptLoader);
            databaseDefinitions.Add(settingsDatabaseDefinition);
        }

        public override IReadOnlyList<IDatabaseDefinition> GetDatabaseDefinitions()
        {
            return databaseDefinitions;
        }
    }
}
