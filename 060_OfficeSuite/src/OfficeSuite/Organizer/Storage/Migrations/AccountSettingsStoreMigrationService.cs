/*
 * Binds BaseMigrationService to the AccountSettingsStore context of one account. Its schemas are
 * the keys of DatabaseDefinitions.AccountSettingsDatabases, yet every schema opens the same
 * account store file, the one named with "main", and every schema shares a single latest version.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace OfficeSuite.Organizer.Storage.Migrations
{
    public class AccountSettingsStoreMigrationService : BaseMigrationService
    {
        public AccountSettingsStoreMigrationService(Account account, IDbConnectionProvider dbConnectionProvider, ILogger logger, IStorageFileProvider storageFileProvider)
            : base(account, dbConnectionProvider, logger, storageFileProvider)
        {
        }

        protected override int GetLatestVersion(string schema)
        {
            // Highest target of all AccountSettingsStore steps, whatever schema is passed in; Max
            // throws when no such step is defined.
            return MigrationDefinitions.Migrations
                .Where(m => m.ContextType == DbContextType.AccountSettingsStore)
                .Max(m => m.TargetVersion);
        }

        protected override SQLiteConnection CreateSQLiteConnection(string schema)
        {
            var dbFileName = storageFileProvider.GetAccountStoreFileName(account, DbContextType.AccountSettingsStore, "main");

            // The cast yields null if the provider returns a connection of another type.
            var connection = dbConnectionProvider.GetConnection(dbFileName) as SQLiteConnection;

            return connection;
        }

        protected override DbContextType GetContextType()
        {
            return DbContextType.AccountSettingsStore;
        }

        protected override IEnumerable<string> GetApplicableSchemas()
        {
            return DatabaseDefinitions.AccountSettingsDatabases.Keys;
        }
    }
}
