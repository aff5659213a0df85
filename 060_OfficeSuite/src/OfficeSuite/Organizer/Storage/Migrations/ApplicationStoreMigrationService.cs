/*
 * Binds BaseMigrationService to the application-wide store. Schemas come from the
 * DatabaseDefinitions.ApplicationDatabases keys, and all of them open the single application store
 * file whatever the schema; these overrides do not use the account.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace OfficeSuite.Organizer.Storage.Migrations
{
    public class ApplicationStoreMigrationService : BaseMigrationService
    {
        public ApplicationStoreMigrationService(Account account, IDbConnectionProvider dbConnectionProvider, ILogger logger, IStorageFileProvider storageFileProvider)
            : base(account, dbConnectionProvider, logger, storageFileProvider)
        {

        }

        protected override int GetLatestVersion(string schema)
        {
            // Each schema's latest version is the highest target among the ApplicationStore steps
            // for that schema; Max throws when the schema has none.
            return MigrationDefinitions.Migrations
                .Where(m => m.ContextType == DbContextType.ApplicationStore && m.Schema == schema)
                .Max(m => m.TargetVersion);
        }

        protected override SQLiteConnection CreateSQLiteConnection(string schema)
        {
            // One file serves every schema, so the schemas share one database and its
            // user_version.
            var dbFileName = storageFileProvider.GetApplicationStoreFileName();

            var connection = dbConnectionProvider.GetConnection(dbFileName) as SQLiteConnection;

            return connection;
        }

        protected override DbContextType GetContextType()
        {
            return DbContextType.ApplicationStore;
        }

        protected override IEnumerable<string> GetApplicableSchemas()
        {
            return DatabaseDefinitions.ApplicationDatabases.Keys;
        }
    }
}
