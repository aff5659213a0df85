/*
 * Builds a query over stored mail addresses from the search text, the selected search columns and
 * the inherited logical operator. Deleted addresses are always excluded. When there is search
 * text, each selected column adds a prefix match on Name or Address. With And these become
 * separate Where calls; with Or they become one combined predicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Data;
using OfficeSuite.Organizer.Wpf.Services;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Translators;
using Telerik.Windows.Controls.ScheduleView;

namespace OfficeSuite.Mail.Wpf.Core
{
	internal class MailSearchOptions : SearchOptions
	{
		public SearchColumns Columns
		{
			get;
			set;
		}

		public IQuery<MailAddress> ToMailAddressQuery()
		{
			var mailAddressQuery = new Query<MailAddress>();
			mailAddressQuery.Where(a => a.IsDeleted == false);

			// With null or empty search text, only the deletion filter applies, and Columns and
			// LogicalOperator are ignored.
			if (!string.IsNullOrEmpty(this.SearchText))
			{
				if (LogicalOperator == LogicalOperator.And)
				{
					foreach (var searchColumn in this.Columns.GetFlagValues())
					{
						if (searchColumn == SearchColumns.Name)
						{
							// The text passed to StartsWith is the lowered search text, built
							// again each time the predicate runs.
							mailAddressQuery.Where(m => m.Name.StartsWith(this.SearchText.ToLower()));
						}
						else if (searchColumn == SearchColumns.Address)
						{
							mailAddressQuery.Where(m => m.Address.StartsWith(this.SearchText.ToLower()));
						}
						else
						{
							// Any selected column other than Name or Address makes the whole
							// query fail.
							throw new NotSupportedException("Column '" + searchColumn.ToString() + "' is not supported.");
						}
					}
				}
				else if (LogicalOperator == LogicalOperator.Or)
				{
					// The predicates are collected first so they can be joined with OrElse into a
					// single Where, because successive Where calls would AND them instead.
					var expressions = new List<Expression<Func<MailAddress, bool>>>();

					foreach (var searchColumn in this.Columns.GetFlagValues())
					{
						if (searchColumn == SearchColumns.Name)
						{
							expressions.Add(m => m.Name.StartsWith(this.SearchText.ToLower()));
						}
						else if (searchColumn == SearchColumns.Address)
						{
							expressions.Add(m => m.Address.StartsWith(this.SearchText.ToLower()));
						}
						else
						{
							throw new NotSupportedException("Column '" + searchColumn.ToString() + "' is not supported.");
						}
					}

					mailAddressQuery.Where(ExpressionHelper.CombinePredicates(expressions, Expression.OrElse));
				}
			}

			return mailAddressQuery;
		}
	}
}
