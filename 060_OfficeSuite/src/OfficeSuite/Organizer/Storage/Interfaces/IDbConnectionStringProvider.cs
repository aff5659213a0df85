/*
 * Builds connection strings for a file path, for an account's store of a given kind, or for the
 * application store.
 */
using System;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Storage;
using System.Data.SQLite;

namespace OfficeSuite.Organizer.Storage.Interfaces
{
    public interface IDbConnectionStringProvider
    {
        string GetConnectionString(string path, DbConnectionParams connParams);

        /// <summary>
        /// The nullable callback receives an SQLiteConnectionStringBuilder, so the caller can
        /// adjust connection settings; the other overload has no such hook.
        /// </summary>
        string GetAccountStoreConnectionString(Account account, DbContextType accountStore, DbConnectionParams connParams, Action<SQLiteConnectionStringBuilder>? options);

        string GetAccountStoreConnectionString(Account account, DbContextType accountStore, DbConnectionParams connParams);

        string GetApplicationStoreConnectionString(DbConnectionParams connParams);
    }
}
