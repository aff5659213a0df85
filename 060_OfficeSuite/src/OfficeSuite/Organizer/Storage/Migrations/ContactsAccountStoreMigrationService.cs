/*
 * Binds BaseMigrationService to the ContactsAccountStore context of one account. Each schema from
 * the DatabaseDefinitions.ContactsDatabases keys opens its own database file, named by the storage
 * file provider from the account, context and schema, while all schemas share one latest version.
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
    public class ContactsAccountStoreMigrationService : BaseMigrationService
    {
        public ContactsAccountStoreMigrationService(Account account, IDbConnectionProvider dbConnectionProvider, ILogger logger, IStorageFileProvider storageFileProvider)
            : base(account, dbConnectionProvider, logger, storageFileProvider)
        {
        }

        protected override SQLiteConnection CreateSQLiteConnection(string schema)
        {
            // Including the schema in the file name gives each schema a separate database, so
            // user_version is tracked per schema.
            var dbFileName = storageFileProvider.GetAccountStoreFileName(account, DbContextType.ContactsAccountStore, schema);

            var connection = dbConnectionProvider.GetConnection(dbFileName) as SQLiteConnection;

            return connection;
        }

        protected override int GetLatestVersion(string schema)
        {
            // The highest target of any ContactsAccountStore step, whatever schema is passed in;
            // Max throws when no such step exists.
            return MigrationDefinitions.Migrations
                .Where(m => m.ContextType == DbContextType.ContactsAccountStore)
                .Max(m => m.TargetVersion);
        }

        protected override IEnumerable<string> GetApplicableSchemas()
        {
            return DatabaseDefinitions.ContactsDatabases.Keys;
        }

        protected override DbContextType GetContextType()
        {
            return DbContextType.ContactsAccountStore;
        }
    }
}
