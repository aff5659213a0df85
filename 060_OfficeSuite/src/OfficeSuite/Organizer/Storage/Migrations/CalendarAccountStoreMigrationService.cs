/*
 * Binds BaseMigrationService to the CalendarAccountStore context of one account. Each schema from
 * the DatabaseDefinitions.CalendarDatabases keys opens its own database file, named by the storage
 * file provider, while every schema aims at one shared latest version.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage;

namespace OfficeSuite.Organizer.Storage.Migrations
{
    public class CalendarAccountStoreMigrationService : BaseMigrationService
    {
        public CalendarAccountStoreMigrationService(Account account, IDbConnectionProvider dbConnectionProvider, ILogger logger, IStorageFileProvider storageFileProvider)
            : base(account, dbConnectionProvider, logger, storageFileProvider)
        {
        }

        protected override SQLiteConnection CreateSQLiteConnection(string schema)
        {
            // The schema name is part of the file name, so each schema gets its own database and
            // its own user_version.
            var dbFileName = storageFileProvider.GetAccountStoreFileName(account, DbContextType.CalendarAccountStore, schema);

            var connection = dbConnectionProvider.GetConnection(dbFileName) as SQLiteConnection;

            return connection;
        }

        protected override int GetLatestVersion(string schema)
        {
            // The highest target of any CalendarAccountStore step, whatever schema is passed in;
            // Max throws when no such step exists.
            return MigrationDefinitions.Migrations
                .Where(m => m.ContextType == DbContextType.CalendarAccountStore)
                .Max(m => m.TargetVersion);
        }

        protected override IEnumerable<string> GetApplicableSchemas()
        {
            return DatabaseDefinitions.CalendarDatabases.Keys;
        }

        protected override DbContextType GetContextType()
        {
            return DbContextType.CalendarAccountStore;
        }
    }
}
