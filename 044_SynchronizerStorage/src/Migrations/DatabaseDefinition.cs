/*
 * Bundles one database's connection string, migration chain and script loader so the migration
 * framework can upgrade that database; the getters return the values given at construction.
 */
using QuareFen.Storage.SQLite.Migrations;

namespace Synchronizer.Storage.Migrations
{
    public class DatabaseDefinition : IDatabaseDefinition
    {
        private readonly string connectionString;
        private readonly IMigrationsDefinition migrationsDefinition;
        private readonly IMigrationsScriptLoader migrationsScriptLoader;

        /// <summary>
        /// No argument is checked here, so a null passes straight through to callers of the
        /// getters.
        /// </summary>
        public DatabaseDefinition(string connectionString, IMigrationsDefinition migrationsDefinition,
            IMigrationsScriptLoader migrationsScriptLoader)
        {
            this.connectionString = connectionString;
            this.migrationsDefinition = migrationsDefinition;
            this.migrationsScriptLoader = migrationsScriptLoader;
        }

        public string GetConnectionString() => connectionString;

        public IMigrationsDefinition GetMigrationDefinitions() => migrationsDefinition;

        public IMigrationsScriptLoader GetScriptLoader() => migrationsScriptLoader;
    }
}
