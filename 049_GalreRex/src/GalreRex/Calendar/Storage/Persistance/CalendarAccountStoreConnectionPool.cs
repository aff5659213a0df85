/*
 * Connection pool for one account's calendar store, built on DbConnectionPool. The base class
 * calls these overrides to open connections and find the storage files. The account decides the
 * connection and directory, and the CalendarAccount context type decides the file names.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data.Functions;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.Pooling;
using OfficeSuite.Storage;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Calendar.Storage.Persistance
{
    internal class CalendarAccountStoreConnectionPool : DbConnectionPool, ICalendarAccountStoreConnectionPool
    {
        private readonly Account account;

        /// <summary>
        /// The observer factory is called exactly once, with AccountType.Calendar, and the result
        /// goes to the base class.
        /// </summary>
        public CalendarAccountStoreConnectionPool(Account account, ILogger logger, IDbConnectionProvider connectionProvider, IStorageFileProvider storageFileProvider, 
            Func<AccountType, IDbChangeObserver> observerFactory, IEnumerable<IDbFunction> functions) :
            base(logger, connectionProvider, storageFileProvider, 
                observerFactory(AccountType.Calendar), functions)
        {
            // Assigned only after the base constructor returns, so any override invoked during
            // base construction would see account as null.
            this.account = account;
        }
        
        protected override SQLiteConnection CreateNewConnection(DbConnectionParams dbParams,
            IDbChangeObserver dbChangeObserver)
        {
            // Delegates to the inherited connection provider. The as cast yields null, not an
            // exception, if the provider returns a connection that is not a SQLiteConnection.
            return connectionProvider.GetAccountStoreConnection(account, DbContextType.CalendarAccount, dbParams,
                dbChangeObserver) as SQLiteConnection;
        }

        protected override string GetStorageDirectoryName() => 
            storageFileProvider.GetFolderFullPath(account);

        /// <summary>
        /// File names depend only on the context type, not on the account. The account affects only
        /// the directory.
        /// </summary>
        protected override IEnumerable<string> GetStorageFileNames() => 
            storageFileProvider.GetStorageFileNames(DbContextType.CalendarAccount);
    }
}
