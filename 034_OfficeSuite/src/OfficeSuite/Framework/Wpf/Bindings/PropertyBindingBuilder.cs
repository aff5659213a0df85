using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace OfficeSuite.Framework.Wpf.Bindings;

/// <summary>
/// Provides place holder for binding a a single property on a source subscriber to a property on
/// a target subscriber.
/// </summary>
public class PropertyBindingBuilder<TFromProperty>
{
    protected internal INotifyPropertyChanged Subscriber { get; set; }

    protected internal PropertyInfo Property { get; set; }
    /// <summary>
    /// Accepts every value unless When replaces it.
    /// </summary>
    protected internal Predicate<TFromProperty> Predicate { get; set; } = _ => true;

    protected internal bool Async { get; set; }
    protected internal DispatcherPriority Priority { get; set; }

    public PropertyBindingBuilder<TFromProperty> When(Predicate<TFromProperty> predicate)
    {
        Predicate = predicate ?? throw new ArgumentNullException(nameof(predicate));
        return this;
    }

    /// <summary>
    /// Binds the property on a target subscriber that has the same name as the current property.
    /// </summary>
    /// <typeparam name="TSubscriber">The type of the subscriber.</typeparam>
    /// <param name="subscriber">The subscriber.</param>
    /// <returns>An IBinding object that can be used to detach the created binding.</returns>
    public IConvertiblePropertyBinding<TFromProperty, TFromProperty> ToProperty<TSubscriber>(
        TSubscriber subscriber) where TSubscriber : INotifyPropertyChanged
    {
        // Two-way by default. The target property is looked up by name at runtime and must exist
        // on the subscriber's runtime type.
        return ToProperty<TFromProperty>(subscriber, GetPropertyInfo(subscriber), Mode.TwoWay, Async, Priority);
    }

    /// <summary>
    /// Binds the property on a target subscriber that is determined by the <paramref name="property"/> parameter.
    /// </summary>
    /// <typeparam name="TSurbscriber">The type of the target subscriber.</typeparam>
    /// <param name="subscriber">The subscriber.</param>
    /// <param name="property">A SimpleExpression representing the property on the target subscriber to which we
    /// want to bind the source.</param>
    /// <returns>An IBinding object that can be used to detach the created binding.</returns>
    public IConvertiblePropertyBinding<TFromProperty, TToProperty> ToProperty<TSurbscriber, TToProperty>(
        TSurbscriber subscriber, Expression<Func<TSurbscriber, TToProperty>> property)
        where TSurbscriber : INotifyPropertyChanged
    {
        return ToProperty<TToProperty>(subscriber, property.GetPropertyInfo(), Mode.TwoWay, Async, Priority);
    }

    public IConvertiblePropertyBinding<TFromProperty, TFromProperty> ToProperty<TSubscriber>(TSubscriber subscriber,
        Mode mode)
        where TSubscriber : INotifyPropertyChanged
    {
        return ToProperty<TFromProperty>(subscriber, GetPropertyInfo(subscriber), mode, Async, Priority);
    }

    public IConvertiblePropertyBinding<TFromProperty, TToProperty> ToProperty<TSubscriber, TToProperty>(
        TSubscriber subscriber, Expression<Func<TSubscriber, TToProperty>> property, Mode mode)
        where TSubscriber : INotifyPropertyChanged
    {
        return ToProperty<TToProperty>(subscriber, property.GetPropertyInfo(), mode, Async, Priority);
    }

    private PropertyBinding<TFromProperty, TToProperty> ToProperty<TToProperty>(INotifyPropertyChanged subscriber,
        PropertyInfo propertyInfo, Mode mode, bool async, DispatcherPriority priority)
    {
        return new PropertyBinding<TFromProperty, TToProperty>(Subscriber, Property, subscriber,
            propertyInfo, mode, Predicate, async, priority);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private PropertyInfo GetPropertyInfo<TSubscriber>(TSubscriber subscriber)
    {
        // Looked up on the runtime type, so a property on a derived type is found even when
        // TSubscriber is a base type.
        var property = subscriber!.GetType().GetProperty(Property.Name);
        if (property == null)
        {
            var message = $"Subscriber {subscriber} does not contain a property named {Property.Name}. " +
                          $"Either add the property to the subscriber or change the binding to another property" +
                          $" using an overload of the \"{nameof(ToProperty)}\" method.";
            throw new InvalidOperationException(message);
        }

        return property;
    }

    /// <summary>
    /// Invokes an action when the bound property has been changed.
    /// </summary>
    /// <param name="action">The commend to be invoked.</param>
    /// <returns>An IBinding object that can be used to detach the created binding.</returns>
    public IBinding ToCommand(Action<TFromProperty> action)
    {
        // Fires only when the predicate set by When passes for the new value.
        return new CommandBinding<TFromProperty>(Subscriber, Property, Predicate, action, Async, Priority);
    }
}
