/*
 * Turns a query's filter expressions into one compiled predicate joined with AndAlso, and falls
 * back to an accept-everything delegate when no combined expression comes back.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Translators;

namespace OfficeSuite.Organizer.Wpf.Core.Translators
{
	public class FilterTranslator
	{
		public Func<TEntity, bool> Translate<TEntity>(IQuery<TEntity> query)
		{
			Func<TEntity, bool> filter = m => true;
			// The as-cast turns any entry that is not an Expression<Func<TEntity, bool>> into null
			// before combining.
			Expression<Func<TEntity, bool>> combined = ExpressionHelper.CombinePredicates<TEntity>(
				query.FilterExpressions.Select(x => x as Expression<Func<TEntity, bool>>),
				Expression.AndAlso);
			if (combined != null)
			{
				filter = combined.Compile();
			}
			return filter;
		}
	}
}
