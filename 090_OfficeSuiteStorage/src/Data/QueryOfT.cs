/*
 * Fluent query builder for an entity. Where appends predicates to this instance and returns it.
 * OrderBy and OrderByDescending add the sort key here as well and then return a new OrderedQuery
 * copied from this query. Select builds a projection over the source entity's table.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using OfficeSuite.Framework;

namespace OfficeSuite.Storage.Data
{
    public class Query<TSource> : BaseQuery<TSource>
    {
        public Query()
        {
        }

        /// <summary>
        /// Copies another query's filters, sort keys and repository.
        /// </summary>
        public Query(IQuery<TSource> query)
        {
            filterExpressions.AddRange(query.FilterExpressions);
            sortExpressions.AddRange(query.SortExpressions);
            Repository = query.Repository;
        }

        public Query<TSource> Where(Expression<Func<TSource, bool>> predicate)
        {
            filterExpressions.Add(predicate);
            return this;
        }

        /// <summary>
        /// The sort key is added to this query before the copy, so both this query and the returned
        /// OrderedQuery hold it.
        /// </summary>
        public OrderedQuery<TSource> OrderBy<TKey>(Expression<Func<TSource, TKey>> predicate)
        {
            sortExpressions.Add(new SortExpressionMetadata
            {
                Expression = predicate,
                SortDirection = Framework.SortDirection.Ascending
            });
            return new OrderedQuery<TSource>(this);
        }

        public OrderedQuery<TSource> OrderByDescending<TKey>(Expression<Func<TSource, TKey>> predicate)
        {
            sortExpressions.Add(new SortExpressionMetadata
            {
                Expression = predicate,
                SortDirection = Framework.SortDirection.Descending
            });
            return new OrderedQuery<TSource>(this);
        }

        public SelectQuery<TKey> Select<TKey>(Expression<Func<TSource, TKey>> selector)
        {
            // Without a repository the table name stays null and the projection gets no
            // repository.
            var tableName = Repository?.EntityMapProvider.GetMapping(typeof(TSource)).Table;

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
