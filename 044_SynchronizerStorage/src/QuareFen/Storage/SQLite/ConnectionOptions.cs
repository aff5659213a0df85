namespace QuareFen.Storage.SQLite
{
    /// <summary>
    /// How a database file is opened.
    /// </summary>
    public enum ConnectionOptions
    {
        Default = 0
    }
}
