/*
 * Turns QueryOptions into LINQ predicates over AppointmentLight: membership filters on item ids,
 * search item ids and folder ids, plus one that drops deleted items. BuildFilterExpressions
 * returns the list for a query provider to apply. BuildFilterFunc joins the same list with AndAlso
 * and compiles it into an in-memory delegate.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces.Query;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Storage.Translators;
namespace OfficeSuite.Calendar.Wpf
{
    internal class QueryExpressionBuilder : IQueryExpressionBuilder<AppointmentLight>
    {
        public IEnumerable<Expression<Func<AppointmentLight, bool>>> BuildFilterExpressions(QueryOptions options)
        {
            return BuildFilterExpressionsInternal(options, true);
        }

        private IEnumerable<Expression<Func<AppointmentLight, bool>>> BuildFilterExpressionsInternal(QueryOptions options, bool includeFilterColumns)
        {
            var filterExpressions = new List<Expression<Func<AppointmentLight, bool>>>();

            // An empty or null ItemIds list adds no filter, so it leaves results unrestricted.
            if (options.ItemIds?.Any() == true)
            {
                filterExpressions.Add(m => options.ItemIds.Select(x => x.Id).Contains(m.Id) == true);
            }

            //It is the same filter as above. We need different names for the query parameters, so we can't use the same filter.
            if (options.SearchItemIds != null)
            {
                filterExpressions.Add(m => options.SearchItemIds.Select(x => x.Id).Contains(m.Id) == true);
            }

            if (options.FolderIds?.Any() == true)
            {
                // FolderId is cast to ulong so it can be compared with the ulong folder ids in the
                // options.
                filterExpressions.Add(m => options.FolderIds.Contains((ulong)m.FolderId) == true);
            }

            // Added every time, so the list is never empty and soft-deleted items are always
            // excluded.
            filterExpressions.Add(m => m.SyncFlag.HasFlag(SyncFlag.Deleted) == false);

            return filterExpressions;
        }

        public Func<AppointmentLight, bool> BuildFilterFunc(QueryOptions queryOptions, bool includeFilterColumns)
        {
            var filterExpressions = BuildFilterExpressionsInternal(queryOptions, includeFilterColumns);

            // Accept-all fallback, used when combining yields no expression.
            Func<AppointmentLight, bool> filterFunc = (AppointmentLight m) =>
            {
                return true;
            };

            var combinedFilterExpression = ExpressionHelper.CombinePredicates(filterExpressions, Expression.AndAlso);
            if (combinedFilterExpression != null)
            {
                filterFunc = combinedFilterExpression.Compile();
            }

            return filterFunc;
        }
    }
}
