namespace OfficeSuite.Storage
{
    /// <summary>
    /// How a pooled or new database connection is to be opened.
    /// </summary>
    public class DbConnectionParams
    {
        public bool ReadOnly { get; set; }
    }
}
