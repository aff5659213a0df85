using System;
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
}
