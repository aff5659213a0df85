/*
 * Runs schema migrations for one account's mail store, where each schema lives in its own file:
 * the base service gets the schemas to process, the highest target version for each, and a SQLite
 * connection to that schema's file.
 */
using System.Linq;
using System.Data.SQLite;
using System.Collections.Generic;

using GalreRex.Organizer.Storage.Entities;
using GalreRex.Organizer.Storage.Enums;
using GalreRex.Organizer.Storage.Interfaces;
using GalreRex.Framework;
using GalreRex.Storage;

namespace GalreRex.Organizer.Storage.Migrations
{
    public class AccountStoreMigrationService : BaseMigrationService
    {
        private readonly Account account;

        #region Constructor

        public AccountStoreMigrationService(Account account, IDbConnectionProvider dbConnectionProvider, ILogger logger, IStorageFileProvider storageFileProvider) : base(dbConnectionProvider, logger, storageFileProvider)
        {
            this.account = account;
        }

        #endregion // Constructor

        /// <summary>
        /// Takes the largest TargetVersion among mail store migrations for the schema; if nothing
        /// matches, Max throws InvalidOperationException.
        /// </summary>
        protected override int GetLatestVersion(string schema)
        {
            return MigrationDefinitions.Migrations
                .Where(m => m.ContextType == DbContextType.MailAccountStore
                    && m.Schema == schema)
                .Max(m => m.TargetVersion);
        }

        /// <summary>
        /// The file name depends on both the account and the schema, so each schema gets its own
        /// connection; the as cast yields null if the provider returns another connection type.
        /// </summary>
        protected override SQLiteConnection CreateSQLiteConnection(string schema)
        {
            var storeFileName = storageFileProvider.GetAccountStoreFileName(account, schema);

            return dbConnectionProvider.GetConnection(storeFileName, new DbConnectionParams()) as SQLiteConnection;
        }

        internal override DbContextType GetContextType()
        {
            return DbContextType.MailAccountStore;
        }

        internal override IEnumerable<string> GetApplicableSchemas()
        {
            return DatabaseDefinitions.MailAccountDatabases.Keys;
        }
    }
}
