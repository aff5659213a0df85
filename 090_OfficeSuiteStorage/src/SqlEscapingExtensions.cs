namespace OfficeSuite.Storage
{
    /// <summary>
    /// Escaping of names and text that the storage writes into SQL.
    /// </summary>
    public static class SqlEscapingExtensions
    {
        /// <summary>
        /// A column name as a quoted SQL identifier: Key gives "Key".
        /// </summary>
        public static string AsEscapedSQLParameterName(this string name)
            => "\"" + name.Replace("\"", "\"\"") + "\"";

        /// <summary>
        /// Text for use between single quotes in SQL: each quote is doubled.
        /// </summary>
        public static string AsEscapedSqlString(this string value)
            => value.Replace("'", "''");
    }
}
