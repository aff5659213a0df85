/*
 * Runs schema migrations for one account's index store, giving the base service the schemas to
 * process, the highest target version for each, and a SQLite connection to the account's store.
 */
using System.Linq;
using System.Collections.Generic;

using GalreRex.Organizer.Storage.Entities;
using GalreRex.Organizer.Storage.Enums;
using GalreRex.Organizer.Storage.Interfaces;
using GalreRex.Framework;
using System.Data.SQLite;
using GalreRex.Storage;

namespace GalreRex.Organizer.Storage.Migrations
{
    public class AccountIndexMigrationService : BaseMigrationService
    {
        private readonly Account account;

        #region Constructor

        public AccountIndexMigrationService(Account account, IDbConnectionProvider dbConnectionProvider, ILogger logger, IStorageFileProvider storageFileProvider) : base(dbConnectionProvider, logger, storageFileProvider)
        {
            this.account = account;
        }

        #endregion // Constructor

        /// <summary>
        /// Takes the largest TargetVersion among index-store migrations for the schema, so
        /// migrations 1→2 and 2→3 give 3; if the schema has no migrations, Max throws
        /// InvalidOperationException.
        /// </summary>
        protected override int GetLatestVersion(string schema)
        {
            return MigrationDefinitions.Migrations
                .Where(m => m.ContextType == DbContextType.MailAccountIndexStore
                    && m.Schema == schema)
                .Max(m => m.TargetVersion);
        }

        /// <summary>
        /// The schema is ignored because the store is chosen by account alone, and the as cast
        /// yields null for a non-SQLite connection.
        /// </summary>
        protected override SQLiteConnection CreateSQLiteConnection(string schema)
        {
            return dbConnectionProvider.GetAccountIndexStoreConnection(account, new DbConnectionParams()) as SQLiteConnection;
        }

        internal override DbContextType GetContextType()
        {
            return DbContextType.MailAccountIndexStore;
        }

        internal override IEnumerable<string> GetApplicableSchemas()
        {
            return DatabaseDefinitions.MailAccountIndexDatabases.Keys;
        }
    }
}
