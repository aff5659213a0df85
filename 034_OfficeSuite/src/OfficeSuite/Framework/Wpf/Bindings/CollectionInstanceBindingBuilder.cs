using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace OfficeSuite.Framework.Wpf.Bindings;

/// <summary>
/// Provides place holder for binding delegates to the changes of a collection.
/// </summary>
public class CollectionInstanceBindingBuilder<TProperty, TCollection>
    where TCollection : IEnumerable<TProperty>, INotifyCollectionChanged
{
    /// <summary>
    /// Async, Priority and Collection must be set before OnAdd or OnRemove, because those are read
    /// when the binding is constructed.
    /// </summary>
    protected internal bool Async { get; set; }
    protected internal DispatcherPriority Priority { get; set; }
    protected internal TCollection Collection { get; set; }

    /// <summary>
    /// Registers a deletegate to be invoked when elements are added to the collection we are
    /// subscribed to.
    /// </summary>
    /// <param name="onAdded">The delgate to invoke when changes occur.</param>
    /// <returns>A binding object that bindes the source changes to the target.</returns>
    public ICollectionRemovableBinding<TProperty> OnAdd(Action<IEnumerable<TProperty>> onAdded)
    {
        // Subscription happens here, and existing items are reported at once to onAdded; the
        // remove handler starts null until OnRemove is chained.
        return new CollectionInstanceBinding<TProperty, TCollection>(Collection, onAdded, null!, Async,
            Priority);
    }

    /// <summary>
    /// Registers a deletegate to be invoked when elements are remove from the collection we are
    /// subscribed to.
    /// </summary>
    /// <param name="onRemoved">The delgate to invoke when changes occur.</param>
    /// <returns>A binding object that bindes the source changes to the target.</returns>
    public ICollectionAddableBinding<TProperty> OnRemove(Action<IEnumerable<TProperty>> onRemoved)
    {
        // Existing items are reported only through the added-delegate, which is null here, so no
        // initial notification happens until OnAdd is chained.
        return new CollectionInstanceBinding<TProperty, TCollection>(Collection, null!, onRemoved, Async,
            Priority);
    }
}
