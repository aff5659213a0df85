/*
 * Collects SQL keywords, operators and punctuation as constants so that query-building code
 * assembles statements from shared tokens rather than scattered literals. Keywords carry no
 * surrounding spaces, so callers join them with WhiteSpace or their own separators. Identifier
 * quoting uses square brackets, which SQLite accepts. Booleans are written as the integers 1 and
 * 0, because SQLite has no separate boolean type.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Data
{
    public static class SqlStringConstants
    {
        public const string Select = "SELECT";
        public const string From = "FROM";
        public const string Where = "WHERE";
        public const string When = "WHEN";
        public const string Then = "THEN";
        public const string Else = "ELSE";
        public const string Case = "CASE";
        public const string Count = "COUNT";
        public const string End = "END";
        public const string OrderBy = "ORDER BY";
        public const string Null = "NULL";
        /// <summary>
        /// A comparison such as [Flag] = 1 matches rows stored as true, because the SQLite boolean
        /// is just the integer.
        /// </summary>
        public const string True = "1";
        public const string False = "0";
        public const string Is = "IS";
        public const string IsNot = "IS NOT";
        public const string In = "IN";

        public const string Like = "LIKE";
        public const string LikeAnyStringWildcard = "%";
        public const string LikeSingleCharacterWildcard = "_";
        /// <summary>
        /// Used with LikeClauseEscapeCharacter, so a search for the literal text "50%_off" becomes
        /// LIKE '50\%\_off' ESCAPE '\' and the wildcard characters match only themselves.
        /// </summary>
        public const string Escape = "ESCAPE";
        public const string Equal = "=";
        public const string NotEqual = "<>";

        public const string GreaterThan = ">";
        public const string GreaterThanEqual = ">=";
        public const string LessThan = "<";
        public const string LessThanEqual = "<=";

        public const string And = "AND";
        public const string Or = "OR";

        public const string Asc = "ASC";
        public const string Desc = "DESC";

        public const string InsertInto = "INSERT INTO";
        public const string Values = "VALUES";

        public const string Delete = "DELETE";

        public const string Update = "UPDATE";
        public const string Set = "SET";

        public const char StatementEnd = ';';
        public const char WhiteSpace = ' ';
        public const char LikeClauseEscapeCharacter = '\\';
        /// <summary>
        /// Wrapping names in brackets, for example [Order], lets column and table names that clash
        /// with keywords appear in generated SQL.
        /// </summary>
        public const string ColumnNamePrefix = "[";
        public const string ColumnNameSuffix = "]";

        public const string TableNamePrefix = "[";
        public const string TableNameSuffix = "]";

        public const char OpenBracket = '(';
        public const char CloseBracket = ')';
        public const char Comma = ',';
        public const char Quote = '\'';

        public const string BitwiseAnd = "&";
        public const string BitwiseOr = "|";
        public const string Limit = "LIMIT";
        /// <summary>
        /// SQLite function returning the rowid of the most recent successful INSERT on the same
        /// connection, so it is only meaningful on the connection that did the insert.
        /// </summary>
        public const string LastInsertRowId = "last_insert_rowid()";
        public const string Lower = "LOWER";
        public const string Not = "NOT";
        public const string GroupBy = "GROUP BY";
        public const string HavingCount = "HAVING COUNT";
        public const string Distinct = "DISTINCT";
        /// <summary>
        /// The escape character is listed first; a caller that escapes by replacing each entry in
        /// turn must escape the backslash before % and _, or the backslashes it has just added
        /// would be escaped again.
        /// </summary>
        public static readonly IEnumerable<string> LikeClauseSpecialCharacters = new List<string> { "\\", "%", "_" };
    }
}
