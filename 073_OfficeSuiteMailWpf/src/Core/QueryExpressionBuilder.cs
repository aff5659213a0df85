/*
 * Builds predicates over mail summaries from query options, as expression trees or as one compiled
 * delegate. Each filter that is set adds a predicate. The Scheduled exclusion is added every time,
 * and the unread and flagged column filters are added only on request. BuildFilterFunc joins the
 * predicates with AndAlso and compiles them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Storage.Translators;

namespace OfficeSuite.Mail.Wpf.Core;

internal class QueryExpressionBuilder : IQueryExpressionBuilder<MailMessageSummaryLight>
{
    public IEnumerable<Expression<Func<MailMessageSummaryLight, bool>>> BuildFilterExpressions(QueryOptions options)
    {
        return BuildFilterExpressionsInternal(options, true);
    }

    private IEnumerable<Expression<Func<MailMessageSummaryLight, bool>>> BuildFilterExpressionsInternal(QueryOptions options, bool includeFilterColumns)
    {
        var predicates = new List<Expression<Func<MailMessageSummaryLight, bool>>>();
        // A null or empty ItemIds adds no restriction.
        if (options.ItemIds?.Any() == true)
        {
            predicates.Add(m => options.ItemIds.Contains(m.Id) == true);
        }

        // Unlike ItemIds, an empty but non-null SearchItemIds still adds a predicate, and it
        // matches no message.
        if (options.SearchItemIds != null)
        {
            predicates.Add(m => options.SearchItemIds.Contains(m.Id) == true);
        }
        if (options.FolderIds?.Any() == true)
        {
            predicates.Add(m => options.FolderIds.Contains(m.FolderId) == true);
        }

        // Always exclude MailMessageFlags.Scheduled.
        predicates.Add(m => m.CombinedFlags.HasFlag((Enum) MailMessageFlags.Scheduled) == false);
        
        // Column filters only apply when at least one flag is set and the caller asks for them.
        // The public expression method always asks.
        if (options.Columns != default)
        {
            if (includeFilterColumns)
            {
                if (options.Columns.HasFlag(FilterColumns.Unread))
                {
                    predicates.Add(m => m.CombinedFlags.HasFlag((Enum) MailMessageFlags.Read) == false);
                }

                if (options.Columns.HasFlag(FilterColumns.Flagged))
                {
                    predicates.Add(m => m.CombinedFlags.HasFlag((Enum) MailMessageFlags.Flagged));
                }
            }
        }

        return predicates;
    }

    public Func<MailMessageSummaryLight, bool> BuildFilterFunc(QueryOptions queryOptions, bool includeFilterColumns)
    {
        var expressions = BuildFilterExpressionsInternal(queryOptions, includeFilterColumns);
        // If combining the predicates gives null, the returned function accepts every item.
        Func<MailMessageSummaryLight, bool> resultFunc = (m) => true;
        
        var expression = expressions.CombinePredicates(Expression.AndAlso);
        if (expression != null)
        {
            resultFunc = expression.Compile();
        }

        return resultFunc;
    }
}
