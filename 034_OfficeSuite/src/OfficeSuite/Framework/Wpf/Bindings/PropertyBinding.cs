using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace OfficeSuite.Framework.Wpf.Bindings;

/// <summary>
/// Creates a binding to a property that exposes the <see cref="INotifyPropertyChanged"/> interface and it contains
/// <see cref="PropertyChangedEventHandler"/>. This class will bind the result of expression to another property on a
/// subscriber.
/// </summary>
internal class PropertyBinding<TFromProperty, TToProperty> : IConvertiblePropertyBinding<TFromProperty, TToProperty>,
    IBinding, IConvertibleBackPropertyBinding<TFromProperty, TToProperty>,
    IConvertBackPredicatePropertyBinding<TToProperty>
{
    private readonly Mode mode;

    protected IComparer<TFromProperty> FromComparer { get; } = new GenericComparer<TFromProperty>();
    protected Predicate<TToProperty> ToPredicate { get; set; } = _ => true;
    protected IComparer<TToProperty> ToComparer { get; } = new GenericComparer<TToProperty>();

    public PropertyBinding(INotifyPropertyChanged from, PropertyInfo fromProperty, INotifyPropertyChanged to,
        PropertyInfo toProperty, Mode mode, Predicate<TFromProperty> fromPredicate, bool async,
        DispatcherPriority priority)
    {
        Application.Current.Dispatcher.VerifyAccess();

        // check if the parameters are valid after assigning the values to class properties.
        if (from == null) throw new ArgumentNullException(nameof(from));
        if (fromProperty == null) throw new ArgumentNullException(nameof(fromProperty));
        if (to == null) throw new ArgumentNullException(nameof(to));
        if (toProperty == null) throw new ArgumentNullException(nameof(toProperty));

        // Binding a property to itself would re-raise its own change forever in two-way mode.
        if (from == to && fromProperty == toProperty)
        {
            throw new NotSupportedException("Binding a property to itself might not be the brightest idea out there." +
                                            " Check your code.");
        }

        From = from;
        FromProperty = fromProperty;
        To = to;
        ToProperty = toProperty;
        FromPredicate = fromPredicate ?? throw new ArgumentNullException(nameof(fromPredicate));
        Async = async;
        Priority = priority;
        this.mode = mode;

        if (mode != Mode.OneWayToSource)
        {
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(from, nameof(from.PropertyChanged), NotifyTo);
        }

        // Mode is computed here before Convert or ConvertBack can be chained. A binding built as
        // two-way keeps its back-subscription even if only Convert is chained later.
        if (Mode is Mode.TwoWay or Mode.OneWayToSource)
        {
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(to, nameof(to.PropertyChanged), NotifyBack);
        }
    }

    protected INotifyPropertyChanged From { get; }
    protected PropertyInfo FromProperty { get; }
    protected INotifyPropertyChanged To { get; }
    protected PropertyInfo ToProperty { get; }
    protected Predicate<TFromProperty> FromPredicate { get; }
    protected bool Async { get; }
    protected DispatcherPriority Priority { get; }

    /// <summary>
    /// Mode.Default means two-way. A converter without a converter back forces one-way, because no
    /// reverse conversion exists.
    /// </summary>
    protected virtual Mode Mode
    {
        get
        {
            if (ConvertImpl is null)
            {
                return mode == Mode.Default ? Mode.TwoWay : mode;
            }

            if (ConvertBackImpl is not null)
            {
                return mode == Mode.Default ? Mode.TwoWay : mode;
            }

            return Mode.OneWay;
        }
    }

    private void ChangeProperty(INotifyPropertyChanged subscriber, PropertyInfo property, object newValue)
    {
        void Act()
        {
            property.SetValue(subscriber, newValue);
        }

        // With Async the setter runs later, so a value set in between can be overwritten by this
        // older value.
        if (Async)
        {
            Application.Current.Dispatcher.InvokeAsync(Act, Priority);
        }
        else
        {
            Act();
        }
    }

    public void NotifyTo(object? sender, PropertyChangedEventArgs e)
    {
        Notify(FromProperty, From, FromPredicate, ToProperty, To, ConvertImpl, ToComparer, sender, e);
    }

    /// <summary>
    /// Shared by both directions. The equality check before setting stops two-way bindings from
    /// bouncing changes back and forth endlessly.
    /// </summary>
    public void Notify<TFrom, TTo>(PropertyInfo fromProperty, INotifyPropertyChanged from, Predicate<TFrom> fromPredicate,
        PropertyInfo toProperty, INotifyPropertyChanged to, Func<TFrom, TTo?>? converter, IComparer<TTo?> toComparer,
        object? sender, PropertyChangedEventArgs e)
    {
        // if the conditions are satisfied, we want to binding should take effect.
        if (e.PropertyName != fromProperty.Name)
            return;

        Application.Current.Dispatcher.VerifyAccess();

        var currentValue = (TFrom?) fromProperty.GetValue(sender);
        if (!fromPredicate(currentValue))
            return;

        // we either get the value directly from source or we perform an action on it
        // to get results other then the source value but with the same type
        var valueToSet = converter == null ? (TTo?) (object?) currentValue : converter(currentValue);

        // and the viewModel value are not equal, then we want to update it
        var currentViewModelValue = (TTo?) toProperty.GetValue(to);

        if (toComparer.Compare(valueToSet, currentViewModelValue) != 0)
        {
            ChangeProperty(to, toProperty, valueToSet);
        }
    }

    public void NotifyBack(object? sender, PropertyChangedEventArgs e)
    {
        // Mode is checked again because chaining Convert without ConvertBack after construction
        // turns the binding one-way.
        if (Mode is not (Mode.TwoWay or Mode.OneWayToSource)) return;
        Notify(ToProperty, To, ToPredicate, FromProperty, From, ConvertBackImpl, FromComparer, sender, e);
    }

    /// <summary>
    /// The delegate used to convert the value from any conveniently typed property to the type of the property we are
    /// binding to.
    /// </summary>
    private Func<TFromProperty, TToProperty?>? ConvertImpl { get; set; }


    /// <summary>
    /// The delegate used to convert the value of the property we are binding to back to the type of the source
    /// property.
    /// </summary>
    private Func<TToProperty, TFromProperty>? ConvertBackImpl { get; set; }

    /// <summary>
    /// Accepts a delegate which convert the values from a conviniently typed property to the
    /// type of the property we are binding to.
    /// </summary>
    /// <param name="convert">The delegate used for convertation.</param>
    public IConvertibleBackPropertyBinding<TFromProperty, TToProperty> Convert(Func<TFromProperty, TToProperty> convert)
    {
        ConvertImpl = convert;
        return this;
    }

    public IConvertBackPredicatePropertyBinding<TToProperty> ConvertBack(Func<TToProperty, TFromProperty> convertBack)
    {
        ConvertBackImpl = convertBack;
        return this;
    }

    /// <summary>
    /// The predicate filters values flowing back from the target to the source.
    /// </summary>
    public IBinding When(Predicate<TToProperty> predicate)
    {
        ToPredicate = predicate ?? throw new ArgumentNullException(nameof(predicate));
        return this;
    }

    public void Detach()
    {
        WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(From, nameof(From.PropertyChanged), NotifyTo);

        // Mode is re-evaluated here. If it changed since construction, the back handler may stay
        // subscribed.
        if (Mode is Mode.TwoWay or Mode.OneWayToSource)
        {
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(To, nameof(To.PropertyChanged), NotifyBack);
        }
    }
}
