using System.Collections.Generic;
using System.Data.Common;

namespace QuareFen.Storage.SQLite.Migrations
{
    /// <summary>
    /// The chain of steps of one database.
    /// </summary>
    public interface IMigrationsDefinition
    {
        IReadOnlyList<Migration> GetMigrations();
    }

    /// <summary>
    /// Where a database is, which steps bring it up to date and how their scripts are read.
    /// </summary>
    public interface IDatabaseDefinition
    {
        string GetConnectionString();

        IMigrationsDefinition GetMigrationDefinitions();

        IMigrationsScriptLoader GetScriptLoader();
    }

    public interface IDatabaseDefinitionsProvider
    {
        IReadOnlyList<IDatabaseDefinition> GetDatabaseDefinitions();
    }

    public abstract class DatabaseDefinitionsProviderBase : IDatabaseDefinitionsProvider
    {
        public abstract IReadOnlyList<IDatabaseDefinition> GetDatabaseDefinitions();
    }

    public interface IMigrationsScriptLoader
    {
        /// <summary>
        /// The SQL text of the step's script.
        /// </summary>
        string LoadScript(Migration migration);
    }

    public interface IDbMigrationConnectionProvider
    {
        DbConnection GetConnection(string connectionString);
    }

    /// <summary>
    /// Brings one database up to its last version.
    /// </summary>
    public interface IMigrationService
    {
        void Migrate(IDatabaseDefinition databaseDefinition);
    }

    /// <summary>
    /// Brings every database of the program up to date.
    /// </summary>
    public interface IMigrationsExecutor
    {
        void Migrate();
    }
}
