/*
 * Binding step that registers a callback receiving items removed from a collection.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Framework.Wpf.Bindings;
public interface ICollectionRemovableBinding<TProperty> : IBinding
{
    IBinding OnRemove(Action<IEnumerable<TProperty>> onRemoved);
}
