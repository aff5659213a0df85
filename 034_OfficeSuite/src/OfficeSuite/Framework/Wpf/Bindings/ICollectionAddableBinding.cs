/*
 * Binding step that registers a callback receiving items added to a collection.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Framework.Wpf.Bindings;
public interface ICollectionAddableBinding<TProperty> : IBinding
{
    IBinding OnAdd(Action<IEnumerable<TProperty>> onAdded);
}
