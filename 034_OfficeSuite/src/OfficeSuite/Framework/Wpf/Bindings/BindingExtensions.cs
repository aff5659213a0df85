using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Threading;

namespace OfficeSuite.Framework.Wpf.Bindings;

/// <summary>
/// Starts a binding on a property of an object that notifies its changes, as in
/// source.BindProperty(s => s.Name).ToProperty(target, t => t.Name).
/// </summary>
public static class BindingExtensions
{
    public static PropertyBindingBuilder<TProperty> BindProperty<TSubscriber, TProperty>(this TSubscriber subscriber,
        Expression<Func<TSubscriber, TProperty>> property) where TSubscriber : INotifyPropertyChanged
    {
        return new PropertyBindingBuilder<TProperty> { Subscriber = subscriber, Property = property.GetPropertyInfo() };
    }

    /// <summary>
    /// As BindProperty, with the target set or the command run later on the dispatcher, at the given priority.
    /// </summary>
    public static PropertyBindingBuilder<TProperty> BindPropertyAsync<TSubscriber, TProperty>(this TSubscriber subscriber,
        Expression<Func<TSubscriber, TProperty>> property, DispatcherPriority priority = DispatcherPriority.Normal)
        where TSubscriber : INotifyPropertyChanged
    {
        return new PropertyBindingBuilder<TProperty>
        {
            Subscriber = subscriber, Property = property.GetPropertyInfo(), Async = true, Priority = priority
        };
    }

    /// <summary>
    /// Starts a binding on a collection property, as in source.BindCollection(s => s.Items).OnAdd(...).
    /// </summary>
    public static CollectionBindingBuilder<TSubscriber, TProperty, ObservableCollection<TProperty>> BindCollection<TSubscriber, TProperty>(
        this TSubscriber subscriber, Expression<Func<TSubscriber, ObservableCollection<TProperty>>> property)
        where TSubscriber : INotifyPropertyChanged
    {
        return new CollectionBindingBuilder<TSubscriber, TProperty, ObservableCollection<TProperty>>
        {
            Subscriber = subscriber, Property = property.GetPropertyInfo(), CollectionGetter = property.Compile()
        };
    }
}
