/*
 * Connection pool for the application-wide store, which belongs to no account. Its overrides pass
 * ApplicationStore to the same providers the account pools use. The base pool calls those
 * overrides to open connections and to find the folder and file names.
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

    public class AppStoreDbConnectionPool : DbConnectionPool, IAppStoreConnectionPool
    {
        /// <summary>
        /// The observer is built for AccountType.Unknown, since no account is involved. No custom
        /// SQL functions are registered.
        /// </summary>
        public AppStoreDbConnectionPool(ILogger logger
            , IDbConnectionProvider connectionProvider
            , IStorageFileProvider storageFileProvider
            , Func<Organizer.Common.Enums.AccountType, IDbChangeObserver> observerFactory)
            : base(logger, connectionProvider, storageFileProvider, observerFactory(Common.Enums.AccountType.Unknown), Enumerable.Empty<Functions.IDbFunction>())
        {
        }

        protected override SQLiteConnection CreateNewConnection(DbConnectionParams dbParams, IDbChangeObserver dbChangeObserver)
        {
            // The "as" cast gives null if the provider returns something other than a
            // SQLiteConnection.
            return connectionProvider.GetApplicationStoreConnection(dbParams, dbChangeObserver) as SQLiteConnection;
        }

        protected override string GetStorageDirectoryName()
        {
            // One fixed application directory is used, not a per-account folder.
            return storageFileProvider.GetApplicationStoreDirectory();
        }

        protected override IEnumerable<string> GetStorageFileNames()
        {
            return storageFileProvider.GetStorageFileNames(DbContextType.ApplicationStore);
        }
    }
}
