using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Threading;

namespace OfficeSuite.Framework.Wpf.Bindings;

/// <summary>
/// Creates a binding to a collection that exposes a CollectionChanged event like INotifyCollectionChanged.
/// </summary>
/// <remarks>Use this binding when you don't need/want to bind the results to a property, but to events OnAdded and
/// OnRemoved. This are different to and have a fundamentally different use case then the
/// <see cref="PropertyBinding{TFromProperty, TToProperty}"/> class that allows the user to bind a property to
/// another property.</remarks>
/// <typeparam name="TProperty">The type of the elements in the collection we are binding to.</typeparam>
internal class CollectionInstanceBinding<TProperty, TCollection> : ICollectionAddableBinding<TProperty>, IBinding,
    ICollectionRemovableBinding<TProperty>
    where TCollection : IEnumerable<TProperty>, INotifyCollectionChanged
{
    private readonly TCollection bindedSource;

    protected DispatcherPriority DispatcherPriority { get; } = DispatcherPriority.Normal;

    public CollectionInstanceBinding(TCollection bindedSource, Action<IEnumerable<TProperty>> onItemsAddedDelegate,
        Action<IEnumerable<TProperty>> onItemsRemovedDelegate, bool @async, DispatcherPriority dispatcherPriority)
    {
        // Must be constructed on the UI thread; the initial notification below runs synchronously
        // on the calling thread.
        Application.Current.Dispatcher.VerifyAccess();

        // One of the two delegates may be null, and the fluent OnAdd/OnRemove fills in the other
        // later; Notify skips a null delegate.
        if (onItemsAddedDelegate is null && onItemsRemovedDelegate is null)
        {
            const string message = $"Parameters {nameof(onItemsAddedDelegate)} and " +
                                   $"{nameof(onItemsAddedDelegate)} cannot both be null. Either bind to OnAdded or" +
                                   $" OrRemoved. There must be a binding to something.";
            throw new ArgumentNullException(message);
        }

        OnItemsAdded = onItemsAddedDelegate;
        OnItemsRemoved = onItemsRemovedDelegate;
        DispatcherPriority = dispatcherPriority;
        Async = @async;
        this.bindedSource = bindedSource;

        // The weak subscription keeps the source collection from holding this binding alive; keep
        // a reference to the binding while it is needed.
        WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(this.bindedSource,
            nameof(this.bindedSource.CollectionChanged), OnCollectionChange);

        // Items already in the collection are reported once as added, synchronously, before any
        // later change arrives.
        Notify(this.bindedSource, OnItemsAdded);
    }

    /// <summary>
    /// The delegate that should be invoked when there is a change in the collection.
    /// </summary>
    protected Action<IEnumerable<TProperty>> OnItemsAdded { get; set; }
    protected Action<IEnumerable<TProperty>> OnItemsRemoved { get; set; }
    protected bool Async { get; }

    /// <summary>
    /// Empty or null item sets never reach the delegate, so handlers always receive at least one
    /// item.
    /// </summary>
    private void Notify(IEnumerable<TProperty>? items, Action<IEnumerable<TProperty>>? onChanged)
    {
        if (items != null && items.Any() && onChanged != null)
        {
            var selectedCrop = items;
            onChanged(selectedCrop);
        }
    }

    public void OnCollectionChange(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Collection changes must be raised on the UI thread, even when Async defers the work.
        Application.Current.Dispatcher.VerifyAccess();

        // Removed items are reported before added ones, so a Replace reaches the delegates as
        // remove-then-add.
        void Act()
        {
            if (e.OldItems?.Count > 0)
            {
                Notify(e.OldItems.Cast<TProperty>(), OnItemsRemoved);
            }

            if (e.NewItems?.Count > 0)
            {
                Notify(e.NewItems.Cast<TProperty>(), OnItemsAdded);
            }

            // Only a Reset with no item lists is handled here; it re-reports the whole current
            // collection as added. Items cleared by the Reset are never reported as removed.
            if (e.NewItems != null || e.OldItems != null ||
                e.Action != NotifyCollectionChangedAction.Reset) return;

            Notify(bindedSource, OnItemsAdded);
        }

        // With Async the delegates run later at the configured priority, so a handler may see the
        // collection after further changes.
        if (Async)
        {
            Application.Current.Dispatcher.InvokeAsync(Act, DispatcherPriority);
        }
        else
        {
            Act();
        }
    }

    /// <summary>
    /// Replaces whichever added-delegate was set, including the one passed to the constructor.
    /// </summary>
    public IBinding OnAdd(Action<IEnumerable<TProperty>> onAdded)
    {
        var addedWasUnset = OnItemsAdded is null;
        OnItemsAdded = onAdded;
        if (addedWasUnset)
        {
            // Items already in the collection were not reported at construction; report them now.
            Notify(bindedSource, OnItemsAdded);
        }
        return this;
    }

    public IBinding OnRemove(Action<IEnumerable<TProperty>> onRemoved)
    {
        OnItemsRemoved = onRemoved;
        return this;
    }

    public void Detach()
    {
        WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler(bindedSource,
            nameof(bindedSource.CollectionChanged), OnCollectionChange);
    }
}
