using GalaSoft.MvvmLight.Command;

namespace GalreRex.Mail.Wpf.Converters
{
    /// <summary>
    /// Base class for converters of event args of a known type.
    /// </summary>
    public abstract class EventArgsConverterBase<T> : IEventArgsConverter
    {
        protected abstract object Convert(T value, object parameter);

        /// <summary>
        /// The direct cast throws InvalidCastException for event args that are not of type T.
        /// </summary>
        public object Convert(object value, object parameter)
        {
            return Convert((T)value, parameter);
        }
    }
}
