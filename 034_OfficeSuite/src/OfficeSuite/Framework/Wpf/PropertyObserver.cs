using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;

namespace OfficeSuite.Framework.Wpf;

/// <summary>
/// This class allows you to attach a handler to the PropertyChanged event
/// of a specific property on an object which supports property change
/// notifications (INotifyPropertyChanged).  Each instance of this class can
/// only observe 1 object at a time.
/// </summary>
/// <typeparam name="TPropertySource">
/// The type of object being observed.
/// </typeparam>
public class PropertyObserver<TPropertySource> : IWeakEventListener
   where TPropertySource : INotifyPropertyChanged
{
    #region Data

    /// <summary>
    /// Holds one handler per property name. Registering the same name again replaces the earlier
    /// handler.
    /// </summary>
    readonly System.Collections.Generic.Dictionary<string, Action<TPropertySource>> propertyNameToHandlerMap;
    /// <summary>
    /// Held weakly so the observer does not keep the source alive. Once the source is collected,
    /// the register and unregister calls do nothing.
    /// </summary>
    readonly WeakReference propertySourceRef;

    #endregion // Data

    #region Constructor

    /// <summary>
    /// Constructs an instance of this class for the specified property source.
    /// The source must support property change notifications by
    /// implementing the INotifyPropertyChanged interface.
    /// </summary>
    public PropertyObserver(TPropertySource propertySource)
    {
        if (propertySource == null)
            throw new ArgumentNullException("propertySource");

        propertySourceRef = new WeakReference(propertySource);
        propertyNameToHandlerMap = new System.Collections.Generic.Dictionary<string, Action<TPropertySource>>();
    }

    #endregion // Constructor

    #region Public Methods

    /// <summary>
    /// Registers a handler to be invoked when the PropertyChanged event
    /// is raised for the specified property.  Only one handler can be
    /// registered at a time for a given property.
    /// </summary>
    /// <param name="expression">
    /// A lambda expression like 'n => n.PropertyName'.
    /// </param>
    /// <param name="handler">
    /// The handler to invoke when the property's value changes.
    /// </param>
    /// <returns>
    /// Returns a reference to this object so that this method can be invoked
    /// fluently.  This allows you to use a fluent style of programming:
    /// <example>
    /// new PropertyObserver&lt;Foo&gt;( myFoo )
    ///       .RegisterHandler( f => f.Name, OnNameChanged )
    ///       .RegisterHandler( f => f.Age, OnAgeChanged );
    /// </example>
    /// </returns>
    public PropertyObserver<TPropertySource> RegisterHandler(
       Expression<Func<TPropertySource, object>> expression,
       Action<TPropertySource> handler)
    {
        if (expression == null)
            throw new ArgumentNullException("expression");

        // The expression is parsed before the handler is checked, so a bad expression is reported
        // first.
        string propertyName = GetPropertyName(expression);
        if (String.IsNullOrEmpty(propertyName))
            throw new ArgumentException("'expression' did not provide a property name.");

        if (handler == null)
            throw new ArgumentNullException("handler");

        // If the source has already been collected, the handler is silently not stored.
        var propertySource = GetPropertySource();
        if (propertySource != null)
        {
            this.propertyNameToHandlerMap[propertyName] = handler;
            System.ComponentModel.PropertyChangedEventManager.AddListener(
                propertySource,
                this,
                propertyName);
        }

        return this;
    }

    /// <summary>
    /// Removes the registration of a handler that was previously registered
    /// with the RegisterHandler method.
    /// </summary>
    /// <param name="expression">
    /// A lambda expression like 'n => n.PropertyName'.
    /// </param>
    /// <returns>
    /// Returns a reference to this object so that this method can be invoked
    /// fluently.  This allows you to use a fluent style of programming:
    /// <example>
    ///  new PropertyObserver&lt;Foo&gt;( myFoo )
    ///       .RegisterHandler( f => f.Name, OnNameChanged )
    ///       .RegisterHandler( f => f.Age, OnAgeChanged )
    ///       .UnregisterHandler( f => f.Name );
    /// </example>
    /// </returns>
    public PropertyObserver<TPropertySource> UnregisterHandler(
       Expression<Func<TPropertySource, object>> expression)
    {
        if (expression == null)
            throw new ArgumentNullException("expression");

        string propertyName = GetPropertyName(expression);
        if (String.IsNullOrEmpty(propertyName))
            throw new ArgumentException("'expression' did not provide a property name.");

        var propertySource = GetPropertySource();
        // Nothing is removed when the source is gone or the name was never registered.
        if (propertySource != null && this.propertyNameToHandlerMap.ContainsKey(propertyName))
        {
            this.propertyNameToHandlerMap.Remove(propertyName);
            System.ComponentModel.PropertyChangedEventManager.RemoveListener(
                propertySource,
                this,
                propertyName);
        }

        return this;
    }

    #endregion // Public Methods

    #region Private Helpers

    string GetPropertyName(Expression<Func<TPropertySource, object>> expression)
    {
        var lambda = expression as LambdaExpression;

        MemberExpression memberExpression;
        // Value-type properties are boxed to object, which wraps the member access in a Convert
        // node; unwrap it to reach the member.
        if (lambda.Body is UnaryExpression lambdaBody)
        {
            memberExpression = lambdaBody.Operand as MemberExpression;
        }
        else
        {
            memberExpression = lambda.Body as MemberExpression;
        }

        if (memberExpression != null)
        {
            // Only property access is supported; a field member makes this cast yield null and the
            // Name access throw.
            return (memberExpression.Member as PropertyInfo).Name;
        }

        // Null here makes both callers throw ArgumentException.
        return null;
    }

    TPropertySource GetPropertySource()
    {
        // After collection Target is null. For a value-type TPropertySource, unboxing null throws,
        // and the catch returns default instead.
        try
        {
            return (TPropertySource)this.propertySourceRef.Target;
        }
        catch
        {
            return default(TPropertySource);
        }
    }

    #endregion // Private Helpers

    #region IWeakEventListener Members

    bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
        // Returning false for other managers tells the weak event system the event was not
        // handled.
        if (managerType == typeof(System.ComponentModel.PropertyChangedEventManager))
        {
            string propertyName = ((System.ComponentModel.PropertyChangedEventArgs)(object)e).PropertyName;
            var propertySource = (TPropertySource)sender;

            // If 'propertyName' is null or empty then invoke handlers for every property
            if (String.IsNullOrEmpty(propertyName))
            {
                // ToArray takes a snapshot, so a handler may register or unregister during the
                // loop without breaking the enumeration.
                foreach (var handler in this.propertyNameToHandlerMap.Values.ToArray())
                    handler(propertySource);

                return true;
            }
            else
            {
                Action<TPropertySource> handler;
                // A name with no registered handler falls through and reports the event as
                // unhandled.
                if (this.propertyNameToHandlerMap.TryGetValue(propertyName, out handler))
                {
                    handler(propertySource);
                    return true;
                }
            }
        }

        return false;
    }

    #endregion // IWeakEventListener Members
}
