/*
 * Fluent step that adds a target-to-source conversion; a predicate can follow through When.
 */
using System;

namespace OfficeSuite.Framework.Wpf.Bindings;
public interface IConvertibleBackPropertyBinding<TFromProperty, TToProperty> : IBinding
{
    IConvertBackPredicatePropertyBinding<TToProperty> ConvertBack(Func<TToProperty, TFromProperty> convertBack);
}
