/*
 * Folds a sequence of boolean predicates into one lambda with the given binary operator. The
 * result reuses the first predicate's parameters, and each later predicate is invoked with them.
 * An empty sequence yields null.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Linq;
	
namespace OfficeSuite.Storage.Translators
{
    public static class ExpressionHelper
    {
        public static Expression<Func<TSource, bool>> CombinePredicates<TSource>(this IEnumerable<Expression<Func<TSource, bool>>> predicates, Func<Expression, Expression, BinaryExpression> logicalOperator)
        {
            Expression<Func<TSource, bool>> result = null;
            
            // With no predicates, result stays null rather than becoming an always-true lambda.
            if (predicates.Count() > 0)
            {
                var firstPredicate = predicates.First();
                var firstExpression = firstPredicate.Body;
                
                for (int i = 1; i < predicates.Count(); i++)
                {
                    // Folds left. For p1, p2, p3 and AndAlso the body becomes (p1.Body AndAlso
                    // Invoke(p2, x)) AndAlso Invoke(p3, x), where x is p1's parameter.
                    firstExpression = logicalOperator(firstExpression, Expression.Invoke(predicates.ElementAt(i), firstPredicate.Parameters));
                }
                
                result = Expression.Lambda<Func<TSource, bool>>(firstExpression, firstPredicate.Parameters);
            }
            
            return result;
        }        
    }
}
