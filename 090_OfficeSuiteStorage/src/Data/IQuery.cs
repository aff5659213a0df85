/*
 * A query description made of filter expressions, sort metadata and an optional projection, with
 * terminal operations and the repository the query is bound to.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

namespace OfficeSuite.Storage.Data
{
    public interface IQuery<TSource>
    {
        IEnumerable<Expression> FilterExpressions { get; }

        IEnumerable<SortExpressionMetadata> SortExpressions { get; }

        Expression SelectExpression { get; }

        List<TSource> ToList();

        TSource First();

        TSource FirstOrDefault();

        TSource Single();

        TSource SingleOrDefault();

        void Delete();

        int Count();

        IQuery<TSource> Union(IQuery<TSource> query);

        IDbRepository<TSource> Repository { get; }
    }
}
