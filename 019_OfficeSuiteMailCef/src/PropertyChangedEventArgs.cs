/*
 * Generic event data holding a property's old and new values, set only by the constructor.
 */
namespace OfficeSuite.Mail.Cef;

public class PropertyChangedEventArgs<T> : EventArgs
{
    public T OldValue { get; private set; }

    public T NewValue { get; private set; }

    public PropertyChangedEventArgs(T oldValue, T newValue)
    {
        OldValue = oldValue;
        NewValue = newValue;
    }
}
