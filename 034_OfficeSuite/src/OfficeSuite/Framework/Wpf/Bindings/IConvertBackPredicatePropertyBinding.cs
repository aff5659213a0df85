/*
 * Last fluent step: limits a binding's convert-back with a predicate on the target value.
 */
using System;

namespace OfficeSuite.Framework.Wpf.Bindings;
public interface IConvertBackPredicatePropertyBinding<TToProperty> : IBinding
{
    IBinding When(Predicate<TToProperty> predicate);
}
