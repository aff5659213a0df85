/*
 * Binds BaseMigrationService to the MailAccountStore context of one account. Each schema listed in
 * the DatabaseDefinitions.MailAccountDatabases keys opens its own database file, named by the
 * storage file provider from the account, context and schema, so every schema keeps its own
 * user_version and its own chain of steps.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Storage.Data;
using System.Data.SQLite;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Storage;

namespace OfficeSuite.Organizer.Storage.Migrations
{
    public class MailAccountStoreMigrationService : BaseMigrationService
    {
        public MailAccountStoreMigrationService(Account account, IDbConnectionProvider dbConnectionProvider, ILogger logger, IStorageFileProvider storageFileProvider)
            : base(account, dbConnectionProvider, logger, storageFileProvider)
        {
        }

        protected override SQLiteConnection CreateSQLiteConnection(string schema)
        {
            // The schema name is part of the file name, so two schemas never share a database or a
            // version.
            var dbFileName = storageFileProvider.GetAccountStoreFileName(account, DbContextType.MailAccountStore, schema);

            var connection = dbConnectionProvider.GetConnection(dbFileName) as SQLiteConnection;

            return connection;
        }

        protected override IEnumerable<string> GetApplicableSchemas()
        {
            return DatabaseDefinitions.MailAccountDatabases.Keys;
        }

        protected override DbContextType GetContextType()
        {
            return DbContextType.MailAccountStore;
        }

        /// <summary>
        /// Each mail schema is upgraded to the highest target of its own steps.
        /// </summary>
        protected override int GetLatestVersion(string schema)
        {
            // Max throws InvalidOperationException when a listed schema has no MailAccountStore
            // step.
            return MigrationDefinitions.Migrations
                .Where(m => m.ContextType == DbContextType.MailAccountStore && m.Schema == schema)
                .Max(m => m.TargetVersion);
        }
    }
}
