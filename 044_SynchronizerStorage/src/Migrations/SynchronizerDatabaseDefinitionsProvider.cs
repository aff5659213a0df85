/*
 * Builds the migration definitions for the sync, settings, Gcm and cache databases once at
 * construction and returns that same list on every request.
 */
using QuareFen.Storage.SQLite.Migrations;
using Synchronizer.Storage.Configuration;
using System.Collections.Generic;

namespace Synchronizer.Storage.Migrations
{
    public class SynchronizerDatabaseDefinitionsProvider : DatabaseDefinitionsProviderBase
    {
        /// <summary>
        /// Filled only in the constructor; nothing else adds to or removes from it.
        /// </summary>
        private readonly List<IDatabaseDefinition> databaseDefinitions = new List<IDatabaseDefinition>();

        /// <summary>
        /// All four databases share one script loader; each gets its own connection string and
        /// migration chain.
        /// </summary>
        public SynchronizerDatabaseDefinitionsProvider(IMigrationsScriptLoader migrationsScriptLoader,
            IDbConfiguration dbConfiguration)
        {
            // Each definition pairs one connection string from the configuration with its own
            // migration chain; the recent files connection string is not used here.
            var syncDatabaseDefinition = new DatabaseDefinition(
                dbConfiguration.SyncDbConnectionString,
                new SyncMigrationDefinitions(),
                migrationsScriptLoader);
            databaseDefinitions.Add(syncDatabaseDefinition);

            var settingsDatabaseDefinition = new DatabaseDefinition(
                dbConfiguration.SettingsDbConnectionString,
                new SettingsMigrationDefinitions(),
                migrationsScriptLoader);
            databaseDefinitions.Add(settingsDatabaseDefinition);

            var gcmDatabaseDefinition = new DatabaseDefinition(
                dbConfiguration.GcmDBConnectionString,
                new GcmMigrationDefinitions(),
                migrationsScriptLoader);
            databaseDefinitions.Add(gcmDatabaseDefinition);

            var cacheDatabaseDefinition = new DatabaseDefinition(
                dbConfiguration.CacheDbConnectionString,
                new CacheMigrationDefinitions(),
                migrationsScriptLoader);
            databaseDefinitions.Add(cacheDatabaseDefinition);
        }

        /// <summary>
        /// Returns the internal list itself, typed read-only, so the order added above, sync first
        /// and cache last, is the order callers see.
        /// </summary>
        public override IReadOnlyList<IDatabaseDefinition> GetDatabaseDefinitions() => databaseDefinitions;
    }
}
