/*
 * Query state after an OrderBy. ThenBy and ThenByDescending append further sort keys in call
 * order, change this instance and return it, and Select turns the query into a projection.
 */
using System;
using System.Linq.Expressions;

namespace OfficeSuite.Storage.Data
{
    public class OrderedQuery<TSource> : BaseQuery<TSource>
    {
        public OrderedQuery()
        {
        }

        /// <summary>
        /// Copies the source query's filters, sort keys and repository into this instance's lists.
        /// </summary>
        public OrderedQuery(IQuery<TSource> query)
        {
            filterExpressions.AddRange(query.FilterExpressions);
            sortExpressions.AddRange(query.SortExpressions);
            Repository = query.Repository;
        }

        public OrderedQuery<TSource> ThenBy<TKey>(Expression<Func<TSource, TKey>> predicate)
        {
            sortExpressions.Add(new SortExpressionMetadata
            {
                Expression = predicate,
                SortDirection = Framework.SortDirection.Ascending
            });
            return this;
        }

        public OrderedQuery<TSource> ThenByDescending<TKey>(Expression<Func<TSource, TKey>> predicate)
        {
            sortExpressions.Add(new SortExpressionMetadata
            {
                Expression = predicate,
                SortDirection = Framework.SortDirection.Descending
            });
            return this;
        }

        /// <summary>
        /// Repository must be non-null here, because its mapping for TSource supplies the table
        /// name.
        /// </summary>
        public SelectQuery<TKey> Select<TKey>(Expression<Func<TSource, TKey>> selector)
        {
            var tableName = Repository.EntityMapProvider.GetMapping(typeof(TSource)).Table;

            // The projection keeps the filters and sort order and gets a DefaultDbRepository for
            // TKey over the same table and executor.
            return new SelectQuery<TKey>(tableName, selector)
            {
                FilterExpressions = FilterExpressions,
                SortExpressions = SortExpressions,
                SelectExpression = selector,
                Repository = Repository != null ? new DefaultDbRepository<TKey>(tableName, Repository?.QueryExecutor) : (IDbRepository<TKey>)null
            };
        }
    }
}
