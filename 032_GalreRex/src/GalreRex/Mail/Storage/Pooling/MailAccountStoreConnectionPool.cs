/*
 * Connection pool bound to one mail account. It opens SQLite connections through the connection
 * provider for that account's mail database context. It also points the base pool at the account's
 * storage folder and the mail storage file names. The change observer is built once in the
 * constructor, by calling the factory with AccountType.Mail. When a connection is disposed while
 * still open, each database key in MailAccountDatabases other than main is detached, after the
 * base cleanup has run.
 */
using OfficeSuite.Mail.Storage.Intefaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.Pooling;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data.Functions;
using OfficeSuite.Storage;
using OfficeSuite.Storage.Interfaces;

namespace OfficeSuite.Mail.Storage.Pooling
{
    internal class MailAccountStoreConnectionPool : DbConnectionPool, IMailAccountStoreConnectionPool
    {
        private readonly Account account;

        public MailAccountStoreConnectionPool(Account account,
            ILogger logger,
            IDbConnectionProvider connectionProvider,
            IStorageFileProvider storageFileProvider,
            Func<AccountType,IDbChangeObserver> observerFactory,
            IEnumerable<IDbFunction> functions
            )
            : base(
                  logger,
                  connectionProvider,
                  storageFileProvider,
                  observerFactory(AccountType.Mail),
                  functions
                  )
        {
            this.account = account;
        }

        protected override void OnConnectionDisposing(SQLiteConnection connection)
        {
            base.OnConnectionDisposing(connection);

            // Detaching needs an open connection, so a closed connection skips this step. SQLite
            // does not allow detaching main, so it is left out.
            if (connection.State == ConnectionState.Open)
            {
                foreach (var dbItem in OfficeSuite.Organizer.Storage.DatabaseDefinitions.MailAccountDatabases.Keys)
                {
                    if (dbItem != "main")
                    {
                        // Each key is placed directly into the DETACH statement as the schema
                        // name.
                        using (var command = new SQLiteCommand("DETACH " + dbItem + ";", connection))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        protected override SQLiteConnection CreateNewConnection(
            DbConnectionParams dbParams, IDbChangeObserver dbChangeObserver)
        {
                // The as-cast yields null if the provider returns a connection that is not a
                // SQLiteConnection.
                return connectionProvider.GetAccountStoreConnection(
                        account, DbContextType.MailAccountDatabases, dbParams, dbChangeObserver) as SQLiteConnection;
        }

        protected override string GetStorageDirectoryName()
        {
            return storageFileProvider.GetFolderFullPath(account);
        }

        protected override IEnumerable<string> GetStorageFileNames()
        {
            return storageFileProvider.GetStorageFileNames(DbContextType.MailAccountDatabases);
        }
    }
}
