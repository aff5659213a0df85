/*
 * Provides a case-insensitive string collation and a LINQ to DB marker method that emits a COLLATE
 * clause in generated SQL.
 */
namespace OfficeSuite.Organizer.Storage
{
    using LinqToDB;
    using System;
    using System.Globalization;
    using System.Linq.Expressions;

    public class UnicodeNoCaseSqlCollation
    {
        public const string Name = "UNICODE_NO_CASE";

        /// <summary>
        /// Returns a negative value, zero or a positive value, comparing ordinally while ignoring
        /// case. For example, "abc" and "ABC" compare as 0.
        /// </summary>
        public static int Compare(string x, string y)
        {
            return string.Compare(x, y, CultureInfo.InvariantCulture, CompareOptions.OrdinalIgnoreCase);
        }
    }

    public static class SqlStringExtensions
    {
        /// <summary>
        /// LINQ to DB translates calls into "item collate collation" in SQL, so the method body
        /// only runs if it is called outside a query.
        /// </summary>
        [Sql.Expression("{0} collate {1}", Precedence = 100)]
        public static Expression Collate(this string item, string collation)
        {
            throw new NotSupportedException();
        }
    }
}
