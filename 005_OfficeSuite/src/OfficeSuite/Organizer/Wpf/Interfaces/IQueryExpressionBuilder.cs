/*
 * Contract for building entity filters from QueryOptions, either as separate expression trees or
 * as one delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Organizer.Wpf.Interfaces
{
	public interface IQueryExpressionBuilder<TEntity>
	{
		IEnumerable<Expression<Func<TEntity, bool>>> BuildFilterExpressions(QueryOptions options);
	
		/// <summary>
		/// The effect of includeFilterColumns is left to each implementation.
		/// </summary>
		Func<TEntity, bool> BuildFilterFunc(QueryOptions queryOptions, bool includeFilterColumns);
	}
}
