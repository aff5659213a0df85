using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Storage.SQLite.Migrations
{
    public class SQLiteDbMigrationConnectionProvider : IDbMigrationConnectionProvider
    {
        public DbConnection GetConnection(string connectionString) => new SQLiteConnection(connectionString);
    }

    /// <summary>
    /// Runs, from the database's recorded version, each step whose From is that version, every step
    /// in its own transaction with the new version recorded in the table migration_version.
    /// </summary>
    public class MigrationService : IMigrationService
    {
        private readonly IDbMigrationConnectionProvider connectionProvider;
        private readonly ILogger logger;

        public MigrationService(IDbMigrationConnectionProvider connectionProvider, ILogger logger)
        {
            this.connectionProvider = connectionProvider;
            this.logger = logger;
        }

        public void Migrate(IDatabaseDefinition databaseDefinition)
        {
            var migrations = databaseDefinition.GetMigrationDefinitions().GetMigrations();
            using (DbConnection connection = connectionProvider.GetConnection(databaseDefinition.GetConnectionString()))
            {
                connection.Open();
                Execute(connection, null, "CREATE TABLE IF NOT EXISTS migration_version (Id INTEGER PRIMARY KEY, Version INTEGER NOT NULL)");
                long version = (long?)Scalar(connection, "SELECT Version FROM migration_version WHERE Id = 1") ?? 0;

                Migration migration;
                while ((migration = migrations.FirstOrDefault(m => m.From == version)) != null)
                {
                    using (DbTransaction transaction = connection.BeginTransaction())
                    {
                        if (migration.FileName != null)
                        {
                            Execute(connection, transaction, databaseDefinition.GetScriptLoader().LoadScript(migration));
                        }

                        Execute(connection, transaction, "INSERT OR REPLACE INTO migration_version (Id, Version) VALUES (1, @version)", migration.To);
                        transaction.Commit();
                    }

                    logger?.LogInfo($"Database migrated from version {migration.From} to {migration.To}");
                    version = migration.To;
                }
            }
        }

        private static object Scalar(DbConnection connection, string sql)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        private static void Execute(DbConnection connection, DbTransaction transaction, string sql, long? version = null)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = sql;
                if (version.HasValue)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@version";
                    parameter.Value = version.Value;
                    command.Parameters.Add(parameter);
                }

                command.ExecuteNonQuery();
            }
        }
    }

    public class MigrationsExecutor : IMigrationsExecutor
    {
        private readonly IMigrationService migrationService;
        private readonly IDatabaseDefinitionsProvider databaseDefinitionsProvider;

        public MigrationsExecutor(IMigrationService migrationService, IDatabaseDefinitionsProvider databaseDefinitionsProvider)
        {
            this.migrationService = migrationService;
            this.databaseDefinitionsProvider = databaseDefinitionsProvider;
        }

        public void Migrate()
        {
            foreach (IDatabaseDefinition databaseDefinition in databaseDefinitionsProvider.GetDatabaseDefinitions())
            {
                migrationService.Migrate(databaseDefinition);
            }
        }
    }
}
