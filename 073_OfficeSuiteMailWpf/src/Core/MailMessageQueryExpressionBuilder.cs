/*
 * Turns query options into predicate expressions over message summaries, returned either as a list
 * or compiled with AND into one in-memory filter delegate. Both public entry points share one
 * internal builder. The list form always applies the column filters, while the delegate form lets
 * the caller skip them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Data;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Common.Extensions;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Data;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Extensions;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.QueryOptions;
using OfficeSuite.Organizer.Wpf.Services;
using OfficeSuite.Storage.Translators;
using Telerik.Windows.Controls.ScheduleView;

namespace OfficeSuite.Mail.Wpf.Core
{
	internal class MailMessageQueryExpressionBuilder : IQueryExpressionBuilder<MailMessageSummaryLight>
	{
		public IEnumerable<Expression<Func<MailMessageSummaryLight, bool>>> BuildFilterExpressions(QueryOptions options)
		{
			return BuildFilterExpressionsInternal(options, true);
		}

		/// <summary>
		/// Each predicate is added only when its option is set, except the draft exclusion, which
		/// is always present, so the returned list is never empty.
		/// </summary>
		private IEnumerable<Expression<Func<MailMessageSummaryLight, bool>>> BuildFilterExpressionsInternal(QueryOptions options, bool includeFilterColumns)
		{
			var expressions = new List<Expression<Func<MailMessageSummaryLight, bool>>>();

			if (options.ItemIds?.Any() == true)
			{
				expressions.Add(m => options.ItemIds.Select(x => x.Id).Contains(m.Id) == true);
			}

			// Unlike ItemIds, a non-null but empty SearchItemIds list is still applied, and since
			// Contains on an empty list is false it filters out every message.
			if (options.SearchItemIds != null)
			{
				expressions.Add(m => options.SearchItemIds.Select(x => x.Id).Contains(m.Id) == true);
			}

			if (options.FolderIds?.Any() == true)
			{
				expressions.Add(m => options.FolderIds.Contains((ulong)m.FolderId) == true);
			}

			expressions.Add(m => m.CombinedFlags.HasFlag(MailMessageFlags.Draft) == false);

			if (options.Columns != FilterColumns.None)
			{
				// When includeFilterColumns is false, the flagged and unread column filters are
				// skipped even if they are set in options.Columns.
				if (includeFilterColumns)
				{
					if (options.Columns.HasFlag(FilterColumns.IsNotFlagged) == true)
					{
						expressions.Add(m => m.CombinedFlags.HasFlag(MailMessageFlags.Flagged) == false);
					}

					if (options.Columns.HasFlag(FilterColumns.IsNotUnread) == true)
					{
						// IsNotUnread keeps only messages with the Seen flag.
						expressions.Add(m => m.CombinedFlags.HasFlag(MailMessageFlags.Seen) == true);
					}
				}
			}

			return expressions;
		}

		public Func<MailMessageSummaryLight, bool> BuildFilterFunc(QueryOptions queryOptions, bool includeFilterColumns)
		{
			var expressions = BuildFilterExpressionsInternal(queryOptions, includeFilterColumns);
			// The always-true default is returned when CombinePredicates yields null; otherwise
			// the combined AND expression is compiled anew on every call.
			Func<MailMessageSummaryLight, bool> filterFunction = (MailMessageSummaryLight m) => true;
			var lambdaExp = ExpressionHelper.CombinePredicates(expressions, Expression.AndAlso);

			if (lambdaExp != null)
			{
				filterFunction = (Func<MailMessageSummaryLight, bool>)lambdaExp.Compile();
			}

			return filterFunction;
		}
	}
}
