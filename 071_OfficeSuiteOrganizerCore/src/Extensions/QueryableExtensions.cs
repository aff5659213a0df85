/*
 * Chains each filter expression onto the query as a separate Where, so results must satisfy all of
 * them. An empty filter list returns the query unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace OfficeSuite.Organizer.Core.Extensions;

public static class QueryableExtensions
{
    public static IQueryable<T> BuildFilterQueryable<T>(
        this IQueryable<T> queryable, IEnumerable<Expression<Func<T, bool>>> filterExpressions)
    {
        foreach (var t in filterExpressions)
        {
            queryable = queryable.Where(t);
        }
        return queryable;
    }
}
