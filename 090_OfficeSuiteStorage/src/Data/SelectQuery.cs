/*
 * Projection query created by Select that keeps the source table name it was built for.
 */
using System.Linq.Expressions;

namespace OfficeSuite.Storage.Data
{
    public class SelectQuery<TSource> : BaseQuery<TSource>
    {
        private readonly string tableName = string.Empty;

        internal SelectQuery(string tableName, Expression selector)
        {
            this.tableName = tableName;
        }
    }
}
