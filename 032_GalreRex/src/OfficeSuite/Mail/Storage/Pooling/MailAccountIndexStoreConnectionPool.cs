/*
 * Specializes the shared SQLite connection pool for a single mail account. Its overrides supply
 * the account-specific connection, storage folder and file names. The base class receives the
 * logger, the providers, the change observer and the functions. The account given at construction
 * stays fixed for the pool's lifetime and scopes every connection and path the pool reports.
 */
using OfficeSuite.DependencyInjection;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Directories;
using OfficeSuite.Mail.Storage.Factories;
using OfficeSuite.Mail.Storage.Interfaces;
using OfficeSuite.Mail.Storage.Models;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Configuration.Interfaces;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.DbContexts;
using OfficeSuite.Organizer.Storage.Directories;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Factories;
using OfficeSuite.Organizer.Storage.Functions;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.Pooling;
using OfficeSuite.Organizer.Storage.Pooling.Models;
using OfficeSuite.Organizer.Storage.Stores;
using OfficeSuite.OsLang;
using OfficeSuite.Storage;
using OfficeSuite.Storage.Interfaces;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using static OfficeSuite.Organizer.Storage.Pooling.Models.StoreConnectionPool<OfficeSuite.Organizer.Storage.Pooling.Models.ConnectionWrapper>;

namespace OfficeSuite.Mail.Storage.Pooling
{
    internal class MailAccountIndexStoreConnectionPool : DbConnectionPool, IMailAccountIndexStoreConnectionPool
    {
        private readonly Account account;

        /// <summary>
        /// The observer factory is called once, with AccountType.Mail, and its result is passed to
        /// the base pool.
        /// </summary>
        public MailAccountIndexStoreConnectionPool(
            Account account,
            ILogger logger,
            IDbConnectionProvider connectionProvider,
            IStorageFileProvider storageFileProvider,
            Func<AccountType, IDbChangeObserver> observerFactory,
            IEnumerable<IDbFunction> functions)
            : base(logger, connectionProvider, storageFileProvider,
                  observerFactory(AccountType.Mail), functions)
        {
            this.account = account;
        }

        protected override SQLiteConnection CreateNewConnection(DbConnectionParams dbParams, IDbChangeObserver dbChangeObserver)
        {
            // The as cast gives null instead of throwing if the provider returns a connection that
            // is not a SQLiteConnection.
            return connectionProvider.GetAccountStoreConnection(account, DbContextType.MailAccount, dbParams, dbChangeObserver) as SQLiteConnection;
        }

        protected override string GetStorageDirectoryName()
        {
            return storageFileProvider.GetFolderFullPath(account);
        }

        protected override IEnumerable<string> GetStorageFileNames()
        {
            // File names depend only on the context type and not on the account, so the
            // account-specific part comes from the directory.
            return storageFileProvider.GetStorageFileNames(Organizer.Storage.Enums.DbContextType.MailAccount);
        }
    }
}
