using OfficeSuite.Storage.Data;

namespace OfficeSuite.Storage.Interfaces
{
    /// <summary>
    /// Hands out connections as handles, chosen by DbConnectionParams.
    /// </summary>
    public interface IDbConnectionPool
    {
        /// <summary>
        /// Returns opened database connection
        /// </summary>
        /// <returns></returns>
        IConnectionReleaseHandle GetConnectionHandle(DbConnectionParams dbParams);

        void CloseAllConnections();
    }
}
