/*
 * Turns a query's filter expressions into one compiled in-memory predicate by joining them with
 * AndAlso.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using GalreRex.Storage.Data;
using GalreRex.Storage.Translators;

namespace GalreRex.Mail.Wpf.Core.Translators
{
    public class FilterTranslator
    {
        public Func<TEntity, bool> Translate<TEntity>(IQuery<TEntity> query)
        {
            Func<TEntity, bool> result = m => true;

            var concatenatedPredicateExpression =
                ExpressionHelper.CombinePredicates<TEntity>(query.FilterExpressions.Select(x => x as Expression<Func<TEntity, bool>>), Expression.AndAlso);
            
            // When combining yields no expression, the always-true default is returned, so every
            // entity passes the filter.
            if (concatenatedPredicateExpression != default(Expression<Func<TEntity, bool>>))
            {
                result = concatenatedPredicateExpression.Compile();
            }

            return result;
        }
    }
}
