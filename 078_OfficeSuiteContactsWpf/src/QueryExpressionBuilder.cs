/*
 * Turns query options into LINQ predicates over contact-account items, filtering by item ids,
 * search ids and folder ids. Ids are kept only when their type equals the constructor's value, so
 * contacts and groups can share one option set. Subclasses extend the list by overriding the
 * internal builder. Callers get the list either as expressions or as one compiled AND delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Storage.Translators;

namespace OfficeSuite.Contacts.Wpf
{
    internal class QueryExpressionBuilder<TContactAccountItem> : IQueryExpressionBuilder<TContactAccountItem>
        where TContactAccountItem : ContactAccountItem
    {
        private readonly int listItemIdType;

        public QueryExpressionBuilder(int listItemIdType)
        {
            this.listItemIdType = listItemIdType;
        }

        public IEnumerable<Expression<System.Func<TContactAccountItem, bool>>> BuildFilterExpressions(QueryOptions options)
        {
            return BuildFilterExpressionsInternal(options, true);
        }

        protected virtual List<Expression<System.Func<TContactAccountItem, bool>>> BuildFilterExpressionsInternal(QueryOptions options, bool includeFilterColumns)
        {
            var expressions = new List<Expression<System.Func<TContactAccountItem, bool>>>();

            if (options.ItemIds?.Any() == true)
            {
                // Ids of other types are dropped, and if none remain, no item passes.
                expressions.Add(m => options.ItemIds.Where(x => x.Type == this.listItemIdType).Select(x => (ulong)x.Id).Contains(m.Id) == true);
            }

            // Only null is tested here, so an empty search list still adds this filter, and then
            // no item passes.
            if (options.SearchItemIds != null)
            {
                expressions.Add(m => options.SearchItemIds.Where(x => x.Type == this.listItemIdType).Select(x => (ulong)x.Id).Contains(m.Id) == true);
            }

            if (options.FolderIds?.Any() == true)
            {
                expressions.Add(m => options.FolderIds.Contains((ulong)m.FolderId) == true);
            }

            return expressions;
        }

        public Func<TContactAccountItem, bool> BuildFilterFunc(QueryOptions queryOptions, bool includeFilterColumns)
        {
            var expressions = this.BuildFilterExpressionsInternal(queryOptions, includeFilterColumns);
            // This match-all default is kept when combining returns null; otherwise all predicates
            // are joined with AndAlso and compiled into one delegate.
            Func<TContactAccountItem, bool> expression = m => true;
            var combinedExpressions = expressions.CombinePredicates(Expression.AndAlso);
            if (combinedExpressions != null)
            {
                expression = combinedExpressions.Compile();
            }

            return expression;
        }
    }
}
