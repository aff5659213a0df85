namespace QuareFen.Storage.SQLite
{
    /// <summary>
    /// Opens a new database context on each call; the caller disposes it.
    /// </summary>
    public interface IDbContextFactory<out T>
    {
        T Create();
    }
}
