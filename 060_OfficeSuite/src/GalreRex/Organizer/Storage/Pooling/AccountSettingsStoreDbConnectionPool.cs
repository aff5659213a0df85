/*
 * Connection pool bound to one account's settings database. The base pool calls the three
 * overrides to open new connections and to locate the storage folder and files. Each override goes
 * through the shared providers, passing the captured account and
 * DbContextType.AccountSettingsStore.
 */
namespace GalreRex.Organizer.Storage.Pooling
{
    using GalreRex.Framework;
    using GalreRex.Organizer.Common.Data;
    using GalreRex.Organizer.Storage.Enums;
    using GalreRex.Organizer.Storage.Interfaces;
    using GalreRex.Storage;
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Linq;

    public class AccountSettingsStoreDbConnectionPool : DbConnectionPool, IAccountSettingsStoreConnectionPool
    {
        /// <summary>
        /// Captured at construction and used by every override, so one pool instance always serves
        /// a single account.
        /// </summary>
        private readonly Account account;

        /// <summary>
        /// The change observer is always created for AccountType.Unknown, whatever the account's
        /// real type. An empty function list means no custom SQL functions are registered on these
        /// connections.
        /// </summary>
        public AccountSettingsStoreDbConnectionPool(Account account
            , ILogger logger
            , IDbConnectionProvider connectionProvider
            , IStorageFileProvider storageFileProvider
            , Func<Organizer.Common.Enums.AccountType, IDbChangeObserver> observerFactory)
            : base(logger, connectionProvider, storageFileProvider, observerFactory(Common.Enums.AccountType.Unknown), Enumerable.Empty<Functions.IDbFunction>())
        {
            this.account = account;
        }

        protected override SQLiteConnection CreateNewConnection(DbConnectionParams dbParams, IDbChangeObserver dbChangeObserver)
        {
            // The "as" cast yields null if the provider returns a connection that is not a
            // SQLiteConnection.
            return connectionProvider.GetAccountStoreConnection(account, DbContextType.AccountSettingsStore, dbParams, dbChangeObserver) as SQLiteConnection;
        }

        protected override string GetStorageDirectoryName()
        {
            // Files live in the account's own folder, which keeps each account's settings store
            // separate.
            return storageFileProvider.GetFolderFullPath(account);
        }

        protected override IEnumerable<string> GetStorageFileNames()
        {
            return storageFileProvider.GetStorageFileNames(DbContextType.AccountSettingsStore);
        }
    }
}
