using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace OfficeSuite.Framework.Wpf.Bindings;

/// <summary>
/// Creates a binding to a property that exposes the <see cref="INotifyPropertyChanged"/> interface
/// by binding to its property change event and executing a command when a specific property has
/// been changed.
/// </summary>
internal class CommandBinding<TProperty> : IBinding
{
    protected DispatcherPriority DispatcherPriority { get; } = DispatcherPriority.Normal;

    public CommandBinding(INotifyPropertyChanged source, PropertyInfo property, Predicate<TProperty> predicate,
        Action<TProperty> onChangeDelegate, bool @async, DispatcherPriority dispatcherPriority)
    {
        // Must be constructed on the UI thread.
        Application.Current.Dispatcher.VerifyAccess();

        // check if the parameters are valid after assigning the values to class properties.
        Source = source ?? throw new ArgumentNullException(nameof(source));
        Property = property ?? throw new ArgumentNullException(nameof(property));
        Predicate = predicate ?? throw new ArgumentNullException(nameof(predicate));
        OnChangeDelegate = onChangeDelegate ?? throw new ArgumentNullException(nameof(onChangeDelegate));
        DispatcherPriority = dispatcherPriority;
        Async = @async;

        // The weak subscription does not keep this binding alive; the caller must hold a reference
        // to it.
        WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(source,
            nameof(source.PropertyChanged), OnChange);
    }

    protected INotifyPropertyChanged Source { get; }
    protected PropertyInfo Property { get; }
    protected Predicate<TProperty> Predicate { get; }

    /// <summary>
    /// The delegate that should be invoked when there is a change in the property we are listening to
    /// and the property change end up with a value for which <see cref="Predicate"/> returns true.
    /// </summary>
    protected Action<TProperty> OnChangeDelegate { get; }

    protected bool Async { get; }

    public void Detach()
    {
        WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(Source,
            nameof(Source.PropertyChanged), OnChange);
    }

    /// <summary>
    /// Events for other properties are ignored before the thread check, so only changes to the
    /// bound property must come from the UI thread.
    /// </summary>
    public void OnChange(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != Property.Name) return;

        Application.Current.Dispatcher.VerifyAccess();

        // The value is read from the sender at event time. With Async it is captured now, so a
        // delayed delegate gets this value and not a later one.
        var currentValue = (TProperty?) Property.GetValue(sender);
        if (!Predicate(currentValue)) return;

        void Invoke()
        {
            OnChangeDelegate(currentValue);
        }

        if (Async)
        {
            Application.Current.Dispatcher.InvokeAsync(Invoke, DispatcherPriority);
        }
        else
        {
            Invoke();
        }
    }
}
