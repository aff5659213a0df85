namespace QuareFen.Storage.SQLite
{
    /// <summary>
    /// Builds the connection string that opens a database file.
    /// </summary>
    public interface IDbConnectionStringBuilder
    {
        string GetConnectionString(string databaseFile, ConnectionOptions options);
    }
}
