using System;
using System.Linq.Expressions;
using System.Reflection;

namespace OfficeSuite.Framework.Wpf.Bindings;

internal static class ExpressionExtensions
{
    /// <summary>
    /// The property that the expression reads, as in x => x.Name.
    /// </summary>
    public static PropertyInfo GetPropertyInfo<TSource, TProperty>(this Expression<Func<TSource, TProperty>> expression)
    {
        var body = expression.Body is UnaryExpression { NodeType: ExpressionType.Convert } convert ? convert.Operand : expression.Body;
        if (body is MemberExpression { Member: PropertyInfo property })
        {
            return property;
        }

        throw new ArgumentException($"The expression {expression} does not read a property.", nameof(expression));
    }
}
