/*
 * Supplies database connections for an account's store of a given kind, for an arbitrary path, or
 * for the application store; connection parameters are optional except for the application store.
 */
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Storage;
using System.Data.Common;

namespace OfficeSuite.Organizer.Storage.Interfaces
{
    public interface IDbConnectionProvider
    {
        DbConnection GetAccountStoreConnection(Account account, DbContextType dbContextType, DbConnectionParams connParams = null);

        DbConnection GetConnection(string path, DbConnectionParams connParams = null);

        DbConnection GetApplicationStoreConnection(DbConnectionParams connParams);
    }
}
