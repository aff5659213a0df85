using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace OfficeSuite.Organizer.Storage.Migrations
{
    public abstract class BaseMigrationService : IMigrationService
    {
        protected readonly Account account;
        protected readonly IDbConnectionProvider dbConnectionProvider;
        protected readonly ILogger logger;
        protected readonly IStorageFileProvider storageFileProvider;

        protected abstract int GetLatestVersion(string schema);
        protected abstract SQLiteConnection CreateSQLiteConnection(string schema);
        protected abstract DbContextType GetContextType();
        protected abstract IEnumerable<string> GetApplicableSchemas();

        public BaseMigrationService(Account account, IDbConnectionProvider dbConnectionProvider, ILogger logger, IStorageFileProvider storageFileProvider)
        {
            this.account = account;
            this.logger = logger;
            this.dbConnectionProvider = dbConnectionProvider;
            this.storageFileProvider = storageFileProvider;
        }

        /// <summary>
        /// Returns an empty list when every schema is already at or above its latest version. An
        /// InvalidOperationException from GetUnappliedMigrations, or any non-SQLite exception while
        /// applying, leaves this method; a failed SQLite statement only marks that schema's result
        /// unsuccessful, and the remaining schemas still run.
        /// </summary>
        public IEnumerable<MigrationResult> MigrateToLatest()
        {
            var results = new List<MigrationResult>();

            var migrationsToApply = GetUnappliedMigrations();

            if (migrationsToApply.Count() > 0)
            {
                // GroupBy keeps source order, so each schema's steps stay in the chain order built
                // by GetUnappliedMigrations.
                var groupedBySchema = migrationsToApply.GroupBy(m => m.Schema);

                foreach (var schemaMigrationsGroup in groupedBySchema)
                {
                    var success = false;

                    using (var conn = CreateSQLiteConnection(schemaMigrationsGroup.Key))
                    {
                        try
                        {
                            success = ApplyMigrations(schemaMigrationsGroup, conn);
                        }
                        finally
                        {
                            conn.Close();
                        }
                    }

                    // The reported from and to versions span only the steps of this schema; for
                    // example schemas at 1 to 2 and 3 to 5 report 1 to 2 and 3 to 5.
                    var result = new MigrationResult(
                        account,
                        GetContextType(),
                        schemaMigrationsGroup.Key,
                        schemaMigrationsGroup.Min(m => m.SourceVersion),
                        schemaMigrationsGroup.Max(m => m.TargetVersion),
                        success);

                    results.Add(result);
                }
            }

            return results;
        }

        /// <summary>
        /// Runs all steps of one schema and the version bump in a single transaction: either the
        /// scripts and the new user_version are committed together, or on a SQLiteException both
        /// are rolled back and false is returned.
        /// </summary>
        private bool ApplyMigrations(IEnumerable<Migration> migrationsToApply, SQLiteConnection conn)
        {
            var success = false;

            using (var trans = conn.BeginTransaction())
            {
                try
                {
                    // The Select is deferred, so scripts are read from resources only when Any and
                    // ToArray enumerate it; a missing resource raises ArgumentException, which the
                    // catch does not handle.
                    var migrationsScripts = migrationsToApply.Select(m =>
                    {
                        var scriptContent = m.GetSqlScript();
                        return scriptContent;
                    });

                    // When every step has an empty script, for example steps built without file
                    // names, no SQL runs but user_version is still raised.
                    if (migrationsScripts.Any(x => !string.IsNullOrEmpty(x)))
                    {
                        using (var command = new SQLiteCommand(string.Join(Environment.NewLine, migrationsScripts.ToArray()), conn, trans))
                        {
                            command.ExecuteNonQuery();
                        }
                    }

                    // The stored version is the group's highest target; for example steps 1 to 2
                    // and 2 to 4 leave user_version at 4.
                    var targetVersion = migrationsToApply.Max(m => m.TargetVersion);
                    using (var versionCommand = new SQLiteCommand($"PRAGMA user_version = {targetVersion};", conn, trans))
                    {
                        versionCommand.ExecuteNonQuery();
                    }

                    trans.Commit();

                    success = true;
                }
                catch (SQLiteException ex)
                {
                    logger.LogError(ex);
                    trans.Rollback();
                }
            }

            return success;
        }

        /// <summary>
        /// Called only for databases reporting user_version 0. It switches the file to incremental
        /// auto-vacuum, which SQLite applies to an existing database only after the following
        /// VACUUM rebuilds it; both run before any transaction is begun, because VACUUM cannot run
        /// inside one.
        /// </summary>
        private void PrepareEmptyDatabase(SQLiteConnection connection)
        {
            using (var command = new SQLiteCommand(connection))
            {
                command.CommandText = "PRAGMA auto_vacuum=incremental;";
                command.ExecuteNonQuery();
            }

            using (var command = new SQLiteCommand(connection))
            {
                command.CommandText = "VACUUM;";
                command.ExecuteNonQuery();
            }
        }

        internal IEnumerable<Migration> GetUnappliedMigrations()
        {
            var migrationsToApply = new List<Migration>();

            var groupedBySchema = MigrationDefinitions.Migrations.Where(am => am.ContextType == GetContextType() && GetApplicableSchemas().Contains(am.Schema))
                .GroupBy(m => m.Schema);

            foreach (var schemaMigrationsGroup in groupedBySchema)
            {
                var currentVersion = 0;

                // This connection only reads the version and prepares an empty database; it is
                // disposed before the chain is walked.
                using (var conn = CreateSQLiteConnection(schemaMigrationsGroup.Key))
                {
                    currentVersion = GetDbVersion(conn);

                    if (currentVersion == 0)
                    {
                        PrepareEmptyDatabase(conn);
                    }
                }

                // Each pass takes the step that starts at the current version and has the highest
                // target, so a step that skips versions beats a shorter one: with steps 0 to 1, 1
                // to 3 and 0 to 3, latest 3 and current 0, only 0 to 3 is picked. A database
                // already at or above the latest adds no steps.
                while (currentVersion < GetLatestVersion(schemaMigrationsGroup.Key))
                {
                    var nextMigration = schemaMigrationsGroup.Where(m => m.SourceVersion == currentVersion)
                        .OrderByDescending(m => m.TargetVersion)
                        .FirstOrDefault();

                    if (nextMigration != null)
                    {
                        migrationsToApply.Add(nextMigration);
                        currentVersion = nextMigration.TargetVersion;
                    }
                    else
                    {
                        // A gap in the chain aborts the whole collection, so no schema is migrated
                        // by that call.
                        throw new InvalidOperationException($"Could not find Migration that targets a version higher than {currentVersion}.");
                    }
                }
            }

            return migrationsToApply;
        }

        /// <summary>
        /// Reads SQLite's user_version header field, which is 0 for a new database; it comes back
        /// boxed as a long, so it is unboxed to long before narrowing to int.
        /// </summary>
        protected int GetDbVersion(SQLiteConnection connection)
        {
            var version = 0;

            using (var command = new SQLiteCommand("PRAGMA user_version;", connection))
            {
                version = (int)(long)command.ExecuteScalar();
            }

            return version;
        }

        private void RebuildDatabaseFile(SQLiteConnection conn)
        {
            using (var command = new SQLiteCommand("VACUUM;", conn))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
