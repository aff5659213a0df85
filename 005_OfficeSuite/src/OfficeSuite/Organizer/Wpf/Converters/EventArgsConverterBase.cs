/*
 * Adapts the untyped IEventArgsConverter.Convert to a typed abstract overload by casting the value
 * to T; a value of another type makes that cast throw.
 */
using GalaSoft.MvvmLight.Command;

namespace OfficeSuite.Organizer.Wpf.Converters
{
    public abstract class EventArgsConverterBase<T> : IEventArgsConverter
    {
        protected abstract object Convert(T value, object parameter);

        public object Convert(object value, object parameter)
        {
            return Convert((T) value, parameter);
        }
    }
}
