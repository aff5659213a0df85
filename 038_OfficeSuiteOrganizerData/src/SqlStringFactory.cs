/*
 * Builds SQL text for a SQLite store by appending bracketed identifiers, keywords and numbered
 * parameter placeholders to a StringBuilder. Each Create method assembles one complete statement
 * from the StringBuilder extension methods below and returns it. Placeholders come from
 * DataCommand.GetParameterName and are numbered from 0 in the order the caller must bind values.
 * The enum-to-operator methods turn query options into SQL operator text and throw
 * NotSupportedException for any value they do not list. The escape methods serve values written
 * straight into the SQL as literals instead of being bound, as AppendLike does.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Data
{
    public static class SqlStringFactory
    {
        // The names QueryStringBuilder reads the SQL words and characters of SqlStringConstants under.
        public const char Space = SqlStringConstants.WhiteSpace;
        public const char OpeningBracket = SqlStringConstants.OpenBracket;
        public const char ClosingBracket = SqlStringConstants.CloseBracket;
        public const char SingleQuote = SqlStringConstants.Quote;
        public const string From = SqlStringConstants.From;
        public const string Where = SqlStringConstants.Where;
        public const string Lower = SqlStringConstants.Lower;
        public const string Not = SqlStringConstants.Not;
        public const string In = SqlStringConstants.In;
        public const string Limit = SqlStringConstants.Limit;

        /// <summary>
        /// Maps a comparison option to its SQL operator; for example MatchOperator.GreaterThanEqual
        /// gives &gt;=. Any value outside the six listed cases throws NotSupportedException, so a
        /// new enum member needs a case here.
        /// </summary>
        public static string GetMatchOperatorString(MatchOperator matchOperator)
        {
            switch (matchOperator)
            {
                case MatchOperator.Equal:
                    return "=";
                case MatchOperator.NotEqual:
                    return "<>";
                case MatchOperator.GreaterThan:
                    return ">";
                case MatchOperator.GreaterThanEqual:
                    return ">=";
                case MatchOperator.LessThan:
                    return "<";
                case MatchOperator.LessThanEqual:
                    return "<=";
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Only Equal and NotEqual are defined for case-insensitive matching, and they produce the
        /// same text as the case-sensitive overload; every other value throws
        /// NotSupportedException.
        /// </summary>
        public static string GetMatchOperatorString(CaseInsensitiveMatchOperator matchOperator)
        {
            switch (matchOperator)
            {
                case CaseInsensitiveMatchOperator.Equal:
                    return "=";
                case CaseInsensitiveMatchOperator.NotEqual:
                    return "<>";
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gives the keyword that joins conditions with no surrounding spaces, so the caller
        /// supplies the padding.
        /// </summary>
        public static string GetLogicalOperatorString(LogicalOperator logicalOperator)
        {
            switch (logicalOperator)
            {
                case LogicalOperator.And:
                    return "AND";
                case LogicalOperator.Or:
                    return "OR";
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gives the ORDER BY direction keyword; other values throw NotSupportedException.
        /// </summary>
        public static string GetSortDirectionString(SortDirection sortDirection)
        {
            switch (sortDirection)
            {
                case SortDirection.Ascending:
                    return "ASC";
                case SortDirection.Descending:
                    return "DESC";
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gives SQL's bitwise operator, &amp; or |, for flag tests; other values throw
        /// NotSupportedException.
        /// </summary>
        public static string GetBitwiseOperatorString(BitwiseOperator bitwiseOperator)
        {
            switch (bitwiseOperator)
            {
                case BitwiseOperator.And:
                    return "&";
                case BitwiseOperator.Or:
                    return "|";
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example
        /// it's becomes it''s. Null and empty input are returned unchanged.
        /// </summary>
        public static string EscapeSqlString(string str)
        {
            return string.IsNullOrEmpty(str) ? str : str.Replace("'", "''");
        }

        /// <summary>
        /// Puts a backslash before every occurrence of each character in
        /// SqlStringConstants.LikeClauseSpecialCharacters, matching the ESCAPE clause that
        /// AppendLike writes. Replace is called on the value itself, so a null value throws unless
        /// the list is empty.
        /// </summary>
        public static string EscapeLikeClauseString(string strValue)
        {
            foreach (string specialCharacter in SqlStringConstants.LikeClauseSpecialCharacters)
            {
                strValue = strValue.Replace(specialCharacter, $"\\{specialCharacter}");
            }
            return strValue;
        }

        /// <summary>
        /// Inserts every listed column, with one parameter per column in list order, so the caller
        /// binds column i's value to parameter i. For table Notes and columns Id and Title the text
        /// is INSERT INTO [Notes] ([Id], [Title]) VALUES (...); with the names of parameters 0 and
        /// 1 inside the last parentheses.
        /// </summary>
        public static string CreateInsert(string tableName, IReadOnlyList<string> columnNames, bool isAutoIncrement)
        {
            var builder = new StringBuilder();

            builder.Append("INSERT INTO");
            builder.AppendTableName(tableName, true, true);

            builder.Append('(');
            // The flags only control padding around the list; the separators between columns are
            // always a comma and a space.
            builder.AppendColumnNames(columnNames, false, false);
            builder.Append(')');

            builder.Append(' ');
            builder.Append("VALUES");
            builder.AppendInParamsList(columnNames.Count, true);
            builder.Append(';');

            // For auto-increment tables a second statement follows in the same text, so running
            // the command as a scalar returns the row id SQLite gave the new row.
            if (isAutoIncrement)
            {
                builder.Append("SELECT");
                builder.Append(' ');
                builder.Append("last_insert_rowid()");
                builder.Append(';');
            }

            return builder.ToString();
        }

        /// <summary>
        /// Deletes every row whose id column is in a list of paramsCount parameters, bound in order
        /// from parameter 0. A count of 0 writes an empty IN ().
        /// </summary>
        public static string CreateDeleteById(string tableName, int paramsCount, string idColumnName = "Id")
        {
            var builder = new StringBuilder();

            builder.Append("DELETE");
            builder.Append(' ');
            builder.Append("FROM");
            builder.AppendTableName(tableName, true, true);
            builder.Append("WHERE");
            builder.AppendColumnName(idColumnName, true, true);
            builder.Append("IN");
            builder.AppendInParamsList(paramsCount, true);
            builder.Append(';');

            return builder.ToString();
        }

        /// <summary>
        /// Builds a one-parameter query that yields 0 when the content column of the matching row
        /// is NULL and 1 otherwise; if no row matches, it yields no row at all. paramsCount is
        /// always 1, for callers that prepare the command with that count.
        /// </summary>
        public static string CreateHasContent(string tableName, string contentColumnName, string whereColumnName, out int paramsCount)
        {
            paramsCount = 1;

            // 200 is only the starting capacity; the builder grows if the names are longer.
            var builder = new StringBuilder(200);

            builder.Append("SELECT");
            builder.Append(' ');
            builder.Append("CASE");
            builder.Append(' ');
            builder.Append("WHEN");
            builder.AppendColumnName(contentColumnName, true, true);
            // AppendIsNull writes no leading space, so it relies on the trailing space
            // AppendColumnName has just written.
            builder.AppendIsNull();
            builder.Append(' ');
            builder.Append("THEN");
            builder.Append(' ');
            builder.Append("0");
            builder.Append(' ');
            builder.Append("ELSE");
            builder.Append(' ');
            builder.Append("1");
            builder.Append(' ');
            builder.Append("END");
            builder.Append(' ');
            builder.Append("FROM");
            builder.AppendTableName(tableName, true, true);
            builder.Append("WHERE");
            builder.AppendColumnName(whereColumnName, true, true);
            builder.Append('=');
            builder.Append(DataCommand.GetParameterName(0));
            builder.Append(';');

            return builder.ToString();
        }

        /// <summary>
        /// Selects only the id column of every row, with no filter or ordering.
        /// </summary>
        public static string CreateSelectAllIds(string tableName, string idColumnName)
        {
            var builder = new StringBuilder();

            builder.Append("SELECT");
            builder.AppendColumnName(idColumnName, true, true);
            builder.Append("FROM");
            builder.AppendTableName(tableName, true, true);
            builder.Append(';');

            return builder.ToString();
        }

        /// <summary>
        /// Selects the listed columns of every row; the reader's column order follows the list
        /// order.
        /// </summary>
        public static string CreateSelectAll(string tableName, IReadOnlyList<string> columnNames)
        {
            var builder = new StringBuilder();

            builder.Append("SELECT");
            builder.AppendColumnNames(columnNames, true, true);
            builder.Append("FROM");
            builder.AppendTableName(tableName, true, true);
            builder.Append(';');

            return builder.ToString();
        }

        /// <summary>
        /// Selects the listed columns of the rows where columnName equals parameter 0, the only
        /// value to bind.
        /// </summary>
        public static string CreateSelectWhereColumnEqualsValue(string tableName, IReadOnlyList<string> columnNames, string columnName)
        {
            var builder = new StringBuilder();

            builder.Append("SELECT");
            builder.AppendColumnNames(columnNames, true, true);
            builder.Append("FROM");
            builder.AppendTableName(tableName, true, true);
            builder.Append("WHERE");
            builder.AppendColumnName(columnName, true, true);
            builder.Append('=');
            builder.Append(' ');
            builder.Append(DataCommand.GetParameterName(0));
            builder.Append(';');

            return builder.ToString();
        }

        /// <summary>
        /// Selects the rows where columnName is NULL; there are no parameters to bind.
        /// </summary>
        public static string CreateSelectWhereColumnIsNull(string tableName, IReadOnlyList<string> columnNames, string columnName)
        {
            var builder = new StringBuilder();

            builder.Append("SELECT");
            builder.AppendColumnNames(columnNames, true, true);
            builder.Append("FROM");
            builder.AppendTableName(tableName, true, true);
            builder.Append("WHERE");
            builder.AppendColumnName(columnName, true, true);
            builder.AppendIsNull();
            builder.Append(';');

            return builder.ToString();
        }

        /// <summary>
        /// The IN list holds paramsCount parameters numbered from 0, so the caller binds one value
        /// per parameter in order.
        /// </summary>
        public static string CreateSelectWhereIn(string tableName, IReadOnlyList<string> columnNames, string whereColumnName, int paramsCount)
        {
            var builder = new StringBuilder();

            builder.Append("SELECT");
            builder.AppendColumnNames(columnNames, true, true);
            builder.Append("FROM");
            builder.AppendTableName(tableName, true, true);
            builder.Append("WHERE");
            builder.AppendColumnName(whereColumnName, true, true);
            builder.Append("IN");
            builder.AppendInParamsList(paramsCount, true);
            builder.Append(';');

            return builder.ToString();
        }

        /// <summary>
        /// Writes the values themselves into the IN list instead of parameters, so nothing is bound
        /// and the text differs for each distinct list; values 3 and 7 give IN (3, 7). An empty
        /// list gives IN ().
        /// </summary>
        public static string CreateSelectWhereInValueList(
            string tableName, IReadOnlyList<string> columnNames, string whereColumnName, IReadOnlyList<ulong> values)
        {
            var builder = new StringBuilder();

            builder.Append("SELECT");
            builder.AppendColumnNames(columnNames, true, true);
            builder.Append("FROM");
            builder.AppendTableName(tableName, true, true);
            builder.Append("WHERE");
            builder.AppendColumnName(whereColumnName, true, true);
            builder.Append("IN");
            builder.AppendInValues(values, true);
            builder.Append(';');

            return builder.ToString();
        }

        /// <summary>
        /// Updates one column of the row with a given id. Parameter 0 is the new value and
        /// parameter 1 is the id, so binding them the other way round writes the id into the
        /// column.
        /// </summary>
        public static string CreateUpdateCommand(string tableName, string column, string idColumnName = "Id")
        {
            var builder = new StringBuilder();

            builder.Append("UPDATE");
            builder.AppendTableName(tableName, true, true);
            builder.Append("SET");
            builder.AppendColumnName(column, true, true);
            builder.Append('=');
            builder.Append(' ');
            builder.Append(DataCommand.GetParameterName(0));
            builder.Append(' ');
            builder.Append("WHERE");
            builder.AppendColumnName(idColumnName, true, true);
            builder.Append('=');
            builder.Append(' ');
            builder.Append(DataCommand.GetParameterName(1));
            builder.Append(';');

            return builder.ToString();
        }

        /// <summary>
        /// Square brackets are identifier quotes in SQLite, so names that are keywords or contain
        /// spaces still parse.
        /// </summary>
        public static void AppendColumnName(this StringBuilder builder, string columnName, bool leadingWhiteSpace = true, bool trailingWhitespace = true)
        {
            if (leadingWhiteSpace)
            {
                builder.Append(' ');
            }

            builder.Append('[');
            builder.Append(columnName);
            builder.Append(']');

            if (trailingWhitespace)
            {
                builder.Append(' ');
            }
        }

        /// <summary>
        /// Pads FROM on both sides, unlike the Create methods above, which append the bare keyword
        /// after a name that already ends in a space.
        /// </summary>
        public static void AppendFrom(this StringBuilder builder)
        {
            builder.Append(' ');
            builder.Append("FROM");
            builder.Append(' ');
        }

        public static void AppendWhere(this StringBuilder builder)
        {
            builder.Append(' ');
            builder.Append("WHERE");
            builder.Append(' ');
        }

        /// <summary>
        /// Always pads both sides; the overload with flags lets the caller choose each side.
        /// </summary>
        public static void AppendAnd(this StringBuilder builder)
        {
            builder.Append(' ');
            builder.Append("AND");
            builder.Append(' ');
        }

        public static void AppendOr(this StringBuilder builder)
        {
            builder.Append(' ');
            builder.Append("OR");
            builder.Append(' ');
        }

        /// <summary>
        /// Same bracketing and padding rules as AppendColumnName, applied to a table name.
        /// </summary>
        public static void AppendTableName(this StringBuilder builder, string tableName, bool leadingWhiteSpace = true, bool trailingWhitespace = true)
        {
            if (leadingWhiteSpace)
            {
                builder.Append(' ');
            }

            builder.Append('[');
            builder.Append(tableName);
            builder.Append(']');

            if (trailingWhitespace)
            {
                builder.Append(' ');
            }
        }

        /// <summary>
        /// Writes a schema-qualified name as [schema].[table]; unlike the one-name overload, both
        /// padding flags must be given.
        /// </summary>
        public static void AppendTableName(this StringBuilder builder, string schemaName, string tableName, bool leadingWhiteSpace, bool trailingWhitespace)
        {
            if (leadingWhiteSpace)
            {
                builder.Append(' ');
            }

            builder.Append('[');
            builder.Append(schemaName);
            builder.Append(']');
            builder.Append('.');
            builder.Append('[');
            builder.Append(tableName);
            builder.Append(']');

            if (trailingWhitespace)
            {
                builder.Append(' ');
            }
        }

        /// <summary>
        /// Writes IS NULL with no spaces around it; callers put a space before it, as
        /// AppendColumnIsNull does through AppendColumnName's trailing space.
        /// </summary>
        public static void AppendIsNull(this StringBuilder builder)
        {
            builder.Append("IS");
            builder.Append(' ');
            builder.Append("NULL");
        }

        /// <summary>
        /// Follows the same spacing rule as AppendIsNull.
        /// </summary>
        public static void AppendIsNotNull(this StringBuilder builder)
        {
            builder.Append("IS");
            builder.Append(' ');
            builder.Append("NOT");
            builder.Append(' ');
            builder.Append("NULL");
        }

        /// <summary>
        /// AppendColumnNames, AppendInParamsList and AppendInValues use this as their list
        /// separator and always pass true.
        /// </summary>
        public static void AppendComma(this StringBuilder builder, bool trailingWhitespace)
        {
            builder.Append(',');

            if (trailingWhitespace)
            {
                builder.Append(' ');
            }
        }

        /// <summary>
        /// Writes the names as a bracketed, comma-separated list; Id and Title become [Id],
        /// [Title]. An empty list writes only the optional spaces.
        /// </summary>
        public static void AppendColumnNames(this StringBuilder builder, IReadOnlyList<string> columnNames, bool leadingWhiteSpace = true, bool trailingWhitespace = true)
        {
            int columnCount = columnNames.Count;

            if (leadingWhiteSpace)
            {
                builder.Append(' ');
            }

            for (int i = 0; i < columnCount; i++)
            {
                builder.Append('[');
                builder.Append(columnNames[i]);
                builder.Append(']');

                // The comma goes between names only, so the last name is followed by nothing or by
                // the single trailing space.
                if (i + 1 < columnCount)
                {
                    builder.AppendComma(trailingWhitespace: true);
                }
            }

            if (trailingWhitespace)
            {
                builder.Append(' ');
            }
        }

        /// <summary>
        /// Writes a parenthesised list of paramsCount placeholders numbered 0 to paramsCount - 1;
        /// for 3 it holds the names of parameters 0, 1 and 2 separated by commas. No trailing space
        /// is written, so the caller appends what follows, usually the semicolon.
        /// </summary>
        public static void AppendInParamsList(this StringBuilder builder, int paramsCount, bool leadingWhiteSpace)
        {
            if (leadingWhiteSpace)
            {
                builder.Append(' ');
            }

            builder.Append('(');

            for (int i = 0; i < paramsCount; i++)
            {
                builder.Append(DataCommand.GetParameterName(i));

                if (i < paramsCount - 1)
                {
                    builder.AppendComma(trailingWhitespace: true);
                }
            }

            builder.Append(')');
        }

        /// <summary>
        /// Each value goes through StringBuilder.Append, so its text form lands in the SQL
        /// unquoted; this suits numbers such as the ulong ids passed by
        /// CreateSelectWhereInValueList.
        /// </summary>
        public static void AppendInValues<TValue>(this StringBuilder builder, IReadOnlyList<TValue> values, bool leadingWhiteSpace)
        {
            if (leadingWhiteSpace)
            {
                builder.Append(' ');
            }

            builder.Append('(');

            for (int i = 0; i < values.Count(); i++)
            {
                builder.Append(values[i]);

                if (i < values.Count() - 1)
                {
                    builder.AppendComma(trailingWhitespace: true);
                }
            }

            builder.Append(')');
        }

        /// <summary>
        /// Counts the rows that match three values, bound in this order: parameter 0 to the summary
        /// id column, 1 to the media type column and 2 to the media subtype column. paramsCount is
        /// always 3.
        /// </summary>
        public static string CreateHasPart(string tableName, string idColumnName, string summaryIdColumnName, string contentMediaTypeColumnName, string contentMediaSubTypeColumnName, out int paramsCount)
        {
            paramsCount = 3;

            var builder = new StringBuilder(200);

            builder.Append("SELECT");
            builder.Append(' ');
            builder.Append("COUNT");
            builder.Append('(');
            builder.AppendColumnName(idColumnName, false, false);
            builder.Append(')');

            // The padded keyword helpers supply the spaces here, so the names are appended without
            // their own padding.
            builder.AppendFrom();
            builder.AppendTableName(tableName, false, false);
            builder.AppendWhere();
            builder.AppendColumnName(summaryIdColumnName, false, true);
            builder.Append('=');
            builder.Append(DataCommand.GetParameterName(0));
            builder.AppendAnd();
            builder.AppendColumnName(contentMediaTypeColumnName, false, true);
            builder.Append('=');
            builder.Append(DataCommand.GetParameterName(1));
            builder.AppendAnd();
            builder.AppendColumnName(contentMediaSubTypeColumnName, false, true);
            builder.Append('=');
            builder.Append(DataCommand.GetParameterName(2));
            builder.Append(';');

            return builder.ToString();
        }

        /// <summary>
        /// Shorthand for AppendColumnMatchesParameter with MatchOperator.Equal.
        /// </summary>
        public static void AppendColumnEqualsParameter(this StringBuilder builder, string columnName, int parameterIndex, bool leadingWhiteSpace = true, bool trailingWhitespace = true)
        {
            AppendColumnMatchesParameter(builder, columnName, parameterIndex, MatchOperator.Equal, leadingWhiteSpace, trailingWhitespace);
        }

        public static void AppendColumnNotEqualsParameter(this StringBuilder builder, string columnName, int parameterIndex, bool leadingWhiteSpace, bool trailingWhitespace)
        {
            AppendColumnMatchesParameter(builder, columnName, parameterIndex, MatchOperator.NotEqual, leadingWhiteSpace, trailingWhitespace);
        }

        /// <summary>
        /// Writes the column, operator and parameter; column Title, index 2 and GreaterThan give
        /// [Title] &gt; followed by parameter 2's name. An unsupported operator throws after the
        /// column has already been appended, which leaves the builder holding partial text.
        /// </summary>
        public static void AppendColumnMatchesParameter(this StringBuilder builder, string columnName, int parameterIndex, MatchOperator matchOperator, bool leadingWhiteSpace, bool trailingWhitespace)
        {
            if (leadingWhiteSpace)
            {
                builder.Append(' ');
            }

            builder.AppendColumnName(columnName, false, true);
            builder.Append(SqlStringFactory.GetMatchOperatorString(matchOperator));
            builder.Append(' ');
            builder.Append(DataCommand.GetParameterName(parameterIndex));

            if (trailingWhitespace)
            {
                builder.Append(' ');
            }
        }

        /// <summary>
        /// Writes [column] IS NULL, with the optional padding outside it.
        /// </summary>
        public static void AppendColumnIsNull(this StringBuilder builder, string columnName, bool leadingWhiteSpace, bool trailingWhitespace)
        {
            if (leadingWhiteSpace)
            {
                builder.Append(' ');
            }

            builder.AppendColumnName(columnName, false, true);
            builder.AppendIsNull();

            if (trailingWhitespace)
            {
                builder.Append(' ');
            }
        }

        public static void AppendColumnIsNotNull(this StringBuilder builder, string columnName, bool leadingWhiteSpace, bool trailingWhitespace)
        {
            if (leadingWhiteSpace)
            {
                builder.Append(' ');
            }

            builder.AppendColumnName(columnName, false, true);
            builder.AppendIsNotNull();

            if (trailingWhitespace)
            {
                builder.Append(' ');
            }
        }

        /// <summary>
        /// Writes the parameter's name followed by IS NULL, with no padding on either side.
        /// </summary>
        public static void AppendParameterIsNull(this StringBuilder builder, int parameterIndex)
        {
            builder.Append(DataCommand.GetParameterName(parameterIndex));
            builder.Append(' ');
            builder.AppendIsNull();
        }

        /// <summary>
        /// Writes LOWER([column]); paired with AppendLowerParameter, an equality test compares both
        /// sides in lower case.
        /// </summary>
        public static void AppendLowerColumnName(this StringBuilder builder, string columnName, bool leadingWhiteSpace = true, bool trailingWhitespace = true)
        {
            if (leadingWhiteSpace)
            {
                builder.Append(' ');
            }

            builder.Append("LOWER");
            builder.Append('(');
            builder.AppendColumnName(columnName, false, false);
            builder.Append(')');

            if (trailingWhitespace)
            {
                builder.Append(' ');
            }
        }

        public static void AppendLowerParameter(this StringBuilder builder, int parameterIndex, bool leadingWhiteSpace = true, bool trailingWhitespace = true)
        {
            if (leadingWhiteSpace)
            {
                builder.Append(' ');
            }

            builder.Append("LOWER");
            builder.Append('(');
            builder.Append(DataCommand.GetParameterName(parameterIndex));
            builder.Append(')');

            if (trailingWhitespace)
            {
                builder.Append(' ');
            }
        }

        /// <summary>
        /// Unlike the parameterless AppendAnd, the caller chooses whether each side gets a space.
        /// </summary>
        public static void AppendAnd(this StringBuilder builder, bool leadingWhiteSpace, bool trailingWhitespace)
        {
            if (leadingWhiteSpace)
            {
                builder.Append(' ');
            }

            builder.Append("AND");

            if (trailingWhitespace)
            {
                builder.Append(' ');
            }
        }

        public static void AppendOr(this StringBuilder builder, bool leadingWhiteSpace, bool trailingWhitespace)
        {
            if (leadingWhiteSpace)
            {
                builder.Append(' ');
            }

            builder.Append("OR");

            if (trailingWhitespace)
            {
                builder.Append(' ');
            }
        }

        /// <summary>
        /// Writes a LIKE test with the value embedded as a quoted literal instead of a parameter.
        /// The value is escaped for LIKE first and its quotes are doubled after that. The %
        /// wildcards are added around it afterwards so they stay wildcards: Contains gives
        /// '%value%', StartsWith 'value%', EndsWith '%value', and any other operator gives a
        /// pattern with no wildcards.
        /// </summary>
        public static void AppendLike(this StringBuilder builder, string columnName, LikeOperator likeOperator, string value, bool leadingWhiteSpace, bool trailingWhitespace)
        {
            if (leadingWhiteSpace)
            {
                builder.Append(' ');
            }

            builder.AppendColumnName(columnName, false, true);
            builder.Append("LIKE");
            builder.Append(' ');
            builder.Append('\'');

            if (likeOperator == LikeOperator.Contains || likeOperator == LikeOperator.EndsWith)
            {
                builder.Append('%');
            }

            builder.Append(SqlStringFactory.EscapeSqlString(SqlStringFactory.EscapeLikeClauseString(value)));

            if (likeOperator == LikeOperator.Contains || likeOperator == LikeOperator.StartsWith)
            {
                builder.Append('%');
            }

            builder.Append('\'');
            builder.Append(' ');
            // ESCAPE '\' makes SQLite read each backslash that EscapeLikeClauseString inserted as
            // marking the next character as literal.
            builder.Append("ESCAPE");
            builder.Append(' ');
            builder.Append('\'');
            builder.Append('\\');
            builder.Append('\'');

            if (trailingWhitespace)
            {
                builder.Append(' ');
            }
        }

        /// <summary>
        /// Compares the column with LOWER of a bound parameter; no wildcards or escaping are added
        /// here, so any % and backslash escapes must already be in the bound value.
        /// </summary>
        public static void AppendLikeLower(this StringBuilder builder, string columnName, int parameterIndex, bool leadingWhiteSpace = true, bool trailingWhitespace = true)
        {
            if (leadingWhiteSpace)
            {
                builder.Append(' ');
            }

            builder.AppendColumnName(columnName, false, true);
            builder.Append("LIKE");
            builder.Append(' ');
            builder.Append("LOWER");
            builder.Append('(');
            builder.Append(DataCommand.GetParameterName(parameterIndex));
            builder.Append(')');
            builder.Append(' ');
            builder.Append("ESCAPE");
            builder.Append(' ');
            builder.Append('\'');
            builder.Append('\\');
            builder.Append('\'');

            if (trailingWhitespace)
            {
                builder.Append(' ');
            }
        }

        /// <summary>
        /// GROUP BY is one string padded on both sides; the caller appends the grouping columns.
        /// </summary>
        public static void AppendGroupBy(this StringBuilder builder)
        {
            builder.Append(' ');
            builder.Append("GROUP BY");
            builder.Append(' ');
        }

        /// <summary>
        /// Writes HAVING COUNT([column]) and a space, leaving the comparison and its value to the
        /// caller.
        /// </summary>
        public static void AppendHavingCount(this StringBuilder builder, string columnName)
        {
            builder.Append(' ');
            builder.Append("HAVING COUNT");
            builder.Append('(');
            builder.AppendColumnName(columnName, false, false);
            builder.Append(')');
            builder.Append(' ');
        }
    }
}
