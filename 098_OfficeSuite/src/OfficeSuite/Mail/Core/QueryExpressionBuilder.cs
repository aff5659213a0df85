/*
 * Turns QueryOptions into predicates over MailMessageSummaryLight, either returned as expression
 * trees for a query provider or joined with AndAlso and compiled into a delegate for in-memory
 * filtering. Each set option adds one predicate, and messages flagged for sync are excluded in
 * every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Storage.Translators;

namespace OfficeSuite.Mail.Core
{
    public class QueryExpressionBuilder
    {
        public IEnumerable<Expression<Func<MailMessageSummaryLight, bool>>> BuildFilterExpressions(QueryOptions options)
        {
            // The public expression path always includes the unread and flagged column filters.
            return BuildFilterExpressionsInternal(options, true);
        }

        private IEnumerable<Expression<Func<MailMessageSummaryLight, bool>>> BuildFilterExpressionsInternal(QueryOptions options, bool includeFilterColumns)
        {
            var predicates = new List<Expression<Func<MailMessageSummaryLight, bool>>>();

            // A null or empty id list adds no predicate, so it leaves messages unrestricted.
            if (options.MessageIds?.Any() == true)
            {
                predicates.Add(m => options.MessageIds.Contains(m.Id) == true);
            }

            // Unlike MessageIds, an empty but non-null list still adds a predicate, which then
            // matches nothing: a search with zero hits yields zero messages, not all of them.
            if (options.SearchMessageIds != null)
            {
                predicates.Add((m) => options.SearchMessageIds.Contains(m.Id) == true);
            }

            if (options.FolderIds?.Any() == true)
            {
                predicates.Add(m => options.FolderIds.Contains(m.FolderId) == true);
            }

            // Added unconditionally, so even a query with no other options hides messages marked
            // FlaggedForSync.
            predicates.Add(m => m.CombinedFlags.HasFlag((Enum)Common.Enums.MailMessageFlags.FlaggedForSync) == false);

            if (options.Columns != FilterColumns.None)
            {
                // Passing false keeps the id, folder and sync predicates but drops the unread and
                // flagged filters.
                if (includeFilterColumns)
                {
                    if (options.Columns.HasFlag(FilterColumns.IsUnread))
                    {
                        predicates.Add(m => m.CombinedFlags.HasFlag((Enum)MailMessageFlags.IsRead) == false);
                    }

                    if (options.Columns.HasFlag(FilterColumns.IsFlagged))
                    {
                        predicates.Add(m => m.CombinedFlags.HasFlag((Enum)MailMessageFlags.IsFlagged) == true);
                    }
                }
            }

            return predicates;
        }

        public Func<MailMessageSummaryLight, bool> BuildFilterFunc(QueryOptions queryOptions, bool includeFilterColumns)
        {
            var filters = BuildFilterExpressionsInternal(queryOptions, includeFilterColumns);

            // Used when CombinePredicates returns null, and accepts every message.
            var filter = new Func<MailMessageSummaryLight, bool>(m => true);

            Expression<Func<MailMessageSummaryLight, bool>> andAlsoQuery = ExpressionHelper.CombinePredicates(filters, Expression.AndAlso);
            if (andAlsoQuery != null)
            {
                filter = andAlsoQuery.Compile();
            }

            return filter;
        }
    }
}
