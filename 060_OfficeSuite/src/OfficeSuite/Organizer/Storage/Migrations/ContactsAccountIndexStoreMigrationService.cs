/*
 * Binds BaseMigrationService to the ContactsAccountIndexStore context of one account, with schemas
 * taken from the DatabaseDefinitions.ContactsIndexDatabases keys.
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
    public class ContactsAccountIndexStoreMigrationService : BaseMigrationService
    {
        public ContactsAccountIndexStoreMigrationService(Account account, IDbConnectionProvider dbConnectionProvider, ILogger logger, IStorageFileProvider storageFileProvider)
            : base(account, dbConnectionProvider, logger, storageFileProvider)
        {
        }

        protected override int GetLatestVersion(string schema)
        {
            // The latest version is computed per schema from ContactsAccountIndexStore steps; Max
            // throws when a schema has no step.
            return MigrationDefinitions.Migrations
                .Where(m => m.ContextType == DbContextType.ContactsAccountIndexStore && m.Schema == schema)
                .Max(m => m.TargetVersion);
        }

        protected override SQLiteConnection CreateSQLiteConnection(string schema)
        {
            // The provider chooses the connection by account and context type alone, so the schema
            // argument does not affect which database opens; the cast yields null for a non-SQLite
            // connection.
            var connection = dbConnectionProvider.GetAccountStoreConnection(account, GetContextType()) as SQLiteConnection;

            return connection;
        }

        protected override DbContextType GetContextType()
        {
            return DbContextType.ContactsAccountIndexStore;
        }

        protected override IEnumerable<string> GetApplicableSchemas()
        {
            return DatabaseDefinitions.ContactsIndexDatabases.Keys;
        }
    }
}
