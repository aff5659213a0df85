/*
 * Adds a Match extension that turns a full-text search string into an SQLite MATCH query over a
 * LINQ to DB table.
 */
using LinqToDB;
using LinqToDB.DataProvider.SQLite;
using OfficeSuite.Storage;
using System.Linq;

public static partial class Extensions
{
    public static IQueryable<TEntity> Match<TEntity>(this ITable<TEntity> table, string content) where TEntity : class
    {
        return Sql.Ext.SQLite().MatchTable(table, content);
    }
}
