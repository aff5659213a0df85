/*
 * Provides the calendar-index connection pool for a single account. It reuses the pooling logic of
 * DbConnectionPool and overrides only three things: how a new SQLite connection is opened, which
 * folder holds the storage, and which files belong to it. The constructor obtains the Calendar
 * change observer once and hands it to the base class along with the functions. After that, each
 * new connection, the folder and the file list are all tied to the stored account and to
 * DbContextType.CalendarIndex.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Functions;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.Pooling;
using OfficeSuite.Storage;
using OfficeSuite.Storage.Interfaces;
using System;
using System.Collections.Generic;
using System.Data.SQLite;


namespace OfficeSuite.Calendar.Storage.Persistance
{
    class CalendarAccountIndexStoreConnectionPool : DbConnectionPool, ICalendarAccountIndexStoreConnectionPool
    {
        private readonly Organizer.Common.Data.Account account;

        public CalendarAccountIndexStoreConnectionPool(
            Account account,
            ILogger logger,
            IDbConnectionProvider connectionProvider,
            IStorageFileProvider storageFileProvider,
            Func<Organizer.Common.Enums.AccountType, IDbChangeObserver> observerFactory,
            IEnumerable<IDbFunction> functions) : base(logger, connectionProvider, storageFileProvider, observerFactory(Organizer.Common.Enums.AccountType.Calendar), functions)
        {
            this.account = account;
        }

        protected override SQLiteConnection? CreateNewConnection(DbConnectionParams dbParams, IDbChangeObserver dbChangeObserver)
        {
            // The as cast yields null when the provider returns a connection that is not an
            // SQLiteConnection, which the nullable return type allows.
            return connectionProvider.GetAccountStoreConnection(account, DbContextType.CalendarIndex, dbParams, dbChangeObserver) as SQLiteConnection;
        }

        protected override string GetStorageDirectoryName()
        {
            return storageFileProvider.GetFolderFullPath(account);
        }

        protected override IEnumerable<string> GetStorageFileNames()
        {
            // File names depend only on the context type; the account affects just the folder.
            return storageFileProvider.GetStorageFileNames(DbContextType.CalendarIndex);
        }
    }
}
