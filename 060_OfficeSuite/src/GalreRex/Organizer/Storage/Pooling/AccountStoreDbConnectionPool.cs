/*
 * Provides a connection pool bound to one account at construction, whose new connections open that
 * account's store with the parameters the caller supplies.
 */
using System.Data.SQLite;

using GalreRex.Organizer.Storage.Entities;
using GalreRex.Organizer.Storage.Interfaces;
using GalreRex.Framework;
using GalreRex.Storage;

namespace GalreRex.Organizer.Storage.Pooling
{
    public class AccountStoreDbConnectionPool : DbConnectionPool, IAccountStoreConnectionPool
    {
        private readonly Account account;

        public AccountStoreDbConnectionPool(Account account, ILogger logger, IDbConnectionProvider connectionProvider) : base(logger, connectionProvider)
        {
            this.account = account;
        }

        /// <summary>
        /// The as cast returns null rather than throwing if the provider hands back a connection
        /// that is not a SQLiteConnection.
        /// </summary>
        protected override SQLiteConnection CreateNewConnection(DbConnectionParams dbParams)
        {
            return connectionProvider.GetAccountStoreConnection(account, dbParams) as SQLiteConnection;
        }
    }
}
