/*
 * Collects filter and sort expressions, plus an optional select expression, and hands the whole
 * query to its assigned repository, which translates and runs it. Each terminal method (ToList,
 * ToArray, First, FirstOrDefault, Single, SingleOrDefault, Delete, Count) follows the same path:
 * check that Repository is set, delegate to the matching repository method, then clear Repository
 * in a finally block. So an instance runs once for each time its repository is assigned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace OfficeSuite.Storage.Data
{

    public abstract class BaseQuery<TSource> : IQuery<TSource>
    {

        protected List<Expression> filterExpressions = new List<Expression>();
        public IEnumerable<Expression> FilterExpressions
        {
            get
            {
                return filterExpressions;
            }
            internal set
            {
                // Copies the given sequence into a new list, so later changes to the caller's
                // collection do not change this query's filters.
                filterExpressions = new List<Expression>(value);
            }
        }

        protected List<SortExpressionMetadata> sortExpressions = new List<SortExpressionMetadata>();
        public IEnumerable<SortExpressionMetadata> SortExpressions
        {
            get
            {
                return sortExpressions;
            }
            internal set
            {
                // Copies into a new list for the same reason as FilterExpressions.
                sortExpressions = new List<SortExpressionMetadata>(value);
            }
        }

        protected Expression selectExpression;
        public Expression SelectExpression
        {
            get
            {
                return selectExpression;
            }
            internal set
            {
                selectExpression = value;
            }
        }
        /// <summary>
        /// Set when a repository builds the query (for example in its Where, OrderBy or Count
        /// methods). Each terminal method clears it after running.
        /// </summary>
        public IDbRepository<TSource> Repository
        {
            get;
            internal set;
        }

        public List<TSource> ToList()
        {
            EnsureRepositoryAssigned();
            try
            {
                return Repository.Get(this).ToList();
            }
            finally
            {
                // Cleared even when Get throws. A second ToList on the same instance therefore
                // fails in EnsureRepositoryAssigned unless the repository is set again.
                Repository = null;
            }
        }

        public TSource[] ToArray()
        {
            EnsureRepositoryAssigned();
            try
            {
                return Repository.Get(this).ToArray();
            }
            finally
            {
                Repository = null;
            }
        }

        public TSource First()
        {
            EnsureRepositoryAssigned();
            try
            {
                return Repository.First(this);
            }
            finally
            {
                Repository = null;
            }
        }

        public TSource FirstOrDefault()
        {
            EnsureRepositoryAssigned();
            try
            {
                return Repository.FirstOrDefault(this);
            }
            finally
            {
                Repository = null;
            }
        }

        public TSource Single()
        {
            EnsureRepositoryAssigned();
            try
            {
                return Repository.Single(this);
            }
            finally
            {
                Repository = null;
            }
        }

        public TSource SingleOrDefault()
        {
            EnsureRepositoryAssigned();
            try
            {
                return Repository.SingleOrDefault(this);
            }
            finally
            {
                Repository = null;
            }
        }

        public void Delete()
        {
            EnsureRepositoryAssigned();
            try
            {
                Repository.Delete(this);
            }
            finally
            {
                Repository = null;
            }
        }

        public int Count()
        {
            EnsureRepositoryAssigned();
            try
            {
                return Repository.Count(this);
            }
            finally
            {
                Repository = null;
            }
        }

        /// <summary>
        /// Precondition for every terminal method. A query built directly, or one already run,
        /// throws here.
        /// </summary>
        protected void EnsureRepositoryAssigned()
        {
            if (Repository == null)
            {
                throw new System.InvalidOperationException("Cannot execute Query against database. Reason: Repository is not set.");
            }
        }

        public IQuery<TSource> Union(IQuery<TSource> query)
        {
            var result = new Query<TSource>();

            // Enumerable.Union keeps this query's items first and drops repeats by default
            // equality. For example, filters [a, b] and [b, c] give [a, b, c], where b is the same
            // expression instance.
            foreach (var filterExpression in FilterExpressions.Union(query.FilterExpressions))
            {
                result.filterExpressions.Add(filterExpression);
            }

            foreach (var sortExpression in SortExpressions.Union(query.SortExpressions))
            {
                result.sortExpressions.Add(sortExpression);
            }
            // The combined query has no Repository or SelectExpression. Its terminal methods throw
            // until a repository is assigned.
            return result;

        }
    }
}
