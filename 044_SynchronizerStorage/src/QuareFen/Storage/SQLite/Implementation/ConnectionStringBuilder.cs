using System.Data.SQLite;

namespace QuareFen.Storage.SQLite.Implementation
{
    /// <summary>
    /// An SQLite connection string for the file; the file is created on first open.
    /// </summary>
    public class ConnectionStringBuilder : IDbConnectionStringBuilder
    {
        public string GetConnectionString(string databaseFile, ConnectionOptions options)
        {
            return new SQLiteConnectionStringBuilder { DataSource = databaseFile }.ConnectionString;
        }
    }
}
